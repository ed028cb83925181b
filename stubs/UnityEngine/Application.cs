// Stand-in for UnityEngine.Application, Screen, Input, Debug and QualitySettings: the host sets the
// paths, the screen size and the input state; logs go to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Unknown = 42 }

    public static class Application
    {
        static string s_DataPath;
        public static string dataPath
        {
            get { return s_DataPath ?? (s_DataPath = FindAssets()); }
            set { s_DataPath = value; }
        }
        /// <summary>
        /// Unity builds this path from the company and product names in a per-user folder, but here
        /// it is a fixed folder under the system temp path unless the host sets it.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "match3-persistent");
        public static bool isEditor { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        // The device's language is the host's culture (LANG); one Unity does not name is Unknown.
        public static SystemLanguage systemLanguage { get; set; } = DeviceLanguage();
        public static int targetFrameRate { get; set; } = -1;

        // OpenURL opens nothing here; the host and tests read what was asked for.
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent, to behaviours that are not destroyed, and the
            // process keeps running, whereas a Unity player exits after the message.
            foreach (var mb in PlayerLoop.s_Behaviours.ToList()) if (!mb.m_Destroyed) PlayerLoop.Message(mb, "OnApplicationQuit", null);
        }

        static SystemLanguage DeviceLanguage()
        {
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            SystemLanguage language;
            return Enum.TryParse(new System.Globalization.CultureInfo(culture.TwoLetterISOLanguageName).EnglishName, out language) ? language : SystemLanguage.Unknown;
        }

        // The folder named Assets that holds Resources, found upwards from the program's folder.
        static string FindAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources"))) return Path.Combine(dir.FullName, "Assets");
            return Path.GetFullPath("Assets");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Last = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        // Host: hold or release a key or mouse button (KeyCode.Mouse0..2) before the next frame.
        public static void Set(KeyCode key, bool held) { if (held) s_Held.Add(key); else s_Held.Remove(key); }

        internal static void NewFrame()
        {
            s_Prev.Clear(); s_Prev.UnionWith(s_Last);
            s_Last.Clear(); s_Last.UnionWith(s_Held);
        }

        public static bool GetKey(KeyCode key) { return s_Last.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Last.Contains(key) && !s_Prev.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Last.Contains(key) && s_Prev.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKeyDown { get { return s_Last.Any(k => !s_Prev.Contains(k)); } }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }

        public static ILogger unityLogger { get; } = new Logger();
        // Host and tests may redirect or silence the log.
        public static System.IO.TextWriter output = Console.Error;
        public static readonly List<string> errors = new List<string>();

        static void Write(string kind, object message)
        {
            if (kind == "error") errors.Add(message + "");
            if (unityLogger.logEnabled && output != null) output.WriteLine("[" + kind + "] " + message);
        }
        public static void Log(object message) { Write("log", message); }
        public static void LogWarning(object message) { Write("warning", message); }
        public static void LogError(object message) { Write("error", message); }
        public static void LogException(Exception exception) { Write("error", exception); }
    }

    public static class QualitySettings
    {
        internal static int s_Level = 2;
        /// <summary>
        /// These level names are fixed here rather than read from the project's quality settings as
        /// in Unity, and the level starts at 2, which is the last of the three.
        /// </summary>
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Both methods have empty bodies and draw nothing, while Unity draws gizmos in the
        /// editor's views.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
