// Stand-in for UnityEngine.Debug: the device log, i.e. stderr (stdout is left to what the screen shows).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Log("Warning: " + message);
        public static void LogError(object message) => Log("Error: " + message);
        public static void LogException(Exception exception) => Log("Exception: " + exception);
        public static void Assert(bool condition, object message = null)
        {
            if (!condition) LogError("Assertion failed" + (message == null ? "" : ": " + message));
        }
    }
}
