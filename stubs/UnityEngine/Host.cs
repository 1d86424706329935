// Stand-in for what Unity's editor and player do for a game, not the engine itself: scenes built by
// registered builders, prefabs, the frame loop and its messages, and the Inspector's field values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Scene scene = new Scene(string.Empty);
        internal static int frameCount;
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static bool building;

        public static void AddScene(string name, Action build) => builders[name] = build;

        public static void Boot(string name) => Load(name);

        // An asset outside the scene: it does not run until instantiated.
        public static GameObject MakePrefab(GameObject gameObject)
        {
            foreach (var part in gameObject.Tree())
            {
                part.asset = true;
                scene.objects.Remove(part);
            }
            return gameObject;
        }

        public static void Bind(Animator animator, string state, StateMachineBehaviour behaviour)
        {
            if (!animator.states.ContainsKey(state)) animator.states[state] = new List<StateMachineBehaviour>();
            animator.states[state].Add(behaviour);
        }

        public static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Members);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // OnApplicationFocus, OnApplicationPause: to every running script.
        public static void Broadcast(string message, object value)
        {
            foreach (var behaviour in Live()) Send(behaviour, message, value);
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            StartPending();
            foreach (var behaviour in Live()) if (behaviour.started && behaviour.Live) Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
            {
                // Whatever a coroutine yields, WaitForSeconds included, is ignored: every step
                // waits exactly one frame, unlike Unity, which honours the yielded instruction.
                if (coroutine.startFrame < frameCount && (!coroutine.owner.Live || !coroutine.routine.MoveNext())) coroutines.Remove(coroutine);
            }
            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.target.destroyed) Send(invoke.target, invoke.method);
            }
            Touch();
            Animator.LeaveStates();
            var ended = doomed.Distinct().ToList();
            doomed.Clear();
            foreach (var gameObject in ended) Discard(gameObject.Tree().ToList());
            if (SceneManager.next != null) Load(SceneManager.next);
        }

        internal static void Activate(GameObject gameObject, bool active)
        {
            var behaviours = gameObject.Tree().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            if (active) Wake(behaviours);
            else foreach (var behaviour in behaviours) if (!behaviour.Live) Disable(behaviour);
        }

        // Awake, then OnEnable; while a scene is being built they wait for its end.
        internal static void Wake(IEnumerable<MonoBehaviour> behaviours)
        {
            if (building) return;
            var list = behaviours.ToList();
            foreach (var behaviour in list.Where(b => b.Live && !b.awoke))
            {
                behaviour.awoke = true;
                Send(behaviour, "Awake");
            }
            foreach (var behaviour in list.Where(b => b.Live && !b.enabledNow))
            {
                behaviour.enabledNow = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.enabledNow) return;
            behaviour.enabledNow = false;
            Send(behaviour, "OnDisable");
        }

        private static void Load(string name)
        {
            SceneManager.next = null;
            Discard(scene.objects.ToList());
            invokes.Clear();
            coroutines.Clear();
            scene = new Scene(name);
            building = true;
            builders[name]();
            building = false;
            Wake(Live());
            StartPending();
        }

        private static void Discard(List<GameObject> objects)
        {
            foreach (var behaviour in objects.SelectMany(g => g.components).OfType<MonoBehaviour>()) Disable(behaviour);
            objects.FirstOrDefault()?.transform.SetParent(null);
            foreach (var gameObject in objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
                scene.objects.Remove(gameObject);
            }
        }

        private static List<MonoBehaviour> Live() => scene.objects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.Live).ToList();

        private static void StartPending()
        {
            foreach (var behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }

        // After the Updates: each new overlap of two active colliders sends OnTriggerEnter to both sides.
        private static void Touch()
        {
            var colliders = scene.objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Each collider counts as a sphere of its Radius. Trigger messages need no
                    // isTrigger flag or Rigidbody, unlike Unity, which sends them only when one
                    // collider is a trigger and one side has a Rigidbody. No OnTriggerStay or
                    // OnTriggerExit is ever sent.
                    if (Vector3.Distance(a.transform.position, b.transform.position) > a.Radius + b.Radius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Enter(a, b);
                    Enter(b, a);
                }
            }
            touching = now;
        }

        private static void Enter(Collider self, Collider other)
        {
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, "OnTriggerEnter", other);
        }

        // Finds an engine message by name, public or private; a script without it is skipped.
        private static void Send(MonoBehaviour behaviour, string name, params object[] args)
        {
            var key = (behaviour.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType) method = type.GetMethod(name, Members);
                messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
