/*
 * Forwards an assertion to Unity's Debug.Assert; the Optional attributes let callers leave out the
 * message and context.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Nap.NapECS
{
    public class NapDebug
    {
        public static void Assert(bool cond,
                     [Optional]string msg,
                     [Optional]UnityEngine.Object context)
        {
            Debug.Assert(cond, msg, context);
        }
    }
}
