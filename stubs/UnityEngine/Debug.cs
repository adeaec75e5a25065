// Stand-in for UnityEngine's Debug: writes each line to the console and raises Engine.Logged.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogError(object message)
        {
            Write(message);
        }

        private static void Write(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            Console.WriteLine(line);
            Engine.RaiseLogged(line);
        }
    }
}
