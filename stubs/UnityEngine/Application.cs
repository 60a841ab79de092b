// Stand-in for the Unity engine (UnityEngine): Application, Screen, SystemInfo, and QualitySettings with host-settable state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hindi
    }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Application
    {
        static readonly List<string> s_openedUrls = new List<string>();
        static string s_dataRoot;

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Host-settable; the game runs as on an Android phone by default.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused { get; set; } = true;
        public static bool runInBackground { get; set; }
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion => "2019.4.0f1";
        public static string identifier { get; set; } = "com.example.game";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        /// <summary>Host-settable; reachable by default (the game server is an in-process stand-in).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>Folder under which persistentDataPath/temporaryCachePath live (host-settable; default a temp folder).</summary>
        public static string DataRoot
        {
            get => s_dataRoot ?? Path.Combine(Path.GetTempPath(), "game-headless");
            set => s_dataRoot = value;
        }
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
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
        public static bool CanStreamedLevelBeLoaded(string name) => SceneManagement.SceneManager.IsRegistered(name);

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        internal static void RaiseFocus(bool f) { isFocused = f; focusChanged?.Invoke(f); }
        internal static void ResetState() { s_openedUrls.Clear(); QuitRequested = false; QuitCount = 0; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>Host-settable screen size in pixels (default a portrait phone).</summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        static string s_id;
        /// <summary>A stable id for this machine's "device" (host-settable).</summary>
        public static string deviceUniqueIdentifier
        {
            get => s_id ??= Guid.NewGuid().ToString("N");
            set => s_id = value;
        }
        public static string deviceModel { get; set; } = "Headless";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "headless";
        public static string graphicsDeviceName => "none";
        public static bool supportsVibration => true;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => 0;
        public static void SetQualityLevel(int level) { }
    }
}
