// Stands in for the UniLua library: its file loader, which reads Lua files (L_DoFile, and
// require/dofile/loadfile from Lua) from the LuaRoot folder under the streaming assets.
using System;
using System.IO;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace UniLua
{
    internal static class LuaFile
    {
        /// <summary>
        /// &lt;Application.streamingAssetsPath&gt;/LuaRoot. The engine is looked up at run time, so
        /// this library builds without it; with no engine loaded, Assets/StreamingAssets under the
        /// current directory is taken.
        /// </summary>
        public static string Root {
            get { return Path.Combine(StreamingAssetsPath(), "LuaRoot"); }
        }

        static string StreamingAssetsPath()
        {
            try {
                Type app = Type.GetType("UnityEngine.Application, UnityEngine");
                PropertyInfo p = app == null ? null
                    : app.GetProperty("streamingAssetsPath", BindingFlags.Public | BindingFlags.Static);
                string path = p == null ? null : p.GetValue(null, null) as string;
                if (!string.IsNullOrEmpty(path)) {
                    return path;
                }
            } catch (Exception) {
            }
            return Path.Combine(Directory.GetCurrentDirectory(), Path.Combine("Assets", "StreamingAssets"));
        }

        public static string FullPath(string filename)
        {
            return Path.Combine(Root, filename);
        }

        public static bool Readable(string filename)
        {
            return File.Exists(FullPath(filename));
        }

        public static string ReadAll(string filename)
        {
            return File.ReadAllText(FullPath(filename));
        }
    }

    /// <summary>The interpreter's loader for require, dofile and loadfile, rooted at LuaFile.Root.</summary>
    internal class LuaFileScriptLoader : ScriptLoaderBase
    {
        public LuaFileScriptLoader()
        {
            ModulePaths = new string[] { "?.lua" };
            IgnoreLuaPathGlobal = true;
        }

        public override bool ScriptFileExists(string name)
        {
            return LuaFile.Readable(name);
        }

        public override object LoadFile(string file, Table globalContext)
        {
            return LuaFile.ReadAll(file);
        }
    }
}
