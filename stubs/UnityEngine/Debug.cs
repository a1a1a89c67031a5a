// Stands in for the Unity engine (UnityEngine.Debug): the log goes to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Fixed to true in this stub, while Unity gives false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.RaiseLog(text, type);
        }
    }
}
