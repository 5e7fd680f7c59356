/*
 * Builds the event window, where a tab bar sorts event themes into six categories and a grid lists
 * the themes of the current tab. Each show reloads the theme lists from EventDataManger, hides
 * tabs with no themes, and opens the tab named in the first parameter or else the first visible
 * tab. Changing tabs refills the grid and selects its first row. Selecting a row pops a child
 * panel chosen by the theme's PageType into curView and hides the child it replaces. Red-dot
 * bubbles on tabs and rows are refreshed on show, on "ui_bubble_change", and when a bubbled theme
 * is first opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using UnityEngine.EventSystems;

/// <summary>
/// Owns the single child view in curView and hides it on OnHide, so child panels close with this
/// window.
/// </summary>
public class PanelEvent : BasePanel {
    private Tabbar m_tabbar;
    private Toggle m_ToggleTimeLimit;
    private Toggle m_ToggleDailyWeal;
    private Toggle m_ToggleRecharge;
    private Toggle m_ToggleAnnounce;
    private Toggle m_ToggleNewplayer;
    private Toggle m_ToggleOldPlayer;
    private DataGrid m_eventThemeDataGrid;
    /// <summary>
    /// Child panel for the selected theme; OnEventThemeSelected swaps it and OnHide hides it.
    /// </summary>
    private BasePanel curView;
    /// <summary>
    /// Six theme lists, one per tab name; UpdateList replaces them on every show, and OnTabChange
    /// maps a tab name to one of them.
    /// </summary>
    private List<ConfigEventThemeLine> lstTimeLimit;
    private List<ConfigEventThemeLine> lstDailyWeal;
    private List<ConfigEventThemeLine> lstRecharge;
    private List<ConfigEventThemeLine> lstAnnounce;
    private List<ConfigEventThemeLine> lstNewPlayer;
    private List<ConfigEventThemeLine> lstOldPlayer;

	/// <summary>
	/// Registers the prefab and atlases plus the five child panel types that OnEventThemeSelected
	/// can pop, so they are loaded with this panel.
	/// </summary>
	public PanelEvent() {
        SetPanelPrefabPath("UI/Event/PanelEvent");

        AddPreLoadRes("UI/Event/PanelEvent", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Event", EResType.Atlas);
        AddPreLoadRes("Atlas/EventFrame", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);

        AddPreLoadPanel<PanelEventList>();
	    AddPreLoadPanel<PanelEventPage>();
	    AddPreLoadPanel<PanelEventNotice>();
	    AddPreLoadPanel<PanelRedeemGift>();
	    AddPreLoadPanel<PanelUpdateNotice>();
	}
	
	public override void Init() {
        m_ToggleTimeLimit = m_tran.Find("bg/eventTab/tabGroup/TimeLimit").GetComponent<Toggle>();
        m_ToggleDailyWeal = m_tran.Find("bg/eventTab/tabGroup/DailyWeal").GetComponent<Toggle>();
        m_ToggleRecharge = m_tran.Find("bg/eventTab/tabGroup/Recharge").GetComponent<Toggle>();
        m_ToggleAnnounce = m_tran.Find("bg/eventTab/tabGroup/Announce").GetComponent<Toggle>();
        m_ToggleNewplayer = m_tran.Find("bg/eventTab/tabGroup/NewPlayer").GetComponent<Toggle>();
        m_ToggleOldPlayer = m_tran.Find("bg/eventTab/tabGroup/OldPlayer").GetComponent<Toggle>();
        // These tab names must match the strings used in OnTabChange, UpdateList, UpdateTabbar and
        // UpdateBubble.
        m_tabbar = m_tran.Find("bg/eventTab/tabGroup").gameObject.AddComponent<Tabbar>();
        m_tabbar.AddTab("TimeLimit", m_ToggleTimeLimit);
        m_tabbar.AddTab("DailyWeal", m_ToggleDailyWeal);
        m_tabbar.AddTab("Recharge", m_ToggleRecharge);
        m_tabbar.AddTab("Announce", m_ToggleAnnounce);
        m_tabbar.AddTab("NewPlayer", m_ToggleNewplayer);
        m_tabbar.AddTab("OldPlayer", m_ToggleOldPlayer);

        m_eventThemeDataGrid = m_tran.Find("bg/eventTheme/content").gameObject.AddComponent<DataGrid>();
        m_eventThemeDataGrid.SetItemRender(m_tran.Find("bg/eventTheme/content/ItemEventTheme"), typeof(ItemEventTheme));
        // Automatic selection is off because OnTabChange selects row 0 itself after swapping the
        // data.
        m_eventThemeDataGrid.autoSelectFirst = false;

        // Empty lists until the first OnShow, where UpdateList swaps in the lists from
        // EventDataManger.
        lstTimeLimit = new List<ConfigEventThemeLine>();
        lstDailyWeal = new List<ConfigEventThemeLine>();
        lstRecharge = new List<ConfigEventThemeLine>();
        lstAnnounce = new List<ConfigEventThemeLine>();
        lstNewPlayer = new List<ConfigEventThemeLine>();
        lstOldPlayer = new List<ConfigEventThemeLine>();
	}

	public override void InitEvent() {
        // Lets other code ask this panel to redraw tab and row bubbles while it is open.
        AddEventListener("ui_bubble_change", UpdateBubble);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += OnClickBtnClose;
	    m_tabbar.onTabChange += OnTabChange;
        m_eventThemeDataGrid.onItemSelected += OnEventThemeSelected;
	}
	
	/// <summary>
	/// Order matters: UpdateList fills the lists, UpdateTabbar uses their counts to show or hide
	/// tabs, and tab selection below checks activeSelf, so it must run after visibility is set.
	/// </summary>
	public override void OnShow() {
        UpdateList();
        UpdateTabbar();
        UpdateBubble();
        bool IsCheckTag = false;//检测是否是通过标签指定的版签 如果在获取标签时没有获取到 则选择第一个数值
        // For example, m_params[0] = "Recharge" opens that tab only if it has themes and so is
        // visible; otherwise the fallback loop picks the first visible tab, and if none is visible
        // no tab is shown.
        if (HasParams(1) == true)
        {
            String tagName = (string)m_params[0];
            for(int i = 0; i < m_tabbar.Tabs.Count;i++)
            {
                if(m_tabbar.Tabs[i].name == tagName && m_tabbar.Tabs[i].toggle.gameObject.activeSelf)
                {
                    m_tabbar.ShowTab(m_tabbar.Tabs[i].name, null,true);
                    IsCheckTag = true;
                    break;
                }
            }
        }
        if(!IsCheckTag)
        {
            for (int i = 0; i < m_tabbar.Tabs.Count; i++)
            {
		        if(m_tabbar.Tabs[i].toggle.gameObject.activeSelf) {
                    m_tabbar.ShowTab(m_tabbar.Tabs[i].name, null, true);
                    break;
                }
            }
        }

	}
	
	/// <summary>
	/// Clears tab and grid selection and hides the child view, so the next OnShow starts from no
	/// selection.
	/// </summary>
	public override void OnHide() {
	    m_tabbar.SetAllTogglesOff();
        m_tabbar.AllowSwitchOff(false);

        m_eventThemeDataGrid.ClearSelectedData();

	    if (curView != null) {
	        curView.HidePanel();
	    }
	}
	
	public override void OnDestroy() {
		
	}

	#region Event Handle

    private void OnClickBtnClose(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }

    /// <summary>
    /// Unknown tab names leave lst empty, so the grid is cleared. Select(0) then makes the first
    /// theme of the tab the current one.
    /// </summary>
    private void OnTabChange(string tabName)
    {
        List<ConfigEventThemeLine> lst = new List<ConfigEventThemeLine>();
        switch (tabName) {
            case "TimeLimit":
                lst = lstTimeLimit;
                break;
            case "DailyWeal":
                lst = lstDailyWeal;
                break;
            case "Recharge":
                lst = lstRecharge;
                break;
            case "Announce":
                lst = lstAnnounce;
                break;
            case "NewPlayer":
                lst = lstNewPlayer;
                break;
            case "OldPlayer":
                lst = lstOldPlayer;
                break;
        }
        m_eventThemeDataGrid.Data = lst.ToArray();
        m_eventThemeDataGrid.Select(0);
    }

    /// <summary>
    /// Null data, such as a cleared selection, is ignored before the cast.
    /// </summary>
    private void OnEventThemeSelected(object renderData)
    {
        if (renderData == null) {
            return;
        }
        ConfigEventThemeLine eventThemeLine = renderData as ConfigEventThemeLine;
        // The previous view is kept so it can be hidden after the new one is popped. If PopPanel
        // returns the same instance, it is not hidden.
        BasePanel tempView = curView;
        switch (eventThemeLine.PageType) {
            case "List":
                curView = UIManager.PopPanel<PanelEventList>(new object[] { eventThemeLine }, false, this);
                break;
            case "Page":
                curView = UIManager.PopPanel<PanelEventPage>(new object[] { eventThemeLine }, false, this, true);
                break;
            case "Text":
                curView = UIManager.PopPanel<PanelEventNotice>(new object[] { eventThemeLine }, false, this);
                break;
            case "Redeem":
                curView = UIManager.PopPanel<PanelRedeemGift>(null, false, this);
                break;
            case "UpdateLog":
                curView = UIManager.PopPanel<PanelUpdateNotice>(null, false, this);
                break;
            // "Exchange" and "ExchangePage" leave curView as it was, so the earlier child stays
            // open. Unknown types set it to null, which hides the earlier child.
            case "Exchange":
                break;
            case "ExchangePage":
                break;
            default:
                curView = null;
                break;
        }
        if (tempView != null && tempView != curView) {
            tempView.HidePanel();
        }
        // A per-role, per-theme PlayerPrefs flag marks the bubble as seen. For example, roleId
        // 1001 and ThemeId 5 use the key "10015". RefreshBubble runs only the first time, when the
        // flag changes from "false" to "true".
        if (eventThemeLine.ShowBubble) {
            string value = PlayerPrefs.GetString(string.Format("{0}{1}", PlayerSystem.roleId, eventThemeLine.ThemeId), "false");
            if (value == "false")
            {
                PlayerPrefs.SetString(string.Format("{0}{1}", PlayerSystem.roleId, eventThemeLine.ThemeId), "true");
                EventDataManger.RefreshBubble();
            }
        }
    }
    #endregion

    #region Private Methon
    /// <summary>
    /// Fetches each category's themes from EventDataManger by tab name; these lists decide tab
    /// visibility and grid contents.
    /// </summary>
    private void UpdateList()
    {
        lstTimeLimit = EventDataManger.OnShowEventTheme("TimeLimit");
        lstDailyWeal = EventDataManger.OnShowEventTheme("DailyWeal");
        lstRecharge = EventDataManger.OnShowEventTheme("Recharge");
        lstAnnounce = EventDataManger.OnShowEventTheme("Announce");
        lstNewPlayer = EventDataManger.OnShowEventTheme("NewPlayer");
        lstOldPlayer = EventDataManger.OnShowEventTheme("OldPlayer");
    }

    private void UpdateTabbar()
    {
        // A tab is visible only when its category has at least one theme.
        m_tabbar.VisibleTab("TimeLimit", lstTimeLimit.Count != 0);
        m_tabbar.VisibleTab("DailyWeal", lstDailyWeal.Count != 0);
        m_tabbar.VisibleTab("Recharge", lstRecharge.Count != 0);
        m_tabbar.VisibleTab("Announce", lstAnnounce.Count != 0);
        m_tabbar.VisibleTab("NewPlayer", lstNewPlayer.Count != 0);
        m_tabbar.VisibleTab("OldPlayer", lstOldPlayer.Count != 0);
    }

    private void UpdateBubble()
    {
        BubbleManager.UpdateBubble("TimeLimit", m_ToggleTimeLimit.transform);
        BubbleManager.UpdateBubble("DailyWeal", m_ToggleDailyWeal.transform);
        BubbleManager.UpdateBubble("Recharge", m_ToggleRecharge.transform);
        BubbleManager.UpdateBubble("Announce", m_ToggleAnnounce.transform, false, true);
        BubbleManager.UpdateBubble("NewPlayer", m_ToggleNewplayer.transform);
        BubbleManager.UpdateBubble("OldPlayer", m_ToggleOldPlayer.transform);

        // The cast relies on the grid's renderer type being ItemEventTheme, as set in Init.
        for (int i = 0; i < m_eventThemeDataGrid.ItemRenders.Count; i++) {
            (m_eventThemeDataGrid.ItemRenders[i] as ItemEventTheme).UpdateBubble();
        }
    }
    #endregion

	#region ItemRenderer

    /// <summary>
    /// Grid row showing one theme's title, an optional status icon and a bubble.
    /// </summary>
    class ItemEventTheme : ItemRender
    {
        Text m_txtTitle;
        Image m_imgStatus;
        GameObject m_goBubble;

        private ConfigEventThemeLine eventThemeLine;

        public override void Awake()
        {
            m_txtTitle = m_tran.Find("Label").GetComponent<Text>();
            m_imgStatus = m_tran.Find("Status").GetComponent<Image>();
            m_goBubble = m_tran.Find("bubble").gameObject;
        }

        protected override void OnSetData(object data)
        {
            eventThemeLine = data as ConfigEventThemeLine;
            if (eventThemeLine == null) {
                return;
            }
            gameObject.name = eventThemeLine.ThemeId.ToString();
            // Config names hold a literal backslash-n, which is turned into a real line break.
            m_txtTitle.text = eventThemeLine.Name.Replace("\\n", "\n");

            // The icon is shown when Status is non-empty, and the default case hides it again for
            // unrecognised values.
            ExtendFuncHelper.TrySetActive(m_imgStatus.gameObject, !string.IsNullOrEmpty(eventThemeLine.Status));
            switch (eventThemeLine.Status) {
                case "Hot":
                    ExtendFuncHelper.SetSprite(m_imgStatus, ResourceManager.LoadSprite("Event", "iconHot"), "");
                    break;
                case "New":
                    ExtendFuncHelper.SetSprite(m_imgStatus, ResourceManager.LoadSprite("Event", "iconNew"), "");
                    break;
                case "Limit":
                    ExtendFuncHelper.SetSprite(m_imgStatus, ResourceManager.LoadSprite("Event", "iconLimit"), "");
                    break;
                case "Advance":
                    ExtendFuncHelper.SetSprite(m_imgStatus, ResourceManager.LoadSprite("Event", "iconAdvance"), "");
                    break;
                default:
                    ExtendFuncHelper.TrySetActive(m_imgStatus.gameObject, false);
                    break;
            }
            UpdateBubble();
        }

        /// <summary>
        /// Rows that never received theme data stay untouched; otherwise the bubble follows
        /// EventDataManger.isEventThemeHasBubble for the row's ThemeId.
        /// </summary>
        public void UpdateBubble()
        {
            if (eventThemeLine == null) {
                return;
            }
            ExtendFuncHelper.TrySetActive(m_goBubble, EventDataManger.isEventThemeHasBubble(eventThemeLine.ThemeId));
        }
    }
	#endregion
}
