/*
 * Static helpers for the logic layer. They cover the logic frame rate, logging routed through a
 * callback assigned from outside, in-memory text and binary config tables, assertions, and numeric
 * and array utilities. The class also has a generator that writes ActorProp source from the
 * property definitions. Init and OnReloadCfg both rebuild Actor's config constants and default
 * props. LogicDebuger writes into TxtCfg and then calls OnReloadCfg.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Logic
{
    public static class LogicUtil
    {
        /// <summary>
        /// Logic ticks per second; at 10, one tick lasts 0.1 s.
        /// </summary>
        public const int LOGIC_FPS = 10;

        public static bool IsShowLog = false;
        public static bool IsShowUdpLog = false;

        public enum LogLevel
        {
            Debug, Info, Warning, Error
        }
        /// <summary>
        /// The log sink; while it is null, every Log* call returns before any formatting.
        /// </summary>
        public static Action<LogLevel, string> mWriteLog = null;

        /// <summary>
        /// Maps every key name to 0 until it is replaced.
        /// </summary>
        public static Func<string, int> mGetKeyCode = (s) => { return 0; };

        /// <summary>
        /// Config text keyed by name; LogicDebuger reads and overwrites entries here.
        /// </summary>
        private static Dictionary<string, string> mTxtCfg = new Dictionary<string, string>();
        private static Dictionary<string, byte[]> mBinCfg = new Dictionary<string, byte[]>();

        public static Dictionary<string, string> TxtCfg { get { return mTxtCfg; } }
        public static Dictionary<string, byte[]> BinCfg { get { return mBinCfg; } }

        public static void Init()
        {
            OnReloadCfg();
        }

        /// <summary>
        /// 精度为小数点后面6位数的判断value1和value2是否相等
        /// </summary>
        public static bool IsFloatEqual(double value1, double value2)
        {
            // The tolerance is an absolute 1e-6 whatever the magnitude: 0.0000001 and 0.0000009
            // compare equal, and so do 1000000.0 and 1000000.0000005.
            return Math.Abs(value2 - value1) < 0.000001;
        }

        public static void Assert(bool cond, string msg = null)
        {
            if (!cond)
                throw new Exception(msg ?? "assertion failed!");
        }

        public static void Assert(int value, string msg = null)
        {
            // Treats a non-zero int as true and 0 as a failure.
            Assert(value != 0, msg);
        }

        public static void AssertObj(object obj, string msg = null)
        {
            Assert(obj != null, msg);
        }

        /// <summary>
        /// 获取new值
        /// </summary>
        public static double MoveTowards(double current, double target, double maxDelta)
        {
            // Steps toward target by at most maxDelta without overshooting: current 2, target 5
            // and maxDelta 1 give 3, while current 4.5 gives exactly 5.
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }

        static void WriteLog(LogLevel level, string msg, params object[] args)
        {
            if (mWriteLog == null)
                return;

            // Formats only when args are given, so a message containing braces but no args passes
            // through unchanged instead of throwing FormatException.
            if (args.Length > 0)
                msg = string.Format(msg, args);

            mWriteLog(level, msg);
        }

        public static void LogDebug(string msg, params object[] args)
        {
            WriteLog(LogLevel.Debug, msg, args);
        }

        public static void LogInfo(string msg, params object[] args)
        {
            WriteLog(LogLevel.Info, msg, args);
        }

        public static void LogWarning(string msg, params object[] args)
        {
            WriteLog(LogLevel.Warning, msg, args);
        }

        public static void LogError(string msg, params object[] args)
        {
            WriteLog(LogLevel.Error, msg, args);
        }

        public static void OnReloadCfg()
        {
            // Rebuilds the config constants first, then the default properties.
            Actor.InitCfgConst();
            Actor.InitDefaultProp();
        }

        /// <summary>
        /// Always allocates a new array and leaves both inputs unchanged.
        /// </summary>
        public static T[] ArrayConcat<T>(this T[] srcArr, T[] addArr)
        {
            int oldlen = srcArr.Length;
            T[] result = new T[oldlen + addArr.Length];

            for (int i = 0; i < srcArr.Length; i++)
            {
                result[i] = srcArr[i];
            }
            for (int i = 0; i < addArr.Length; i++)
            {
                result[i + oldlen] = addArr[i];
            }

            return result;
        }

        public static T[] ArrayConcat<T>(this T[] srcArr, T add)
        {
            return srcArr.ArrayConcat(new T[] { add });
        }

        public static T[] ArrayDelete<T>(this T[] srcArr, int index)
        {
            // An empty input yields a fresh empty array, whatever the index.
            if (srcArr.Length == 0)
                return new T[0];

            T[] result = new T[srcArr.Length - 1];
            // Elements before index are copied as they are, and later ones shift left by one:
            // [a,b,c] with index 1 gives [a,c]. An index at or past the end drops the last
            // element, and a negative index drops the first.
            for (int i = 0; i < result.Length; i++)
            {
                if (i < index)
                {
                    result[i] = srcArr[i];
                }
                else
                {
                    result[i] = srcArr[i + 1];
                }
            }

            return result;
        }

        public static double Lerp(double from, double to, double t)
        {
            // Clamping t to [0,1] keeps the result between from and to: Lerp(10, 20, 1.5) gives
            // 20.
            if (t > 1) t = 1;
            if (t < 0) t = 0;

            return from + (to - from) * t;
        }

        public static V3 Lerp(V3 from, V3 to, double t)
        {
            // The V3 overload does not clamp t, so t = 2 extrapolates past to.
            return from + (to - from) * t;
        }

        public static double Clamp(double value, double min, double max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
            return value;
        }

        public static double Clamp(double value, double[] range)
        {
            // range[0] is the minimum and range[1] the maximum, so the array needs at least two
            // elements.
            if (value < range[0])
                value = range[0];
            else if (value > range[1])
                value = range[1];
            return value;
        }

        public static bool InRange(int min, int max, int value)
        {
            // The range is half-open, so InRange(0, 3, 3) is false and InRange(0, 3, 0) is true.
            return value >= min && value < max;
        }

        public static bool InRange(int max, int value)
        {
            return InRange(0, max, value);
        }

        public static bool ArrayContain(int[] arr, int value)
        {
            return Array.IndexOf(arr, value) >= 0;
        }

        public static void ExportActorPropCode(StreamWriter sw)
        {
            // Writes a C# partial of Actor.ActorProp with one double field per property
            // definition. A static constructor registers an add delegate and a set delegate for
            // each field, keyed by the field name.
            ConfigPropDefLine[] arr = ConfigMgr.GetTextCfg<ConfigPropDef>().All;

            sw.WriteLine("namespace Logic");
            sw.WriteLine("{");
            sw.WriteLine("    partial class Actor");
            sw.WriteLine("    {");
            sw.WriteLine("        partial class ActorProp");
            sw.WriteLine("        {");
            for (int i = 0; i < arr.Length; i++)
            {
                ConfigPropDefLine e = arr[i];
                // Each field line ends with the definition's Comment as a trailing // comment.
                sw.WriteLine("            public double {0};  //{1}", e.Name, e.Comment);
            }
            sw.WriteLine();
            sw.WriteLine("            static ActorProp()");
            sw.WriteLine("            {");
            for (int i = 0; i < arr.Length; i++)
            {
                ConfigPropDefLine e = arr[i];
                // The generated add delegate adds cfg.Param1 when add is true and subtracts it
                // otherwise; {0} is replaced by the property name each time it appears.
                sw.WriteLine("                msPropAddFunc[\"{0}\"] = (actor, add, cfg) => actor.mProp.{0} += add ? cfg.Param1 : -cfg.Param1;", e.Name);
                sw.WriteLine("                msPropSetFunc[\"{0}\"] = (p, v) => p.{0} = v;", e.Name);
            }
            sw.WriteLine("            }");
            sw.WriteLine("        }");
            sw.WriteLine("    }");
            sw.WriteLine("}");
        }

        public static string TypeName<T>()
        {
            // Reads the name from a per-type static cache instead of calling typeof(T).Name each
            // time.
            return TypeNameCache<T>.Name;
        }
    }

    /// <summary>
    /// Each closed generic type gets its own static field, set once when that T is first used.
    /// </summary>
    class TypeNameCache<T> { public static string Name = typeof(T).Name; }
}
