// Stands in for the UniLua library: its logging helper (UniLua.Tools.ULDebug).
using System;

namespace UniLua.Tools
{
    public static class ULDebug
    {
        public static void LogError(string msg)
        {
            Console.Error.WriteLine("[lua] " + msg);
        }
    }
}
