/*
 * Collects independent static helpers used across the game: text and byte decoding, array
 * shuffling and picking, building and graying UI elements, CRC-32 hashing, hex and
 * reflection-based dumps of network messages for logs, emoji filtering and a ray-sphere hit test.
 * Most methods keep no state; the CRC table and the surrogate regex are built once when the class
 * is initialized and then only read. The UI helpers load fonts and materials through
 * ResourceManager and ask UIHelper whether to use ETC atlas materials or plain ones. InfoVO
 * filters and labels a message, and DescribeProto walks its public fields recursively to render
 * them.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using DG.Tweening;

public static class Util
{
    /// <summary>
    /// Opens with FileShare.ReadWrite so a file another process still holds open for writing can be
    /// read; text decodes as UTF-16 little-endian unless a byte order mark says otherwise, since
    /// this StreamReader overload detects marks.
    /// </summary>
    public static string ReadAllText(string path)
    {
        using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            using (var sr = new StreamReader(fs, Encoding.Unicode))
            {
                return sr.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// 中文数字 string[]
    /// </summary>
    public static string[] BIG_NUM_ARRAY =
    {
        "零",
        "一",
        "二",
        "三",
        "四",
        "五",
        "六",
        "七",
        "八",
        "九"
    };

    /// <summary>
    /// Returns the single digit word for 0 to 9 and an empty string for anything else, such as 10
    /// or -1.
    /// </summary>
    public static string ToBigNum(int num)
    {
        var ret = "";
        if (num >= BIG_NUM_ARRAY.Length || num < 0)
        {
            return ret;
        }

        return BIG_NUM_ARRAY[num];
    }


    /// <summary>
    /// Splits on \r\n, \n or \r; a trailing line break adds no empty final entry, and an empty
    /// string yields an empty list.
    /// </summary>
    public static List<string> StrToLines(string content)
    {
        List<string> lines = new List<string>();

        using (var sr = new StringReader(content))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                lines.Add(line);
            }
        }

        return lines;
    }

    /// <summary>
    /// Shuffles in place and returns the same array. Every swap exchanges a random slot with the
    /// last slot, and there are n(n-1)/2 swaps: for length 3, the pass with i = 2 makes two and i =
    /// 1 one more. Empty and one-element arrays come back unchanged.
    /// </summary>
    public static T[] Random<T>(this T[] srcArr)
    {
        for (var i = srcArr.Length - 1; i >= 0; i--)
        {
            for (int j = 0; j < i; j++)
            {
                var rIdx = UnityEngine.Random.Range(0, srcArr.Length);
                var temp = srcArr[rIdx];
                srcArr[rIdx] = srcArr[srcArr.Length - 1];
                srcArr[srcArr.Length - 1] = temp;
            }
        }

        return srcArr;
    }

    /// <summary>
    /// 随机拿个数组值
    /// </summary>
    /// <param name="srcArr"></param>
    public static T RandomPick<T>(this T[] srcArr)
    {
        // The int overload of Range excludes the upper bound, so every index can be chosen; the
        // array must not be empty.
        var rIdx = UnityEngine.Random.Range(0, srcArr.Length);
        return srcArr[rIdx];
    }

    /// <summary>
    /// A default Color32, all zero, means keep the Text component's own color, so fully transparent
    /// black can't be requested through this parameter.
    /// </summary>
    public static Text CreateText(Transform parent, Vector2 pos = new Vector2(), int fontSize = 18, Color32 color =new Color32(), UnityEngine.Font font=null, TextAnchor align = TextAnchor.UpperLeft)
    {
        var go = new GameObject("Text");
        Text text = go.AddComponent<Text>();
	
	    text.fontSize = fontSize;
	    if(font == null)
	    {
		    text.font = ResourceManager.LoadFont("Normal");
	    }
	    else
	    {
		    text.font = font;
	    }
        if ((Color)color != default(Color))
        {
            text.color = color;
        }
        if (parent != null)
        {
            // Passing false keeps local position and scale instead of preserving world placement,
            // so anchoredPosition below is relative to the parent.
            go.transform.SetParent(parent, false);
        }
        text.rectTransform.anchoredPosition = pos;
        // Size is fixed at 160 by 30 whatever the font size or text.
        text.rectTransform.sizeDelta = new Vector2(160, 30);
        text.alignment = align;
        return text;
    }

    /// <summary>
    /// 设置go下的所有组件的shader为灰色
    /// </summary>
    /// <param name="go">要置灰的节点</param>
    /// <param name="isGray">是否要灰显</param>
    public static void SetGoGrayShader(this GameObject go, bool isGray = true)
    {
        if (go == null) return;

        // Only active descendants are gathered here, but each SetGrayShader or SetNormalShader
        // call searches that component's own subtree including inactive objects, so a Graphic
        // below several components is processed repeatedly with the same outcome.
        Component[] componentsInChildren = go.GetComponentsInChildren<Component>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (isGray)
            {
                SetGrayShader(componentsInChildren[i]);
            }
            else
            {
                SetNormalShader(componentsInChildren[i]);
            }
        }
    }

    public static void SetGrayShader(Component graphic)
    {
        var grayMaterial = ResourceManager.LoadMaterial("mat_Gray");
        var grayFontMaterial = ResourceManager.LoadMaterial("mat_GrayFont");

        UnityEngine.UI.Graphic[] components = graphic.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
        for (int i = 0; i < components.Length; i++)
        {
            if (UIHelper.IsEnableEtcAtlas())
            {
                // With ETC atlases the material is chosen from the texture name split on
                // underscores: the first two parts name the atlas, so a texture named a_b_c uses a
                // and b; a name without an underscore is skipped, Text included.
                var atlasPathArray = components[i].mainTexture.name.Split('_');
                if (atlasPathArray.Length < 2) continue;

                components[i].material = ResourceManager.LoadAtlasAlphaMaterial(atlasPathArray[0], atlasPathArray[1], "UI/SpriteGrayETC");
            }
            else
            {
                components[i].material = grayMaterial;
            }

            // Runs after the assignment above, so Text always ends with the gray font material
            // unless it was skipped.
            if (components[i] is Text)
            {
                components[i].material = grayFontMaterial;
            }
        }
    }

    public static void SetNormalShader(Component graphic)
    {
        UnityEngine.UI.Graphic[] components = graphic.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
        for (int i = 0; i < components.Length; i++)
        {
            if (UIHelper.IsEnableEtcAtlas())
            {
                var atlasPathArray = components[i].mainTexture.name.Split('_');
                if (atlasPathArray.Length < 2) continue;

                components[i].material = ResourceManager.LoadAtlasAlphaMaterial(atlasPathArray[0], atlasPathArray[1], "UI/SpriteETC");
            }
            else
            {
                // Null makes a Graphic fall back to its default material.
                components[i].material = null;
            }

            if (components[i] is Text)
            {
                components[i].material = null;
            }
        }
    }



    /// <summary>
    /// Clears the list first, so null or empty input leaves it empty; "3;5;8" gives 3, 5, 8, while
    /// an empty part, such as after a trailing separator, makes int.Parse throw.
    /// </summary>
    public static void GetIntArray(ref List<int> list, string arrayStr, char splitChar = ';')
    {
        list.Clear();
        if (string.IsNullOrEmpty(arrayStr))
        {
            return;
        }

        string[] strArray = arrayStr.Split(splitChar);
        for (int i = 0; i < strArray.Length; ++i)
        {
            list.Add(int.Parse(strArray[i]));
        }
    }

    /// <summary>
    /// Inverse of a linear interpolation, clamped to 0..1: from 10 to 20, t = 15 gives 0.5 and t =
    /// 25 gives 1.
    /// </summary>
    public static float LerpT(float from, float to, float t)
    {
        return Mathf.Clamp01((t - from) / (to - from));
    }
    /// <summary>
    /// 以16进制打印字节数据，方便调试
    /// </summary>
    /// <param name="bdata"></param>
    public static void DumpBytes(byte[] bdata, int len)
    {
        int i;
        int cursor = 0;
        char ph;
        // Each line holds 16 hex fields of three characters, an 8-space gap and 16 character
        // cells, 48 + 8 + 16 = 72. Hex text is inserted before the gap at cursor * 3 while
        // characters are appended after it, so bytes 0x41 0x42 build "41 42 ", the gap, then "AB".
        // len must not exceed the array length.
        StringBuilder sb = new StringBuilder("        ", 72);

        for (i = 0; i < len; i++)
        {
            sb.Insert(cursor * 3, string.Format("{0:X2} ", (int)bdata[i]));
            ph = (char)bdata[i];
            // Whitespace and control bytes print as dots so the character column keeps one cell
            // per byte.
            if (char.IsWhiteSpace(ph) || char.IsControl(ph))
            {
                ph = '.';
            }
            sb.Append(ph);
            cursor++;
            if (cursor == 16)
            {
                Logger.Log(sb.ToString());
                sb.Length = 0;
                sb.Append("        ");
                cursor = 0;
            }
        }

        if (cursor > 0)
        {
            // Pads a short last line with three spaces per missing byte so its character column
            // lines up with full lines.
            for (i = cursor; i < 16; i++)
            {
                sb.Insert(cursor * 3, "   ");
            }

            Logger.Log(sb.ToString());
        }
    }

    #region CRC32

    /// <summary>
    /// Builds the table for the reflected CRC-32 polynomial 0xEDB88320: each entry is its index
    /// shifted right eight times, xoring the polynomial whenever the bit shifted out is 1. The
    /// assignment in the inner loop is overwritten each pass, so only the value after the eighth
    /// shift remains.
    /// </summary>
    static private uint[] MakeCRC32Table()
    {
        uint[] crc32Value = new uint[256];

        for (uint i = 0; i < 256; i++)
        {
            uint tempI = i;
            for (int j = 0; j < 8; j++)
            {
                if (tempI % 2 == 0)
                {
                    tempI >>= 1;
                }
                else
                {
                    tempI = (tempI >> 1) ^ 0xEDB88320;
                }
                crc32Value[i] = tempI;
            }
        }

        return crc32Value;
    }

    static private readonly uint[] CRC32_TABLE = MakeCRC32Table();

    /// <summary>
    /// Starts from all ones and inverts the result, the common CRC-32 used by zip and PNG; the
    /// ASCII bytes of 123456789 give 0xCBF43926, and an empty array gives 0.
    /// </summary>
    static public uint CRC32(byte[] bytes)
    {
        uint crc32Value = 0xFFFFFFFF;
        for (int i = 0; i < bytes.Length; i++)
        {
            crc32Value = CRC32_TABLE[(crc32Value & 0xFF) ^ bytes[i]] ^ (crc32Value >> 8);
        }
        return ~crc32Value;
    }

    static public string CRC32String(byte[] bytes)
    {
        // "X" adds no padding, so a CRC of 0x0000ABCD prints as ABCD.
        return CRC32(bytes).ToString("X");
    }

    #endregion

    /// <summary>
    /// 判断两个vector是不是相差在一个offset内
    /// </summary>
    /// <param name="val1">值1</param>
    /// <param name="val2">值2</param>
    /// <param name="offset">误差</param>
    /// <returns>返回 两个向量是否在误差范围内</returns>
    public static bool IsEqual(Vector3 val1, Vector3 val2, Vector3 offset)
    {
        // Checks each axis separately against the matching offset component, a box rather than a
        // distance; an axis with a negative offset can never match.
        Vector3 value = val1 - val2;
        return (Mathf.Abs(value.x) <= offset.x && Mathf.Abs(value.y) <= offset.y && Mathf.Abs(value.z) <= offset.z);
    }

    public static Vector2 GetPivotValue(SpriteAlignment alignment)
    {
        switch (alignment)
        {
            case SpriteAlignment.Center:
                return new Vector2(0.5f, 0.5f);
            case SpriteAlignment.TopLeft:
                return new Vector2(0f, 1f);
            case SpriteAlignment.TopCenter:
                return new Vector2(0.5f, 1f);
            case SpriteAlignment.TopRight:
                return new Vector2(1f, 1f);
            case SpriteAlignment.LeftCenter:
                return new Vector2(0f, 0.5f);
            case SpriteAlignment.RightCenter:
                return new Vector2(1f, 0.5f);
            case SpriteAlignment.BottomLeft:
                return new Vector2(0f, 0f);
            case SpriteAlignment.BottomCenter:
                return new Vector2(0.5f, 0f);
            case SpriteAlignment.BottomRight:
                return new Vector2(1f, 0f);
            // Custom and any other value give (0, 0), the same as BottomLeft.
            default:
                return Vector2.zero;
        }
    }


    public static string InfoVO(int type, object message)
    {
        string pcolLog = null;
        string messageTypeName = message.GetType().ToString();

        // Matching is by substring of the full type name, so these frequent movement and fight
        // messages are never logged, and any type whose name contains one of these strings is
        // dropped as well.
        bool ignoreLogCmd = messageTypeName.Contains("Client.m_map_move_to")
            || messageTypeName.Contains("Client.m_fight_match_frame")
            || messageTypeName.Contains("Client.m_fight_match_op")
            || messageTypeName.Contains("Client.m_fight_udp_pack");

        // Types 1, 2 and 3 label the message as sent, received or a response; any other type, or
        // an ignored message, yields an empty string.
        if (type == 1 && !ignoreLogCmd)
        {
            pcolLog = "发送接口:" + messageTypeName + "\r\n" + DescribeProto(message, 1, true, true);
        }
        else if (type == 2 && !ignoreLogCmd)
        {
            pcolLog = "接收接口:" + messageTypeName + "\r\n" + DescribeProto(message, 1, true, true);
        }
        else if (type == 3 && !ignoreLogCmd)
        {
            pcolLog = "响应接口:" + messageTypeName + "\r\n" + DescribeProto(message, 1, true, true);
        }
        if (!string.IsNullOrEmpty(pcolLog))
        {
            // The timestamp uses DateTime's current-culture format.
            return DateTime.Now + "\t\t\t\t#" + pcolLog;
        }

        return "";
    }
    /// <summary>
    /// Renders obj as text indented by level tabs. Simple values print directly, strings quoted.
    /// For other objects each public field is rendered by kind: simple values inline, arrays with
    /// their length and elements, string-keyed dictionaries and CDict as key=value lines, and
    /// objects from the Assembly-CSharp assembly by recursion one level deeper; fields of any other
    /// type are left out.
    /// </summary>
    public static string DescribeProto(object obj, int level = 0, bool firstTab = true, bool lastNewline = true)
    {
        string tab = "";
        for (int i = 0; i < level; i++)
        {
            tab += "\t";
        }
        if (obj == null)
        {
            return (firstTab ? tab : "") + "null" + (lastNewline ? "\r\n" : "");
        }
        Type objType = obj.GetType();
        if (IsGeneralType(objType))
        {
            return (firstTab ? tab : "") + (objType == typeof(string) ? "\"" + obj + "\"" : obj) + (lastNewline ? "\r\n" : "");
        }

        string msg = "";
        bool isLineStart = true;

        foreach (FieldInfo fi in obj.GetType().GetFields())
        {
            Type type = fi.FieldType;

            if (IsGeneralType(type))
            {
                // When firstTab is false the first line carries no indent, so the text can
                // continue a line the caller has already begun, as the indexed array element lines
                // below do.
                msg += (isLineStart && !firstTab ? "" : tab) + fi.Name + " = " + DescribeProto(fi.GetValue(obj), 0, false);
                isLineStart = false;
                continue;
            }

            if (type.IsArray)
            {
                System.Array array = fi.GetValue(obj) as System.Array;
                Type elementType = type.GetElementType();
                string elementTypeStr = elementType.ToString();

                if (type == typeof(byte[]))
                {
                    var byteArray = array as byte[];
                    string byteArrayStr = "";
                    if (byteArray != null)
                    {
                        // Byte arrays show at most their first 100 values, each followed by a
                        // comma, and keep the full element type name because the trimming comes
                        // later.
                        for (int i = 0; i < 100 && i < byteArray.Length; i++)
                        {
                            byteArrayStr += byteArray[i] + ",";
                        }
                    }
                    msg += tab + fi.Name + " [" + elementTypeStr + "]" + (byteArray == null ? "null\r\n" : byteArrayStr + "\r\n");
                    continue;
                }

                // Keeps only the name after the last dot, so System.Int32 becomes Int32.
                int lastDotIndex = elementTypeStr.LastIndexOf('.');
                if (lastDotIndex >= 0)
                {
                    elementTypeStr = elementTypeStr.Substring(lastDotIndex + 1);
                }

                if (array == null)
                {
                    msg += tab + fi.Name + " [" + elementTypeStr + "] null\r\n";
                    isLineStart = false;
                    continue;
                }

                int len = array.Length;
                msg += tab + fi.Name + " [" + elementTypeStr + "] Length : " + len + "\r\n";

                msg += tab + "[\r\n";
                if (IsGeneralType(elementType))
                {
                    string list = "";
                    for (int i = 0; i < len; i++)
                    {
                        list += DescribeProto(array.GetValue(i), 0, false, false) + ";";
                        // Simple elements are joined with semicolons and flushed as a line once
                        // the pending text reaches 40 characters.
                        if (list.Length >= 40)
                        {
                            msg += tab + "\t" + list + "\r\n"; ;
                            list = "";
                        }
                    }
                    if (list.Length > 0)
                    {
                        msg += tab + "\t" + list + "\r\n"; ;
                    }
                }
                else
                {
                    for (var i = 0; i < len; i++)
                    {
                        // Element objects follow their index and are rendered two levels deeper.
                        msg += tab + "\t" + i + "\t" + DescribeProto(array.GetValue(i), level + 2, false, false) + ";\r\n";
                    }
                }

                msg += tab + "]\r\n";
				
                isLineStart = false;
            }
            else if (type == typeof(Dictionary<string, object>))
            {
                var dic = fi.GetValue(obj) as Dictionary<string, object>;

                if (dic == null)
                {
                    msg += tab + fi.Name + " = null\r\n";
                    continue;
                }

                msg += tab + fi.Name + " = [Dictionary](Count = " + dic.Count + ")\r\n";
                msg += tab + "[\r\n";

                foreach (var pair in dic)
                {
                    msg += (tab + "\t" + pair.Key + "=" + pair.Value + "\r\n");
                }

                msg += tab + "]\r\n";
            }
            else if (type == typeof(CDict))
            {
                var dic = fi.GetValue(obj) as CDict;

                if (dic == null)
                {
                    msg += tab + fi.Name + " = null\r\n";
                    continue;
                }

                msg += (tab + fi.Name + " = [CDict](Count = " + dic.Count + ")\r\n");
                msg += (tab + "[\r\n");

                foreach (var pair in dic)
                {
                    msg += (tab + "\t" + pair.Key + "=" + pair.Value + "\r\n");
                }

                msg += (tab + "]\r\n");
            }
            else if (type.AssemblyQualifiedName.Contains("Assembly-CSharp"))
            {
                var cscObj = fi.GetValue(obj);
                if (cscObj == null)
                {
                    msg += (isLineStart && !firstTab ? "" : tab) + fi.Name + " = null\r\n";
                }
                else
                {
                    msg += (isLineStart && !firstTab ? "" : tab) + fi.Name + " = \r\n" + DescribeProto(cscObj, level + 1);
                }

                isLineStart = false;
            }
        }

        // Without lastNewline one trailing \r\n is removed so the caller can append its own
        // separator.
        if (!lastNewline)
        {
            if (msg.EndsWith("\r\n"))
            {
                msg = msg.Remove(msg.Length - 2);
            }
        }
        return msg;
    }

    /// <summary>
    /// 是否可以直接调用ToString显示的类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    static bool IsGeneralType(Type type)
    {
        // Only enums, string and these seven value types print through ToString; short, char,
        // decimal and nullable types are not included.
        if (type.IsEnum ||
            type == typeof(int) ||
            type == typeof(bool) ||
            type == typeof(float) ||
            type == typeof(long) ||
            type == typeof(double) ||
            type == typeof(System.String) ||
            type == typeof(uint) ||
            type == typeof(byte))
        {
            return true;
        }
        return false;
    }

    static public string GetUTF8String(this byte[] buffer)
    {
        if (buffer == null)
        {
            return null;
        }

        // Buffers of three bytes or fewer are decoded directly without the byte order mark check.
        if (buffer.Length<=3)
        {
            return Encoding.UTF8.GetString(buffer);
        }

        //utf-8 code.
        byte[] utf8_flag = new byte[] { 0xEF, 0xBB, 0xBF };

        //check is has head flag.
        if (buffer[0] == utf8_flag[0] && buffer[1] == utf8_flag[1] && buffer[2] == utf8_flag[2])
        {
            // Encoding.UTF8.GetString would keep a leading byte order mark as U+FEFF, so the three
            // mark bytes are skipped before decoding.
            var encoding = new UTF8Encoding(false);
            return encoding.GetString(buffer, 3, buffer.Length - 3);
        }

        return Encoding.UTF8.GetString(buffer);
    }

    /// <summary>
    /// 获取平台内容
    /// </summary>
    /// <param name="groupName">组</param>
    /// <returns>目标内容</returns>
    static public string GetPlatformContent(string groupName)
    {
        // The platform key is Driver.m_platform converted to a string.
        return ConfigMgr.GetTextCfg<ConfigPlatformContent>().GetContent(groupName, SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.fnpidraw, Driver.m_platform + "");
    }

    /// <summary>
    /// 正则表达式
    /// </summary>
    static Regex mRegexSurrogate = new Regex(@"\p{Cs}");

    /// <summary>
    /// 过滤emoji并替换成通用问号
    /// </summary>
    static public char OnValidateEmojiInput(string text, int charIndex, char addedChar)
    {
        // \p{Cs} matches a single UTF-16 surrogate unit; characters outside the Basic Multilingual
        // Plane, most emoji among them, are made of such units. The signature fits Unity's
        // InputField.onValidateInput.
        if (mRegexSurrogate.IsMatch(addedChar + ""))
        {
            return '?';
        }
        return addedChar;
    }

    /// <summary>
    /// 过滤emoji，用于文本（替换为通用问号）
    /// </summary>
    /// <param name="content">文本content</param>
    /// <returns></returns>
    static public string FilterEmoji(string content)
    {
        // Each surrogate unit is replaced on its own, so one emoji stored as a surrogate pair
        // becomes "??".
        return mRegexSurrogate.Replace(content, "?");
    }

	public static bool TestRaySphere(Ray ray, Vector3 center, float radius)
	{
	    // Solves |origin + t*direction - center| = radius for a unit direction, which Unity's Ray
	    // keeps. c <= 0 means the origin is inside or on the sphere; otherwise b > 0 means the ray
	    // points away. Example: origin (0,0,-5), direction (0,0,1), center at zero, radius 1: c =
	    // 24, b = -5, b*b - c = 1, so it hits.
	    Vector3 m = ray.origin - center;
	    float c = Vector3.Dot(m, m) - radius*radius;
	    if (c <= 0.0f)
	    {
	        return true;
	    }
	 
	    float b = Vector3.Dot(m, ray.direction);
	    if (b > 0.0f)
	    {
	        return false;
	    }
	 
	    float disc = b*b - c;
	    if (disc < 0.0f)
	    {
	        return false;
	    }
	 
	    return true;
	}
}
