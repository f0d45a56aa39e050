// Part of the UnityEngine stand-in (a plain headless stand-in for the engine, written from the game's callers): log, application, screen, input, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public Type m_Type0;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public string componentMenu { get; private set; }
    }

    /// <summary>One line each to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH, default runner-data in the temp folder; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "runner-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Host: set once the game called Quit.</summary>
        public static bool QuitRequested { get; set; }

        public static void Quit()
        {
            // Unity closes the player here; this only logs and sets QuitRequested, so the caller's
            // code after the call keeps running.
            Debug.Log("Application.Quit");
            QuitRequested = true;
        }

        /// <summary>
        /// Unity hands the link to the system to open; this only logs it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        private readonly int finger;
        private readonly Vector2 pos;
        private readonly TouchPhase touchPhase;

        public Touch(int fingerId, Vector2 position, TouchPhase phase) { finger = fingerId; pos = position; touchPhase = phase; }

        public int fingerId { get { return finger; } }
        public Vector2 position { get { return pos; } }
        public TouchPhase phase { get { return touchPhase; } }
    }

    /// <summary>Fed by the host: touches and keys last for the next frame only.</summary>
    public static class Input
    {
        private static Touch[] nextTouches = new Touch[0], frameTouches = new Touch[0];
        private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>();

        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }
        public static bool GetKeyDown(KeyCode key) { return frameKeys.Contains(key); }
        public static Vector3 acceleration { get; private set; }

        /// <summary>Host: the touches seen during the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { nextTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

        /// <summary>Host: GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        /// <summary>Host: stays until changed.</summary>
        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        internal static void BeginFrame()
        {
            frameTouches = nextTouches;
            nextTouches = new Touch[0];
            var keys = frameKeys;
            frameKeys = nextKeys;
            nextKeys = keys;
            nextKeys.Clear();
        }

        internal static void EndFrame()
        {
            frameTouches = new Touch[0];
            frameKeys.Clear();
        }
    }
}
