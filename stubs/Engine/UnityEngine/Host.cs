// Stand-in for the Unity engine's player loop and globals (UnityEngine): Host (the host's side, not Unity API), Time, Input, Screen, Application, Debug, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // The frame loop the host drives; everything runs on the caller's thread.
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly ReadOnlyCollection<GameObject> s_rootsView = roots.AsReadOnly();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // scene, creation order
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool quitRequested;

        public static IReadOnlyList<GameObject> Roots => s_rootsView;
        public static bool Running { get; private set; } = true;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            foreach (var mb in behaviours.ToArray()) if (mb.started && Live(mb)) Send(mb, "Update");
            // Coroutines started this frame have already run to their first yield.
            foreach (var co in routines.ToArray())
                if (!co.done && co.frame < Time.frameCount)
                    if (Object.Dead(co.owner) || !co.owner.go.activeInHierarchy) co.done = true; else Advance(co);
            routines.RemoveAll(c => c.done);
            FlushDestroys();
            if (quitRequested)
            {
                foreach (var mb in behaviours.ToArray()) if (!mb.destroyed) Send(mb, "OnApplicationQuit");
                ClearScene();
                quitRequested = false;
                Running = false;
            }
        }

        // For tests: empties the scene (OnDisable/OnDestroy, no OnApplicationQuit) and the globals.
        public static void Reset()
        {
            ClearScene();
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Reset();
            quitRequested = false;
            Running = true;
            Resources.Clear();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

        static void ClearScene()
        {
            for (int i = 0; i < 10 && roots.Count > 0; i++) foreach (var g in roots.ToArray()) DestroyNow(g);
            pending.Clear();
            routines.Clear();
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Calls a message (private ones and base classes' too); exceptions are logged.
        internal static object Send(Component c, string msg)
        {
            if (!(c is MonoBehaviour)) return null;
            Type t = c.GetType();
            if (!messages.TryGetValue((t, msg), out var m))
            {
                for (var k = t; m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                    m = k.GetMethod(msg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(t, msg)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static Component NewComponent(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (g.inScene && c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            Send(c, "Awake");
            if (c is MonoBehaviour mb) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.enabled && mb.awoken && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
        }
        static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.go.inScene && mb.awoken && mb.go.activeInHierarchy)
                if (mb.enabled) Enable(mb); else Disable(mb);
        }

        // After SetActive or SetParent: Awake all, then OnEnable all; or OnDisable and stop coroutines.
        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (!g.inScene || was == now) return;
            var list = new List<Component>();
            CollectActive(g, list);
            if (now)
            {
                foreach (var c in list) if (!c.awoken && !c.destroyed) { c.awoken = true; Send(c, "Awake"); }
                foreach (var c in list) if (c is MonoBehaviour mb) Enable(mb);
            }
            else foreach (var c in list) if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb); }
        }
        static void CollectActive(GameObject g, List<Component> list)
        {
            list.AddRange(g.comps);
            foreach (var ch in g.transform.children) if (ch.go.m_active) CollectActive(ch.go, list);
        }
        static void CollectAll(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var ch in g.transform.children) CollectAll(ch.go, list);
        }

        internal static List<Object> FindAll(Type type)
        {
            var found = new List<Object>();
            var all = new List<GameObject>();
            foreach (var r in roots) CollectAll(r, all);
            foreach (var g in all)
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (Object.Dead(mb) || !mb.go.inScene || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (Object.Dead(mb) ? "null" : mb.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine, frame = Time.frameCount };
            routines.Add(co);
            Advance(co);
            return co;
        }
        // Whatever is yielded waits one frame.
        static void Advance(Coroutine co)
        {
            // Any yielded value, null or a wait object alike, resumes the routine on the next Step
            // after Update, unlike Unity, where a yielded WaitForSeconds holds it until that much
            // time has passed.
            try { if (!co.routine.MoveNext()) co.done = true; }
            catch (Exception e) { co.done = true; Debug.LogException(e); }
        }
        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var co in routines) if (co.owner == mb) co.done = true; }

        internal static void QueueDestroy(Object o) { if (!Object.Dead(o)) pending.Add(o); }
        static void FlushDestroys()
        {
            while (pending.Count > 0)
            {
                var now = pending.ToArray();
                pending.Clear();
                foreach (var o in now) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                CollectAll(g, all);
                if (g.inScene)
                {
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb); }
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                }
                g.transform.Detach();
                foreach (var x in all) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not allowed.");
            else if (o is Component c)
            {
                if (c.go.inScene && c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // Instantiate: the whole hierarchy with its components; references inside it are remapped.
        internal static Object Clone(Object original, bool pose, Vector3 pos, Quaternion rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
            GameObject src = original as GameObject ?? (original as Component)?.go;
            // Only a Material, a GameObject or a Component can be cloned here, and any other
            // Object type throws, while Unity's Instantiate also copies other Object kinds such as
            // a ScriptableObject.
            if (src == null) throw new NotSupportedException("Instantiate: " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject g = CloneTree(src, map, pairs);
            g.name = src.name + "(Clone)";
            foreach (var c in pairs) CopyFields(c, (Component)map[c], map);
            roots.Add(g);
            if (pose) { g.transform.position = pos; g.transform.rotation = rot; }
            ActiveChanged(g, false);
            return map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var g = new GameObject(src.name, false) { inScene = true, m_active = src.m_active, tag = src.tag };
            Transform s = src.transform, t = g.transform;
            t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
            map[src] = g; map[s] = t;
            foreach (var c in src.comps)
                if (!(c is Transform)) { map[c] = NewComponent(g, c.GetType()); pairs.Add(c); }
            foreach (var ch in s.children)
            {
                var cg = CloneTree(ch.go, map, pairs);
                cg.transform.m_parent = t;
                t.children.Add(cg.transform);
            }
            return g;
        }
        // Engine fields, and the script fields the engine would serialize (public or [SerializeField],
        // not readonly, not [NonSerialized], not delegates); others keep their initial values.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (Type t = s.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly != typeof(Object).Assembly && (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    f.SetValue(d, MapValue(f.GetValue(s), map, true));
                }
        }
        static object MapValue(object v, Dictionary<Object, Object> map, bool deep)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (!deep) return v;
            if (v is Array a && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(MapValue(n.GetValue(i), map, false), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(MapValue(e, map, false));
                return n;
            }
            // Any other reference value, such as an instance of a [Serializable] class or a
            // Dictionary, is shared by original and clone, and so are such elements inside a
            // copied array or List. Unity's serializer instead gives the clone its own copy of
            // serializable classes and leaves unserializable types at their initial values.
            return v;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, RightControl, LeftControl, Mouse0 = 323
    }

    // Set by the host; a state stays until the host changes it.
    public static class Input
    {
        static readonly HashSet<int> s_keys = new HashSet<int>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => s_keys.Contains((int)key);
        public static void SetKey(KeyCode key, bool down) { if (down) s_keys.Add((int)key); else s_keys.Remove((int)key); }
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        /// <summary>
        /// An axis the host never set reads as 0, unlike Unity, which throws an ArgumentException
        /// for an axis name not defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        internal static void Reset() { s_keys.Clear(); s_axes.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays at 1920 by 1080 until the host sets it, while Unity's read-only width and
        /// height report the real window or screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed folder under the user's profile that the host may replace, while Unity's
        /// persistentDataPath is read-only and chosen per platform and product.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Visualizer");
        public static bool isPlaying => Host.Running;
        // Takes effect at the end of the current (or next) Host.Step.
        public static void Quit() => Host.quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // Prefabs come from Resources/<path>.txt under the program folder; other assets are blank placeholders.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static void Clear() => s_cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string key = type.FullName + "|" + path;
            if (s_cache.TryGetValue(key, out var o) && o != null) return o;
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            // A prefab file's root takes the file's name; placeholders (missing art) take the whole path.
            if (type == typeof(GameObject) || type == typeof(Object)) o = LoadPrefab(path, leaf);
            else if (type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(1, 1) { name = path };
            else if (type == typeof(Material)) o = new Material(path);
            else return null;
            return s_cache[key] = o;
        }

        // One line per part: "<path under the root or .>: Comp1, Comp2".
        static GameObject LoadPrefab(string path, string leaf)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // When the file is missing, this returns an empty GameObject, and a Texture2D or
            // Material request above gets a blank one. Unity's Resources.Load gives null for an
            // asset that does not exist.
            var root = new GameObject(File.Exists(file) ? leaf : path, false);
            if (!File.Exists(file)) return root;
            foreach (var raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (line.Length == 0 || line[0] == '#' || colon < 0) continue;
                string part = line.Substring(0, colon).Trim();
                Transform t = root.transform;
                if (part != "." && part != "")
                    foreach (var s in part.Split('/'))
                    {
                        Transform n = t.Find(s);
                        if (n == null) { n = new GameObject(s, false).transform; n.SetParent(t, false); }
                        t = n;
                    }
                foreach (var item in line.Substring(colon + 1).Split(','))
                {
                    string name = item.Trim();
                    if (name.Length == 0) continue;
                    Type ct = FindComponentType(name);
                    if (ct == null) Debug.LogWarning("Resources: unknown component " + name + " in " + path);
                    else if (!t.gameObject.comps.Exists(c => c.GetType() == ct)) t.gameObject.AddComponent(ct);
                }
            }
            Material shared = null;
            foreach (var r in root.GetComponentsInChildren<MeshRenderer>(true))
                if (r.sharedMaterial == null) r.sharedMaterial = shared ?? (shared = new Material("Default-Material"));
            return root;
        }

        static Type FindComponentType(string name)
        {
            if (s_types.TryGetValue(name, out var found)) return found;
            string engine = typeof(Object).Assembly.GetName().Name;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != typeof(Object).Assembly && !Array.Exists(a.GetReferencedAssemblies(), r => r.Name == engine)) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
                        return s_types[name] = t;
            }
            return null;
        }
    }
}
