// Stand-in for Unity's engine (UnityEngine): the player loop. The host runs frames with Run; the
// engine sends the messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy) by
// reflection, steps coroutines and invokes, and destroys objects. Services answer through Later,
// on the next frame, as over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The fixed length of a frame, in seconds.</summary>
        public const float Step = 0.02f;

        static List<GameObject> roots = new List<GameObject>();
        static List<Component> tracked = new List<Component>();
        static List<Component> pendingStarts = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static List<Action> later = new List<Action>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int suspended;
        internal static int frame;

        class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public float rate;
        }

        /// <summary>Runs the engine's frames for this many seconds (one frame at least).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Step));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs the action on the next frame, after Update.</summary>
        public static void Later(Action action) { later.Add(action); }

        /// <summary>The root objects of the loaded scenes, inactive ones too.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots.ToArray(); } }

        /// <summary>Marks a host-built object as a prefab asset: out of the scene, never awake, cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            roots.Remove(go);
            return go;
        }

        /// <summary>Sends a message to every active component, as the engine does for application events.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var c in tracked.ToArray())
                if (c.enabledState && !c.destroyed) Send(c, message, args);
        }

        /// <summary>Forgets every object and all pending work, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) MarkDestroyed(root);
            roots = new List<GameObject>();
            tracked = new List<Component>();
            pendingStarts = new List<Component>();
            coroutines = new List<Coroutine>();
            invokes = new List<Invocation>();
            destroys = new List<KeyValuePair<Object, double>>();
            later = new List<Action>();
            suspended = 0;
            frame = 0;
        }

        static void Frame()
        {
            frame++;
            RunStarts();
            // Exactly one FixedUpdate runs per frame because every frame is one fixed step long;
            // Unity runs zero, one or several per frame to keep pace with real time.
            foreach (var c in tracked.ToArray()) if (Runs(c)) Send(c, "FixedUpdate");
            Resume(true);
            RunStarts();
            foreach (var c in tracked.ToArray()) if (Runs(c)) Send(c, "Update");
            var due = later;
            later = new List<Action>();
            foreach (var action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Resume(false);
            // Unity sends LateUpdate to every enabled behaviour after Update and the coroutines
            // resumed after it; this loop never sends LateUpdate.
            RunInvokes();
            RunDestroys();
            Input.EndFrame();
        }

        static bool Runs(Component c) { return c.started && c.enabledState && !c.destroyed; }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var starting = pendingStarts;
                pendingStarts = new List<Component>();
                foreach (var c in starting)
                {
                    if (c.started || !c.enabledState || c.destroyed) continue;
                    c.started = true;
                    if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, "Start");
                }
            }
        }

        // ---- objects ----

        internal static void AddRoot(GameObject go) { if (!go.prefab && !go.destroyed && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static void Track(Component c) { tracked.Add(c); }

        internal static List<GameObject> LiveObjects()
        {
            var all = new List<GameObject>();
            foreach (var root in roots.ToArray()) Walk(root.transform, all);
            return all.FindAll(go => go.activeInHierarchy);
        }

        static void Walk(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (var child in t.children.ToArray()) Walk(child, all);
        }

        internal static List<Object> Live(Type type)
        {
            var found = new List<Object>();
            foreach (var go in LiveObjects())
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            return found;
        }

        /// <summary>
        /// Brings the messages of an object and its children up to date with their active and
        /// enabled state: Awake then OnEnable for each component that became active, OnDisable for
        /// each that stopped; a deactivated object's coroutines stop.
        /// </summary>
        internal static void Sync(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                if (go.activeInHierarchy && !c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                bool on = go.activeInHierarchy && !c.destroyed && (!(c is Behaviour b) || b.enabledFlag);
                if (on && !c.enabledState && c.awoken)
                {
                    c.enabledState = true;
                    Send(c, "OnEnable");
                    if (!c.started) pendingStarts.Add(c);
                }
                else if (!on && c.enabledState)
                {
                    c.enabledState = false;
                    Send(c, "OnDisable");
                }
                if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, r => true);
            }
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && (argCount < 0 || m.GetParameters().Length == argCount)) { found = m; break; }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named method if the component has it; an exception is logged and the frame goes on.</summary>
        internal static object Send(Component c, string name, params object[] args)
        {
            var method = FindMethod(c.GetType(), name, args.Length);
            if (method == null) return null;
            try { return method.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (c.owner == owner && which(c)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = current;
                c.frame = frame;
                if (current is WaitForSeconds w) c.due = Time.timeAsDouble + w.seconds;
                else if (current is WaitForSecondsRealtime r) c.due = Time.timeAsDouble + r.seconds;
                return;
            }
        }

        static void Resume(bool fixedStep)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || c.frame == frame) continue;
                bool ready = fixedStep ? c.wait is WaitForFixedUpdate
                    : c.wait is WaitForFixedUpdate ? false
                    : c.wait is WaitForSeconds || c.wait is WaitForSecondsRealtime ? Time.timeAsDouble + 1e-6 >= c.due
                    : c.wait is AsyncOperation op ? op.isDone
                    : c.wait is Coroutine other ? other.done
                    : true;
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, name = name, due = Time.timeAsDouble + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.timeAsDouble + 1e-6 < i.due || !invokes.Contains(i)) continue;
                if (i.rate > 0f) i.due += i.rate;
                else invokes.Remove(i);
                Send(i.owner, i.name);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj != null) destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        static void RunDestroys()
        {
            foreach (var pair in destroys.ToArray())
                if (Time.timeAsDouble + 1e-6 >= pair.Value)
                {
                    destroys.Remove(pair);
                    DestroyNow(pair.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.Detach();
                roots.Remove(go);
                Retire(go);
            }
            else if (obj is Component c)
            {
                // A Transform passed here is retired and removed like any component; Unity refuses
                // to destroy a Transform and logs an error instead.
                Retire(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Retire(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Retire(c);
            foreach (var child in go.transform.children.ToArray()) Retire(child.gameObject);
            go.destroyed = true;
        }

        static void Retire(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledState)
            {
                c.enabledState = false;
                Send(c, "OnDisable");
            }
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            tracked.Remove(c);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
            go.destroyed = true;
        }

        // ---- scenes ----

        /// <summary>Destroys what DontDestroyOnLoad did not keep, then builds a scene; its objects wake once all are built.</summary>
        internal static void LoadScene(Action build)
        {
            foreach (var root in roots.ToArray()) if (!root.persistent) DestroyNow(root);
            suspended++;
            try { build(); }
            finally { suspended--; }
            foreach (var root in roots.ToArray()) Sync(root);
        }

        // ---- instantiate ----

        /// <summary>
        /// Clones an object with its children and components; references into the original point
        /// at their clones, as the engine does. Serialized fields (public or [SerializeField]) are
        /// copied, the others keep their initial values.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspended++;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                else if (source.transform.parent != null)
                {
                    copy.transform.localPosition = source.transform.position;
                    copy.transform.localRotation = source.transform.rotation;
                }
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { suspended--; }
            Sync(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                if (c is Behaviour b) ((Behaviour)clone).enabledFlag = b.enabledFlag;
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A delegate is shared with the clone here; Unity does not serialize delegate fields,
            // so its clone keeps only what its constructor and field initializers set.
            if (value == null || value is string || value is Delegate) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            var type = value.GetType();
            // Any struct is copied whole here, private fields included; Unity copies only structs
            // it can serialize, and only their serializable fields.
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, type, map);
                return copy;
            }
            // Any other reference, such as a Dictionary, an object in an interface-typed field or
            // a class without [Serializable], ends up shared by original and clone; Unity does not
            // serialize these, so its clone keeps its own initial value.
            return value;
        }
    }
}
