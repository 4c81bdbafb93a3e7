// Stand-in for the engine (UnityEngine): the host API (scenes, frame loop, input, reset) and the
// lifecycle it drives: Awake/OnEnable/Start/Update/OnDisable/OnDestroy, coroutines, destroys, cloning.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        // The loop's SynchronizationContext: posts (from any thread) run at the start of the next frame.
        sealed class LoopContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback d, object s)> queue = new();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static readonly List<Transform> roots = new();
        internal static readonly List<Component> all = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly List<(Object o, double at)> doomed = new();
        static readonly Dictionary<string, Action> scenes = new();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new();
        static readonly LoopContext context = new();
        static int defer; // > 0 while a scene or a clone is built: Awake waits until it is complete
        internal static long frame, ticks;
        /// <summary>
        /// Game time moves exactly 1/60 s per Frame, whatever the wall-clock time or
        /// PaceMilliseconds; the engine's time follows the real length of each frame.
        /// </summary>
        internal static double Now => ticks / 60.0;

        public static int PaceMilliseconds;
        public static string CurrentScene { get; private set; }
        public static event Action LateTick;
        public static IReadOnlyList<GameObject> RootObjects => roots.Select(t => t.gameObject).ToList();

        public static void RegisterScene(string key, Action build) => scenes[key] = build;

        public static bool LoadScene(string key)
        {
            if (key == null || !scenes.TryGetValue(key, out var build)) return false;
            foreach (var t in roots.ToArray()) if (!t.gameObject.keep) DestroyNow(t.gameObject);
            CurrentScene = key;
            BuildScene(build);
            return true;
        }

        public static void BuildScene(Action build)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            defer++;
            try { build(); }
            finally { defer--; }
            if (defer == 0) foreach (var t in roots.ToArray()) Activate(t.gameObject);
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            if (PaceMilliseconds > 0) Thread.Sleep(PaceMilliseconds);
            frame++;
            for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out var p); n--) Try(() => p.d(p.s));
            Input.Latch();
            foreach (var c in all.ToArray())
                if (!c.started && c.enabledCalled && !c.destroyed && c.readyFrame < frame) { c.started = true; Call(c, "Start"); }
            // Only Start and Update are called each frame; LateUpdate and FixedUpdate, which the
            // engine also calls, never run here.
            foreach (var c in all.ToArray())
                if (c.started && c.enabledCalled && !c.destroyed) Call(c, "Update");
            StepCoroutines(false);
            StepCoroutines(true);
            if (LateTick != null) foreach (Action a in LateTick.GetInvocationList()) Try(a);
            foreach (var d in doomed.Where(d => d.at <= Now + 1e-6).ToList()) { doomed.Remove(d); DestroyNow(d.o); }
            ticks++;
        }

        public static void RunFor(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 60 - 1e-4); i > 0; i--) Frame();
        }

        public static void PressKey(KeyCode k) => Input.pendingKeys.Add(k);
        public static void MouseDown(Vector2 pos) { Input.pendingDown = true; Input.pendingPos = pos; }
        public static void MouseUp(Vector2 pos) { Input.pendingUp = true; Input.pendingPos = pos; }

        public static void Reset()
        {
            foreach (var t in roots.ToArray()) DestroyNow(t.gameObject);
            roots.Clear();
            all.Clear();
            coroutines.Clear();
            doomed.Clear();
            context.queue.Clear();
            Input.Clear();
            LateTick = null;
            DG.Tweening.DOTween.tweens.Clear();
            AddressableAssets.Addressables.ops.Clear();
            CurrentScene = null;
            UnityEditor.AssetDatabase.assets.Clear();
        }

        public static T LoadAsset<T>(Action<T> setFields) where T : ScriptableObject => (T)NewAsset(typeof(T), o => setFields?.Invoke((T)o));

        internal static ScriptableObject NewAsset(Type t, Action<object> setFields)
        {
            var a = (ScriptableObject)Activator.CreateInstance(t, true);
            Serial.EnsureLists(a);
            setFields?.Invoke(a);
            Call(a, "Awake");
            Call(a, "OnEnable");
            return a;
        }

        static void Try(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Calls a lifecycle method found by name (private ones and base classes' too); exceptions are logged.
        internal static void Call(Object target, string name)
        {
            var m = methods.GetOrAdd((target.GetType(), name), k =>
            {
                for (var t = k.Item1; t != null && t != typeof(Object); t = t.BaseType)
                {
                    var mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi != null) return mi;
                }
                return null;
            });
            // The return value is dropped, so a Start written as an IEnumerator never runs its
            // body here, though the engine runs such a Start as a coroutine.
            if (m != null) Try(() => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        internal static Component AddComponent(GameObject go, Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            go.Attach(c);
            Serial.EnsureLists(c);
            if (defer == 0 && go.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); Enable(c); }
            return c;
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (!go.activeInHierarchy) Deactivate(go);
            else if (defer == 0) Activate(go);
        }

        // Awake (once) and OnEnable for an object that is now active in the hierarchy, then its children.
        static void Activate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.destroyed) continue;
                if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                Enable(c);
            }
            foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
        }

        static void Enable(Component c)
        {
            if (!c.on || c.enabledCalled || c.destroyed || !c.go.activeInHierarchy) return;
            c.enabledCalled = true;
            c.readyFrame = frame;
            Call(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        static void Deactivate(GameObject go)
        {
            StopCoroutines(k => k.owner.go == go);
            foreach (var c in go.comps.ToArray()) Disable(c);
            foreach (var t in go.transform.children.ToArray()) Deactivate(t.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || !b.go.activeInHierarchy) return;
            if (b.on) Enable(b); else Disable(b);
        }

        internal static void Reparent(Transform t, Transform p)
        {
            if (ReferenceEquals(t.parentT, p)) return;
            bool was = t.gameObject.activeInHierarchy;
            (t.parentT?.children ?? roots).Remove(t);
            t.parentT = p;
            (p?.children ?? roots).Add(t);
            if (was != t.gameObject.activeInHierarchy) ActiveChanged(t.gameObject);
        }

        internal static void DestroyLater(Object o, float t)
        {
            if (o is not null) doomed.Add((o, Now + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                Deactivate(go);
                if (go.destroyed) return;
                Kill(go);
                var t = go.transform;
                (t.parentT?.children ?? roots).Remove(t);
                t.parentT = null;
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here; the engine refuses it as well
                // but logs an error.
                if (c is Transform) return;
                if (c is MonoBehaviour mb) StopCoroutines(k => k.owner == mb);
                Disable(c);
                Finish(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (var t in go.transform.children.ToArray()) Kill(t.gameObject);
            foreach (var c in go.comps.ToArray()) Finish(c);
        }

        static void Finish(Component c)
        {
            if (c.destroyed) return;
            c.destroyed = true;
            all.Remove(c);
            if (c.awoken) Call(c, "OnDestroy");
        }

        // Instantiate: clones a GameObject tree (or a component's tree, or an asset's fields).
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original is Component oc) return (T)(Object)CloneTree(oc.go, parent).comps[oc.go.comps.IndexOf(oc)];
            if (original is GameObject g) return (T)(Object)CloneTree(g, parent);
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serial.Copy(original, copy, null);
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root;
            defer++;
            try
            {
                root = Build(src, parent, map, true);
                foreach (var (s, d) in map)
                    if (s is Component sc && s is not Transform) { Serial.Copy(sc, d, map); ((Component)d).on = sc.on; }
            }
            finally { defer--; }
            if (defer == 0 && root.activeInHierarchy) Activate(root);
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, bool top)
        {
            var g = new GameObject(top ? src.name + "(Clone)" : src.name) { activeSelfFlag = src.activeSelfFlag };
            var (st, dt) = ((RectTransform)src.transform, (RectTransform)g.transform);
            map[src] = g;
            map[st] = dt;
            // Only position, scale and sizeDelta carry over to the clone, while the engine's
            // Instantiate copies every transform property, rotation and anchors included.
            dt.localPosition = st.localPosition;
            dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta;
            Reparent(dt, parent);
            foreach (var c in src.comps)
                if (c is not Transform)
                {
                    var d = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(d);
                    map[c] = d;
                }
            foreach (var t in src.transform.children) Build(t.gameObject, dt, map, false);
            return g;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines) if (match(c)) c.done = true;
        }

        // Runs a coroutine up to its next yield; a nested IEnumerator runs inside it.
        static void Step(Coroutine c)
        {
            c.stepped = frame;
            c.endOfFrame = false;
            c.waitFor = null;
            c.until = 0;
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                switch (e.Current)
                {
                    case WaitForSeconds w: c.until = Now + w.seconds; return;
                    case WaitForEndOfFrame: c.endOfFrame = true; return;
                    case Coroutine k: c.waitFor = k; return;
                    case IEnumerator n: c.stack.Push(n); continue;
                    default: return;
                }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c.stepped == frame || c.until > Now + 1e-6 || (c.waitFor != null && !c.waitFor.done))) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    // Which fields the engine's serializer would keep (public or [SerializeField]), shared by
    // Instantiate, ScriptableObject creation and JsonUtility.
    static class Serial
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new();
        static readonly HashSet<Type> stops = new() { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal static FieldInfo[] Fields(Type type) => cache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (; t != null && !stops.Contains(t); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(x => x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType))
                .ToArray();
        });

        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>
        /// Nested and multidimensional collections pass here (an array of arrays, a List of Lists,
        /// an int[,]), and so does any struct with or without [Serializable], though the engine's
        /// serializer skips all of these.
        /// </summary>
        static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? Supported(t.GetElementType())
                : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Supported(Elem(t)) : Plain(t));

        // A [Serializable] class or struct of the game's (or the stand-in's) own.
        static bool Plain(Type t) => !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
            && t.Assembly != typeof(object).Assembly && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false));

        internal static void EnsureLists(object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (f.FieldType.IsGenericType && f.GetValue(o) == null) f.SetValue(o, Activator.CreateInstance(f.FieldType));
        }

        // Copies serialized fields; references to objects in the map point at their clones.
        internal static void Copy(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), map, depth));
        }

        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map != null && map.TryGetValue(o, out var c) ? c : o;
                case string: return v;
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map, depth), i);
                    return na;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Value(x, map, depth));
                    return nl;
            }
            if (v.GetType().IsValueType || depth > 10) return v;
            var n = Activator.CreateInstance(v.GetType(), true);
            Copy(v, n, map, depth + 1);
            return n;
        }
    }
}
