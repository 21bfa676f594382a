// Stand-in for Unity's platform services: Time, Input, Screen, Application, SystemInfo, Debug, PlayerPrefs, scenes, yield instructions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        static float scale = 1f;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        internal static void Reset() { deltaTime = time = unscaledTime = 0; frameCount = 0; scale = 1f; fixedDeltaTime = 0.02f; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        static bool held, wasHeld;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// Only button 0 is ever held in this stub, so any other button always reads false; Unity
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // Set by the host (or a test) before the next frame.
        internal static Vector3 nextPosition;
        internal static bool nextHeld;
        internal static void PressKey(KeyCode k) => keysNext.Add(k);
        internal static void BeginFrame()
        {
            mousePosition = nextPosition;
            held = nextHeld;
            keysDown.Clear(); keysDown.UnionWith(keysNext); keysNext.Clear();
        }
        internal static void EndFrame() => wasHeld = held;
        internal static void Reset() { held = wasHeld = nextHeld = false; nextPosition = mousePosition = Vector3.zero; keysDown.Clear(); keysNext.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed values in this stub, not the display's as in Unity.
        /// </summary>
        public static int width => 640;
        public static int height => 1136;
        public static float dpi => 326f;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum RuntimePlatform { OSXEditor = 0, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "5f1b0c2e-7d3a-4e8b-9c61-2a4d8e0f3b71";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static bool supportsImageEffects => true;
    }

    public static class Handheld { public static void Vibrate() => Debug.Log("Handheld.Vibrate"); }

    public static class Debug
    {
        static readonly bool verbose = Environment.GetEnvironmentVariable("UNITY_LOG") != null;
        /// <summary>
        /// Log and LogWarning print to standard error only when UNITY_LOG is set, while Unity
        /// always writes them to its log.
        /// </summary>
        public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("warning: " + message); }
        public static void LogException(Exception e) => Engine.Error(e.ToString());
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> i { get; set; } = new(); public Dictionary<string, string> s { get; set; } = new(); }
        static Store store = Load();
        static bool dirty;
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");

        static Store Load()
        {
            var path = FilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new Store();
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => store.i.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue) => store.s.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); store.i[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Remove(key); store.s[key] = value; dirty = true; }
        public static void DeleteKey(string key) { Remove(key); dirty = true; }
        static void Remove(string key) { store.i.Remove(key); store.s.Remove(key); }

        /// <summary>
        /// Nothing is written unless PLAYERPREFS_FILE names a file and a value has changed, while
        /// Unity always persists prefs to the platform's own store.
        /// </summary>
        public static void Save()
        {
            var path = FilePath;
            if (!dirty || string.IsNullOrEmpty(path)) return;
            File.WriteAllText(path, JsonSerializer.Serialize(store));
            dirty = false;
        }

        // Tests start from empty prefs; with PLAYERPREFS_FILE set the file is read again.
        internal static void Reset() { store = Load(); dirty = false; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { public readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal Engine.Routine routine; }
    public class AsyncOperation : YieldInstruction { public virtual bool isDone => true; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
