// Stand-in for the game engine's UnityEngine assembly, which can't be had here and is not rebuilt.
// It holds only what src uses.
using System;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
    }

    public static class Debug
    {
        /// <summary>
        /// Writes "Assertion failed" and the message to standard error when the condition is false.
        /// </summary>
        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                Console.Error.WriteLine("Assertion failed: " + message);
            }
        }
    }
}
