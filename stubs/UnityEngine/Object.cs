// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, with Unity's message order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        /// <summary>
        /// Does nothing here, while Unity keeps the object through scene loads; FrameLoop.Reset
        /// destroys it like any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Destruction happens at once here, while Unity waits until the end of the frame; objects
        /// parented through SetParent are not destroyed with it, as they would be in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            obj.destroyed = true;
        }

        // Unity's "fake null": a destroyed object compares equal to null
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            all.Add(this);
        }

        public static GameObject Find(string name)
        {
            return all.Find(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (c is Behaviour b)
            {
                FrameLoop.Register(b);
                if (activeInHierarchy) b.Wake();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            // Only this object's own behaviours get Awake, OnEnable or OnDisable, while Unity also
            // sends them to the behaviours of its children.
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b)
                {
                    if (value && !b.awoken) b.Wake();
                    else if (b.enabled) b.RunEnable(value);
                }
            }
        }

        /// <summary>
        /// When no component has the method, nothing happens here, while Unity's default options
        /// log an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                Messages.Send(c, methodName, value);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && b.enabled && activeInHierarchy) b.RunEnable(false);
            Messages.Send(c, "OnDestroy");
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyAll()
        {
            foreach (var c in components.ToArray()) RemoveComponent(c);
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }
        internal virtual void Attach(GameObject go) { gameObject = go; name = go.name; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public void SetParent(Transform parent) { this.parent = parent; }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool started, awoken;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) RunEnable(value);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed; } }
        internal void RunEnable(bool on) { Messages.Send(this, on ? "OnEnable" : "OnDisable"); }
        internal void Wake()
        {
            awoken = true;
            Messages.Send(this, "Awake");
            if (m_enabled && !destroyed) RunEnable(true);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
    }

    /// <summary>Finds Unity messages (Awake, Start, Update...) by reflection, private or public, as Unity does.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argCount) { m = mi; break; }
            }
            return cache[key] = m;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    /// <summary>The engine's frame loop, driven by the Player and by tests: Start before the first Update, then Update of every active behaviour.</summary>
    public static class FrameLoop
    {
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static void Register(Behaviour b) { behaviours.Add(b); }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
            {
                if (!b.isActiveAndEnabled || b.started) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.isActiveAndEnabled && b.started) Messages.Send(b, "Update");
            }
        }

        /// <summary>Runs frames of the given step until that much game (unscaled) time has passed.</summary>
        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += step) Step(step);
        }

        /// <summary>Destroys every GameObject (a fresh scene).</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) Object.Destroy(go);
            behaviours.Clear();
            Time.Reset();
        }
    }
}
