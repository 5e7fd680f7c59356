/*
 * Wraps a string-keyed object dictionary with getters that read a key, fall back to a default when
 * it is absent, and coerce the value to the wanted type. Nested dictionaries are rewrapped as
 * CDict on read, FromDict and Merge copy entries in, and ToString serialises each value with
 * CJsonHelper.Save.
 */
using System.Collections.Generic;

using CDictFormat = Thrift.Protocol.CJsonHelper.CDictFormat;
using CJsonHelper = Thrift.Protocol.CJsonHelper;

//Compact Dict
public class CDict : Dictionary<string, object>
{
    public CDictFormat Format;

    public CDict()
    {
        Format = CDictFormat.Horizontal;
    }
    public CDict(CDictFormat format)
    {
        Format = format;
    }
    public static CDict Single(string name, object value)
    {
        CDict dict = new CDict();
        dict.Add(name, value);
        return dict;
    }
    public static CDict FromDict<T>(Dictionary<string, T> dict)
    {
        CDict ret = new CDict();
        ret.Merge(dict);
        return ret;
    }
    /// <summary>
    /// Returns def only when the key is absent; a key stored with a null value returns null.
    /// </summary>
    public object Get(string key, System.Object def)
    {
        object val;
        if (TryGetValue(key, out val))
        {
            return val;
        }

        return def;
    }
    /// <summary>
    /// A stored null gives null, not def; any other value goes through its own ToString.
    /// </summary>
    public string Str(string key, string def = "")
    {
        object val = Get(key, def);
        return val != null ? val.ToString() : null;
    }
    /// <summary>
    /// Convert.ToInt32 parses strings and rounds floating values to the nearest even integer, so a
    /// stored 2.5 reads as 2 and 3.5 as 4; the other numeric getters convert the same way.
    /// </summary>
    public int Int(string key, int def = 0)
    {
        return System.Convert.ToInt32(Get(key, def));
    }

    public uint UInt(string key, uint def = 0)
    {
        return System.Convert.ToUInt32(Get(key, def));
    }

    public long Int64(string key, long def = 0)
    {
        return System.Convert.ToInt64(Get(key, def));
    }
    public float Float(string key, float def = 0)
    {
        return System.Convert.ToSingle(Get(key, def));
    }
    public double Double(string key, double def = 0)
    {
        return System.Convert.ToDouble(Get(key, def));
    }
    /// <summary>
    /// Only a value boxed as bool is returned; a stored string "true" or a number falls back to
    /// def.
    /// </summary>
    public bool Bool(string key, bool def = false)
    {
        object val = Get(key, def);
        return val is bool ? (bool)val : def;
    }
    /// <summary>
    /// A stored CDict comes back as the same instance, but a plain Dictionary&lt;string, object&gt;
    /// is copied into a new CDict, so writes to the result do not reach the stored value.
    /// </summary>
    public CDict Dict(string key)
    {
        System.Object val = Get(key, null);
        var dic = val as Dictionary<string, object>;
        if (dic == null)
            return null;
        if (dic is CDict)
            return dic as CDict;
        return FromDict(dic);
    }
    public System.Array Ary(string key)
    {
        System.Object val = Get(key, null);
        return val as System.Array;
    }
    public T[] Ary<T>(string key)
    {
        System.Array val = Ary(key);
        if (val == null)
        {
            // A missing key or a non-array value yields an empty array rather than null.
            return new T[0];
        }
        T[] arr = new T[val.Length];
        for (int i = 0; i < val.Length; ++i)
        {
            object item = val.GetValue(i);
            // Items become CDict copies or are converted to int, long, float, string or bool; for
            // any other T they are stored unchanged, and SetValue throws InvalidCastException if
            // one does not fit.
            if (typeof(T) == typeof(CDict))
                item = FromDict(item as Dictionary<string, object>);
            else if (typeof(T) == typeof(int))
                item = System.Convert.ToInt32(item);
            else if (typeof(T) == typeof(long))
                item = System.Convert.ToInt64(item);
            else if (typeof(T) == typeof(float))
                item = System.Convert.ToSingle(item);
            else if (typeof(T) == typeof(string))
                item = item.ToString();
            else if (typeof(T) == typeof(bool))
                item = (bool)item;
            arr.SetValue(item, i);
        }
        return arr;
    }
    /// <summary>
    /// Existing keys are overwritten, so the incoming dictionary wins on duplicates.
    /// </summary>
    public void Merge<T>(Dictionary<string, T> dict)
    {
        foreach (string key in dict.Keys)
        {
            this[key] = dict[key];
        }
    }
    public override string ToString()
    {
        string str = "";
        foreach (string key in Keys)
        {
            str += string.Format("  {0}={1}\r\n", key, CJsonHelper.Save(this[key]));
        }
        return str;
    }
}
