/*
 * Full-screen achievement panel with three tabs, numbered 1 (tabKiller), 2 (tabSurvivor) and 3
 * (tabCommon); m_achievementType holds the selected number and drives every config lookup. A tab
 * click, or any message handled by a HandleProto overload, calls UpdateView. UpdateView redraws
 * the header, the point digits and the mission grid, then sends the group's point status request.
 * The reward area is redrawn separately by UpdateRewardStatus when the
 * "ui_achievement_point_statuses" event fires. Point totals for the three tabs are cached in three
 * fields, filled together by toc_player_achievement_data and one group at a time by
 * toc_player_achievement_point.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelAchievement : BasePanel
{
    private Toggle m_tabSurvivor;///挑战者组
    private Toggle m_tabKiller;///馆长组
    private Toggle m_tabCommon;//通用组
    private ToggleGroup m_tg;
    private int m_achievementPointKiller;
    private int m_achievementPointSurvivor;
    private int m_achievementPointCommon;
    private Text m_txtGroupDesc;
    private List<Image> m_listPointNum;
    private Text m_txtGroupPointNum;
    private GameObject m_objReward;
    private Text m_txtGroupAllDone;
    private DataGrid m_achievementGrid;
    private DataGrid m_rewardGrid;
    private Button m_btnRewardPreview;
    private Button m_btnGetReward;
    private ConfigAchieveRewardLine m_rewardLine;
    /// <summary>
    /// Starts at 2 to match the survivor tab that OnShow selects.
    /// </summary>
    private int m_achievementType = 2;
    /// <summary>
    /// Name of the last clicked tab, so repeated clicks on the same tab are ignored. OnHide clears
    /// it so the next OnShow redraws.
    /// </summary>
    private string mLastToggle;

	public PanelAchievement()
	{
	    SetPanelPrefabPath("UI/Achievement/PanelAchievement");

		AddPreLoadRes("UI/Achievement/PanelAchievement", EResType.UI,  0);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/Achievement", EResType.Atlas, 0);
    }
	
	override public void Init()
	{
        m_listPointNum = new List<Image>();
        m_tabSurvivor = m_tran.Find("MainView/tabGroup/tabSurvivor").GetComponent<Toggle>();
	    m_tabKiller = m_tran.Find("MainView/tabGroup/tabKiller").GetComponent<Toggle>();
	    m_tabCommon = m_tran.Find("MainView/tabGroup/tabCommon").GetComponent<Toggle>();
        m_tg = m_tran.Find("MainView/tabGroup").GetComponent<ToggleGroup>();
	    // All toggles start off, and OnClickToggle turns the selected one on.
	    m_tg.SetAllTogglesOff();
	    m_tabSurvivor.gameObject.AddMissingComponent<ToggleLine>();
	    m_tabKiller.gameObject.AddMissingComponent<ToggleLine>();
	    m_tabCommon.gameObject.AddMissingComponent<ToggleLine>();
        // Four digit images, Image0 to Image3, which SetPointNum fills.
        for (int i = 0; i < 4; i++)
	    {
	        Image img = m_tran.Find(string.Format("MainView/rightTop/Image/txtPointNum/Image{0}", i)).GetComponent<Image>();
            m_listPointNum.Add(img);
	    }
	    m_txtGroupDesc = m_tran.Find("MainView/rightTop/Image/txtGroup").GetComponent<Text>();
	    m_txtGroupPointNum = m_tran.Find("MainView/rightTop/rewardObj/txtNum").GetComponent<Text>();
	    m_txtGroupAllDone = m_tran.Find("MainView/rightTop/Text").GetComponent<Text>();
	    m_objReward = m_tran.Find("MainView/rightTop/rewardObj").gameObject;
	    m_btnRewardPreview = m_tran.Find("MainView/rightTop/btnRewardPreview").GetComponent<Button>();
	    m_btnGetReward = m_tran.Find("MainView/rightTop/btnGetReward").GetComponent<Button>();
	    m_achievementGrid = m_tran.Find("MainView/ScrollDataGrid/content").gameObject.AddComponent<DataGrid>();
        m_achievementGrid.SetItemRender(m_tran.Find("MainView/ScrollDataGrid/content/item").gameObject, typeof(ItemAchievement));
	    m_achievementGrid.autoSelectFirst = false;
        m_achievementGrid.onItemSelected += OnDataGridItemSelect;
	    m_rewardGrid = m_tran.Find("MainView/rightTop/rewardObj/rewardList/content").gameObject.AddComponent<DataGrid>();
	    m_rewardGrid.SetItemRender(m_tran.Find("MainView/rightTop/rewardObj/rewardList/content/ItemRewardRender").gameObject, typeof (ItemRewardRender));
	    m_rewardGrid.autoSelectFirst = false;
    }

    void OnDataGridItemSelect(object data)
    {
       
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // Clicking the tab already shown does nothing, which avoids a repeat redraw and a repeat
        // server request.
        if (mLastToggle == target.name)
        {
            return;
        }
        mLastToggle = target.name;
        if (target.name == "tabKiller")
        {
            m_tabKiller.isOn = true;
            // Each tab sets the group number used by UpdateView, GetReward and the reward preview.
            m_achievementType = 1;
        }
        else if (target.name == "tabSurvivor")
        {
            m_tabSurvivor.isOn = true;
            m_achievementType = 2;
        }
        else if (target.name == "tabCommon")
        {
            m_tabCommon.isOn = true;
            m_achievementType = 3;
        }
        UpdateView ();
    }

    override public void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack"))
           .onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_tabKiller, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabSurvivor, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabCommon, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_btnGetReward, true).onPointerClick += OnGetReward;
        // The preview popup receives the current group number as its only parameter.
        UGUIClickHandler.Get(m_btnRewardPreview, true).onPointerClick +=
            (go, e) =>
            {
                UIManager.PopPanel<PanelAchievementGroupReward>(new object[] {m_achievementType});
            };
        // UpdateRewardStatus runs only on this event, never from UpdateView, so the reward area
        // updates only when this event fires.
        AddEventListener("ui_achievement_point_statuses", UpdateRewardStatus);
        AddEventListener("ui_bubble_change", UpdateBubble);
    }

    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
    }



    private void UpdateBubble()
    {
        // Each tab transform gets the bubble state for its own key. This runs on show and whenever
        // "ui_bubble_change" fires.
        BubbleManager.UpdateBubble("AchievementKiller", m_tabKiller.transform);
        BubbleManager.UpdateBubble("AchievementCommon", m_tabCommon.transform);
        BubbleManager.UpdateBubble("AchievementSurvivor", m_tabSurvivor.transform);
    }
    private void OnGetReward(GameObject go, PointerEventData pointerEventData)
    {
        // The enabled flag set by UpdateRewardStatus is the gate here. It is false whenever
        // m_rewardLine is null or the reward cannot be claimed.
        if (!m_btnGetReward.enabled)
        {
            return;
        }
        
        // A toc_player_achievement_point_reward message is handled below by redrawing through
        // UpdateView.
        NetLayer.Send(new tos_player_achievement_point_reward() {id = (uint) m_rewardLine.Id});
    }

	override public void OnDestroy()
	{
	}

	override public void OnHide()
    {
        // Resets to the survivor tab and clears mLastToggle, so the OnClickToggle call in OnShow
        // is not skipped as a repeat click.
        m_tabSurvivor.isOn = true;
        m_tabKiller.isOn = false;
        m_tabCommon.isOn = false;
        mLastToggle = "";
    }
	
	override public void OnShow() 
	{
        // A null event is acceptable because OnClickToggle reads only target.name.
        OnClickToggle(m_tabSurvivor.gameObject, null);
        UpdateBubble();
        // Requests the point totals; the toc_player_achievement_data handler fills the three point
        // fields and redraws.
        NetLayer.Send(new tos_player_achievement_data());
        GameDispatcher.Dispatch ("ui_show_btn_group", false);
	}

    private void SetPointNum(int num)
    {
        // Shows one image per decimal digit and hides the rest. For example, 125 shows Image0 to
        // Image2 as countdown_1, countdown_2 and countdown_5, and hides Image3.
        char[] chars = num.ToString().ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            m_listPointNum[i].gameObject.TrySetActive(true);
            m_listPointNum[i].SetSprite(ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", chars[i])), "");
        }
        for (int i = chars.Length; i < m_listPointNum.Count; i++)
        {
            m_listPointNum[i].gameObject.TrySetActive(false);
        }
    }

    private void HandleProto(toc_player_get_mission_reward data)
    {
        UpdateView();
    }

    private void HandleProto(toc_player_achievement_point_reward data)
    {
        UpdateView();
    }

    private void HandleProto(toc_player_achievement_data data)
    {
        m_achievementPointKiller = (int) data.point_killer;
        m_achievementPointSurvivor = (int) data.point_survivor;
        m_achievementPointCommon = (int) data.point_general;
        UpdateView();
    }

    private void HandleProto(toc_player_achievement_point data)
    {
        // Group ids 1, 2 and 3 follow the same numbering as m_achievementType. Any other id
        // changes no total but still triggers a redraw.
        if (data.group_id == 1)
        {
            m_achievementPointKiller = (int) data.point;
        }
        else if (data.group_id == 2)
        {
            m_achievementPointSurvivor = (int) data.point;
        }
        else if (data.group_id == 3)
        {
            m_achievementPointCommon = (int)data.point;
        }
        UpdateView();
    }

    public void UpdateView()
    {
        // Any type other than 1 or 2 is labelled as the common group.
        m_txtGroupDesc.text = string.Format("{0}成就点",
            m_achievementType == 1 ? "馆长" : (m_achievementType == 2 ? "挑战者" : "通用"));
        SetPointNum(
            m_achievementType == 1 ? m_achievementPointKiller : (m_achievementType == 2 ? m_achievementPointSurvivor : m_achievementPointCommon));
        m_achievementGrid.Data = GetGroupMissions();
        // The group number is sent as a byte, which holds the values 1 to 3 that the tabs set.
        NetLayer.Send(new tos_player_achievement_point_status() {group_id = (byte) m_achievementType});
    }

    private void UpdateRewardStatus()
    {
        int point = m_achievementType == 1 ? m_achievementPointKiller : (m_achievementType == 2 ? m_achievementPointSurvivor : m_achievementPointCommon);
        // A null result means no further reward applies, and the area switches to the all-done
        // text.
        m_rewardLine = GetReward (point);
        if (m_rewardLine == null)
        {
            m_objReward.TrySetActive(false);
            m_txtGroupAllDone.gameObject.TrySetActive(true);
            m_txtGroupAllDone.text = string.Format("已完成{0}组内所有成就点奖励",
                m_achievementType == 1 ? "馆长" : (m_achievementType == 2 ? "挑战者" : "通用"));
            // Disabling the button also blocks OnGetReward, which checks enabled before it reads
            // m_rewardLine.
            m_btnGetReward.enabled = false;
            m_btnGetReward.gameObject.SetGoGrayShader(true);
            return;
        }else{
            m_objReward.TrySetActive(true);
            m_txtGroupAllDone.gameObject.TrySetActive(false);
        }
        // Labels the reward with its required points and lists the items of the reward that the
        // line refers to.
        m_txtGroupPointNum.text = string.Format("{0}奖励：", m_rewardLine.AchievePoint);
        m_rewardGrid.Data = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine( m_rewardLine.Reward).ItemList;
        // The reward can be claimed only when the points reach the threshold and it is not already
        // recorded as taken. For example, 120 points against a threshold of 100, not yet taken,
        // enables and ungrays the button.
        bool canReceive = point >= m_rewardLine.AchievePoint && !AchievementDataMananger.HasGetReward(m_rewardLine.GroupId, m_rewardLine.Id);
        m_btnGetReward.enabled = canReceive;
        m_btnGetReward.gameObject.SetGoGrayShader(!canReceive);
    }

    /// <summary>
    /// Walks the group's reward lines in config order and returns the first one whose status is not
    /// ACHIEVEMENT_GOT. If every line is taken and num is below the first line's AchievePoint, it
    /// falls back to the first line; for example, all taken, num 30 and a first threshold of 50
    /// gives list[0]. Otherwise it returns null.
    /// </summary>
    public ConfigAchieveRewardLine GetReward(int num)
    {
        ConfigAchieveRewardLine line = null;
        List<ConfigAchieveRewardLine> list = Logic.ConfigMgr.GetTextCfg<ConfigAchieveReward>().GetAchieveRewardByGroupId(m_achievementType);
        for (int i = 0; i < list.Count; i++)
        {
            if (AchievementDataMananger.AchievementPointStatus(m_achievementType, list[i].Id) != AchievementDataMananger.STATE_TYPE.ACHIEVEMENT_GOT)
            {
                line = list[i];break;
            }
        }
        if (line == null && num < list[0].AchievePoint)
        {
            line = list[0];
        }
        return line;
    }

    /// <summary>
    /// Takes all achievement mission lines of the current group, reduced to one per team and
    /// ordered by SortMissionList.
    /// </summary>
    private ConfigMissionLine[] GetGroupMissions()
    {
        List<ConfigMissionLine> list = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetListByTypeAndGroup((int)PlayerMissionData.MISSION_TYPE.ACHIEVEMENT, m_achievementType);
        return SortMissionList(list);
    }

    /// <summary>
    /// Keeps one line per TeamId: the first line seen, replaced by the team's next line while the
    /// kept line has State 3. A team therefore shows its first line in config order whose state is
    /// not 3, or its last line if every state is 3; for example, A(3), B(1), C(0) keeps B. Lines
    /// with State 2 come first, followed by the rest sorted by Index in descending order.
    /// </summary>
    private ConfigMissionLine[] SortMissionList(List<ConfigMissionLine> list)
    {
        List<ConfigMissionLine> listDone = new List<ConfigMissionLine>();
        List<ConfigMissionLine> listNotDone = new List<ConfigMissionLine>();
        Dictionary<int, ConfigMissionLine> map = new Dictionary<int, ConfigMissionLine>();
        for (int i = 0; i < list.Count; i++)
        {
            SyncMission syncMission = PlayerMissionData.singleton.GetMission(list[i].ID);
            // Copies the player's current status into the config line's State, which the selection
            // and sorting below read.
            list[i].State = (int)syncMission.m_status;
            if (!map.ContainsKey(list[i].TeamId))
            {
                map.Add(list[i].TeamId, list[i]);
            }
            else if (map[list[i].TeamId].State == 3)
            {
                map[list[i].TeamId] = list[i];
            }
        }
        listDone.Clear();
        listNotDone.Clear();
        foreach (KeyValuePair<int,ConfigMissionLine> line in map)
        {
            if (line.Value.State == 2)
            {
                listDone.Add(map[line.Value.TeamId]);
            }
            else
            {
                listNotDone.Add(map[line.Value.TeamId]);
            }
        }
        // Sorts in descending order of Index because n is compared to m.
        listNotDone.Sort((m, n) => n.Index.CompareTo(m.Index));
        listDone.AddRange(listNotDone);
        return listDone.ToArray();
    }

    /// <summary>
    /// Reorders the given mission ids in place by ascending config Index. For example, ids [7, 3]
    /// with Index 2 and 1 become [3, 7].
    /// </summary>
    public static void SortByIndex(List<int> missionList)
    { 
        List<ConfigMissionLine> list = new List<ConfigMissionLine>();
        for (int i = 0; i < missionList.Count; i++)
        {
            int id = missionList[i];
            list.Add(PlayerMissionData.singleton.GetMissionCfg(id));
        }
        list.Sort((m1, m2) => m1.Index.CompareTo(m2.Index));
        for (int i = 0; i < missionList.Count; i++)
        {
            missionList[i] = list[i].ID;
        }
    }
}
