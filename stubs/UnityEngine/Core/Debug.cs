// Part of the engine stand-in: Debug (to the console and EngineHost.LogMessage), LogType, UnityEngine.Assertions.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { EngineHost.Log(Text(message), "", LogType.Log); }
        public static void LogWarning(object message) { EngineHost.Log(Text(message), "", LogType.Warning); }
        public static void LogError(object message) { EngineHost.Log(Text(message), "", LogType.Error); }

        public static void LogException(Exception exception)
        {
            EngineHost.Log(exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Always logs and never throws; Unity's Assert methods are compiled out without
        /// UNITY_ASSERTIONS and throw AssertionException when Assert.raiseExceptions is set.
        /// </summary>
        public static void IsTrue(bool condition)
        {
            if (!condition)
                EngineHost.Log("Assertion failed. Value was False", "", LogType.Assert);
        }
    }
}
