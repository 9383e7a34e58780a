// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Input, Screen, Camera, Resources, scenes and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => EngineHost.deltaTime;
        public static float unscaledDeltaTime => EngineHost.unscaledDeltaTime;
        public static float time => (float)EngineHost.time;
        public static float unscaledTime => (float)EngineHost.realtime;
        public static float realtimeSinceStartup => (float)EngineHost.realtime;
        public static int frameCount => EngineHost.frameCount;
        public static float timeScale { get => EngineHost.timeScale; set => EngineHost.timeScale = value; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        static void Write(string s) { Console.WriteLine(s); EngineHost.Logs.Add(s); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        /// <summary>
        /// Context objects are ignored, and the Warning: and Error: prefixes become part of the
        /// logged text here; Unity keeps the message as given and records its level apart.
        /// </summary>
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => LogError(e.ToString());
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float d = 0) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        /// <summary>
        /// Platform, isEditor and isMobilePlatform are fixed values here whatever the host, and
        /// Quit and OpenURL below only write a log line, where Unity closes the player or opens the
        /// link.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath;
        public static string dataPath => Path.GetDirectoryName(EngineHost.StreamingAssetsPath);
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Debug.Log("Application.Quit");
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "playerprefs.txt");
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { b.Append(s[i]); continue; }
                char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var f = line.Split('\t'); if (f.Length != 3) continue;
                        string k = Unesc(f[1]), v = Unesc(f[2]);
                        prefs[k] = f[0] == "i" ? int.Parse(v) : f[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                return prefs;
            }
        }
        static T Get<T>(string k, T d) { object v; return P.TryGetValue(k, out v) && v is T t ? t : d; }
        /// <summary>
        /// Every set here rewrites the whole file at once; Unity holds changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string k, object v) { P[k] = v; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteKey(string key) { P.Remove(key); Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in P)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(v)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, sb.ToString());
        }
        internal static void Drop() { prefs = null; }
        internal static void DeleteAllAndFile() { prefs = null; if (File.Exists(FilePath)) File.Delete(FilePath); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Vector3 pos, nextPos;
        internal static bool pressed, prevPressed, nextPressed;
        internal static int touches = 1;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldFrame = new HashSet<KeyCode>(), prevHeld = new HashSet<KeyCode>();
        internal static void BeginFrame()
        {
            prevPressed = pressed; pressed = nextPressed; pos = nextPos;
            prevHeld = heldFrame; heldFrame = new HashSet<KeyCode>(held);
        }
        internal static void ResetAll()
        {
            pos = nextPos = Vector3.zero; pressed = prevPressed = nextPressed = false; touches = 1;
            held.Clear(); heldFrame.Clear(); prevHeld.Clear(); multiTouchEnabled = true;
        }
        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read as up here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed && !prevPressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && !pressed && prevPressed;
        public static int touchCount => pressed ? touches : 0;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKey(KeyCode k) => heldFrame.Contains(k);
        public static bool GetKeyDown(KeyCode k) => heldFrame.Contains(k) && !prevHeld.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !heldFrame.Contains(k) && prevHeld.Contains(k);
        public static bool anyKeyDown { get { if (GetMouseButtonDown(0)) return true; foreach (var k in heldFrame) if (!prevHeld.Contains(k)) return true; return false; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 768 by 1024 at 160 dpi here, unlike Unity, which reports the real
        /// display.
        /// </summary>
        public static int width => 768;
        public static int height => 1024;
        public static float dpi => 160f;
    }

    public sealed class Camera : Behaviour
    {
        internal static Camera mainCam;
        /// <summary>
        /// New cameras start orthographic with size 5.12 here, while a Unity camera starts
        /// perspective with size 5.
        /// </summary>
        [SerializeField] bool m_Ortho = true;
        [SerializeField] float m_Size = 5.12f;
        public bool orthographic { get => m_Ortho; set => m_Ortho = value; }
        public float orthographicSize { get => m_Size; set => m_Size = value; }
        public static Camera main
        {
            get
            {
                if (mainCam) return mainCam;
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera")) { var c = go.GetComponent<Camera>(); if (c && c.enabled) return mainCam = c; }
                // With no enabled camera tagged MainCamera, a kept-alive camera is made at z -10
                // here; Unity returns null.
                var g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.position = new Vector3(0, 0, -10);
                g.dontDestroy = true;
                return mainCam = g.AddComponent<Camera>();
            }
        }
        float Ppu => Screen.height / (2f * m_Size);
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            // Only an orthographic view is modeled: rotation and the orthographic flag are ignored
            // and z passes through unchanged, while Unity reads z as distance from the camera.
            return new Vector3(c.x + (p.x - Screen.width / 2f) / Ppu, c.y + (p.y - Screen.height / 2f) / Ppu, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) * Ppu + Screen.width / 2f, (p.y - c.y) * Ppu + Screen.height / 2f, p.z);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type t)
        {
            Object a;
            if (EngineHost.resources.TryGetValue(path, out a) && !Object.IsNull(a))
            {
                var r = As(a, t); if (r != null) return r;
            }
            // A path with no loaded resource gives a blank placeholder for these four types here,
            // where Unity returns null.
            if (t == typeof(Sprite)) return Sprite.Blank(path);
            if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(100, 100) { name = path };
            if (t == typeof(AudioClip)) return new AudioClip { name = path };
            if (t == typeof(TextAsset)) return new TextAsset("") { name = path };
            return null;
        }
        static Object As(Object a, Type t)
        {
            if (t.IsInstanceOfType(a)) return a;
            if (a is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type t)
        {
            var r = new List<Object>();
            string pre = path.TrimEnd('/');
            foreach (var kv in EngineHost.resources)
                if ((pre.Length == 0 || kv.Key == pre || kv.Key.StartsWith(pre + "/")) && !Object.IsNull(kv.Value)) { var o = As(kv.Value, t); if (o != null) r.Add(o); }
            return r.ToArray();
        }
        public static void UnloadUnusedAssets() { }
        public static void UnloadAsset(Object o) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Every call does nothing and returns default here, unlike Unity on Android, which calls
        /// into the Java class.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { }
        public T GetStatic<T>(string fieldName) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() => true;
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
        /// <summary>
        /// The mode is ignored, so an additive load takes the same path as a single load here.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = EngineHost.CurrentSceneName };
    }
}
