/*
 * Mission hub panel with a daily tab and a grow-up tab, each hosting a subview panel that is
 * preloaded with its prefab and atlases. On show it opens the first tab, refreshes the bubble
 * markers on both tab buttons and dispatches "ui_show_btn_group" with false. The bubbles are
 * refreshed again on each "ui_bubble_change" event, and the back button shows PanelMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelMission:BasePanel
{
    private Tabbar m_tabbar;
    private GameObject m_btnDailyMission;
    private GameObject m_btnGrowUpMission;

    public PanelMission()
    {
        SetPanelPrefabPath("UI/Mission/PanelMission");
        AddPreLoadRes("UI/Mission/PanelMission", EResType.UI);
        AddPreLoadRes("Atlas/Mission", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);

        AddPreLoadPanel<PanelDailyMissionView>();
        AddPreLoadPanel<PanelGrowUpMissionView>();
    }

    public override void Init()
    {
        m_tabbar = m_tran.Find("leftTabs/ToggleList/content").gameObject.AddComponent<Tabbar>();
        // Tab order sets the indexes: Daily is 0, which OnShow opens, and GrowUp is 1.
        m_tabbar.AddTab("Daily", AddView<PanelDailyMissionView>());
        m_tabbar.AddTab("GrowUp", AddView<PanelGrowUpMissionView>());
        // All toggles start off and switching off is disallowed, so after ShowTab one tab always
        // stays on.
        m_tabbar.SetAllTogglesOff();
        m_tabbar.AllowSwitchOff(false);
        m_btnDailyMission = m_tran.Find("leftTabs/ToggleList/content/Daily").gameObject;
        m_btnGrowUpMission = m_tran.Find("leftTabs/ToggleList/content/GrowUp").gameObject;

        // Adds a ToggleLine to each tab button only if one is not already there.
        ExtendFuncHelper.AddMissingComponent<ToggleLine>(m_btnDailyMission);
        ExtendFuncHelper.AddMissingComponent<ToggleLine>(m_btnGrowUpMission);
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;
        AddEventListener("ui_bubble_change", UpdateBubble);
    }

    private void UpdateBubble()
    {
        // The bubble keys "DailyMission" and "GrowUpMission" are tied to the two tab buttons found
        // in Init.
        BubbleManager.UpdateBubble("DailyMission", m_btnDailyMission.transform, true, false, false, GridLayoutGroup.Corner.UpperRight);
        BubbleManager.UpdateBubble("GrowUpMission", m_btnGrowUpMission.transform, true, false, false, GridLayoutGroup.Corner.UpperRight);
    }

    public override void OnDestroy()
    {
    }

    public override void OnHide()
    {
        // Called with null and a zero vector when this panel hides.
        UIManager.ShowMiniTipPanel(null, Vector2.zero);
    }

    public override void OnShow()
    {
        m_tabbar.ShowTab(0);
        UpdateBubble();
        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);
    }
    
    private void OnClickBtnBack(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
    }
}
