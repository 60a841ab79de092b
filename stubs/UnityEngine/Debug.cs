// Stand-in for the Unity engine (UnityEngine): Debug logging to the console (switchable off for tests).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>When false nothing is written to the console (messages are still counted/raised).</summary>
        public static bool Enabled { get; set; } = true;
        /// <summary>Lowest level written: Log writes all, Warning skips plain logs, Error only errors/exceptions.</summary>
        public static LogType MinimumLevel { get; set; } = LogType.Log;
        /// <summary>Raised for every message (like Application.logMessageReceived).</summary>
        public static event Action<string, string, LogType> MessageLogged;
        public static int ErrorCount { get; private set; }

        static void Write(LogType type, object message, Object context = null)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) ErrorCount++;
            MessageLogged?.Invoke(text, type == LogType.Exception ? text : "", type);
            Application.RaiseLog(text, type);
            if (!Enabled || Rank(type) > Rank(MinimumLevel)) return;
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            var w = type == LogType.Log ? Console.Out : Console.Error;
            w.WriteLine(prefix + text);
        }
        static int Rank(LogType t) => t switch { LogType.Log => 3, LogType.Warning => 2, _ => 1 };

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }
}
