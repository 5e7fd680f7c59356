/*
 * Reads JSON text into plain values and writes such values back out as JSON. Load walks the text
 * with a shared position index that each reader moves past what it consumed. ReadValue picks a
 * reader from the first non-space character and recurses for objects and arrays. Save walks a
 * value tree and picks a JSON form from the value's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Thrift.Protocol
{
    /// <summary>
    /// JSON text to and from the game's plain values: an object becomes a CDict, an array an
    /// object[], a number an int, long or double, and true/false/null as they are.
    /// </summary>
    public static class CJsonHelper
    {
        public enum CDictFormat
        {
            Horizontal,
        }

        /// <summary>
        /// One value is parsed, then only whitespace may remain. For example, "1 2" fails at
        /// position 2.
        /// </summary>
        public static object Load(string json)
        {
            int pos = 0;
            object val = ReadValue(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos != json.Length)
                throw new FormatException("json: unexpected text at " + pos);
            return val;
        }

        /// <summary>
        /// Returns null when the top-level value is not an object, e.g. for "[1]" or "5".
        /// </summary>
        public static CDict LoadCDict(string json)
        {
            return Load(json) as CDict;
        }

        public static string Save(object val)
        {
            var sb = new StringBuilder();
            Write(sb, val);
            return sb.ToString();
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                ++pos;
        }

        static object ReadValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw new FormatException("json: unexpected end");
            char c = s[pos];
            if (c == '{')
            {
                var dict = new CDict();
                ++pos;
                SkipSpace(s, ref pos);
                // An empty object returns at once. Otherwise, pairs are read until a '}' follows a
                // value instead of a ','.
                if (s[pos] == '}') { ++pos; return dict; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ReadString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    dict[key] = ReadValue(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (s[pos] == ',') { ++pos; continue; }
                    Expect(s, ref pos, '}');
                    return dict;
                }
            }
            if (c == '[')
            {
                var list = new List<object>();
                ++pos;
                SkipSpace(s, ref pos);
                // An empty array gives an object[] of length 0, not null.
                if (s[pos] == ']') { ++pos; return list.ToArray(); }
                while (true)
                {
                    list.Add(ReadValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (s[pos] == ',') { ++pos; continue; }
                    Expect(s, ref pos, ']');
                    return list.ToArray();
                }
            }
            if (c == '"')
                return ReadString(s, ref pos);
            // Literals are matched as prefixes. In "truex" the leftover "x" makes Load's end check
            // or the enclosing Expect fail.
            if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0) { pos += 4; return true; }
            if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0) { pos += 5; return false; }
            if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0) { pos += 4; return null; }
            int start = pos;
            // Any run of sign, digit, dot or exponent characters is taken, and parsing decides if
            // it is a number.
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
                ++pos;
            string num = s.Substring(start, pos - start);
            if (num.Length == 0)
                throw new FormatException("json: unexpected '" + c + "' at " + start);
            int i;
            long l;
            // The narrowest type wins. "42" gives int 42, "3000000000" is too big for int and
            // gives a long, and "1.5" or "1e3" fail integer parsing and give double 1.5 and 1000.
            // A malformed run such as "1-2" makes double.Parse throw.
            if (int.TryParse(num, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (long.TryParse(num, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c)
                throw new FormatException("json: '" + c + "' expected at " + pos);
            ++pos;
        }

        static string ReadString(string s, ref int pos)
        {
            Expect(s, ref pos, '"');
            var sb = new StringBuilder();
            while (s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // After a backslash, n, r, t, b and f become control characters and u takes the
                // next four hex digits. Any other character is kept as itself, which covers \", \\
                // and \/.
                c = s[pos++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(pos, 4), 16)); pos += 4; break;
                    default: sb.Append(c); break;
                }
            }
            // The closing quote is skipped.
            ++pos;
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object val)
        {
            // Order matters here. A string is IEnumerable and a dictionary is IEnumerable, so both
            // must be tested before the general IEnumerable branch. Otherwise a string would be
            // written as an array of characters.
            if (val == null)
                sb.Append("null");
            else if (val is bool)
                sb.Append((bool)val ? "true" : "false");
            else if (val is string || val is char || val is Enum)
                WriteString(sb, val.ToString());
            else if (val is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)val)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    // Keys are written with ToString, so an int key 5 becomes "5" and loads back
                    // as a string key.
                    WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (val is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)val)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (val is IFormattable)
                sb.Append(((IFormattable)val).ToString(null, CultureInfo.InvariantCulture));
            else
                WriteString(sb, val.ToString());
        }

        static void WriteString(StringBuilder sb, string str)
        {
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
