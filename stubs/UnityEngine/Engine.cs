// Stand-in for the Unity player loop: it runs the scripts' messages by name (Awake, OnEnable,
// Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, Destroy,
// Instantiate (copying a prefab's object tree and re-pointing its references), and loads the
// scenes and prefabs that host/ registers. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int resumeFrame;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>The player loop that host/ drives: scenes, prefabs, frames.</summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> builtRoots = new List<GameObject>();
        static int deferDepth;
        static float fixedTime;

        internal static bool BuildingAsset;
        public static string CurrentScene { get; private set; } = string.Empty;
        /// <summary>Exceptions thrown by scripts; the loop logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static IEnumerable<GameObject> SceneObjects => objects.ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabBuilders[path] = build;

        /// <summary>Forgets every object, scene and prefab, as a fresh start of the app would.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            foreach (GameObject go in prefabs.Values) go.destroyed = true;
            objects.Clear(); scenes.Clear(); prefabBuilders.Clear(); prefabs.Clear(); coroutines.Clear();
            invokes.Clear(); pendingDestroys.Clear(); loads.Clear(); builtRoots.Clear(); Exceptions.Clear();
            deferDepth = 0; fixedTime = 0; BuildingAsset = false; CurrentScene = string.Empty;
            Time.Reset(); Input.Reset(); Physics.Reset(); PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            objects.Add(go);
            if (deferDepth > 0) builtRoots.Add(go);
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p) && p != null) return p;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { p = build(); } finally { BuildingAsset = was; }
            p.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = p;
            return p;
        }

        /// <summary>Builds objects as a scene file would hold them: no Awake until all are wired.</summary>
        public static void Build(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0)
            {
                GameObject[] roots = builtRoots.FindAll(g => g.transform.parent == null).ToArray();
                builtRoots.Clear();
                foreach (GameObject g in roots) Sync(g);
            }
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("scene not registered: " + name);
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            CurrentScene = name;
            Build(build);
        }

        internal static AsyncOperation LoadSceneAsync(string name, bool immediateProgress)
        {
            AsyncOperation op = new AsyncOperation { scene = name, progress = immediateProgress ? 0.9f : 0f };
            loads.Add(op);
            return op;
        }

        // ---------- activation ----------

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0 || c.gameObject.isAsset) return;
            if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Sync(c.gameObject, false);
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (deferDepth > 0 || go.isAsset) return;
            Sync(go);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (deferDepth > 0 || !(b is MonoBehaviour mb) || !b.gameObject.wasActive) return;
            if (b.enabledFlag && !mb.onEnableCalled) Sync(b.gameObject, false);
            else if (!b.enabledFlag && mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
        }

        static void Sync(GameObject go, bool recurse = true)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy)
            {
                go.wasActive = true;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
                    if (go.activeInHierarchy && mb.enabledFlag && !mb.onEnableCalled && !mb.destroyed)
                    {
                        mb.onEnableCalled = true;
                        Call(mb, "OnEnable", null);
                    }
                }
            }
            else if (go.wasActive)
            {
                go.wasActive = false;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
                    StopAllCoroutines(mb);
                }
            }
            if (recurse)
                foreach (Transform child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        // ---------- messages ----------

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static bool HasMethod(MonoBehaviour mb, string name) => FindMethod(mb.GetType(), name) != null;

        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] parameters = m.GetParameters();
            if (parameters.Length == 1 && arg != null && !parameters[0].ParameterType.IsInstanceOfType(arg))
            {
                Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + " with a " + arg.GetType().Name);
                return null;
            }
            object[] args = parameters.Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(mb, args);
                if (name == "Start" && result is IEnumerator e) StartCoroutine(mb, e);
                return result;
            }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && FindMethod(mb.GetType(), name) != null) { any = true; Call(mb, name, value); }
            return any;
        }

        // ---------- coroutines and invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) co.waitUntil = Time.realtimeSinceStartup + wr.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= co.waitUntil;
                // Here WaitForEndOfFrame resumes after LateUpdate and the coroutines' normal pass,
                // with no rendering in between; Unity resumes it only after the frame has been
                // rendered.
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate lands here like any other yielded value, so it resumes on the
                // next frame's pass after Update; Unity resumes it right after the next fixed step
                // instead.
                default: return Time.frameCount >= co.resumeFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                bool ready = endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co);
                if (ready) { co.wait = null; Advance(co); }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine routine) { if (routine != null) routine.done = true; }
        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines) if (co.owner == mb && co.stack.Contains(routine)) co.done = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) => invokes.Add((mb, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Exists(i => ReferenceEquals(i.mb, mb) && i.method == method);

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time < inv.due || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.repeat >= 0) invokes.Add((inv.mb, inv.method, inv.due + Math.Max(inv.repeat, 0.001f), inv.repeat));
                Call(inv.mb, inv.method, null);
            }
        }

        // ---------- destroy ----------

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                    Forget(mb);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children.ToArray()) Collect(t.gameObject, into);
        }

        // ---------- queries ----------

        internal static List<Object> FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                GameObject go = objects[i];
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static GameObject FindGameObject(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match && (!path.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        // ---------- instantiate ----------

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
            // comes back as the same object here, while Unity's Instantiate returns a new copy of
            // it.
            if (!(original is GameObject) && !(original is Component)) return original;
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            deferDepth++;
            try
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { deferDepth--; }
            builtRoots.Remove(copy);
            foreach (Object o in map.Values) if (o is GameObject g) builtRoots.Remove(g);
            if (deferDepth == 0) Sync(copy);
            else builtRoots.Add(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.activeSelfFlag = src.activeSelfFlag;
            dst.dontDestroyOnLoad = false;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObject = dst;
                dst.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static readonly Assembly stubAssembly = typeof(Engine).Assembly;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == stubAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    // Public and [SerializeField] fields are copied whatever their type; Unity
                    // copies only the fields its serializer supports, so a Dictionary field keeps
                    // the clone's own initial value in Unity but carries the original's reference
                    // here.
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
            if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList list when v.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) nl.Add(CopyValue(e, map));
                    return nl;
                case ICopiedWithPrefab c: return c.CopyFor(map);
                // Any other reference, such as an instance of a plain [Serializable] class, is
                // shared by the original and the clone here, so a change made through one shows
                // through the other; Unity's Instantiate gives the clone its own copy of such an
                // object.
                default: return v;
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.onEnableCalled) Call(mb, "OnApplicationPause", paused);
        }

        // ---------- the frame ----------

        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime, objects);
                Time.inFixedStep = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onEnableCalled && !mb.started && !mb.destroyed && go.activeInHierarchy)
                    {
                        mb.started = true;
                        Call(mb, "Start", null);
                    }
            }
            Each("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (c is Animator a && a.enabled) a.Advance(Time.deltaTime);
            Each("LateUpdate");
            RunCoroutines(true);
            foreach (var d in pendingDestroys.ToArray())
                if (Time.time >= d.due) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
            foreach (AsyncOperation op in loads.ToArray())
            {
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                loads.Remove(op);
                LoadScene(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
            Input.EndFrame();
        }

        static void Each(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onEnableCalled && mb.started && !mb.destroyed && go.activeInHierarchy
                        && FindMethod(mb.GetType(), message) != null)
                        Call(mb, message, null);
            }
        }
    }

    /// <summary>An engine value that Instantiate copies with its references re-pointed.</summary>
    internal interface ICopiedWithPrefab
    {
        object CopyFor(Dictionary<Object, Object> map);
    }
}
