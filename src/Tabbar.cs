/*
 * Runs a tab bar whose tabs are child Toggles found by name. Each tab can be linked to a
 * BasePanel, shown through that panel's ParentPanel, or to a plain GameObject that is switched on
 * and off. AddTab registers tabs in order and hooks each toggle's pointer click to OnTabbarClick,
 * while ShowTab selects a tab from code. Both paths go through ShowTabView, which hides the other
 * tabs' views before showing the chosen one, and then update the shared m_curTab. They raise
 * onTabChange only when the current tab actually changes, or when ShowTab forces it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab标签项
/// </summary>
public class Tabbar : MonoBehaviour
{
    public class Tab
    {
        public string name;
        /// <summary>
        /// Position in m_tabs at the moment the tab was added; it matches the index used by the int
        /// overload of ShowTab.
        /// </summary>
        public int index;
        public Toggle toggle;
        /// <summary>
        /// Taken from view.ParentPanel when the tab is added. ShowTabView uses the panel path only
        /// when both parent and view are non-null, and otherwise falls back to viewGameObject.
        /// </summary>
        public BasePanel parent;
        public BasePanel view;
        public GameObject viewGameObject;
        /// <summary>
        /// Message that OnTabbarClick shows when this tab's toggle is not interactable; null or
        /// empty falls back to a default message.
        /// </summary>
        public string unEnableTip;
    }

    private List<Tab> m_tabs = new List<Tab>();
    public List<Tab> Tabs
    {
        get
        {
            return m_tabs;
        }
    }

    /// <summary>
    /// Last tab selected by ShowTab or by a click. It is null until the first selection, and while
    /// null OnTabChange and OnTabClick do nothing.
    /// </summary>
    private Tab m_curTab;
    public Tab CurTab
    {
        get
        {
            return m_curTab;
        }
    }
    /// <summary>
    /// onTabChange carries the tab name whenever the current tab changes or ShowTab forces it.
    /// onTabClick is raised on every pointer click, even on disabled or unregistered toggles, and
    /// also by ShowTab just before onTabChange.
    /// </summary>
    public event Action<string> onTabChange = null;
    public event Action<string> onTabClick = null;

    /// <summary>
    /// 添加一个tab标签
    /// </summary>
    /// <param name="tabName"></param>
    /// <param name="view"></param>
    public void AddTab(string tabName, BasePanel view)
    {
        // The toggle is looked up as a direct child named tabName; when it has no Toggle
        // component, no tab is added.
        var toggle = transform.Find(tabName).GetComponent<Toggle>();
        if (toggle == null)
        {
            return;
        }
        AddTab(tabName, toggle, view);
    }

    public void AddTab(string tabName, GameObject viewGameObject = null)
    {
        var toggle = transform.Find(tabName).GetComponent<Toggle>();
        if (toggle == null)
        {
            return;
        }
        AddTab(tabName, toggle, null, null, viewGameObject);
    }

    /// <summary>
    /// 添加一个tab标签
    /// </summary>
    /// <param name="tabName"></param>
    /// <param name="toggle"></param>
    /// <param name="view"></param>
    public void AddTab(string tabName, Toggle toggle, BasePanel view = null)
    {
        AddTab(tabName, toggle, null, view);
    }

    /// <summary>
    /// All other overloads funnel into this one. A name that is already registered is ignored
    /// entirely, so the label, view and click handler from the first registration stay. A non-null
    /// label replaces the text of the first Text found under the toggle.
    /// </summary>
    public void AddTab(string tabName, Toggle toggle, string label, BasePanel view = null, GameObject viewGameObject = null)
    {
        var find = false;
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].name == tabName)
            {
                find = true;
                break;
            }
        }
        if (!find)
        {
            var tab = new Tab()
            {
                name = tabName,
                index = m_tabs.Count,
                toggle = toggle,
                parent = view != null ? view.ParentPanel : null,
                view = view,
                viewGameObject = viewGameObject,
            };
            m_tabs.Add(tab);
            // The GameObject is renamed to tabName because OnTabbarClick finds the tab by the
            // clicked object's name.
            toggle.name = tabName;

            if (label != null)
            {
                var text = toggle.GetComponentInChildren<Text>();
                if (text)
                {
                    text.text = label;
                }
            }
            // Each tab subscribes only once, since duplicate names never reach this point.
            UGUIClickHandler.Get(toggle.gameObject).onPointerClick += OnTabbarClick;
        }
    }

    /// <summary>
    /// Linear search by name that returns null when no tab has that name.
    /// </summary>
    public Tab GetTab(string tabName)
    {
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].name == tabName)
            {
                return m_tabs[i];
            }
        }
        return null;
    }

    public void VisibleTab(string tabName, bool visible)
    {
        var tab = GetTab(tabName);
        if (tab == null || tab.toggle == null)
        {
            return;
        }
        tab.toggle.gameObject.TrySetActive(visible);
    }

    public void EnableTab(string tabName, bool enable, string unEnableTip = null)
    {
        var tab = GetTab(tabName);
        if (tab == null || tab.toggle == null)
        {
            return;
        }
        // Disabling copies normalColor into disabledColor so the tab keeps its normal look.
        // ColorBlock is a struct, so it is copied, edited and assigned back. Re-enabling the tab
        // does not restore the old disabledColor.
        if (!enable)
        {
            //按钮禁用时颜色变化
            var normalColor = tab.toggle.colors;
            normalColor.disabledColor = normalColor.normalColor;
            tab.toggle.colors = normalColor;
        }
        tab.unEnableTip = unEnableTip;
        // OnTabbarClick checks interactable and shows unEnableTip instead of switching tabs.
        tab.toggle.interactable = enable;
    }

    /// <summary>
    /// 显示指定的tab标签
    /// </summary>
    /// <param name="tabName"></param>
    public void ShowTab(string tabName, object[] @params = null, bool forceEvent = false)
    {
        // Only the first tab with that name is used; an unknown name does nothing.
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].name == tabName)
            {
                ShowTab(i, @params, forceEvent);
                break;
            }
        }
    }

    /// <summary>
    /// 显示指定的tab标签
    /// </summary>
    /// <param name="index"></param>
    public void ShowTab(int index, object[] @params = null, bool forceEvent = false)
    {
        // An out-of-range index returns without touching toggles, views or m_curTab.
        if (index >= m_tabs.Count)
        {
            return;
        }
        // The loop only ever sets isOn on the tab at index.
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (i == index)
            {
                m_tabs[index].toggle.isOn = true;
                break;
            }
        }
        // Views are switched even when the tab is already current, so params reach the view on
        // every call.
        ShowTabView(index, @params);

        // Events fire only on a real change unless forceEvent is set. For example, calling
        // ShowTab(1) twice raises onTabClick and onTabChange once, and ShowTab(1, null, true)
        // raises both again.
        if (forceEvent || m_curTab != m_tabs[index])
        {
            m_curTab = m_tabs[index];
            if (onTabClick != null)
            {
                onTabClick(m_curTab.name);
            }
            if (onTabChange != null)
            {
                onTabChange(m_curTab.name);
            }
        }
        else
        {
            m_curTab = m_tabs[index];
        }
    }

    /// <summary>
    /// Name-based form used by OnTabbarClick; an unknown name neither shows nor hides anything.
    /// </summary>
    private void ShowTabView(string tabName, object[] @params = null)
    {
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].name == tabName)
            {
                ShowTabView(i, @params);
                return;
            }
        }
    }

    private void ShowTabView(int index, object[] @params = null)
    {
        if (index >= m_tabs.Count)
        {
            return;
        }
        // The other tabs are hidden first: panel-backed tabs through HidePanel, otherwise by
        // deactivating viewGameObject, and tabs with neither are left alone. For example, with A
        // (panel), B (GameObject) and C (neither), showing B hides A's panel and activates B's
        // object while C is untouched.
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (i != index && m_tabs[i].parent != null && m_tabs[i].view != null)
            {
                m_tabs[i].view.HidePanel();
            }
            else if (i != index && m_tabs[i].viewGameObject != null)
            {
                m_tabs[i].viewGameObject.TrySetActive(false);
            }
        }
        if (m_tabs[index].parent != null && m_tabs[index].view != null)
        {
            m_tabs[index].parent.ShowView(m_tabs[index].view, @params, false);
        }
        else if (m_tabs[index].viewGameObject != null)
        {
            m_tabs[index].viewGameObject.TrySetActive(true);
        }
    }

    /// <summary>
    /// 设置是否允许所有Toggle都为Off状态。
    /// </summary>
    /// <param name="enable"></param>
    public void AllowSwitchOff(bool enable)
    {
        // This method and both SetAllToggles methods need a ToggleGroup on this same GameObject
        // and do nothing without one.
        var toggleGroup = transform.GetComponent<ToggleGroup>();
        if (toggleGroup == null)
        {
            return;
        }
        toggleGroup.allowSwitchOff = enable;
    }

    public void SetAllTogglesOff()
    {
        var toggleGroup = transform.GetComponent<ToggleGroup>();
        if (toggleGroup == null)
        {
            return;
        }
        // allowSwitchOff is forced on so the group lets every toggle go off, and it stays on
        // afterwards. m_curTab and the views are not changed.
        toggleGroup.allowSwitchOff = true;

        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].toggle.isOn)
            {
                m_tabs[i].toggle.isOn = false;
            }
        }
    }

    public void SetAllTogglesOn(bool isOn)
    {
        var toggleGroup = transform.GetComponent<ToggleGroup>();
        if (toggleGroup == null)
        {
            return;
        }
        toggleGroup.allowSwitchOff = true;

        for (int i = 0; i < m_tabs.Count; i++)
        {
            // Sets every registered toggle to isOn without switching views or raising events.
            m_tabs[i].toggle.isOn = isOn;
        }
    }

    private void OnTabbarClick(GameObject target, UnityEngine.EventSystems.PointerEventData eventdata)
    {
        // Raised first, for every click, before the tab is looked up or checked.
        if (onTabClick != null)
        {
            onTabClick(target.name);
        }

        var tab = GetTab(target.name);
        if (tab == null || tab.toggle == null)
        {
            return;
        }

        // A click on a disabled tab only shows its tip, or the default message, and leaves the
        // current tab and views unchanged.
        if (!tab.toggle.interactable)
        {
            TipsManager.Instance.showTips(string.IsNullOrEmpty(tab.unEnableTip) ? "暂未开放 敬请期待" : tab.unEnableTip, default(Vector4), default(Vector2), 0, 1f);
            return;
        }

        // Unlike ShowTab, this path does not set toggle.isOn, does not raise onTabClick a second
        // time and passes no params to the view.
        ShowTabView(target.name);
        if (m_curTab != tab)
        {
            m_curTab = tab;
            if (onTabChange != null)
            {
                onTabChange(m_curTab.name);
            }
        }
        else
        {
            m_curTab = tab;
        }
    }

    /// <summary>
    /// 改变一次标签事件，只处理改变事件。
    /// </summary>
    public void OnTabChange()
    {
        // Re-raises the event for the current tab on demand; nothing happens before any tab has
        // been selected.
        if (onTabChange != null && m_curTab != null)
        {
            onTabChange(m_curTab.name);
        }
    }

    public void OnTabClick()
    {
        if (onTabClick != null && m_curTab != null)
        {
            onTabClick(m_curTab.name);
        }
    }
}
