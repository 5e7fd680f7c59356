/*
 * Parses property modifier definitions from config strings and binds each to a handler found by
 * property name in a static table, one table for additive and one for set-value modifiers. Unknown
 * names keep a null handler and only log a warning.
 */
using System;

namespace Logic
{
    partial class Actor
    {
        #region property
        public class PropAddDef
        {
            public string PropName;
            public double Param1;
            public double Param2;
            PropAddFunc PropFunc;

            /// <summary>
            /// Format "name[,p1[,p2]]", with missing parameters left at 0.
            /// </summary>
            public static PropAddDef Parse(string str)
            {
                var array = str.Split(',');
                var ret = new PropAddDef();
                ret.PropName = array[0];
                if(!msPropAddFunc.TryGetValue(ret.PropName, out ret.PropFunc))
                {
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogWarning("属性[{0}]暂未实现！", ret.PropName);
                    }
                }
                if(array.Length >= 2)
                {
                    ret.Param1 = Double.Parse(array[1]);
                }
                if(array.Length >= 3)
                {
                    ret.Param2 = Double.Parse(array[2]);
                }
                return ret;
            }

            /// <summary>
            /// Returns the handler cast to T, or null when it is missing or of another type.
            /// </summary>
            public T Func<T>() where T:class
            {
                return PropFunc as T;
            }
        }

        public class PropSetDef
        {
            public string PropName;
            public double value;
            PropSetFunc PropFunc;

            public static PropSetDef Parse(string str)
            {
                // Splits at the first comma only. Example: "Speed,1.5" gives name Speed and value
                // 1.5. A missing comma or an empty name throws.
                int index = str.IndexOf(',');
                if (index <= 0)
                {
                    throw new Exception("格式错误：" + str);
                }
                PropSetDef ret = new PropSetDef();
                ret.PropName = str.Substring(0, index);
                if (!msPropSetFunc.TryGetValue(ret.PropName, out ret.PropFunc))
                {
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogWarning("属性[{0}]暂未实现！", ret.PropName);
                    }
                }
                ret.value = Double.Parse(str.Substring(index+1));
                return ret;
            }

            public T Func<T>() where T : class
            {
                return PropFunc as T;
            }
        }
        #endregion

    }
}
