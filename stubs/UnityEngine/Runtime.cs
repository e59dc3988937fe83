// Stand-in for Unity's runtime services: Time, Input (fed by the host's typed commands), Random,
// Screen, PlayerPrefs (in memory), Debug, Application and SystemInfo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This returns the simulated time moved on by Advance, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
        }
    }

    public enum KeyCode
    {
        Space, A, M, N, S
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static bool mouseHeld;
        private static bool mouseDown;
        private static bool mouseUp;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>Sets the pointer for the next frame (the host's typed commands).</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            mousePosition = position;
            if (held && !mouseHeld)
            {
                mouseDown = true;
            }
            if (!held && mouseHeld)
            {
                mouseUp = true;
            }
            mouseHeld = held;
        }

        /// <summary>Holds keys for the next frame (the host's typed commands).</summary>
        public static void PressKeys(IEnumerable<KeyCode> keys)
        {
            foreach (KeyCode key in keys)
            {
                if (held.Add(key))
                {
                    pressed.Add(key);
                }
            }
        }

        public static void ReleaseAll()
        {
            held.Clear();
            mouseHeld = false;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            mouseDown = false;
            mouseUp = false;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random(1);

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble never returns 1, so max is never reached here, while Unity's float Range
            // can return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the actual screen or window.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are held only in memory for this process, whereas Unity's PlayerPrefs persist
        /// between runs.
        /// </summary>
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static string GetString(string key) { return values.TryGetValue(key, out string v) ? v : string.Empty; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        private static readonly bool logging = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        /// <summary>A development build, as Unity's build setting: UNITY_DEVELOPMENT_BUILD=1.</summary>
        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") == "1"; } }

        public static void Log(object message)
        {
            // Messages are printed only when UNITY_LOG is 1, whereas Unity always logs them.
            if (logging)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "stand-in host"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
