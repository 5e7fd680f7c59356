/*
 * Extension helpers for any IEnumerable: joining elements into a debug string, testing for null or
 * empty, comparing two sequences element by element in order, picking a random index, and
 * searching linearly. A small mutable key/value pair class is also defined here, and its ToString
 * prints both parts inside braces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

#region 工具类

// ------------IEnumerable扩展方法类---------------------------------
public static class ArrayUtil
{
    /// <summary>
    /// 输出格式： ', '分格元素toString
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ary"></param>
    /// <returns></returns>
    public static string ToString<T>(this IEnumerable<T> ary)
    {
        StringBuilder DebugStr = new StringBuilder();

        // The first element gets no separator before it, so ["a","b","c"] becomes "a, b, c" and an
        // empty sequence gives "".
        bool IsFirst = true;
        foreach (T item in ary)
        {
            if (IsFirst == false)
            {
                DebugStr.Append(", ");
            }
            else
            {
                IsFirst = false;
            }
            DebugStr.Append(item.ToString());
        }

        return DebugStr.ToString();
    }

    /// <summary>
    /// 是否空集或空
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ary"></param>
    /// <returns></returns>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> ary)
    {
        // Count() runs only after the null test passes. For a collection it reads the stored
        // count; for any other sequence it walks every element.
        return (ary == null || ary.Count() == 0);
    }

    /// <summary>
    /// 判断两个集合是否相同
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="array0"></param>
    /// <param name="array1"></param>
    /// <returns></returns>
    public static bool Equals<T>(this IEnumerable<T> ary0, IEnumerable<T> ary1)
    {
        // Two references to the same sequence, including both null, are equal before anything is
        // counted.
        if (ary0 == ary1) return true;
        if (ary0 == null || ary1 == null) return false;
        // Equal counts let the loop below advance both enumerators in step. The result is true
        // only when every pair in the same position matches by the element's own Equals.
        if (ary0.Count() != ary1.Count()) return false;

        using (var itr0 = ary0.GetEnumerator())
        using (var itr1 = ary1.GetEnumerator())
        {
            while (itr0.MoveNext() && itr1.MoveNext())
            {
                if (!itr0.Current.Equals(itr1.Current))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 取随机索引
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ary"></param>
    /// <returns></returns>
    public static int GetRandomIndex<T>(this IEnumerable<T> ary)
    {
        // Unity's integer Range leaves out the upper bound, so a sequence of four elements gives
        // an index from 0 to 3.
        return UnityEngine.Random.Range(0, ary.Count());
    }

    /// <summary>
    /// 查找指定元素, 返回 -1  表示不存在
    /// </summary>
    /// <param name="ary"></param>
    /// <param name="parrent"></param>
    /// <returns></returns>
    public static int IndexOf<T>(this IEnumerable<T> ary, T parrent)
    {
        // The index counts positions in enumeration order, and the first match wins. For [4,9,4]
        // and 4 the result is 0.
        int idx = 0;
        foreach (T item in ary)
        {
            if (item.Equals(parrent))
            {
                return idx;
            }
            ++idx;
        }
        return -1;
    }
}



/// <summary>
/// 键值对类型.
/// </summary>
public class KeyValue<TKey, TValue>
{
    public TKey key;

    public TValue value;

    public KeyValue()
    {
    }

    public KeyValue(TKey key, TValue value)
    {
        this.key = key;
        this.value = value;
    }

    public override string ToString()
    {
        // Doubled braces print as literal braces, so key 3 with value "a" prints as {3,a}.
        return string.Format("{{{0},{1}}}", key, value);
    }
}

#endregion
