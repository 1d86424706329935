// Stand-in for Unity's UnityEngine, not the engine itself: values, time, randomness, settings,
// animation and trigger colliders, only the members that the game's scripts and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            return distance <= maxDistanceDelta || distance == 0 ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    // Holds its rotation as Euler angles: nothing here composes rotations.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public enum RuntimePlatform { WindowsEditor, LinuxPlayer }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static float value => (float)generator.NextDouble();
        /// <summary>
        /// Unity's float Range can return b itself, but NextDouble stays below 1, so this stub
        /// never returns b.
        /// </summary>
        public static float Range(float a, float b) => a + (b - a) * value;
        public static int Range(int min, int max) => min < max ? generator.Next(min, max) : min;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    // Kept in memory for the process.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class Application
    {
        /// <summary>
        /// Unity reports the platform the game actually runs on; this stub always answers
        /// LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        // No phone or browser is here to open it.
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it doesn't know; this stub makes and keeps a
            // new shader for any name, so two calls with one name give the same object.
            if (!all.ContainsKey(name)) all[name] = new Shader { name = name };
            return all[name];
        }
    }

    public class Material : Object
    {
        public Shader shader = Shader.Find("UI/Default");
    }

    public class Collider : Behaviour
    {
        internal virtual float Radius => 0;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    // The controller asset isn't here: a bool set true plays the state of its name for one frame.
    public class Animator : Behaviour
    {
        private static readonly List<(Animator, string)> playing = new List<(Animator, string)>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly Dictionary<string, List<StateMachineBehaviour>> states = new Dictionary<string, List<StateMachineBehaviour>>();

        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value) playing.Add((this, name));
        }

        internal static void LeaveStates()
        {
            var left = playing.ToList();
            playing.Clear();
            foreach (var (animator, state) in left)
            {
                // Unity passes the real state info and layer; here every exit gets a default
                // AnimatorStateInfo and layer 0.
                if (animator.states.TryGetValue(state, out var behaviours)) behaviours.ForEach(b => b.OnStateExit(animator, new AnimatorStateInfo(), 0));
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Unity's RangeAttribute keeps min and max in fields; this stub drops both.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
