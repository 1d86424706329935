// Stand-in for Unity's UnityEngine, not the engine itself: objects, components and the frame loop's
// messages, only the members that the game's scripts, the example host and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string ownName;
        internal bool destroyed;

        public virtual string name { get { return ownName; } set { ownName = value; } }

        // A destroyed object, or one of an unloaded scene, equals null.
        public static bool operator ==(Object a, Object b)
        {
            if (b is null) return a is null || a.destroyed;
            if (a is null) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            // The copy keeps the original's name, and its components are shallow copies whose
            // fields still point at the original's objects. Unity instead adds "(Clone)" to the
            // name and remaps references inside the copied hierarchy.
            var copy = source.Clone(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Activate(copy, true);
            return (T)(object)(original is GameObject ? copy : copy.components[source.components.IndexOf((Component)(object)original)]);
        }

        // Only whole GameObjects are destroyed here, at the end of the frame.
        public static void Destroy(Object obj) => Host.doomed.Add((GameObject)obj);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) behaviour.awoke = behaviour.started = behaviour.enabledNow = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int startFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoke, started, enabledNow;

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.asset;

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
        public bool IsInvoking(string methodName) => Host.invokes.Any(i => i.Item1 == this && i.Item2 == methodName);
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.Item1 == this && i.Item2 == methodName);

        // Runs to its first yield now; each yield then waits for a later frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine, startFrame = Host.frameCount };
            if (routine.MoveNext()) Host.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.scene.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Host.Wake(new[] { behaviour });
            return component;
        }

        public void SetActive(bool value)
        {
            var before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy) Host.Activate(this, value);
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.SetParent(parent);
            copy.transform.position = transform.position;
            copy.transform.eulerAngles = transform.eulerAngles;
            foreach (var component in components.Skip(1)) copy.components.Add(component.CopyTo(copy));
            foreach (var child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        private Vector3 local;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 eulerAngles;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // Only the parent's position is added; the parent's rotation and scale are ignored,
            // unlike Unity.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return new Quaternion { eulerAngles = eulerAngles }; }
            set { eulerAngles = value.eulerAngles; }
        }

        // Keeps the world position, as Unity's SetParent does by default.
        public void SetParent(Transform newParent)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        /// <summary>
        /// relativeTo is ignored, and the Euler angles are added one by one and each wrapped into 0
        /// to 360, unlike Unity, which turns about local or world axes as relativeTo says.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var turned = eulerAngles + eulers;
            eulerAngles = new Vector3(Wrap(turned.x), Wrap(turned.y), Wrap(turned.z));
        }

        private static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }
}
