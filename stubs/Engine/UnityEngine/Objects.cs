// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_lastId;
        readonly int m_id = ++s_lastId;
        internal bool destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;

        internal static bool Dead(Object o) => (object)o == null || o.destroyed;
        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Host.QueueDestroy(obj);
        /// <summary>
        /// An empty body: nothing is marked, unlike Unity, where the object marked here is kept
        /// when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, true, position, rotation);

        public static Object FindFirstObjectByType(Type type) { var l = Host.FindAll(type); return l.Count > 0 ? l[0] : null; }
        public static T FindFirstObjectByType<T>() where T : Object => (T)FindFirstObjectByType(typeof(T));
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var l = Host.FindAll(typeof(T));
            if (sortMode == FindObjectsSortMode.InstanceID) l.Sort((a, b) => a.m_id.CompareTo(b.m_id));
            return l.ConvertAll(o => (T)o).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool inScene, m_active = true;
        /// <summary>
        /// A plain field, so any string is kept, unlike Unity, where setting a tag that is not
        /// defined in the project's tag list throws.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            inScene = scene;
            transform = new Transform { go = this, awoken = scene };
            comps.Add(transform);
            if (scene) Host.roots.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.m_parent == null || transform.m_parent.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (value == m_active) return;
            bool was = activeInHierarchy;
            m_active = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (q != null && GetComponent(q) == null) AddComponent(q);
            Component c = Host.NewComponent(this, type);
            if (inScene && activeInHierarchy) Host.Wake(c);
            return c;
        }

        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T x) l.Add(x); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Gather(this, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Gather(this, includeInactive, l, false); return l.ToArray(); }

        // Depth first, the object itself first; inactive subtrees skipped unless asked for.
        static void Gather<T>(GameObject g, bool inactive, List<T> l, bool first)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T x) { l.Add(x); if (first) return; }
            foreach (var ch in g.transform.children) { Gather(ch.go, inactive, l, first); if (first && l.Count > 0) return; }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        Vector3 m_pos, m_scale = Vector3.one;
        Quaternion m_rot = Quaternion.identity;
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform() { }

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }
        public Quaternion localRotation { get => m_rot; set => m_rot = value; }
        public Vector3 localScale { get => m_scale; set => m_scale = value; }
        public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
            set => m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_pos + m_rot * Vector3.Scale(m_scale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_rot) * (p - m_pos);
            return new Vector3(Div(v.x, m_scale.x), Div(v.y, m_scale.y), Div(v.z, m_scale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // Local space, like Rotate(x, y, z, Space.Self).
        public void Rotate(float xAngle, float yAngle, float zAngle) => m_rot = m_rot * Quaternion.Euler(xAngle, yAngle, zAngle);
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (var a = p; a != null; a = a.m_parent)
                if (a == this) { Debug.LogError("SetParent: " + name + " can't go under its own child"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            Detach();
            m_parent = p;
            if (p != null) p.children.Add(this); else if (go.inScene) Host.roots.Add(go);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Host.ActiveChanged(go, was);
        }
        internal void Detach()
        {
            if (m_parent != null) m_parent.children.Remove(this); else Host.roots.Remove(go);
            m_parent = null;
        }

        // Path of child names, e.g. "A/B"; inactive children are found too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var s in path.Split('/'))
            {
                Transform n = null;
                foreach (var c in t.children) if (c.go.name == s) { n = c; break; }
                if (n == null) return null;
                t = n;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Host.EnabledChanged(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started, onEnabled;
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Host.StopCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal bool done;
        internal Coroutine() { }
    }
}
