/*
 * Stores a field's default value as text, adding double quotes around string values unless luacode
 * is true; any other value keeps its ToString text.
 */
using System;

/// <summary>
/// 描述消息中字段的默认值
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class DefaultValueAttribute : System.Attribute
{
    string mValue;
    public string Value { get { return mValue; } }

    /// <summary>
    /// 默认值，如果是string，那么自动添加引号
    /// </summary>
    /// <param name="v">Object.</param>
    /// <param name="luacode">如果是string，并且true时才加引号</param>
    public DefaultValueAttribute(object v, bool luacode = false)
    {
        // For example, "abc" with luacode false gives "abc" in quotes, and the int 2 gives 2; a
        // null v reaches ToString and throws.
        if (!luacode && v is string)
            mValue = "\"" + v + "\"";
        else
            mValue = v.ToString();
    }
}
