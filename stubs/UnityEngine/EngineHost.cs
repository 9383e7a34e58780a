// Stand-in for the Unity engine: the host API (frames, lifecycle, coroutines, scenes, resources, input, records).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal class Timer { public MonoBehaviour owner; public string method; public double due; public int frame; public float repeat = -1; }
        internal static readonly List<Timer> invokes = new List<Timer>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool inFrame;
        static string pendingScene;
        internal static double time, realtime;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;
        internal static int frameCount;

        internal static event Action<float> TweenUpdate;
        internal static event Action OnReset;
        internal static event Action OnSceneLoad;
        public static readonly Dictionary<string, float> AnimationLengths = new Dictionary<string, float>();
        public static readonly List<string> Particles = new List<string>();
        public static readonly List<string> Sounds = new List<string>();
        public static readonly List<string> ScenesLoaded = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        public static string CurrentSceneName { get; internal set; } = "";
        static string persistent, streaming;
        public static string PersistentDataPath { get => persistent ?? (persistent = TempDir("persistent")); set => persistent = value; }
        public static string StreamingAssetsPath { get => streaming ?? (streaming = TempDir("streaming")); set => streaming = value; }
        static string tempRoot;
        static string TempDir(string n)
        {
            if (tempRoot == null) tempRoot = Path.Combine(Path.GetTempPath(), "enginehost-" + Guid.NewGuid().ToString("N"));
            var d = Path.Combine(tempRoot, n); Directory.CreateDirectory(d); return d;
        }

        // ---- lifecycle ----
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            var key = (t, name, args);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var b = t; b != null && b != typeof(MonoBehaviour) && m == null; b = b.BaseType)
                foreach (var mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
            methodCache[key] = m;
            return m;
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }
        static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        internal static object Message(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : Invoke(b, m, null);
        }
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            bool act = go.activeInHierarchy;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) b.RefreshState(act);
            foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (routine == null) { c.done = true; return c; }
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true; return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
                c.wait = y; c.waitFrame = frameCount;
                if (y is WaitForSeconds ws) c.until = time + ws.seconds;
                break;
            }
        }
        static bool Alive(Coroutine c)
        {
            if (c.done) return false;
            var o = c.owner;
            if (o.destroyed || o.go == null || o.go.destroyed || !o.go.activeInHierarchy) { c.done = true; return false; }
            return true;
        }
        static bool Ready(Coroutine c)
        {
            if (frameCount <= c.waitFrame) return false;
            try
            {
                switch (c.wait)
                {
                    case null: return true;
                    case WaitForSeconds _: return time + 1e-5 >= c.until;
                    case WaitForEndOfFrame _: return false;
                    case Coroutine co: return co.done;
                    case YieldInstruction yi: return !yi.KeepWaiting;
                    default: return true;
                }
            }
            catch (Exception ex) { LogException(ex); c.done = true; return false; }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t) { pendingDestroy.Add((o, time + t)); }
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go) { go.transform.Link(null); Kill(go); }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is Behaviour b && b.isOn) { b.isOn = false; if (b is MonoBehaviour mb) Message(mb, "OnDisable"); }
                if (c is MonoBehaviour m2 && m2.awoken) Message(m2, "OnDestroy");
                c.go?.components.RemoveAll(x => ReferenceEquals(x, c));
                if (c is MonoBehaviour m3) behaviours.RemoveAll(x => ReferenceEquals(x, m3));
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
        static void Kill(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.isOn) { b.isOn = false; if (b is MonoBehaviour mb) Message(mb, "OnDisable"); }
                if (c is MonoBehaviour m2 && m2.awoken) Message(m2, "OnDestroy");
            }
            foreach (var c in go.components) if (c is MonoBehaviour m3) behaviours.RemoveAll(x => ReferenceEquals(x, m3));
            objects.RemoveAll(x => ReferenceEquals(x, go));
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        // ---- frames ----
        public static void Step(float dt)
        {
            inFrame = true;
            try
            {
                frameCount++;
                unscaledDeltaTime = dt; deltaTime = dt * timeScale;
                time += deltaTime; realtime += dt;
                Input.BeginFrame();
                var list = behaviours.ToArray();
                foreach (var b in list)
                    if (!b.started && b.isActiveAndEnabled && b.awoken)
                    {
                        b.started = true;
                        if (Message(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                    }
                // FixedUpdate runs exactly once per Step with the frame's scaled delta, unlike
                // Unity, which runs it zero or more times per frame on its own fixed timestep.
                foreach (var b in list) if (b.started && b.isActiveAndEnabled) Message(b, "FixedUpdate");
                foreach (var b in list) if (b.started && b.isActiveAndEnabled) Message(b, "Update");
                Animator.Tick(deltaTime);
                foreach (var c in coroutines.ToArray()) if (Alive(c) && Ready(c)) Advance(c);
                coroutines.RemoveAll(c => c.done);
                try { TweenUpdate?.Invoke(deltaTime); } catch (Exception ex) { LogException(ex); }
                foreach (var b in list) if (b.started && b.isActiveAndEnabled) Message(b, "LateUpdate");
                foreach (var t in invokes.ToArray())
                    if (t.frame < frameCount && t.due <= time + 1e-5)
                    {
                        if (t.repeat > 0) t.due += t.repeat; else invokes.Remove(t);
                        if (t.owner.destroyed) { invokes.Remove(t); continue; }
                        var m = FindMethod(t.owner.GetType(), t.method, 0);
                        if (m != null) Invoke(t.owner, m, null);
                    }
                foreach (var b in list) if (b.started && b.isActiveAndEnabled) Message(b, "OnGUI");
                foreach (var p in pendingDestroy.ToArray())
                    if (p.due <= time + 1e-5) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
                if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
                foreach (var c in coroutines.ToArray())
                    if (c.wait is WaitForEndOfFrame && Alive(c) && c.waitFrame <= frameCount) Advance(c);
                coroutines.RemoveAll(c => c.done);
            }
            finally { inFrame = false; }
        }
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < n; i++) Step(1f / 60f);
        }
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float t = 0;
            while (!done())
            {
                if (t >= maxSeconds - 1e-6f) return false;
                Step(1f / 60f); t += 1f / 60f;
            }
            return true;
        }

        // ---- scenes ----
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        /// <summary>
        /// Outside a Step the scene is swapped at once, unlike Unity's LoadScene, which completes
        /// in the next frame; inside a Step the load waits until after that Step's destroy queue.
        /// </summary>
        internal static void LoadScene(string name) { if (inFrame) pendingScene = name; else LoadSceneNow(name); }
        static void LoadSceneNow(string name)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.dontDestroy && !go.isAsset) DestroyNow(go);
            OnSceneLoad?.Invoke();
            ScenesLoaded.Add(name);
            CurrentSceneName = name;
            Action b;
            // A name with no registered builder still unloads the current scene and loads an empty
            // one with only a plain log, unlike Unity, which logs an error and keeps the current
            // scene.
            if (scenes.TryGetValue(name, out b)) b?.Invoke();
            else Debug.Log("Scene '" + name + "' is not registered: loaded an empty scene.");
        }

        // ---- resources ----
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject go) go.isAsset = true;
            else if (asset is Component c && c.go != null) c.go.transform.root.gameObject.isAsset = true;
        }

        // ---- records, prefs, random ----
        public static void ReloadPrefs() => PlayerPrefs.Drop();
        public static void Seed(int seed) => Random.InitState(seed);

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            scenes.Clear(); resources.Clear(); pendingScene = null; CurrentSceneName = "";
            PlayerPrefs.DeleteAllAndFile();
            Sounds.Clear(); Particles.Clear(); ScenesLoaded.Clear(); Logs.Clear(); AnimationLengths.Clear();
            Input.ResetAll();
            time = realtime = 0; deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; inFrame = false;
            Camera.mainCam = null; EventSystem.cur = null; AudioListener.volume = 1f; Application.targetFrameRate = -1;
            Animator.all.Clear(); pointer = null; hostTarget = null; Random.InitState(12345);
            OnReset?.Invoke();
        }

        // ---- input ----
        public static void SetMouse(Vector3 screenPos, bool pressed, int touches = 1) { Input.nextPos = screenPos; Input.nextPressed = pressed; Input.touches = touches; }
        public static void SetKey(KeyCode k, bool down) { if (down) Input.held.Add(k); else Input.held.Remove(k); }

        static PointerEventData pointer;
        internal static GameObject hostTarget;
        static Vector2 ScreenOf(GameObject target, Vector2? pos) => pos ?? (Vector2)Camera.main.WorldToScreenPoint(target.transform.position);
        static GameObject Send<T>(GameObject target, Action<T, PointerEventData> f) where T : class
        {
            for (var t = target?.transform; t != null; t = t.parentT)
            {
                if (!t.gameObject.activeInHierarchy) return null;
                var hs = new List<T>();
                foreach (var c in t.gameObject.components) if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) hs.Add(h);
                if (hs.Count == 0) continue;
                foreach (var h in hs) { try { f(h, pointer); } catch (Exception ex) { LogException(ex); } }
                return t.gameObject;
            }
            return null;
        }
        static void Press(Vector2 p) { Input.pos = p; Input.nextPos = p; Input.nextPressed = true; }
        public static void PointerDown(GameObject target, Vector2? screenPos = null)
        {
            var p = ScreenOf(target, screenPos);
            pointer = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
            hostTarget = target; Press(p);
            var h = Send<IPointerDownHandler>(target, (x, d) => x.OnPointerDown(d));
            pointer.pointerPress = h ?? FindHandler<IPointerClickHandler>(target) ?? target;
        }
        static GameObject FindHandler<T>(GameObject target)
        {
            for (var t = target?.transform; t != null; t = t.parentT) if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            return null;
        }
        public static void PointerUp(GameObject target, Vector2? screenPos = null) { Up(target, screenPos); pointer = null; hostTarget = null; }
        static void Up(GameObject target, Vector2? screenPos)
        {
            var p = ScreenOf(target, screenPos);
            if (pointer == null) pointer = new PointerEventData(EventSystem.current) { pressPosition = p, pointerPress = target };
            pointer.position = p; Input.pos = p; Input.nextPos = p; Input.nextPressed = false;
            Send<IPointerUpHandler>(target, (x, d) => x.OnPointerUp(d));
        }
        public static void Click(GameObject target, Vector2? screenPos = null)
        {
            PointerDown(target, screenPos);
            Up(target, screenPos);
            Send<IPointerClickHandler>(target, (x, d) => x.OnPointerClick(d));
            pointer = null; hostTarget = null;
        }
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5, float seconds = 0f)
        {
            PointerDown(target, from);
            pointer.dragging = true;
            // Begin-drag is sent right after the press, before any movement, unlike Unity's input
            // module, which waits until the pointer has moved past the event system's drag
            // threshold.
            pointer.pointerDrag = Send<IBeginDragHandler>(target, (x, d) => x.OnBeginDrag(d)) ?? FindHandler<IDragHandler>(target);
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector2.Lerp(from, to, i / (float)Math.Max(1, steps));
                if (seconds > 0f) Run(seconds / Math.Max(1, steps));
                pointer.delta = p - pointer.position; pointer.position = p; Press(p);
                Send<IDragHandler>(target, (x, d) => x.OnDrag(d));
            }
            Send<IEndDragHandler>(target, (x, d) => x.OnEndDrag(d));
            Up(target, to);
            pointer.dragging = false;
            pointer = null; hostTarget = null;
        }
    }
}
