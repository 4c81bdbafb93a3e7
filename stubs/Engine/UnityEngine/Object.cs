// Stand-in for the engine (UnityEngine): object model (Object, GameObject, components, transforms,
// coroutine handles). The lifecycle and frame loop live in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => name;
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        // A destroyed object compares equal to null, as in the engine.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static void Destroy(Object obj, float t = 0) => EngineHost.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineHost.Clone(original, parent);
        public static GameObject Instantiate(GameObject original, Transform parent) => EngineHost.Clone(original, parent);

        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject)?.transform ?? (target as Component)?.transform;
            while (t?.parentT is not null) t = t.parentT;
            if (t is not null) t.gameObject.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool activeSelfFlag = true, keep;
        readonly RectTransform rt;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every new object gets a RectTransform here, so the UI members are always there,
            // while Unity gives a plain Transform unless a RectTransform is added.
            Attach(rt = new RectTransform());
            EngineHost.roots.Add(rt);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            EngineHost.all.Add(c);
        }

        public Transform transform => rt;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroyed && (rt.parentT is null || rt.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)EngineHost.AddComponent(this, typeof(T));
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Depth first, self included; inactive objects (and their children) are skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeSelfFlag) return;
            list.AddRange(comps.OfType<T>());
            foreach (var c in rt.children) c.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // The walk checks every ancestor whatever its active state, while Unity's
            // GetComponentInParent skips inactive GameObjects unless includeInactive is passed.
            for (var t = rt as Transform; t is not null; t = t.parentT)
                if (t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started, on = true;
        internal long readyFrame;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get => on;
            set { if (on != value) { on = value; EngineHost.EnabledChanged(this); } }
        }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(c => c.owner == this && c.root == routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// worldPositionStays is ignored, so local position and scale are kept as they are, whereas
        /// Unity by default changes them so that the world position stays the same.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true) => EngineHost.Reparent(this, parent);

        List<Transform> Siblings => parentT?.children ?? EngineHost.roots;
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Enumerates a snapshot, so children can be destroyed or moved while iterating.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// The rect always starts at the origin and takes its size from sizeDelta alone, while
        /// Unity offsets it by the pivot and widens it by the anchors, so a centred 100 by 50 rect
        /// there reports x -50 and y -25.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done, endOfFrame;
        internal double until;
        internal Coroutine waitFor;
        internal long stepped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
