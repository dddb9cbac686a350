// Stand-in for what the Unity player does (Unity engine API): Host (scenes, frame loop), coroutines, Time, Input, Screen, Application, Debug, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Stand-in only: the player's side, called by player/ and by the tests.
    public static class Host
    {
        static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        static readonly List<int> s_pendingLevels = new List<int>();

        public static bool QuitRequested { get; set; }

        public static void RegisterScene(int p_index, Action p_builder) { s_scenes[p_index] = p_builder; }

        // Runs the scene builder (see RunBuilder); the objects of the scenes loaded before are destroyed unless kept by DontDestroyOnLoad.
        public static void LoadLevel(int p_index)
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
                if (go.transform.parent == null && !go.m_dontDestroyOnLoad) Object.DestroyImmediate(go);
            RunBuilder(p_index);
        }
        internal static void LoadLevelAdditive(int p_index) { s_pendingLevels.Add(p_index); }
        static void RunBuilder(int p_index)
        {
            Action l_builder;
            if (!s_scenes.TryGetValue(p_index, out l_builder))
                throw new ArgumentException("Level " + p_index + " couldn't be loaded because it has not been registered.");
            // As a scene is loaded in Unity: the builder sets the fields first, then the scene's scripts get Awake and OnEnable.
            s_building = true;
            try { l_builder(); }
            finally { s_building = false; }
            foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray())
                if (!b.m_awoken && b != null && b.gameObject.activeInHierarchy) b.Activate();
        }
        internal static bool s_building;

        public static void Frame(float p_deltaTime)
        {
            Time.frameCount++;
            Time.time += p_deltaTime;
            Time.deltaTime = p_deltaTime;
            foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray())
                if (!b.m_started && b != null && b.isActiveAndEnabled) b.CallStart();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
            }
            Time.deltaTime = p_deltaTime;
            Call("Update");
            Coroutine.ResumeAll(false);
            Call("LateUpdate");
            // Nothing is drawn, but each enabled camera's scripts get OnPreRender as before a render.
            foreach (Object l_camera in Object.FindObjectsOfType(typeof(Camera)))
                if (((Camera)l_camera).enabled)
                    foreach (MonoBehaviour b in ((Camera)l_camera).GetComponents<MonoBehaviour>())
                        if (b.m_started && b.isActiveAndEnabled) b.CallMessage("OnPreRender");
            Coroutine.ResumeAll(true);
            Object.ProcessPendingDestroys();
            foreach (int l_level in s_pendingLevels.ToArray()) { s_pendingLevels.Remove(l_level); RunBuilder(l_level); }
            Input.EndFrame();
        }
        static void Call(string p_message)
        {
            foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray())
                if (b.m_started && b != null && b.isActiveAndEnabled) b.CallMessage(p_message);
        }

        public static void Run(float p_seconds, float p_step = 1f / 30f)
        {
            for (float l_time = 0f; l_time < p_seconds - p_step * 0.001f; l_time += p_step) Frame(p_step);
        }

        public static void Reset()
        {
            Object.ForgetAll();
            s_scenes.Clear();
            s_pendingLevels.Clear();
            s_building = false;
            Time.time = Time.deltaTime = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Input.Clear();
            Screen.SetResolution(1024, 768, false);
            QuitRequested = false;
            PlayerPrefs.Load();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal readonly MonoBehaviour m_owner;
        internal readonly string m_name;
        internal readonly List<IEnumerator> m_stack = new List<IEnumerator>();
        internal bool m_done, m_endOfFrame;
        Func<bool> m_ready;
        Coroutine m_waitFor;

        internal Coroutine(MonoBehaviour p_owner, IEnumerator p_routine, string p_name)
        {
            m_owner = p_owner; m_name = p_name; m_stack.Add(p_routine);
        }
        internal void Stop() { m_done = true; s_all.Remove(this); }

        internal void Step()
        {
            m_ready = null; m_waitFor = null; m_endOfFrame = false;
            while (!m_done)
            {
                IEnumerator l_top = m_stack[m_stack.Count - 1];
                bool l_more;
                try { l_more = l_top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!l_more)
                {
                    m_stack.RemoveAt(m_stack.Count - 1);
                    if (m_stack.Count > 0) continue;
                    Stop();
                    foreach (Coroutine c in s_all.ToArray()) if (c.m_waitFor == this) c.Step();
                    return;
                }
                object l_yielded = l_top.Current;
                int l_frame = Time.frameCount;
                if (l_yielded is IEnumerator) { m_stack.Add((IEnumerator)l_yielded); continue; }
                if (l_yielded is WaitForEndOfFrame) m_endOfFrame = true;
                else if (l_yielded is WaitForSeconds)
                {
                    float l_end = Time.time + ((WaitForSeconds)l_yielded).m_seconds;
                    m_ready = () => Time.frameCount > l_frame && Time.time >= l_end;
                }
                else if (l_yielded is WWW) { WWW l_www = (WWW)l_yielded; m_ready = () => Time.frameCount > l_frame && l_www.isDone; }
                else if (l_yielded is Coroutine) { m_waitFor = (Coroutine)l_yielded; m_ready = () => m_waitFor.m_done; }
                else m_ready = () => Time.frameCount > l_frame;
                return;
            }
        }

        // Resumes, once a frame, the coroutines whose wait is over (those of WaitForEndOfFrame in the second call).
        internal static void ResumeAll(bool p_endOfFrame)
        {
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.m_done || c.m_endOfFrame != p_endOfFrame) continue;
                if (c.m_owner == null || !c.m_owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                if (p_endOfFrame || c.m_ready()) c.Step();
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        // The host's clock: frames are simulated, so real time is the frame time.
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, End = 279, PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    // The state of a frame, set by the host; the per-frame parts (axes, key and button down/up, touches) end with the frame.
    public static class Input
    {
        static readonly bool[] s_buttons = new bool[3], s_buttonsDown = new bool[3], s_buttonsUp = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) { return s_buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_buttonsUp[button]; }
        /// <summary>
        /// Unlike Unity, which throws an ArgumentException for an axis not set up in the Input
        /// Manager, an unknown axis name gives 0 here. A known axis gives only the raw value the
        /// host set for this frame, with no smoothing, and reads 0 again after EndFrame.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static void SetMousePosition(Vector3 p_position) { mousePosition = p_position; }
        public static void SetMouseButton(int p_button, bool p_down)
        {
            if (s_buttons[p_button] != p_down) (p_down ? s_buttonsDown : s_buttonsUp)[p_button] = true;
            s_buttons[p_button] = p_down;
        }
        public static void SetAxis(string p_axisName, float p_value) { s_axes[p_axisName] = p_value; }
        public static void SetKey(KeyCode p_key, bool p_down)
        {
            if (p_down ? s_keys.Add(p_key) : s_keys.Remove(p_key)) { if (p_down) s_keysDown.Add(p_key); }
        }
        public static void SetTouches(params Touch[] p_touches) { s_touches = p_touches ?? new Touch[0]; }

        internal static void EndFrame()
        {
            Array.Clear(s_buttonsDown, 0, 3); Array.Clear(s_buttonsUp, 0, 3);
            s_keysDown.Clear(); s_axes.Clear();
            s_touches = new Touch[0];
        }
        internal static void Clear()
        {
            EndFrame();
            Array.Clear(s_buttons, 0, 3); s_keys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>
        /// Width and height change at once and the fullscreen argument is ignored; Unity applies a
        /// resolution switch only when the current frame ends, and it honours fullscreen.
        /// </summary>
        public static void SetResolution(int p_width, int p_height, bool p_fullscreen) { width = p_width; height = p_height; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, Unknown = 40
    }

    public static class Application
    {
        static string s_dataPath;

        // env UNITY_DATA_PATH, else the nearest folder named Assets up from the current directory, then from the program's.
        public static string dataPath
        {
            get
            {
                string l_env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(l_env)) return l_env;
                return s_dataPath ?? (s_dataPath = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory) ?? Path.GetFullPath("Assets"));
            }
        }
        static string FindAssets(string p_from)
        {
            for (DirectoryInfo d = new DirectoryInfo(p_from); d != null; d = d.Parent)
            {
                if (d.Name == "Assets") return d.FullName;
                string l_candidate = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(l_candidate)) return l_candidate;
            }
            return null;
        }
        // env UNITY_PERSISTENT_DATA_PATH, else <temp>/game-persistent; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string l_path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(l_path)) l_path = Path.Combine(Path.GetTempPath(), "game-persistent");
                Directory.CreateDirectory(l_path);
                return l_path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform l_built;
                // The platform comes from the UNITY_PLATFORM variable when it names a member, else
                // from the host OS, and is never an editor value; in Unity it is fixed by where
                // the game actually runs.
                if (Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out l_built)) return l_built;
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo l_culture = CultureInfo.CurrentUICulture;
                while (!l_culture.IsNeutralCulture && l_culture.Parent != l_culture && !l_culture.Parent.Equals(CultureInfo.InvariantCulture)) l_culture = l_culture.Parent;
                SystemLanguage l_language;
                return Enum.TryParse(l_culture.EnglishName.Split(' ')[0], out l_language) ? l_language : SystemLanguage.Unknown;
            }
        }

        public static void LoadLevelAdditive(int index) { Host.LoadLevelAdditive(index); }
        /// <summary>
        /// No browser is opened, unlike Unity; the URL is only written to standard output.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        // OnApplicationQuit on every behaviour, the preferences saved, then the host is told.
        public static void Quit()
        {
            foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray()) if (b != null) b.CallMessage("OnApplicationQuit");
            PlayerPrefs.Save();
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt: a line "type<TAB>key<TAB>value" each (key and value URI-escaped).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static Dictionary<string, object> Values { get { if (s_values == null) Load(); return s_values; } }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string l_line in File.ReadAllLines(FilePath))
            {
                string[] l_parts = l_line.Split('\t');
                if (l_parts.Length != 3) continue;
                string l_key = Uri.UnescapeDataString(l_parts[1]), l_value = Uri.UnescapeDataString(l_parts[2]);
                if (l_parts[0] == "i") s_values[l_key] = int.Parse(l_value, CultureInfo.InvariantCulture);
                else if (l_parts[0] == "f") s_values[l_key] = float.Parse(l_value, CultureInfo.InvariantCulture);
                else s_values[l_key] = l_value;
            }
        }
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key)
                + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }
}
