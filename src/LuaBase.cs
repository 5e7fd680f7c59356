/*
 * Exposes .NET reflection to Lua, with C# objects, types and members carried as light userdata.
 * Scripts find types by name across registered assemblies, list members, read and write fields and
 * properties, and call methods and constructors. GetLuaValue converts Lua arguments to the
 * required .NET type, and PushLuaValue converts results back. PPushC and PCallC wrap each
 * reflective call so that a .NET exception becomes a Lua error carrying its chain of inner
 * exceptions. get_type must supply a Type before get_member, whose MemberInfo results feed
 * member_get, member_set and member_call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UniLua;
using UniLua.Tools;
using UnityEngine;

internal static class LuaBase {
    public static int OpenLib(ILuaState lua) {
        NameFuncPair[] funcs = {
			new NameFuncPair("add_assembly", lua_add_assembly),
			new NameFuncPair("get_type", lua_get_type),
			new NameFuncPair("get_member", lua_get_member),
			new NameFuncPair("member_get", lua_member_get),
			new NameFuncPair("member_set", lua_member_set),
			new NameFuncPair("member_call", lua_member_call),
			new NameFuncPair("class_type", lua_class_type),
			new NameFuncPair("create_obj", lua_create_obj),
            new NameFuncPair("error_log", lua_error_log),
		};
        lua.L_NewLib(funcs);

        // The assembly calling OpenLib is registered at once, so get_type finds its types without
        // add_assembly.
        msAssemblyList.Add(Assembly.GetCallingAssembly());

        return 1;
    }
    /// <summary>
    /// get_type searches this list in insertion order, and the first assembly that knows a name
    /// wins.
    /// </summary>
    static List<Assembly> msAssemblyList = new List<Assembly>();

    #region load assembly, convert type, member
    //加载程序集
    static int lua_add_assembly(ILuaState lua) {
        // If the assembly is already in the list, nothing is returned; if it is new, it is
        // appended and true is returned.
        var name = lua.L_CheckString(1);
        var a = Assembly.Load(name);
        lua.L_ArgCheck(a != null, 1, "assembly not found: " + name);
        foreach (var v in msAssemblyList) {
            if (a == v) {
                return 0;
            }
        }
        msAssemblyList.Add(a);
        lua.PushBoolean(true);
        return 1;
    }

    //转为C#类型
    static int lua_get_type(ILuaState lua) {
        // Assembly.GetType needs the namespace-qualified type name.
        var name = lua.L_CheckString(1);
        Type type = null;
        foreach (var v in msAssemblyList) {
            type = v.GetType(name);
            if (type != null) {
                break;
            }
        }

        if (type == null) {
            lua.PushNil();
        } else if (type.IsEnum) {
            // Enums come back as a table from numeric value to name, not as a Type: for an enum
            // with A=0 and B=1 this gives {[0]="A",[1]="B"}.
            lua.NewTable();
            foreach (var v in Enum.GetValues(type)) {
                PushLuaValue(lua, v);
                lua.PushString(Enum.GetName(type, v));
                lua.SetTable(-3);
            }
        } else {
            lua.PushLightUserData(type);
        }
        return 1;
    }

    //获得成员的信息
    static int lua_get_member(ILuaState lua) {
        var type = lua.ToUserData(1) as Type;
        lua.L_ArgCheck(type != null, 1, "need c# Type");
        var name = lua.L_CheckString(2);
        // Non-public and static members are included, and all overloads sharing the name are
        // returned.
        var members = type.GetMember(name,
            BindingFlags.Public | BindingFlags.Instance
            | BindingFlags.Static | BindingFlags.NonPublic);
        if (members.Length <= 0) {
            lua.PushNil();
            return 1;
        }
        // The result is a flat list of pairs: slot 2i+1 holds the MemberInfo and slot 2i+2 its
        // kind. For example, two method overloads give {mi1,"Method",mi2,"Method"}.
        lua.CreateTable(members.Length * 2, 0);
        for (int i = 0; i < members.Length; i++) {
            var info = members[i];
            lua.PushLightUserData(info);
            lua.RawSetI(-2, i * 2 + 1);
            lua.PushString(info.MemberType.ToString());
            lua.RawSetI(-2, i * 2 + 2);
        }
        return 1;
    }

    /// <summary>
    /// Static members require a nil object at argument argn, while instance members require a
    /// non-nil one.
    /// </summary>
    static void CheckStaticMember(ILuaState lua, bool isStatic, object obj, int argn) {
        if (isStatic) {
            lua.L_ArgCheck(obj == null, argn, "static member do not need obj");
        } else {
            lua.L_ArgCheck(obj != null, argn, "instance member need obj");
        }
    }

    //获得成员属性的值
    static int lua_member_get(ILuaState lua) {
        var member = lua.ToUserData(1) as MemberInfo;
        lua.L_ArgCheck(member != null, 1, "need c# MemberInfo");
        var obj = lua.ToUserData(2);
        // When isCall is true, a non-null result is returned as light userdata instead of being
        // converted to a Lua value.
        var isCall = lua.ToBoolean(3);
        switch (member.MemberType) {
            case MemberTypes.Field: {
                    var fi = member as FieldInfo;
                    CheckStaticMember(lua, fi.IsStatic, obj, 2);
                    PPushC(lua, () => { return fi.GetValue(obj); }, isCall);
                    break;
                }
            case MemberTypes.Property: {
                    // GetGetMethod(true) also finds a non-public getter.
                    var pmi = (member as PropertyInfo).GetGetMethod(true);
                    lua.L_ArgCheck(pmi != null, 1, "property has no getter");
                    CheckStaticMember(lua, pmi.IsStatic, obj, 2);
                    PPushC(lua, () => { return pmi.Invoke(obj, null); }, isCall);
                    break;
                }
            default:
                return lua.L_ArgError(1, "need Field or Property");

        }
        return 1;
    }

    //压入数值
    public static void PushLuaValue(ILuaState lua, object value) {
        // Strings and arrays are tested before GetType because neither is primitive, and they
        // would otherwise become light userdata.
        if (value == null) {
            lua.PushNil(); return;
        }
        if (value is String) {
            lua.PushString(value as String);
            return;
        }
        if (value is Array) {
            Array ary = value as Array;
            // Arrays become 1-based sequence tables, and each element is converted recursively.
            lua.CreateTable(ary.Length, 0);
            for (int i = 0; i < ary.Length; i++) {
                PushLuaValue(lua, ary.GetValue(i));
                lua.RawSetI(-2, i + 1);
            }
            return;
        }

        Type t = value.GetType();

        if (t.IsEnum) {
            lua.PushInteger((int)value);
        } else if (!t.IsPrimitive) {
            // Non-primitive values, such as classes and structs, are pushed as light userdata
            // references.
            lua.PushLightUserData(value);
        } else if (value is int) {
            lua.PushNumber((int)value);
        } else if (value is uint) {
            lua.PushNumber((uint)value);
        } else if (value is long) {
            lua.PushNumber((long)value);
        } else if (value is byte) {
            lua.PushNumber((byte)value);
        } else if (value is short) {
            lua.PushNumber((short)value);
        } else if (value is float) {
            lua.PushNumber((float)value);
        } else if (value is double) {
            lua.PushNumber((double)value);
        } else if (value is bool) {
            lua.PushBoolean((bool)value);
        }
    }

    //c#对象设置成员属性
    static int lua_member_set(ILuaState lua) {
        var member = lua.ToUserData(1) as MemberInfo;
        lua.L_ArgCheck(member != null, 1, "need c# MemberInfo");
        var obj = lua.ToUserData(2);
        switch (member.MemberType) {
            case MemberTypes.Field: {
                    var fi = member as FieldInfo;
                    CheckStaticMember(lua, fi.IsStatic, obj, 2);
                    // The value is converted before the setter runs, so a type mismatch raises an
                    // argument error on argument 3 and the field is never touched.
                    object fv = GetLuaValue(lua, 3, fi.FieldType);
                    PCallC(lua, () => { fi.SetValue(obj, fv); });
                    break;
                }
            case MemberTypes.Property: {
                    var pi = member as PropertyInfo;
                    var pmi = pi.GetSetMethod(true);
                    lua.L_ArgCheck(pmi != null, 1, "property has no setter");
                    CheckStaticMember(lua, pmi.IsStatic, obj, 2);
                    object pv = GetLuaValue(lua, 3, pi.PropertyType);
                    PCallC(lua, () => { pmi.Invoke(obj, new object[] { pv }); });

                    break;
                }
            default:
                return lua.L_ArgError(1, "need Field or Property");

        }
        return 0;
    }

    //获得数据值
    public static object GetLuaValue(ILuaState lua, int index, Type needType, int argn = 0) {
        // argn is the argument number reported in errors; table elements pass the caller's argn,
        // so errors point at the table argument.
        if (argn == 0) {
            argn = index;
        }
        var type = lua.Type(index);
        switch (type) {
            case LuaType.LUA_TNONE:
            case LuaType.LUA_TNIL:
                lua.L_ArgCheck(!needType.IsValueType, argn, "need type: " + needType.Name);
                return null;
            case LuaType.LUA_TBOOLEAN:
                lua.L_ArgCheck(needType.IsAssignableFrom(typeof(Boolean)), argn, "need type: " + needType.Name);
                return lua.ToBoolean(index);
            case LuaType.LUA_TLIGHTUSERDATA:
            case LuaType.LUA_TUSERDATA:
                // Userdata is accepted for any non-primitive target and is returned without
                // conversion.
                lua.L_ArgCheck(!needType.IsPrimitive, argn, "need type: " + needType.Name);
                return lua.ToUserData(index);
            case LuaType.LUA_TNUMBER:
                {
                    var d = lua.ToNumber(index);
                    // double and its base types, such as object, receive the double; other numeric
                    // targets are truncated by casts, so 3.7 becomes 3 for an int.
                    if (needType.IsAssignableFrom(typeof(double))) {
                        return d;
                    } else if (needType == typeof(int)) {
                        return (int)d;
                    } else if (needType == typeof(uint)) {
                        return (uint)d;
                    } else if (needType == typeof(long)) {
                        return (long)d;
                    } else if (needType == typeof(byte)) {
                        return (byte)d;
                    } else if (needType == typeof(short)) {
                        return (short)d;
                    } else if (needType == typeof(float)) {
                        return (float)d;
                    } else if (needType == typeof(string)) {
                        return d.ToString();
                    } else if (needType.IsEnum) {
                        // Numbers convert to enum values through int, while strings such as "B"
                        // convert through Enum.Parse by name.
                        return Enum.ToObject(needType, (int)d);
                    } else {
                        return lua.L_ArgError(argn, "not support c# type: " + needType.Name);
                    }
                }
            case LuaType.LUA_TSTRING:
                {
                    var s = lua.ToString(index);
                    if (needType.IsEnum) {
                        return Enum.Parse(needType, s);
                    } else {
                        lua.L_ArgCheck(needType.IsAssignableFrom(typeof(String)), argn, "need type: " + needType.Name);
                        return s;
                    }
                }
            case LuaType.LUA_TTABLE:
                if (needType == typeof(object)) {
                    // An untyped target reads a table as object[], so each element gets its
                    // natural conversion.
                    needType = typeof(object[]);
                }
                lua.L_ArgCheck(needType.IsArray, argn, "need type: " + needType.Name);
                var eType = needType.GetElementType();
                int len = lua.L_Len(index);
                // top is the slot where RawGetI leaves each element, and element i+1 of the table
                // goes to array slot i.
                int top = lua.GetTop() + 1;
                Array array = Array.CreateInstance(eType, len);
                for (int i = 0; i < len; i++) {
                    lua.RawGetI(index, i + 1);
                    array.SetValue(GetLuaValue(lua, top, eType, argn), i);
                    lua.Pop(1);
                }
                return array;

            default:
                return lua.L_ArgError(argn, "not support lua type: " + type);
        }
    }

    //c#对象调用成员函数。 1-member info, 2-object, 3-bool isCall, 4...-args
    static int lua_member_call(ILuaState lua) {
        var mi = lua.ToUserData(1) as MethodInfo;
        lua.L_ArgCheck(mi != null, 1, "need c# MethodInfo");
        var obj = lua.ToUserData(2);
        var isCall = lua.ToBoolean(3);
        CheckStaticMember(lua, mi.IsStatic, obj, 2);
        // Method arguments start at stack index 4, after the member, object and isCall flag.
        var args = GetArgs(lua, mi.GetParameters(), 4);

        // PPushC always pushes one value, and a null or void result becomes nil.
        PPushC(lua, () => { return mi.Invoke(obj, args); }, isCall);

        return mi.ReturnType == null ? 0 : 1;
    }

    static object[] GetArgs(ILuaState lua, ParameterInfo[] pis, int startIndex) {
        // Required parameters must be present, and optional ones missing at the end take their
        // default. For (int a, int b = 5) called with one value, the result is {a, 5}.
        object[] args = new object[pis.Length];
        for (int i = 0; i < pis.Length; i++) {
            var pi = pis[i];
            int index = startIndex + i;
            if (!pi.IsOptional) {
                lua.L_CheckAny(index);
            } else {
                if (lua.Type(index) == LuaType.LUA_TNONE) {
                    args[i] = pi.DefaultValue;
                    continue;
                }
            }
            args[i] = GetLuaValue(lua, index, pi.ParameterType);
        }
        return args;
    }

    //转为侧侧C#类型
    static int lua_class_type(ILuaState lua) {
        // Returns both the runtime Type and its full name, so scripts can inspect either.
        var obj = lua.ToUserData(1);
        lua.L_ArgCheck(obj != null, 1, "need c# obj");
        var type = obj.GetType();
        lua.PushLightUserData(type);
        lua.PushString(type.FullName);
        return 2;
    }

    static int lua_create_obj(ILuaState lua) {
        var type = lua.ToUserData(1) as Type;
        lua.L_ArgCheck(type != null, 1, "need c# Type");
        var cis = type.GetConstructors();
        // option is a 1-based index into the array from GetConstructors, so 2 picks the second
        // public constructor.
        int option = lua.L_CheckInteger(2);
        lua.L_ArgCheck(option >= 1 && option <= cis.Length, 2, "no such constructor: " + option);
        var ci = cis[option - 1];
        var args = GetArgs(lua, ci.GetParameters(), 3);

        // asObj is true, so a non-null new object always reaches Lua as light userdata.
        PPushC(lua, () => { return ci.Invoke(args); }, true);
        return 1;
    }
    #endregion

    #region common
    static int lua_error_log(ILuaState lua) {
        ULDebug.LogError(lua.ToString(1));
        return 0;
    }

    static void ShowException(ILuaState lua, Exception e) {
        string msg = "";
        while (e != null) {
            msg = string.Format("error: {0}\n{1}\n", e.Message, e.StackTrace) + msg;
            e = e.InnerException;
        }
        // Passing the text as a {0} argument keeps braces inside the message from being read as
        // format placeholders.
        lua.L_Error("{0}", msg.TrimEnd());
    }
    static void PCallC(ILuaState lua, Action func) {
        try {
            func();
        } catch (Exception e) {
            ShowException(lua, e);
        }
    }
    static void PPushC(ILuaState lua, Func<object> func, bool asObj) {
        // A non-null result is pushed as light userdata when asObj is set; otherwise, and for
        // null, the result goes through PushLuaValue.
        object ret = null;
        try {
            ret = func.Invoke();
        } catch (Exception e) {
            ShowException(lua, e);
        }
        if (ret != null) {
            if (asObj) {
                lua.PushLightUserData(ret);
                return;
            }
        }
        PushLuaValue(lua, ret);
    }
    #endregion
}
