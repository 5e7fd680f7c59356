// Stands in for the UniLua library: the Lua state behind ILuaState. The stack, its frames and
// the C API's rules are kept here; the Lua language (parsing, running, tables, the standard
// libraries) is the MoonSharp interpreter's, and stack slots hold its values.
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace UniLua
{
    /// <summary>
    /// Keeps a Lua stack of interpreter values in one list, where mBase marks where the running C#
    /// function's frame starts, and hands each table read, table write and length to small Lua
    /// functions compiled once in the constructor, so metamethods apply. A C# function that Lua
    /// calls runs through Invoke, which opens a frame holding its arguments, takes its results from
    /// the top, and truncates the stack and restores the outer frame on the way out. Errors go on
    /// the top and throw LuaRuntimeException; PCall catches it and returns the status, while Invoke
    /// rethrows it as an interpreter error so a pcall inside Lua can catch it.
    /// </summary>
    internal class LuaState : ILuaState
    {
        const int LUA_MULTRET = -1;

        readonly Script mScript;
        readonly List<DynValue> mStack = new List<DynValue>();

        // The running C# function's frame: index 1 is mStack[mBase]; its name goes into
        // argument errors.
        int mBase;
        string mFuncName = "?";

        // t[k], t[k] = v and #o as Lua does them, metamethods included.
        readonly DynValue mGetTable;
        readonly DynValue mSetTable;
        readonly DynValue mLen;

        static LuaState()
        {
            // The interpreter takes any loaded UnityEngine assembly for Unity and, on first use,
            // looks there for script assets of its own, printing its failure to the console when
            // the engine has none. Lua files come through LuaFile here, so that look is kept quiet.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try {
                Script.DefaultOptions.ScriptLoader = new LuaFileScriptLoader();
            } finally {
                Console.SetOut(output);
            }
        }

        public LuaState()
        {
            mScript = new Script(CoreModules.None);
            mScript.Options.ScriptLoader = new LuaFileScriptLoader();
            mScript.Options.UseLuaErrorLocations = true;
            mScript.Options.ColonOperatorClrCallbackBehaviour = ColonOperatorBehaviour.TreatAsColon;
            mScript.Options.CheckThreadAccess = false;
            DynValue ops = mScript.DoString(
                "return function(t, k) return t[k] end, function(t, k, v) t[k] = v end, function(o) return #o end",
                null, "=api");
            mGetTable = ops.Tuple[0];
            mSetTable = ops.Tuple[1];
            mLen = ops.Tuple[2];
        }

        #region stack
        int AbsIndex(int index)
        {
            return index > 0 ? mBase + index - 1 : mStack.Count + index;
        }

        // The value at an acceptable index, or null for "none" (past the top).
        DynValue Get(int index)
        {
            int i = AbsIndex(index);
            if (index == 0 || i < mBase || i >= mStack.Count) {
                return null;
            }
            return mStack[i];
        }

        DynValue At(int index)
        {
            DynValue v = Get(index);
            if (v == null) {
                Throw("invalid stack index " + index);
            }
            return v;
        }

        void Push(DynValue v)
        {
            if (v == null || v.Type == DataType.Void) {
                v = DynValue.Nil;
            } else if (v.Type == DataType.Tuple) {
                v = v.ToScalar();
            }
            mStack.Add(v);
        }

        DynValue PopValue()
        {
            if (mStack.Count <= mBase) {
                Throw("stack is empty");
            }
            DynValue v = mStack[mStack.Count - 1];
            mStack.RemoveAt(mStack.Count - 1);
            return v;
        }

        void Truncate(int count)
        {
            if (mStack.Count > count) {
                mStack.RemoveRange(count, mStack.Count - count);
            }
        }

        public int GetTop()
        {
            return mStack.Count - mBase;
        }

        public void SetTop(int index)
        {
            int top = index >= 0 ? mBase + index : mStack.Count + index + 1;
            if (top < mBase) {
                Throw("invalid new top " + index);
            }
            while (mStack.Count < top) {
                mStack.Add(DynValue.Nil);
            }
            Truncate(top);
        }

        public void Pop(int n)
        {
            SetTop(-n - 1);
        }

        public LuaType Type(int index)
        {
            DynValue v = Get(index);
            if (v == null) {
                return LuaType.LUA_TNONE;
            }
            return TypeOf(v);
        }

        static LuaType TypeOf(DynValue v)
        {
            switch (v.Type) {
                case DataType.Boolean: return LuaType.LUA_TBOOLEAN;
                case DataType.Number: return LuaType.LUA_TNUMBER;
                case DataType.String: return LuaType.LUA_TSTRING;
                case DataType.Table: return LuaType.LUA_TTABLE;
                case DataType.Function:
                case DataType.ClrFunction: return LuaType.LUA_TFUNCTION;
                case DataType.Thread: return LuaType.LUA_TTHREAD;
                case DataType.UserData:
                    return LightUserData.Is(v) ? LuaType.LUA_TLIGHTUSERDATA : LuaType.LUA_TUSERDATA;
                default: return LuaType.LUA_TNIL;
            }
        }

        static string TypeName(LuaType t)
        {
            switch (t) {
                case LuaType.LUA_TNONE: return "no value";
                case LuaType.LUA_TBOOLEAN: return "boolean";
                case LuaType.LUA_TLIGHTUSERDATA:
                case LuaType.LUA_TUSERDATA: return "userdata";
                case LuaType.LUA_TNUMBER: return "number";
                case LuaType.LUA_TSTRING: return "string";
                case LuaType.LUA_TTABLE: return "table";
                case LuaType.LUA_TFUNCTION: return "function";
                case LuaType.LUA_TTHREAD: return "thread";
                default: return "nil";
            }
        }
        #endregion

        #region push
        public void PushNil()
        {
            Push(DynValue.Nil);
        }

        public void PushValue(int index)
        {
            Push(At(index));
        }

        public void PushBoolean(bool b)
        {
            Push(DynValue.NewBoolean(b));
        }

        public void PushInteger(int n)
        {
            Push(DynValue.NewNumber(n));
        }

        public void PushNumber(double n)
        {
            Push(DynValue.NewNumber(n));
        }

        public void PushString(string s)
        {
            // As lua_pushstring(L, NULL): a null string is nil.
            Push(s == null ? DynValue.Nil : DynValue.NewString(s));
        }

        public void PushLightUserData(object o)
        {
            Push(LightUserData.Wrap(o));
        }
        #endregion

        #region read
        public bool ToBoolean(int index)
        {
            DynValue v = Get(index);
            return v != null && v.CastToBool();
        }

        public double ToNumber(int index)
        {
            DynValue v = Get(index);
            double? d = v == null ? null : v.CastToNumber();
            return d ?? 0;
        }

        public int ToInteger(int index)
        {
            return unchecked((int)ToNumber(index));
        }

        /// <summary>
        /// A string, or a number in its string form; null for anything else. Unlike lua_tolstring
        /// the number on the stack stays a number, so a key read this way during Next stays valid.
        /// </summary>
        public string ToString(int index)
        {
            DynValue v = Get(index);
            if (v == null) {
                return null;
            }
            if (v.Type == DataType.String) {
                return v.String;
            }
            if (v.Type == DataType.Number) {
                return v.CastToString();
            }
            return null;
        }

        public object ToUserData(int index)
        {
            DynValue v = Get(index);
            if (v == null || v.Type != DataType.UserData) {
                return null;
            }
            return LightUserData.Is(v) ? LightUserData.Unwrap(v.UserData) : v.UserData.Object;
        }
        #endregion

        #region tables and globals
        public void NewTable()
        {
            Push(DynValue.NewTable(mScript));
        }

        /// <summary>
        /// The two size hints are ignored, so this pushes the same empty table as NewTable; in Lua
        /// and UniLua they only preallocate space, so the table's contents and behaviour are the
        /// same.
        /// </summary>
        public void CreateTable(int narray, int nrec)
        {
            Push(DynValue.NewTable(mScript));
        }

        Table TableAt(int index)
        {
            DynValue t = At(index);
            if (t.Type != DataType.Table) {
                Throw("table expected, got " + TypeName(TypeOf(t)));
            }
            return t.Table;
        }

        public void SetTable(int index)
        {
            DynValue t = At(index);
            DynValue v = PopValue();
            DynValue k = PopValue();
            CallValue(mSetTable, t, k, v);
        }

        public void SetField(int index, string key)
        {
            DynValue t = At(index);
            DynValue v = PopValue();
            CallValue(mSetTable, t, DynValue.NewString(key), v);
        }

        public void RawGetI(int index, int n)
        {
            Push(TableAt(index).RawGet(n));
        }

        public void RawSetI(int index, int n)
        {
            Table t = TableAt(index);
            t.Set(n, PopValue());
        }

        public bool Next(int index)
        {
            Table t = TableAt(index);
            DynValue key = PopValue();
            TablePair? pair = t.NextKey(key);
            if (pair == null || pair.Value.Key.IsNil()) {
                return false;
            }
            Push(pair.Value.Key);
            Push(pair.Value.Value);
            return true;
        }

        public void GetGlobal(string name)
        {
            Push(CallValue(mGetTable, DynValue.NewTable(mScript.Globals), DynValue.NewString(name)));
        }
        #endregion

        #region calls
        public void Call(int numArgs, int numResults)
        {
            int func = mStack.Count - numArgs - 1;
            if (numArgs < 0 || func < mBase) {
                Throw("not enough elements in the stack for the call");
            }
            DynValue f = mStack[func];
            DynValue[] args = mStack.GetRange(func + 1, numArgs).ToArray();
            Truncate(func);
            DynValue ret = CallValue(f, args);

            var results = new List<DynValue>();
            if (ret.Type == DataType.Tuple) {
                results.AddRange(ret.Tuple);
            } else if (ret.Type != DataType.Void) {
                results.Add(ret);
            }
            int n = numResults == LUA_MULTRET ? results.Count : numResults;
            for (int i = 0; i < n; i++) {
                Push(i < results.Count ? results[i] : DynValue.Nil);
            }
        }

        // An unprotected call: a Lua error leaves its message on the top and throws
        // LuaRuntimeException.
        DynValue CallValue(DynValue f, params DynValue[] args)
        {
            if (f.Type != DataType.Function && f.Type != DataType.ClrFunction
                && !(f.Type == DataType.Table && f.Table.MetaTable != null
                     && f.Table.MetaTable.RawGet("__call") != null)) {
                Throw("attempt to call a " + TypeName(TypeOf(f)) + " value");
            }
            try {
                return mScript.Call(f, args);
            } catch (InterpreterException e) {
                Throw(e.DecoratedMessage ?? e.Message);
                return null;
            }
        }

        // A protected call, as lua_pcall: the status, with the error message on the top.
        ThreadStatus PCall(int numArgs, int numResults)
        {
            int func = mStack.Count - numArgs - 1;
            try {
                Call(numArgs, numResults);
                return ThreadStatus.LUA_OK;
            } catch (LuaRuntimeException e) {
                Truncate(func);
                PushString(e.Message);
                return e.ErrCode;
            }
        }

        // A C# function as a Lua function: it runs in its own frame holding its arguments, and
        // its results are the top values it says it pushed.
        DynValue NewFunction(CSharpFunctionDelegate func, string name)
        {
            return DynValue.NewCallback((context, args) => Invoke(func, name, args), name);
        }

        DynValue Invoke(CSharpFunctionDelegate func, string name, CallbackArguments args)
        {
            int savedBase = mBase;
            string savedName = mFuncName;
            int frame = mStack.Count;
            mBase = frame;
            mFuncName = name;
            try {
                for (int i = 0; i < args.Count; i++) {
                    Push(args.RawGet(i, true));
                }
                int n = func(this);
                if (n < 0 || n > GetTop()) {
                    Throw("C# function returned " + n + " results with " + GetTop() + " on the stack");
                }
                if (n == 0) {
                    return DynValue.Void;
                }
                if (n == 1) {
                    return mStack[mStack.Count - 1];
                }
                return DynValue.NewTuple(mStack.GetRange(mStack.Count - n, n).ToArray());
            } catch (LuaRuntimeException e) {
                // Hand the error on to the interpreter, so a pcall in Lua can catch it.
                throw new ScriptRuntimeException(e.Message) { DoNotDecorateMessage = true };
            } finally {
                Truncate(frame);
                mBase = savedBase;
                mFuncName = savedName;
            }
        }
        #endregion

        #region auxiliary library
        public void L_OpenLibs()
        {
            // Lua's standard set: base, package, coroutine, table, io, os, string, bit32, math, debug.
            mScript.Globals.RegisterCoreModules(CoreModules.Preset_Complete
                & ~CoreModules.Json & ~CoreModules.Dynamic);
        }

        Table LoadedTable()
        {
            DynValue package = mScript.Globals.RawGet("package");
            if (package == null || package.Type != DataType.Table) {
                package = DynValue.NewTable(mScript);
                mScript.Globals.Set("package", package);
            }
            DynValue loaded = package.Table.RawGet("loaded");
            if (loaded == null || loaded.Type != DataType.Table) {
                loaded = DynValue.NewTable(mScript);
                package.Table.Set("loaded", loaded);
            }
            return loaded.Table;
        }

        public void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global)
        {
            Push(NewFunction(openFunc, moduleName));
            PushString(moduleName);
            Call(1, 1);
            DynValue module = At(-1);
            LoadedTable().Set(moduleName, module);
            if (global) {
                CallValue(mSetTable, DynValue.NewTable(mScript.Globals), DynValue.NewString(moduleName), module);
            }
        }

        public void L_NewLib(NameFuncPair[] define)
        {
            Table lib = new Table(mScript);
            foreach (NameFuncPair pair in define) {
                lib.Set(pair.Name, NewFunction(pair.Func, pair.Name));
            }
            Push(DynValue.NewTable(lib));
        }

        ThreadStatus Load(string code, string chunkName)
        {
            try {
                Push(mScript.LoadString(code, null, chunkName));
                return ThreadStatus.LUA_OK;
            } catch (SyntaxErrorException e) {
                PushString(e.DecoratedMessage ?? e.Message);
                return ThreadStatus.LUA_ERRSYNTAX;
            }
        }

        public ThreadStatus L_DoString(string s)
        {
            // Named as Lua names a string chunk: [string "first line..."].
            string line = s.Split('\n')[0];
            string name = "[string \"" + (line.Length < s.Length || line.Length > 40
                ? line.Substring(0, Math.Min(line.Length, 40)) + "..." : line) + "\"]";
            ThreadStatus status = Load(s, name);
            return status != ThreadStatus.LUA_OK ? status : PCall(0, LUA_MULTRET);
        }

        public ThreadStatus L_DoFile(string filename)
        {
            string code;
            try {
                code = LuaFile.ReadAll(filename);
            } catch (Exception e) {
                PushString("cannot open " + filename + ": " + e.Message);
                return ThreadStatus.LUA_ERRFILE;
            }
            ThreadStatus status = Load(code, filename);
            return status != ThreadStatus.LUA_OK ? status : PCall(0, LUA_MULTRET);
        }

        public int L_Len(int index)
        {
            DynValue n = CallValue(mLen, At(index)).ToScalar();
            if (n.Type != DataType.Number) {
                Throw("object length is not a number");
            }
            return (int)n.Number;
        }

        public void L_CheckAny(int narg)
        {
            if (Type(narg) == LuaType.LUA_TNONE) {
                L_ArgError(narg, "value expected");
            }
        }

        public int L_CheckInteger(int narg)
        {
            DynValue v = Get(narg);
            double? d = v == null ? null : v.CastToNumber();
            if (d == null) {
                TagError(narg, LuaType.LUA_TNUMBER);
            }
            return unchecked((int)d.Value);
        }

        public string L_CheckString(int narg)
        {
            string s = ToString(narg);
            if (s == null) {
                TagError(narg, LuaType.LUA_TSTRING);
            }
            return s;
        }

        void TagError(int narg, LuaType expected)
        {
            L_ArgError(narg, TypeName(expected) + " expected, got " + TypeName(Type(narg)));
        }

        public void L_ArgCheck(bool cond, int narg, string extraMsg)
        {
            if (!cond) {
                L_ArgError(narg, extraMsg);
            }
        }

        public int L_ArgError(int narg, string extraMsg)
        {
            L_Error("bad argument #{0} to '{1}' ({2})", narg, mFuncName, extraMsg);
            return 0;
        }

        public void L_Error(string fmt, params object[] args)
        {
            Throw(args == null || args.Length == 0 ? fmt : string.Format(fmt, args));
        }

        // lua_error: the message goes on the top and the error unwinds to the nearest protected
        // call.
        void Throw(string msg)
        {
            PushString(msg);
            throw new LuaRuntimeException(ThreadStatus.LUA_ERRRUN, msg);
        }
        #endregion
    }
}
