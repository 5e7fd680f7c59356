/*
 * Renders one condition row for PanelRankMatchJinjiScore: a right or wrong mark and a colored
 * description. A value of 1 or more counts as met; 0 or less counts as not met. GetDesc resolves
 * names the same way RankMatchScoreItem does, plus two prefixes whose number is formatted into
 * fixed text without any config lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankMatchScoreJinjiItem : ItemRender
{
    private Text m_txtDesc;
    private Image m_imgWrong;
    private Image m_imgRight;
    private p_result_data m_data;
    public override void Awake()
    {
        m_txtDesc = transform.Find("desc").GetComponent<Text>();
        m_imgWrong = transform.Find("wrong").GetComponent<Image>();
        m_imgRight = transform.Find("right").GetComponent<Image>();
    }

    protected override void OnSetData(object data)
    {
        m_data = data as p_result_data;
        // The threshold is 1: value 1 shows the right mark in the first color, while 0 or a
        // negative value shows the wrong mark. Both marks are set on every call, so exactly one is
        // visible.
        string color = m_data.value >= 1 ? "5bd6ff" : "999999";
        m_imgWrong.gameObject.TrySetActive(m_data.value <= 0);
        m_imgRight.gameObject.TrySetActive(m_data.value >= 1);
        m_txtDesc.text = string.Format("<color=#{0}>{1}</color>", color, GetDesc(m_data.name));
    }

    private string GetDesc(string key)
    {
        if (key.Contains("behavior_score"))
        {
            return Logic.ConfigMgr.GetTextCfg<ConfigRankScore>().GetLine(int.Parse(key.Remove(0,"behavior_score_".Length))).Desc;
        }
        else if (key.Contains("continue_win"))
        {
            return Logic.ConfigMgr.GetTextCfg<ConfigRankScoreWin>().GetLine(int.Parse(key.Remove(0, "continue_win_".Length))).Desc;
        }
        else if (key.Contains("escaped_num"))
        {
            return Logic.ConfigMgr.GetTextCfg<ConfigRankScoreCampSurvivor>().GetLine(int.Parse(key.Remove(0, "escaped_num_".Length))).Desc;
        }
        else if (key.Contains("dead_num"))
        {
            return Logic.ConfigMgr.GetTextCfg<ConfigRankScoreCampKiller>().GetLine(int.Parse(key.Remove(0, "dead_num_".Length))).Desc;
        }
        else if (key.Contains("upgrade_kill_survivor"))
        {
            // "upgrade_kill_survivor_3" puts 3 into the text. Because this check follows the four
            // config prefixes, a name containing one of those is resolved there first.
            return string.Format("淘汰{0}人",int.Parse(key.Remove(0, "upgrade_kill_survivor_".Length)));
        }
        else if (key.Contains("upgrade_total_score"))
        {
            // "upgrade_total_score_1500" puts 1500 into the text.
            return string.Format("结算分数达到{0}", int.Parse(key.Remove(0, "upgrade_total_score_".Length)));
        }
        // Any other name, used whole, is the key into ConfigRankScoreOther.
        return Logic.ConfigMgr.GetTextCfg<ConfigRankScoreOther>().GetLine(key).Desc;
    }
}
