// Stands in for the UniLua library: Lua's light userdata (a bare C# object reference on the Lua
// side) as an interpreter userdata with no fields and no metatable. Two values made from the
// same object are the same Lua value.
using System;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace UniLua
{
    internal sealed class LightUserData : IUserDataDescriptor
    {
        public static readonly LightUserData Descriptor = new LightUserData();

        // lua_pushlightuserdata(L, NULL) is a valid value: it stands for the null reference.
        static readonly object NullPointer = new object();

        public static DynValue Wrap(object o)
        {
            return UserData.Create(o ?? NullPointer, Descriptor);
        }

        public static bool Is(DynValue v)
        {
            return v.Type == DataType.UserData && v.UserData.Descriptor == Descriptor;
        }

        public static object Unwrap(UserData ud)
        {
            return ud.Object == NullPointer ? null : ud.Object;
        }

        public string Name { get { return "lightuserdata"; } }

        public Type Type { get { return typeof(object); } }

        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
        {
            return null;
        }

        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
        {
            return false;
        }

        public string AsString(object obj)
        {
            return obj == NullPointer ? "userdata: NULL" : "userdata: " + obj.GetType().FullName;
        }

        public DynValue MetaIndex(Script script, object obj, string metaname)
        {
            return null;
        }

        public bool IsTypeCompatible(Type type, object obj)
        {
            return obj != NullPointer && type.IsInstanceOfType(obj);
        }
    }
}
