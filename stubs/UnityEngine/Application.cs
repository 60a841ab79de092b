// Stand-in for the Unity engine (UnityEngine): Application, Screen and QualitySettings with host-settable state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Application
    {
        static readonly List<string> s_openedUrls = new List<string>();
        static string s_dataRoot;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static string identifier { get; set; } = "com.example.game";
        /// <summary>Host-settable; reachable by default (the game server is an in-process stand-in).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action quitting;

        /// <summary>Folder under which temporaryCachePath lives (host-settable; default a temp folder).</summary>
        public static string DataRoot
        {
            get => s_dataRoot ?? Path.Combine(Path.GetTempPath(), "game-headless");
            set => s_dataRoot = value;
        }
        public static string temporaryCachePath => Dir("cache");
        static string Dir(string n) { var d = Path.Combine(DataRoot, n); Directory.CreateDirectory(d); return d; }

        /// <summary>URLs the game asked to open (no browser here).</summary>
        public static IReadOnlyList<string> OpenedUrls => s_openedUrls;
        public static void OpenURL(string url) { s_openedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }

        /// <summary>True once the game called Application.Quit (OnApplicationQuit is sent; the host decides whether to stop).</summary>
        public static bool QuitRequested { get; private set; }
        public static int QuitCount { get; private set; }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            QuitRequested = true; QuitCount++;
            Debug.Log("Application.Quit(" + exitCode + ")");
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            FrameLoop.SendApplicationQuit();
            PlayerPrefs.FlushIfDirty();
        }

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        internal static void ResetState() { s_openedUrls.Clear(); QuitRequested = false; QuitCount = 0; }
    }

    public static class Screen
    {
        /// <summary>Host-settable screen size in pixels (default a portrait phone).</summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
