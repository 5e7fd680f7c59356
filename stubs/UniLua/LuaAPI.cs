// Stands in for the UniLua library: its entry point (LuaAPI.NewState), the exception that carries
// a Lua error through C# frames, and the debug record named by LuaBasic's hook delegate.
using System;

namespace UniLua
{
    public static class LuaAPI
    {
        public static ILuaState NewState()
        {
            return new LuaState();
        }
    }

    /// <summary>
    /// Thrown where Lua raises an error outside a protected call: the message is also left on the
    /// top of the state's stack.
    /// </summary>
    public class LuaRuntimeException : Exception
    {
        public ThreadStatus ErrCode { get; private set; }

        public LuaRuntimeException(ThreadStatus errCode, string message) : base(message)
        {
            ErrCode = errCode;
        }
    }

    public class LuaDebug
    {
    }
}
