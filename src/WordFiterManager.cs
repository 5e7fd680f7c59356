/*
 * Censors and checks chat text. A local word list is loaded in Init. The remote regex list is
 * either fetched from a URL or read back from a PlayerPrefs cache, depending on config value
 * "jason_regex_data", the day and the cached state. Fiter and ChatCanSend first strip color, size,
 * italic and bold tags. Then they match the words case-insensitively against a lowercased copy of
 * the text. isFiterCheat runs the parsed regex list. All state is held in static fields, so Init
 * must run before Fiter or ChatCanSend.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// 过滤敏感词
/// </summary>
static class WordFiterManager
{
    /// <summary>
    /// PlayerPrefs keys for the cache: load timestamp, URL-escaped response, and the config value
    /// the response was fetched under.
    /// </summary>
    const string JASON_LAST_LOAD_TIME = "jason_last_load_time";
    const string JASON_REGEX_STRING = "jason_regex_string";
    const string JASON_REGEX_CONFIG_SIGN = "jason_regex_config_sign";

    /// <summary>
    /// Plain words from "Text/WordFilter". While null, Fiter returns its input unchanged and
    /// ChatCanSend returns true.
    /// </summary>
    static string[] m_wordFiterArr;
    /// <summary>
    /// Regex patterns parsed from the web response. While null, isFiterCheat returns false.
    /// </summary>
    static string[] m_wordCheatFiterArr;
    static Regex[] m_regHtmlSigns;
    static string[] m_htmlSigns;

    public static void Init()
    {
        ResourceManager.LoadTextLine("Text/WordFilter", delegate(string[] strings)
        {
            m_wordFiterArr = strings;
        });
        // Lazy ".*?" removes each opening tag only up to its first ">", leaving the following text
        // intact.
        m_regHtmlSigns = new Regex[] {
            new Regex("<color=.*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline),
            new Regex("<size=.*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
        };
        // Fixed tags are removed at their first occurrence only, since each is searched once.
        m_htmlSigns = new string[] { "</color>","</size>","<i>","</i>","<b>","</b>" };
    }


    static void LoadJasonData()
    {
        var a = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["jason_regex_data_url"];
        if (a == null) return;
        // The query becomes "?v=" plus the config value and "s" (when present), then the
        // timestamp, e.g. value 3 at stamp 1000 gives "?v=3s1000".
        string url = a.ValueStr + "?v=";

        a = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["jason_regex_data"];
        if (a != null)
        {
            url += a.ValueInt + "s";
        }
        url += TimeUtil.GetNowTimeStamp();
        ResourceManager.LoadWebData(url, LoadWebDataBack);
    }

    static void InitCheatFiter()
    {
        //是否开启json远程加载
        var a = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["jason_regex_data"];
        // A missing config entry does not disable loading; only an explicit 0 does.
        if (a != null && a.ValueInt == 0)
        {
            //关闭
            return;
        }
        if (PlayerPrefs.HasKey(JASON_LAST_LOAD_TIME))
        {
            // 是否第一次加载
            int lastLoadTime = PlayerPrefs.GetInt(JASON_LAST_LOAD_TIME, -1);
            if (lastLoadTime == -1)
            {
                LoadJasonData();
                return;
            }
            // 是否跨天
            DateTime a0 = TimeUtil.GetTime(lastLoadTime);
            DateTime b0 = TimeUtil.GetNowTime();
            // Compares calendar dates, so a load just before midnight is refetched right after it.
            if (a0.Day != b0.Day || a0.Year != b0.Year || a0.Month != b0.Month)
            {
                LoadJasonData();
                return;
            }
            // 后台配置是否有变更
            if (PlayerPrefs.HasKey(JASON_REGEX_CONFIG_SIGN))
            {
                // When the config entry is missing, the sign check is skipped and the cache is
                // still used.
                if (a != null && a.ValueInt != PlayerPrefs.GetInt(JASON_REGEX_CONFIG_SIGN, -1))
                {
                    LoadJasonData();
                    return;
                }
            }
            else
            {
                LoadJasonData();
                return;
            }
            //读取字串
            if (PlayerPrefs.HasKey(JASON_REGEX_STRING))
            {
                string str = PlayerPrefs.GetString(JASON_REGEX_STRING, "");
                if (str == "")
                {
                    LoadJasonData();
                    return;
                }
                // The cache is stored URL-escaped by LoadWebDataBack, so it is unescaped before
                // parsing.
                parseWebJasonRegexData(WWW.UnEscapeURL(str));
            }
            else
            {
                LoadJasonData();
            }
        }
        else
        {
            LoadJasonData();
        }
    }

    static void LoadWebDataBack(string str)
    {
        // The timestamp, payload and sign are saved together so the next InitCheatFiter can reuse
        // this response.
        PlayerPrefs.SetInt(JASON_LAST_LOAD_TIME, TimeUtil.GetNowTimeStamp());
        PlayerPrefs.SetString(JASON_REGEX_STRING, WWW.EscapeURL(str));
        var a = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["jason_regex_data"];
        if (a != null)
        {
            PlayerPrefs.SetInt(JASON_REGEX_CONFIG_SIGN, a.ValueInt);
        }
        PlayerPrefs.Save();
        parseWebJasonRegexData(str);

    }
    static void parseWebJasonRegexData(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        // Parses a JSON array of {"reg":"..."} objects by string splitting. For example,
        // [{"reg":"a"},{"reg":"b"}], splits into a"}, and b"}], which are trimmed to a and b.
        string tempStr = str.Replace("\r\n", "");
        tempStr = tempStr.Replace("[{\"reg", "{\"reg");
        var arr = tempStr.Split(new string[] { "{\"reg\":\"" }, StringSplitOptions.RemoveEmptyEntries);
        int len = arr.Length;
        m_wordCheatFiterArr = new string[len];
        for (int i = 0; i < len; i++)
        {
            if (i == len - 1)
            {
                // Only the last piece carries the closing "]," suffix.
                m_wordCheatFiterArr[i] = arr[i].Replace("\"}],", "");
            }
            else
            {
                m_wordCheatFiterArr[i] = arr[i].Replace("\"},", "");
            }
            //去除转义符 \/u 和 \/
            m_wordCheatFiterArr[i] = m_wordCheatFiterArr[i].Replace("\\/u", "");
            m_wordCheatFiterArr[i] = m_wordCheatFiterArr[i].Replace("\\/", "");
        }
    }
    public static bool isFiterCheat(string content)
    {
        bool ret = false;
        if (string.IsNullOrEmpty(content))
        {
            return ret;
        }
        var a = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["jason_regex_data"];
        if (a == null)
        {
            return ret;
        }
        if (a.ValueInt == 0)
        {
            //关闭
            return ret;
        }
        if (m_wordCheatFiterArr == null)
        {
            //没有加载
            return ret;
        }
        foreach (string item in m_wordCheatFiterArr)
        {
            // Each pattern is compiled on every call. The first match returns true.
            Regex mreg = new Regex(item);
            if (mreg.IsMatch(content))
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    public static string Fiter(string content)
    {
        if (m_wordFiterArr == null)
            return content;
        int indexOf;
        // Tag removal happens before word matching, so a tag inside a word cannot hide it.
        for(int i=0;i<m_htmlSigns.Length;i++){
            indexOf = content.IndexOf(m_htmlSigns[i],StringComparison.OrdinalIgnoreCase);
        if(indexOf != -1)
               content = content.Remove(indexOf, m_htmlSigns[i].Length);
        }
        for (int i = 0; i < m_regHtmlSigns.Length; i++)
        {
            content = m_regHtmlSigns[i].Replace(content, "");
        }
        if (content.IndexOf("<color>") != -1)
            content = content.Replace("<color>", "");
        string replaceStr = content.ToLower();
        for (int i = 0; i < m_wordFiterArr.Length; i++)
        {
            // Each match is replaced by a single "*" in both the original and the lowercase copy,
            // so their indices stay aligned. For example, "BadWord x" with "badword" becomes "*
            // x".
            while (replaceStr.IndexOf(m_wordFiterArr[i].ToLower()) != -1)
            {
                int beginIndex = replaceStr.IndexOf(m_wordFiterArr[i].ToLower());
                content = content.Remove(beginIndex, m_wordFiterArr[i].Length);
                content = content.Insert(beginIndex, "*");
                replaceStr = replaceStr.Remove(beginIndex, m_wordFiterArr[i].Length);
                replaceStr = replaceStr.Insert(beginIndex, "*");
            }
        }
        return content;
    }
    public static bool ChatCanSend(string content)
    {
        if (m_wordFiterArr == null)
            return true;
        int indexOf;
        for (int i = 0; i < m_htmlSigns.Length; i++)
        {
            indexOf = content.IndexOf(m_htmlSigns[i], StringComparison.OrdinalIgnoreCase);
            if (indexOf != -1)
                content = content.Remove(indexOf, m_htmlSigns[i].Length);
        }
        for (int i = 0; i < m_regHtmlSigns.Length; i++)
        {
            content = m_regHtmlSigns[i].Replace(content, "");
        }
        if (content.IndexOf("<color>") != -1)
            content = content.Replace("<color>", "");
        string replaceStr = content.ToLower();
        for (int i = 0; i < m_wordFiterArr.Length; i++)
        {
            // Uses the same stripping as Fiter, but returns false at the first listed word instead
            // of censoring it.
            if (replaceStr.IndexOf(m_wordFiterArr[i].ToLower()) != -1)
                return false;
        }
        return true;
    }

    public static void Destroy()
    {
        // Only the plain word list is cleared. The parsed regex list is kept.
        m_wordFiterArr = null;
    }


}
