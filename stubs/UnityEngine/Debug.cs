// Stands in for Unity (UnityEngine.Debug): the engine can't be had here. Messages go to the console
// (errors and exceptions to standard error) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every call ends in Write, which does nothing while logger.logEnabled is false; the context
    /// argument is ignored and DrawLine and Break do nothing, unlike Unity, which uses the context
    /// to point at an object in the editor, draws the line and pauses the editor.
    /// </summary>
    public enum LogType
    {
        Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    internal sealed class DebugLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        // Logging on or off for the whole game (logger.logEnabled), as in Unity.
        public static ILogger logger { get; } = new DebugLogger();

        /// <summary>
        /// Always true here, unlike a Unity release player.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, null);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void Break()
        {
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            if (!logger.logEnabled)
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + (stackTrace ?? text));
            }
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
