// Stand-in for Unity's WWW and JsonUtility, not the engine itself: a plain HTTP request and JSON
// read into public fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    // Sends at construction and waits for the answer, so a coroutine that yields it goes on next frame.
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string text { get; } = string.Empty;
        public string error { get; }

        public WWW(string url) : this(new HttpRequestMessage(HttpMethod.Get, url))
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(Post(url, postData, headers))
        {
        }

        private WWW(HttpRequestMessage request)
        {
            try
            {
                var response = client.Send(request);
                text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        private static HttpRequestMessage Post(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (var header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value)) request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Unity's JsonUtility reads only fields, but System.Text.Json here also fills public
        /// properties.
        /// </summary>
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
    }
}
