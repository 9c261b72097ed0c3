// Stand-in for Unity's UnityEngine.Debug: log calls write to standard output; drawing calls do nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Debug
    {
        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ");
            Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        /// <summary>
        /// Every overload here ignores the context argument. In Unity it links the log entry to
        /// that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, exception == null ? null : exception.StackTrace); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
