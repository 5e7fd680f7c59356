/*
 * Registers a Lua library of test helpers. Some convert Lua tables to C# values held as light
 * userdata and back, and one sends a protocol object through NetLayer. The rest forward Unity log
 * messages to a Lua global, filtered by a bitmask. _LuaToObj reads a table recursively into either
 * a string-keyed CDict or an object array. _Obj2Lua rebuilds nested Lua tables from a CDict and
 * hands any other value to LuaBase.PushLuaValue. LogCallBack reads the mask that set_log_mask
 * stores.
 */
using System;
using System.Linq;
using UniLua;
using UnityEngine;

internal static class LuaAutoTest {
    /// <summary>
    /// Bit n set means log messages whose LogType value is n are forwarded to Lua; the default of
    /// zero forwards nothing.
    /// </summary>
    private static int msLogMask;

    public static int OpenLib(ILuaState lua) {
        NameFuncPair[] funcs = {
            new NameFuncPair("table2dict", lua_table2dict),
            new NameFuncPair("dict2table", lua_dict2table),
            new NameFuncPair("send_proto", lua_send_proto),
            new NameFuncPair("set_log_mask", lua_set_log_mask),
            new NameFuncPair("show_log", lua_show_log),
        };
        lua.L_NewLib(funcs);
        // L_NewLib leaves the library table on the stack, and returning 1 hands it back as the
        // module value.
        return 1;
    }

    #region lua table and csharp type convert
    //将lua表压入表格
    static object _LuaToObj(ILuaState lua, int index) {
        // Tables are read in two passes: the first counts entries and finds the largest integer
        // key, the second fills a CDict or an array depending on how sparse the keys are.
        var type = lua.Type(index);
        switch (type) {
            case LuaType.LUA_TNONE:
            case LuaType.LUA_TNIL:
                return null;
            case LuaType.LUA_TBOOLEAN:
                return lua.ToBoolean(index);
            case LuaType.LUA_TLIGHTUSERDATA:
                return lua.ToUserData(index);
            case LuaType.LUA_TNUMBER:
                return lua.ToNumber(index);
            case LuaType.LUA_TSTRING:
                return lua.ToString(index);
            case LuaType.LUA_TFUNCTION:
                return null;
            case LuaType.LUA_TUSERDATA:
                return lua.ToUserData(index);
            case LuaType.LUA_TUINT64:
                return (int)lua.ToInteger(index);
            case LuaType.LUA_TTABLE:
                // top is the stack height before iterating, so during the second pass the key sits
                // at top+1 and the value at top+2.
                int top = lua.GetTop();
                int count = 0;
                int maxIndex = -1;
                lua.PushNil();
                while (lua.Next(index)) {
                    count++;
                    int i = lua.ToInteger(-2);
                    // A key that reads as zero or below forces the dictionary form, and the loop
                    // stops early without popping.
                    if (i <= 0) {
                        maxIndex = Int32.MaxValue;
                        break;
                    } else if (i > maxIndex) {
                        maxIndex = i;
                    }
                    lua.Pop(1);
                }
                // Resetting to top discards whatever the first pass left, including the key and
                // value after an early break, and the new nil starts a fresh traversal.
                lua.SetTop(top);
                lua.PushNil();

                // For example, 3 entries with largest key 20 give 20 >= 10 and 20 > 6, so a CDict;
                // keys 1..3 give an array of length 3.
                if (count > 0 && maxIndex >= 10 && maxIndex > count * 2) {
                    var d = new CDict();
                    
                    while (lua.Next(index)) {
                        // The key is copied before ToString because converting the original key in
                        // place would break the following Next call.
                        lua.PushValue(top + 1);
                        string key = lua.ToString(-1);
                        lua.Pop(1);
                        d[key] = _LuaToObj(lua, top + 2);
                        lua.Pop(1);
                    }
                    return d;
                } else {
                    //完全数组
                    object[] ary = new object[Math.Max(maxIndex, 0)];
                    while (lua.Next(index)) {
                        ary[lua.ToInteger(top + 1) - 1] =
                            _LuaToObj(lua, top + 2);
                        lua.Pop(1);
                    }
                    return ary;
                }
            default:
                lua.L_Error("error type: {0}", type.ToString());
                return null;
        }
    }

    //将表格压入lua
    static void _Obj2Lua(ILuaState lua, object obj) {
        // Only CDict values become tables with string fields; other values, including array
        // elements, go through PushLuaValue.
        CDict d = obj as CDict;
        if (d != null) {
            lua.CreateTable(0, d.Count);
            foreach (var pair in d) {
                _Obj2Lua(lua, pair.Value);
                // The value was pushed first, so SetField(-2) stores it into the table just below
                // and pops it.
                lua.SetField(-2, pair.Key);
            }
        } else {
            LuaBase.PushLuaValue(lua, obj);
        }
    }
    #endregion

    #region proto functions
    //sendProto(tos)
    static int lua_send_proto(ILuaState lua) {
        // Argument 1 must be userdata holding a tos_base, otherwise Lua gets an argument error.
        var proto = lua.ToUserData(1) as tos_base;
        lua.L_ArgCheck(proto != null, 1, "need tos_base");

        NetLayer.Send(proto);

        return 0;
    }
    #endregion

    #region test debug
    public static void LogCallBack(string condition, string stackTrace, LogType type) {
        // With a mask of 1 << 0, only messages whose LogType value is 0 reach the Lua function
        // autotest_log.
        if (((1 << (int)type) & msLogMask) == 0) {
            return;
        }
        //看日志...
        LuaHook.Lua.GetGlobal("autotest_log");
        LuaHook.Lua.PushString(condition);
        LuaHook.Lua.PushString(stackTrace);
        LuaHook.Lua.PushInteger((int)type);
        // Calls autotest_log with message, stack trace and numeric type, expecting no results.
        LuaHook.Lua.Call(3, 0);
    }
    //设置需要看的日志过滤
    static int lua_set_log_mask(ILuaState lua) {
        // Lua scripts choose the filter bits that LogCallBack tests.
        msLogMask = lua.L_CheckInteger(1);
        return 0;
    }
    static int lua_show_log(ILuaState lua) {
        Logger.IsShowLog = lua.ToBoolean(1);
        return 0;
    }
    #endregion

    //转为表格保存
    static int lua_table2dict(ILuaState lua) {
        lua.L_CheckAny(1);
        var v = _LuaToObj(lua, 1);
        // The converted CDict or array is handed to Lua as light userdata so that dict2table can
        // take it back later.
        lua.PushLightUserData(v);
        return 1;
    }

    //转为表格保存
    static int lua_dict2table(ILuaState lua) {
        var v = lua.ToUserData(1);
        lua.L_ArgCheck(v != null, 1, "need CDict");
        // Values other than a CDict are pushed through PushLuaValue, so an object array comes back
        // as a sequence table.
        _Obj2Lua(lua, v);
        return 1;
    }
}
