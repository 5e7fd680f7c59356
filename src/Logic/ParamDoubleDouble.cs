/*
 * Holds a pair of doubles, either given directly or parsed from "a,b" text.
 */
using System;

namespace Logic
{
    /// <summary>
    /// 两个double类型参数的参数类
    /// </summary>
    public class ParamDoubleDouble
    {
        public double param1;
        public double param2;

        public ParamDoubleDouble(double param1, double param2)
        {
            this.param1 = param1;
            this.param2 = param2;
        }

        /// <summary>
        /// 解析两个double串
        /// </summary>
        public static ParamDoubleDouble Parse(string str)
        {
            // Null or empty text yields (0, 0) instead of throwing.
            if (string.IsNullOrEmpty(str))
                return new ParamDoubleDouble(0, 0);

            // Parts after the second are ignored; fewer than two parts throws
            // IndexOutOfRangeException, and double.Parse follows the current culture.
            string[] arr = str.Split(',');
            return new ParamDoubleDouble(double.Parse(arr[0]), double.Parse(arr[1]));
        }
    }
}
