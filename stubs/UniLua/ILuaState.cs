// Stands in for the UniLua library: the stack-based state interface that the game's Lua layer
// (LuaHook, LuaBase, LuaAutoTest) is written against, with the value types it names.
namespace UniLua
{
    public enum LuaType
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
        /// <summary>UniLua's own 64-bit integer tag. The interpreter behind this stand-in has no
        /// such values, so Type() never answers it.</summary>
        LUA_TUINT64 = 9,
    }

    public enum ThreadStatus
    {
        LUA_RESUME_ERROR = -1,
        LUA_OK = 0,
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRGCMM = 5,
        LUA_ERRERR = 6,
        LUA_ERRFILE = 7,
    }

    /// <summary>A C# function registered under a name by L_NewLib.</summary>
    public struct NameFuncPair
    {
        public string Name;
        public CSharpFunctionDelegate Func;

        public NameFuncPair(string name, CSharpFunctionDelegate func)
        {
            Name = name;
            Func = func;
        }
    }

    /// <summary>
    /// A Lua state seen through Lua's C API: a stack of values addressed by index (1 is the
    /// bottom of the running function's frame, -1 the top). Errors raised by the L_ functions and
    /// by unprotected calls throw LuaRuntimeException with the message left on the stack top.
    /// </summary>
    public interface ILuaState
    {
        // stack
        int GetTop();
        void SetTop(int index);
        void Pop(int n);
        LuaType Type(int index);

        // push
        void PushNil();
        void PushValue(int index);
        void PushBoolean(bool b);
        void PushInteger(int n);
        void PushNumber(double n);
        void PushString(string s);
        void PushLightUserData(object o);

        // read
        bool ToBoolean(int index);
        int ToInteger(int index);
        double ToNumber(int index);
        string ToString(int index);
        object ToUserData(int index);

        // tables and globals
        void NewTable();
        void CreateTable(int narray, int nrec);
        void SetTable(int index);
        void SetField(int index, string key);
        void RawGetI(int index, int n);
        void RawSetI(int index, int n);
        bool Next(int index);
        void GetGlobal(string name);

        // calls
        void Call(int numArgs, int numResults);

        // auxiliary library
        void L_OpenLibs();
        void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global);
        void L_NewLib(NameFuncPair[] define);
        ThreadStatus L_DoString(string s);
        ThreadStatus L_DoFile(string filename);
        int L_Len(int index);
        void L_CheckAny(int narg);
        int L_CheckInteger(int narg);
        string L_CheckString(int narg);
        void L_ArgCheck(bool cond, int narg, string extraMsg);
        int L_ArgError(int narg, string extraMsg);
        void L_Error(string fmt, params object[] args);
    }
}
