// Stand-in for UnityEngine.Debug (Unity engine): appends to <persistentDataPath>/Player.log as the
// Unity player does; errors and exceptions also go to stderr and to LoggedErrors.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Debug
    {
        /// <summary>Stand-in member (not Unity API): every error and exception logged since the last EngineLoop.Reset.</summary>
        public static readonly List<string> LoggedErrors = new List<string>();

        public static void Log(object message)
        {
            Write(message, false);
        }

        public static void Log(object message, Object context)
        {
            Write(message, false);
        }

        public static void LogWarning(object message)
        {
            Write(message, false);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(message, false);
        }

        public static void LogError(object message)
        {
            Write(message, true);
        }

        public static void LogError(object message, Object context)
        {
            Write(message, true);
        }

        public static void LogException(Exception exception)
        {
            Write(exception, true);
        }

        public static void Break()
        {
            // Only writes a line to Player.log. Unity pauses the Editor here and does nothing in a
            // player build.
            Write("Debug.Break", false);
        }

        static void Write(object message, bool error)
        {
            string line = message == null ? "Null" : message.ToString();
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), line + Environment.NewLine);
            }
            catch (IOException)
            {
            }
            if (error)
            {
                Console.Error.WriteLine(line);
                LoggedErrors.Add(line);
            }
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
