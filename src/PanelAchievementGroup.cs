/*
 * Popup listing the lines of one achievement team, opened from a grid cell with its GroupId and
 * TeamId as parameters. Init binds the three item slots, item0 to item2. OnShow takes the title
 * and description from the team's first line, passes each line to one slot and hides any slots
 * left over.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelAchievementGroup : BasePanel
{
    private Text m_txtTitle;
    private Text m_txtDesc;
    private List<ItemAchievementGroup> m_list;
    private int m_groupId;
    private int m_teamId;

	public PanelAchievementGroup()
	{
	    SetPanelPrefabPath("UI/Achievement/PanelAchievementGroup");

		AddPreLoadRes("UI/Achievement/PanelAchievementGroup", EResType.UI,  0);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/Achievement", EResType.Atlas, 0);
    }
	
	override public void Init()
	{
        m_list = new List<ItemAchievementGroup>();
	    m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
	    m_txtDesc = m_tran.Find("desc").GetComponent<Text>();
	    for (int i = 0; i < 3; i++)
	    {
            // The three slots are created once here and reused by every OnShow.
            ItemAchievementGroup item = m_tran.Find(string.Format("mainView/item{0}", i)).gameObject.AddComponent<ItemAchievementGroup>();
	        m_list.Add(item);
	    }
    }

    override public void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose"))
           .onPointerClick += OnClickBtnClose;
    }

    private void OnClickBtnClose(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }
	
	override public void OnDestroy()
	{
	}

    override public void OnHide()
    {
    }
	
	override public void OnShow() 
	{
        if (!HasParams(1))
        {
            return;
        }
        m_groupId = (int)m_params[0];
        m_teamId = (int) m_params[1];
        // All slots are reactivated first because a previous show may have hidden some of them.
        for (int i = 0; i < 3; i++)
        {
            m_list[i].gameObject.TrySetActive(true);
        }
        List<ConfigMissionLine> list = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetListByTypeAndGroupAndTeam((int)PlayerMissionData.MISSION_TYPE.ACHIEVEMENT, m_groupId, m_teamId);
        m_txtTitle.text = list[0].Name;
        m_txtDesc.text = list[0].AchieveDesc;
        for (int i = 0; i < list.Count; i++)
        {
            m_list[i].SetData(list[i]);
        }
        // With two lines, item0 and item1 get data and item2 is hidden.
        for (int i = list.Count; i < m_list.Count; i++)
        {
            m_list[i].gameObject.TrySetActive(false);
        }
	}
}
