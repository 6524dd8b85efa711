// Stand-in for Unity's Debug (see README): messages go to standard error; errors and exceptions
// are also recorded in UnityPlayer.Errors.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
            PlayerLoop.s_Errors.Add(message == null ? "Null" : message.ToString());
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
            PlayerLoop.s_Errors.Add(exception.ToString());
        }
    }
}
