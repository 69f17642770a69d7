// Stand-in for the Unity player loop: frames, lifecycle messages by reflection, scene loads, and the host API
// that the Player and the tests drive.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly ConcurrentQueue<Action> posts = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string name, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        static List<GameObject> deferred;
        static bool inFrame;
        static int pendingLoad = -1;
        static double fixedAcc;
        static string dataPath = Path.Combine(AppContext.BaseDirectory, "data");
        internal static int frame, generation, pending, scene = -1;
        internal static double now;

        public static string DataPath { get => dataPath; set { dataPath = value; PlayerPrefs.cache = null; } }
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static IEnumerable<GameObject> SceneRoots => objects.Where(g => g.transform.parent == null && !g.prefabRoot).ToList();
        public static int PendingRequests => pending;
        public static event Action<string, string> Printed;

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        public static void MarkPrefab(GameObject go)
        {
            go.transform.Detach();
            go.prefabRoot = true;
        }

        public static void Post(Action action) => posts.Enqueue(action);

        public static void Print(string kind, string message)
        {
            Console.Out.WriteLine("[" + kind + "] " + message);
            Printed?.Invoke(kind, message);
        }

        public static void Click(GameObject go)
        {
            EventSystem.current.currentSelectedGameObject = go;
            Input.mouseUp = true;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            foreach (var h in go.GetComponents<IPointerClickHandler>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) Guard(() => h.OnPointerClick(data));
        }

        public static void RunFrame(float deltaTime)
        {
            inFrame = true;
            frame++;
            now += deltaTime;
            Time.time = (float)now;
            Time.deltaTime = deltaTime;
            for (int n = posts.Count; n > 0 && posts.TryDequeue(out var a); n--) Guard(a);
            RunStarts();
            // Every fixed step the frame covers runs, with no Time.maximumDeltaTime cap as in
            // Unity: deltaTime 0.1 with a fixedDeltaTime of 0.02 gives five FixedUpdate calls, and
            // the 1e-6 slack lets a step that float rounding leaves a hair short still run.
            for (fixedAcc += deltaTime; fixedAcc >= Time.fixedDeltaTime - 1e-6; fixedAcc -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
            }
            Time.deltaTime = deltaTime;
            RunStarts();
            Each("Update");
            StepCoroutines(false);
            foreach (var i in invokes.Where(i => i.due <= now + 1e-9).OrderBy(i => i.due).ToList())
            {
                if (invokes.Remove(i) && !Call(i.mb, i.name))
                    Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
            }
            StepCoroutines(true);
            FlushLoad();
            inFrame = false;
            Input.mouseUp = false;
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) Destroy(g);
            objects.Clear(); behaviours.Clear(); starts.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); posts.Clear();
            generation++;
            pending = 0; frame = 0; now = 0; fixedAcc = 0; scene = -1; pendingLoad = -1; deferred = null;
            Time.time = Time.deltaTime = 0;
            Input.mouseUp = false;
            PlayerPrefs.cache = null;
            Resources.cache.Clear();
            EventSystem.current = null;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Print("exception", e.ToString()); }
        }

        internal static MethodInfo Method(Type t, string name)
        {
            if (!methods.TryGetValue((t, name), out var m))
            {
                for (var x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                    m = x.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(t, name)] = m;
            }
            return m;
        }

        static bool Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            // Methods are found by name with no parameters and their return value is dropped, so
            // the body of an IEnumerator Start, being an iterator, never runs, where Unity would
            // start it as a coroutine.
            if (m != null) Guard(() => m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null));
            return m != null;
        }

        static void Each(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledState) Call(mb, name);
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                var list = starts.ToArray();
                starts.Clear();
                foreach (var mb in list)
                    if (!mb.started && mb.enabledState) { mb.started = true; Call(mb, "Start"); }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c.frame == frame || c.until > now + 1e-9 || (c.wait != null && !c.wait.done))) continue;
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Lifecycle: activation (Awake once, OnEnable) is deferred while a scene builds.
        internal static void Activate(GameObject go)
        {
            if (deferred != null) deferred.Add(go);
            else ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Enable(mb);
            }
            foreach (var t in go.transform.children.ToArray())
                if (go.activeInHierarchy && t.gameObject.activeInHierarchy) ActivateTree(t.gameObject);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (deferred != null) { deferred.Add(mb.gameObject); return; }
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
                if (!mb.started) starts.Add(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledState) return;
            mb.enabledState = false;
            Call(mb, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb) { StopCoroutines(mb); Disable(mb); }
            foreach (var t in go.transform.children.ToArray()) Deactivate(t.gameObject);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines) if (c.owner == mb) c.done = true;
        }

        internal static void Destroy(GameObject go)
        {
            // The object, its components and its children are torn down at once, whereas Unity's
            // Object.Destroy waits until the end of the current frame.
            if (go.destroyed) return;
            go.transform.Detach();
            Kill(go);
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.comps.ToArray()) DestroyComponent(c);
            foreach (var t in go.transform.children.ToArray()) Kill(t.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.mb == mb);
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.comps.Remove(c);
        }

        // A load asked for during a frame (or during another load) happens at the end of it.
        internal static void RequestLoad(int index)
        {
            pendingLoad = index;
            if (!inFrame) FlushLoad();
        }

        static void FlushLoad()
        {
            bool was = inFrame;
            inFrame = true;
            try
            {
                while (pendingLoad >= 0)
                {
                    int s = pendingLoad;
                    pendingLoad = -1;
                    Load(s);
                }
            }
            finally { inFrame = was; }
        }

        static void Load(int index)
        {
            if (!scenes.TryGetValue(index, out var build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered.");
                return;
            }
            RunStarts();
            foreach (var g in SceneRoots.Where(g => !g.ddol)) Destroy(g);
            scene = index;
            var built = deferred = new List<GameObject>();
            try { build(); }
            finally { deferred = null; }
            foreach (var g in built)
                if (!g.destroyed && g.activeInHierarchy) ActivateTree(g.transform.root.gameObject);
            Guard(() => SceneManager.Loaded(index));
        }
    }
}
