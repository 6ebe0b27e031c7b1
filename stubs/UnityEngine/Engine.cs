// Stand-in for the Unity engine's frame loop: the host (the example or a test) calls Step once a
// frame, and Pause/Quit when the application would be paused or closed. It runs Awake, Start,
// Update, coroutines, Invoke, deferred Destroy and OnDestroy as Unity does; nothing else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal record PendingInvoke(MonoBehaviour Owner, string Method, double Due);

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static double now;
        static int frame;

        /// <summary>One frame: Start, Update, coroutines, Invoke, then the frame's destroys.</summary>
        public static void Step(float deltaTime)
        {
            FlushDestroys();
            frame++;
            now += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in ActiveBehaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in ActiveBehaviours().Where(b => b.started && !b.destroyed)) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                // Unity stops an object's coroutines when its GameObject is deactivated; this stub
                // only skips them while inactive and resumes them once the object is active again.
                if (!c.stopped && c.lastFrame < frame && now >= c.resumeAt && c.owner.gameObject.activeInHierarchy) Resume(c);
            }
            foreach (PendingInvoke i in invokes.Where(i => now >= i.Due).ToList())
            {
                invokes.Remove(i);
                if (!i.Owner.destroyed) Call(i.Owner, i.Method);
            }
            FlushDestroys();
        }

        public static void Pause(bool pause) => Broadcast("OnApplicationPause", pause);

        public static void Quit() => Broadcast("OnApplicationQuit");

        /// <summary>Ends the scene: every object is destroyed at once and the clock starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) Mark(go);
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            now = 0;
            frame = 0;
            Time.deltaTime = 0;
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours() =>
            objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>().ToList()).Where(b => b.awoken);

        static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in ActiveBehaviours().ToList()) Call(b, method, args);
        }

        static void Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (m != null)
                {
                    try { m.Invoke(target, args); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    return;
                }
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken || b.destroyed) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) AwakeTree(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.lastFrame = frame;
            if (!c.routine.MoveNext()) c.stopped = true;
            // Only WaitForSeconds delays a coroutine here; any other yielded value, including a
            // nested IEnumerator or Coroutine that Unity would wait for, resumes it on the next
            // frame.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? now + w.seconds : now;
            if (c.stopped) coroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToList())
            {
                c.stopped = true;
                coroutines.Remove(c);
            }
        }

        internal static T Find<T>(bool includeInactive) where T : Object =>
            objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        internal static void QueueDestroy(Object obj) => destroyQueue.Add(obj);

        static void FlushDestroys()
        {
            foreach (Object obj in destroyQueue.ToList())
            {
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    Mark(go);
                    go.transform.SetParent(null);
                }
                else if (obj is Component c && !c.destroyed)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            destroyQueue.Clear();
        }

        static void Mark(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    StopCoroutines(b);
                    invokes.RemoveAll(i => i.Owner == b);
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transform) Mark(child.gameObject);
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, copies);
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, copies);
            copy.transform.SetParent(parent);
            return (T)copies[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name) { active = false };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => c != source.transform))
            {
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                copies[c] = clone;
            }
            foreach (Transform child in source.transform) CopyTree(child.gameObject, copies).transform.SetParent(copy.transform);
            copy.active = source.activeSelf;
            return copy;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Field values are copied; references into the copied hierarchy point at the copy's counterparts.</summary>
        static void CopyFields(Object source, Object target, Dictionary<Object, Object> copies)
        {
            for (Type t = source.GetType(); !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, private ones included, whereas Unity's
                    // Instantiate copies only serialized fields and leaves the others at their
                    // initial values.
                    f.SetValue(target, CopyValue(f.GetValue(source), copies));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o) return copies.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Events.UnityEvent) return new Events.UnityEvent();
            if (value is IList list && !(value is Array))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, copies));
                return copy;
            }
            // An array is returned as the same reference, so original and copy share it, whereas
            // Unity gives the copy its own serialized arrays.
            return value;
        }
    }
}
