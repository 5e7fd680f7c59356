/*
 * One row of the leaderboard list below the podium. Binding a p_ranklist_data row sets the rank,
 * name and value, and shows a level or rank icon according to the static PanelRank.m_rankName.
 * Clicking the row opens player info for real players.
 */
using System;
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class RankItem : ItemRender
{
    /// <summary>
    /// The row's own GameObject, which serves as the click target.
    /// </summary>
    private GameObject m_goRank;
    private Text       m_txtRankNum;
    private Text       m_txtName;
    private Text       m_txtData;
    private LevelIcon  m_levelIcon;
    private SmallRankIcon  m_rankIcon;

    private headPortrait m_headPort;

    /// <summary>
    /// Last bound row, read by the click handler.
    /// </summary>
    private p_ranklist_data m_data;

    public override void Awake()
    {
        var trans = this.transform;
        m_goRank = this.gameObject;
        m_txtRankNum = trans.Find("rankNum").GetComponent<Text>();
        m_txtName = trans.Find("name").GetComponent<Text>();
        m_txtData = trans.Find("num").GetComponent<Text>();
        m_levelIcon = trans.Find("LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_rankIcon = trans.Find("SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_headPort = trans.Find("headPortrait").gameObject.AddComponent<headPortrait>();
        InitEvent();
    }

    protected override void OnSetData(object data)
    {
        m_data = data as p_ranklist_data;
        m_txtRankNum.text = m_data.rank.ToString();
        m_txtName.text = m_data.name;
        // Padding rows have val -1, so the value shows blank.
        m_txtData.text = m_data.val >= 0 ? m_data.val.ToString() : "";
        // The id check sends padding rows (id -1) to the last branch, so they never show an icon.
        if (PanelRank.m_rankName.StartsWith("level")&&m_data.id>0)
        {
            m_txtData.text = "";
            m_levelIcon.gameObject.TrySetActive(true);
            m_rankIcon .gameObject.TrySetActive(false);
            m_levelIcon.SetData(m_data.val);
        }
        else if (PanelRank.m_rankName.StartsWith("rank")&&m_data.id>0)
        {
            m_txtData.text = "";
            m_levelIcon.gameObject.TrySetActive(false);
            m_rankIcon.gameObject.TrySetActive(true);
            bool isKing = (PanelRank.m_rankName.Contains("killer") ? m_data.rank_killer_king : m_data.rank_survivor_king) > 0;
            m_rankIcon.SetData(m_data.val,isKing);
        }
        else
        {
            m_levelIcon.gameObject.TrySetActive(false);
            m_rankIcon .gameObject.TrySetActive(false);
        }

        // Padding rows have icon -1 and hide the portrait.
        if (m_data.icon == -1)
        {
            m_headPort.gameObject.TrySetActive(false);
        }
        else
        {
            m_headPort.gameObject.TrySetActive(true);
            m_headPort.SetData(m_data.icon);
        }       
    }

    private void InitEvent()
    {
        UGUIClickHandler.Get(m_goRank, true).onPointerClick += OnClickGo;
    }

    private void OnClickGo(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Ignores clicks on padding rows and on a row with no data.
        if (m_data != null && m_data.id > 0)
        {
            FriendModel.ViewPlayerInfo(m_data.id);
        }
    }
}
