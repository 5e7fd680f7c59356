/*
 * Shows a player's career panel with three tabs (overall, battle history, battle data), each
 * backed by a child view registered with a Tabbar. Showing it requests data for the player id
 * passed as the first parameter, or for the local role when none is given, and resets to the
 * overall tab. A received reply is stored in the static m_protoData and announced with
 * ui_view_player_data, so child views can read it. Hiding the panel clears that reply and resets
 * both expandable tabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelPlayerInfo : BasePanel
{
    private Button m_btnClose;
    private Button m_btnRule;

    private Toggle m_toggleOverall;
    private Toggle m_toggleBattleHistory;
    private Toggle m_toggleBattleData;
    private ExpandToggle m_ExpandBattleHistory;
    private ExpandToggle m_ExpandBattleData;

    /// <summary>
    /// Both dictionaries use the same toggle-name keys, which lets Init pair each toggle with its
    /// view in the tab bar and lets OnTabChange look up the view by tab name.
    /// </summary>
    private Dictionary<string, BasePanel> viewDic;
    private Dictionary<string, Toggle> toggleDic;

    Tabbar m_tabbar;

    internal static toc_player_view_player m_protoData;
    
    public PanelPlayerInfo()
    {
        SetPanelPrefabPath("UI/PlayerInfo/PanelPlayerInfo");

        AddPreLoadRes("UI/PlayerInfo/PanelPlayerInfo", EResType.UI);
        AddPreLoadRes("Atlas/Balance", EResType.Atlas);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Battle", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
        AddPreLoadRes("Atlas/PlayerInfo", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);

        AddPreLoadPanel<PanelCareerOverall>();
        AddPreLoadPanel<PanelCareerBattleHistory>();
        AddPreLoadPanel<PanelCareerBattleData>();
    }

    public override void Init()
    {
        m_btnClose = m_tran.Find("bg/btnClose").GetComponent<Button>();
        m_btnRule = m_tran.Find("bg/btnRule").GetComponent<Button>();

        m_toggleOverall = m_tran.Find("bg/ToggleList/content/ToggleOverall").GetComponent<Toggle>();
        m_toggleBattleHistory = m_tran.Find("bg/ToggleList/content/BattleHistory/ToggleBattleHistory").GetComponent<Toggle>();
        m_ExpandBattleHistory = m_toggleBattleHistory.gameObject.AddComponent<ExpandToggle>();
        m_toggleBattleData = m_tran.Find("bg/ToggleList/content/BattleData/ToggleBattleData").GetComponent<Toggle>();
        m_ExpandBattleData = m_toggleBattleData.gameObject.AddComponent<ExpandToggle>();
        
        viewDic = new Dictionary<string, BasePanel>();
        viewDic.Add("ToggleOverall", AddView<PanelCareerOverall>());
        viewDic.Add("ToggleBattleHistory", AddView<PanelCareerBattleHistory>());
        viewDic.Add("ToggleBattleData", AddView<PanelCareerBattleData>());


        toggleDic = new Dictionary<string, Toggle>();
        toggleDic.Add("ToggleOverall", m_toggleOverall);
        toggleDic.Add("ToggleBattleHistory", m_toggleBattleHistory);
        toggleDic.Add("ToggleBattleData", m_toggleBattleData);

        m_tabbar = m_tran.Find("bg/ToggleList/content").gameObject.AddComponent<Tabbar>();
        foreach (var item in toggleDic.Keys)
        {
            m_tabbar.AddTab(item, toggleDic[item], viewDic[item]);
        }

        // The history and data tabs start non-interactable, so only the overall tab can be chosen
        // until something re-enables them.
        m_toggleBattleHistory.interactable = false;
        m_toggleBattleData.interactable = false;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnClose).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_btnRule).onPointerClick += OnClickBtnRule;
        // Clicking one tab collapses the expanded state of the others: overall collapses both, and
        // each expandable tab collapses the other one.
        UGUIClickHandler.Get(m_toggleOverall).onPointerClick += (param0, param1) => { m_ExpandBattleHistory.ViewFlag = false; m_ExpandBattleData.ViewFlag = false; };
        UGUIClickHandler.Get(m_toggleBattleHistory).onPointerClick += (param0, param1) => { m_ExpandBattleData.ViewFlag = false;};
        UGUIClickHandler.Get(m_toggleBattleData).onPointerClick += (param0, param1) => {  m_ExpandBattleHistory.ViewFlag = false;};
        m_tabbar.onTabChange += OnTabChange;
        m_ExpandBattleHistory.onTabClick += OnTabClickBattleHistory;
        m_ExpandBattleData.onTabClick += OnTabClickBattleData;

    }

    public override void OnShow()
    {
        long playerId;
        if (HasParams(1))
        {
            // The parameter must be a boxed long; unboxing a boxed int straight to long throws
            // InvalidCastException.
            playerId = (long)m_params[0];
        }
        else
        {
            playerId = PlayerSystem.roleId;
        }
        ReqCareerInfo(playerId);

        // Showing the overall tab on every open returns the panel to that view, whichever tab was
        // selected when it was last hidden.
        m_tabbar.ShowTab("ToggleOverall", null, false);
    }

    public override void OnHide()
    {
        // Clearing the static reply keeps a later open from showing the previous player's data
        // before the new reply arrives.
        m_protoData = null;

        m_ExpandBattleHistory.Reset();
        m_ExpandBattleData.Reset();
    }

    public override void OnDestroy()
    {

    }

    void OnClickBtnRule(GameObject target, PointerEventData eventData)
    {
        ConfigRuleIntroLine cfg;
        if (Logic.ConfigMgr.GetTextCfg<ConfigRuleIntro>().TryGet("playerInfo", out cfg) == false)
        {
            return;
        }
        // The config text stores line breaks as a backslash followed by n, which are turned into
        // real newlines here; if no playerInfo entry exists the click does nothing.
        UIManager.ShowRuleIntro(cfg.Title, cfg.Content.Replace("\\n", "\n"), cfg.LeftAlign, cfg.CanScroll, 1.3f, 0, 0);
    }
    void OnTabChange(string tabName)
    {
        // Only the overall tab triggers a view switch in this handler; the other two tabs get no
        // view change from it.
        if (tabName == "ToggleOverall")
        {
            ShowView(viewDic[tabName], null, false);
        }
    }

    void OnTabClickBattleHistory(string tabName)
    {

    }
    void OnTabClickBattleData(string tabName)
    {

    }

    #region net

    void ReqCareerInfo(long _playerId)
    {
        NetLayer.Send(new tos_player_view_player() { playerid = _playerId});
    }

    void HandleProto(toc_player_view_player proto)
    {
        m_protoData = proto;

        GameDispatcher.Dispatch("ui_view_player_data");
    }
    #endregion
};
