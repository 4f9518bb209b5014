// Stands in for Unity's UnityEngine.Debug: writes to the console (EngineHost.Log).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("", message); }

        public static void Log(object message, Object context) { Write("", message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogError(object message, Object context) { Write("Error: ", message); }

        // An exception thrown by a message or coroutine: logged, and the frame goes on.
        internal static void LogException(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Write("Exception: ", e);
        }

        static void Write(string prefix, object message)
        {
            EngineHost.Log.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }
}
