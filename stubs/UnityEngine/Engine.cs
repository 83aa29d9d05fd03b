// Stand-in for the Unity engine: the frame loop, coroutines, trigger physics and time.
// The example calls Reset and Frame where the engine would load a scene and run its player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        private static readonly List<(MonoBehaviour owner, Stack<IEnumerator> stack)> routines = new List<(MonoBehaviour, Stack<IEnumerator>)>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Forgets every object and clears the static fields of the game's scripts, as a fresh start of the game does.
        /// </summary>
        public static void Reset(Assembly scripts)
        {
            objects.Clear();
            destroyQueue.Clear();
            routines.Clear();
            touching.Clear();
            Time.time = 0;
            foreach (Type type in scripts.GetTypes()) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                    if (!field.IsLiteral && !field.IsInitOnly) {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
        }

        /// <summary>
        /// One frame of a fixed 0.02 s: FixedUpdate, triggers, Update, coroutines, then the deferred destroys.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Live()) Call(b, "FixedUpdate");
            Physics();
            foreach (MonoBehaviour b in Live()) Call(b, "Update");
            foreach (var routine in routines.ToList()) {
                if (!Step(routine)) routines.Remove(routine);
            }
            foreach (GameObject g in destroyQueue.ToList()) {
                g.transform.parent = null;
                Remove(g);
            }
            destroyQueue.Clear();
        }

        // Awake runs once, when the object is first active in the hierarchy.
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList()) {
                if (!c.awoken) {
                    c.awoken = true;
                    if (c is MonoBehaviour b) Call(b, "Awake");
                }
            }
            foreach (Transform child in g.transform) Wake(child.gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var entry = (owner, new Stack<IEnumerator>(new[] { routine }));
            if (Step(entry)) routines.Add(entry);
        }

        // Runs a coroutine to its next frame wait; a yielded IEnumerator runs nested. False when it ended.
        private static bool Step((MonoBehaviour owner, Stack<IEnumerator> stack) routine)
        {
            while (!routine.owner.destroyed && routine.stack.Count > 0) {
                IEnumerator top = routine.stack.Peek();
                if (!top.MoveNext()) routine.stack.Pop();
                else if (top.Current is IEnumerator nested) routine.stack.Push(nested);
                else return true;
            }
            return false;
        }

        // The awake scripts on active objects; Start runs before a script's first FixedUpdate or Update.
        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject g in objects.ToList()) {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
                    if (!g.activeInHierarchy || !b.awoken) continue;
                    if (!b.started) {
                        b.started = true;
                        if (Call(b, "Start") is IEnumerator start) StartCoroutine(b, start);
                    }
                    yield return b;
                }
            }
        }

        // OnTriggerEnter goes to both objects when two sphere colliders start to overlap and one carries a Rigidbody.
        private static void Physics()
        {
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<SphereCollider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    SphereCollider a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) {
                        Send(a.gameObject, b);
                        Send(b.gameObject, a);
                    }
                }
            }
            touching = now;
        }

        private static void Send(GameObject g, Collider other)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnTriggerEnter", other);
        }

        private static void Remove(GameObject g)
        {
            foreach (Transform child in g.transform) Remove(child.gameObject);
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }

        private static object Call(MonoBehaviour b, string method, params object[] args)
        {
            if (!methods.TryGetValue((b.GetType(), method), out MethodInfo m)) {
                m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(b.GetType(), method)] = m;
            }
            return m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }
}
