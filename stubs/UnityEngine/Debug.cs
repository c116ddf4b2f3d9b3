// Stand-in for UnityEngine.Debug / logging (Unity engine): messages to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
        void LogException(Exception exception);
    }

    sealed class ConsoleLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            string text = message?.ToString() ?? "Null";
            if (logType == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine("[" + logType + "] " + text);
        }
        public void LogException(Exception exception)
        {
            if (logEnabled) Console.Error.WriteLine("[Exception] " + exception);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new ConsoleLogger();

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        /// <summary>
        /// The context is dropped here, whereas Unity keeps it on the log entry so the editor can
        /// highlight that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogException(Exception exception) => unityLogger.LogException(exception);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
