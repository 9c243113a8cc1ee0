// Stand-in for Unity's Application and Debug: isEditor false, Quit ends the Player, logs printed and raised as logMessageReceived.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Raised by Quit: the Player ends.</summary>
        public static event Action quitting;
        /// <summary>
        /// Always false in this stub, while Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        static string m_persistentDataPath;
        /// <summary>Where saves live; the Player's --data option and tests set it.</summary>
        public static string persistentDataPath
        {
            get { return m_persistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData"); }
            set { m_persistentDataPath = value; }
        }

        public static void Quit() { quitting?.Invoke(); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            // In Unity a disabled unityLogger drops every message, but here errors and exceptions
            // still print and every message still reaches logMessageReceived.
            if (unityLogger.logEnabled || type == LogType.Error || type == LogType.Exception)
                Console.Error.WriteLine("[" + type + "] " + text);
            Application.Log(text, stackTrace ?? Environment.StackTrace, type);
        }

        public static void Log(object message) { Write(message, null, LogType.Log); }
        public static void LogWarning(object message) { Write(message, null, LogType.Warning); }
        public static void LogError(object message) { Write(message, null, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, exception.StackTrace, LogType.Exception); }
    }
}
