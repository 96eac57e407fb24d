// Stand-in for the Unity engine's object model, frame state and input (UnityEngine), not the
// engine itself: it keeps the live objects in a list, runs a component's messages when the host
// sends them, and takes the frame time, screen size and held keys from the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        private static readonly List<Object> Live = new List<Object>();
        private bool _destroyed;

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return Live.OfType<T>().ToArray();
        }

        /// <summary>
        /// Destroys at once rather than at the end of the frame. A GameObject takes its components
        /// along, and a MonoBehaviour's OnDestroy runs first.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.Components.ToArray()) Destroy(component);
            }
            if (obj is MonoBehaviour) SendTo(obj, "OnDestroy");
            obj._destroyed = true;
            Live.Remove(obj);
        }

        internal static void Register(Object obj)
        {
            Live.Add(obj);
        }

        internal static void SendTo(Object target, string methodName)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null) method.Invoke(target, null);
        }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Register(this);
        }

        public string name { get; set; }

        public Transform transform { get; } = new Transform();

        /// <summary>
        /// Adds the component and runs its Awake before returning, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            Register(component);
            if (component is MonoBehaviour) SendTo(component, "Awake");
            return component;
        }

        /// <summary>
        /// Runs the named parameterless method, private or not, on each live component that has
        /// it; the host sends Update and OnGUI this way each frame.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in Components.ToArray())
            {
                if (component != null) SendTo(component, methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class Transform
    {
        public Vector3 position { get; set; }

        public Vector3 forward { get; set; } = new Vector3(0f, 0f, 1f);
    }

    /// <summary>
    /// The host sets the frame time before each frame.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }

    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        E,
        F,
        G,
        Q,
        R,
        LeftShift,
        RightShift,
        LeftControl,
        LeftAlt,
        Mouse0,
        Mouse1
    }

    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();

        /// <summary>
        /// The host calls this once before each frame with the keys held during it; a key counts
        /// as going down in the first frame it is held.
        /// </summary>
        public static void SetHeldKeys(params KeyCode[] keys)
        {
            _pressed = new HashSet<KeyCode>(keys.Where(k => !_held.Contains(k)));
            _held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _pressed.Contains(key);
        }
    }
}
