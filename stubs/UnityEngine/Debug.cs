// Stand-in for the Unity engine (UnityEngine): Debug (log lines go to StandIn.Log and Application's log callback).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // A shipped Android build is not a development build.
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { StandIn.Emit(Str(message), LogType.Log); }
        public static void LogWarning(object message) { StandIn.Emit(Str(message), LogType.Warning); }
        public static void LogError(object message) { StandIn.Emit(Str(message), LogType.Error); }
        public static void LogException(Exception exception)
        {
            string trace = string.Join("\n", (exception.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_")));
            StandIn.Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, trace);
        }
        // Pausing the editor has no meaning here: the request is only logged.
        public static void Break() { StandIn.Emit("Debug.Break", LogType.Log); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
