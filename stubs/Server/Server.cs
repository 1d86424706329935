// Stand-in for the operator's SMS gateway and the game's registration and payment server, not those
// servers: it keeps the SMS that reach it and answers the game's registration checks, and its billing
// answers unpaid. It listens on 127.0.0.1 at the port its argument gives (default 8765).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class Server
{
    private static readonly Dictionary<string, string> inbox = new Dictionary<string, string>();
    private static readonly HashSet<string> bought = new HashSet<string>();
    private static int received;

    /// <summary>
    /// Billing charges nobody until a test's own call sets this; no argument, route or setting does.
    /// </summary>
    public static bool Paying;

    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        Start(port);
        Console.WriteLine($"listening on http://127.0.0.1:{port}");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                lock (inbox) Answer(context);
            }
        });
        return listener;
    }

    private static void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var body = new StreamReader(request.InputStream).ReadToEnd();
        var path = request.Url.AbsolutePath;
        string answer = null;
        if (request.HttpMethod == "POST" && path == "/sms") answer = Receive(body);
        else if (request.HttpMethod == "GET" && path.StartsWith("/sms/")) inbox.TryGetValue(path.Substring(5), out answer);
        else if (request.HttpMethod == "POST" && path == "/payment") answer = Pay(JsonDocument.Parse(body).RootElement);
        context.Response.StatusCode = answer == null ? 404 : 200;
        var bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    // The phone network delivering an SMS whose last word is the sender's number.
    private static string Receive(string text)
    {
        var number = text.Trim().Split(' ').Last();
        var mask = "tel:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(number))).Substring(0, 16);
        var sms = JsonSerializer.Serialize(new { message = text, requestId = (++received).ToString(), encoding = "0", applicationId = "APP_000001", sourceAddress = mask, version = "1.0" });
        var now = DateTime.UtcNow.ToString("s");
        inbox[number] = JsonSerializer.Serialize(new { id = received, data = sms, created_at = now, updated_at = now });
        return "received";
    }

    private static string Pay(JsonElement order)
    {
        if (!Paying) return "{\"status\":\"unpaid\"}";
        var product = order.GetProperty("product_id").GetString();
        var firstTime = bought.Add(order.GetProperty("sourceAddress").GetString() + "/" + product);
        return firstTime || product.Contains("life") ? "{\"status\":\"success\"}" : "{\"status\":\"already\"}";
    }
}
