/*
 * Drives a tabbed screen with five tabs backed by four child views: follow and fans share one
 * friend view, and each other tab has its own. Init finds the tab controls and creates the views,
 * InitEvent routes every tab click through OnClickToggle, and OnShow opens the follow tab. The
 * field mLastToggle holds the name of the open tab, so repeated clicks do nothing. OnHide clears
 * it and resets the toggles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelFriend : BasePanel
{
    //各页签对象
    private Button m_btnBack;
    private Toggle m_tabFollow;//关注
    private Toggle m_tabFans;//粉丝
    private Toggle m_tabRcmnd;//推荐
    private Toggle m_tabAdvice;//建议
    private Toggle m_tabFAQ;//帮助

    private ToggleGroup m_tg;

    //好友面板
    private viewFriend m_viewFriend;
    //推荐面板
    private viewRcmnd m_viewRcmnd;
    //建议面板
    private viewAdvice m_viewAdvice;
    //FAQ面板
    private viewFAQ m_viewFAQ;

    private string mLastToggle;

    public PanelFriend()
    {
        SetPanelPrefabPath("UI/Friend/PanelFriend");

        // The prefab path is also listed as a UI preload, alongside three atlases loaded with the
        // panel.
        AddPreLoadRes("UI/Friend/PanelFriend", EResType.UI);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);
    }
    
    override public void Init()
    {
        m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();
        m_tabFollow = m_tran.Find("bg/tabGroup/tabFollow").GetComponent<Toggle>();
        m_tabFans = m_tran.Find("bg/tabGroup/tabFans").GetComponent<Toggle>();
        m_tabRcmnd = m_tran.Find("bg/tabGroup/tabRcmnd").GetComponent<Toggle>();
        m_tabAdvice = m_tran.Find("bg/tabGroup/tabAdvice").GetComponent<Toggle>();
        m_tabFAQ = m_tran.Find("bg/tabGroup/tabFAQ").GetComponent<Toggle>();

        m_tg = m_tran.Find("bg/tabGroup").GetComponent<ToggleGroup>();
        // All toggles start off; OnClickToggle turns on the chosen one after its view is shown.
        m_tg.SetAllTogglesOff();

        m_tabFollow.gameObject.AddMissingComponent<ToggleLine>();
        m_tabFans.gameObject.AddMissingComponent<ToggleLine>();
        m_tabRcmnd.gameObject.AddMissingComponent<ToggleLine>();
        m_tabAdvice.gameObject.AddMissingComponent<ToggleLine>();
        m_tabFAQ.gameObject.AddMissingComponent<ToggleLine>();

        // This single friend view instance is shared by the follow and fans tabs.
        m_viewFriend = AddView<viewFriend>();
        m_viewRcmnd = AddView<viewRcmnd>();
        m_viewAdvice = AddView<viewAdvice>();
        m_viewFAQ = AddView<viewFAQ>();
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnBack, true).onPointerClick += OnClickBtnBack;

        UGUIClickHandler.Get(m_tabFollow, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabFans, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabRcmnd, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabAdvice, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabFAQ, true).onPointerClick += OnClickToggle;
    }

    public override void OnShow()
    {
        // Passing the follow tab's object opens it by name. This only takes effect because OnHide
        // cleared mLastToggle; otherwise a panel reopened on the follow tab would be skipped.
        OnClickToggle(m_tabFollow.gameObject, null);
        GameDispatcher.Dispatch("ui_show_btn_group", false);
    }
    
    public override void OnHide()
    {
        HideAllPanel();

        // Follow is set back on so the toggle state matches what OnShow opens next time.
        m_tabFollow.isOn = true;
        m_tabFans.isOn = false;
        m_tabRcmnd.isOn = false;
        m_tabAdvice.isOn = false;
        m_tabFAQ.isOn = false;

        mLastToggle = "";
    }
    
    override public void OnDestroy()
    {
    }

    //////////////////////////////////事件处理

    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
    }

    //点击Toggle
    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // Names are compared, so clicking the tab that is already open returns before any view is
        // hidden or shown.
        if (mLastToggle == target.name)
            return;

        // Recorded before the branches, so a name matching none of them still counts as the open
        // tab, with every view hidden.
        mLastToggle = target.name;

        HideAllPanel();

        // Follow and fans both open the same friend view and differ only in the tab name passed to
        // it, e.g. "tabFans", and in which toggle is turned on.
        if ("tabFollow" == target.name)
        {
            ShowView(m_viewFriend, new object[] { target.name }, false);
            m_tabFollow.isOn = true;
            return;
        }

        if ("tabFans" == target.name)
        {
            ShowView(m_viewFriend, new object[] { target.name }, false);
            m_tabFans.isOn = true;
            return;
        }

        if ("tabRcmnd" == target.name)
        {
            ShowView(m_viewRcmnd, null, false);
            m_tabRcmnd.isOn = true;
            return;
        }
        if ("tabAdvice" == target.name)
        {
            ShowView(m_viewAdvice, null, false);
            m_tabAdvice.isOn = true;
            return;
        }
        if ("tabFAQ" == target.name)
        {
            ShowView(m_viewFAQ, null, false);
            m_tabFAQ.isOn = true;
            return;
        }
    }

    private void HideAllPanel()
    {
        m_viewFriend.HidePanel();
        m_viewRcmnd.HidePanel();        
        m_viewAdvice.HidePanel();
        m_viewFAQ.HidePanel();
    }
}
