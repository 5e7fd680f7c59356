/*
 * Renders one score-breakdown row: the signed value and a description, both colored by sign.
 * GetDesc picks a config table by which substring the row name contains and parses the number
 * after the fixed prefix as the line key. Names that match no prefix are looked up whole in
 * ConfigRankScoreOther.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankMatchScoreItem : ItemRender
{
    private Text m_txtDesc;
    private Text m_txtScore;
    private p_result_data m_data;
    public override void Awake()
    {
        m_txtDesc = transform.Find("desc").GetComponent<Text>();
        m_txtScore = transform.Find("score").GetComponent<Text>();
    }

    protected override void OnSetData(object data)
    {
        m_data = data as p_result_data;
        // Zero counts as non-negative, so it gets the first color and a plus sign: 0 shows "+0"
        // and -5 shows "-5".
        string color = m_data.value >= 0 ? "5bd6ff":"999999";
        m_txtScore.text = string.Format("<color=#{0}>{1}{2}</color>", color, m_data.value >= 0 ? "+" : "", m_data.value);
        m_txtDesc.text = string.Format("<color=#{0}>{1}</color>", color, GetDesc(m_data.name));
    }

    private string GetDesc(string key)
    {
        if (key.Contains("behavior_score"))
        {
            return Logic.ConfigMgr.GetTextCfg<ConfigRankScore>().GetLine(int.Parse(key.Remove(0, "behavior_score_".Length))).Desc;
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
        else if(key.Equals("newer"))
        {
            // A row named "newer" raises the event that shows PanelRankMatchScore's tip text. It
            // then still falls through to the ConfigRankScoreOther lookup.
            GameDispatcher.Dispatch("rank_game_newer");
        }
        return Logic.ConfigMgr.GetTextCfg<ConfigRankScoreOther>().GetLine(key).Desc;
    }
}
