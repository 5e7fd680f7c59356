/*
 * One tab in the leaderboard's left column, bound to a ConfigRankMenuLine. It shows the menu name,
 * lists submenu boards in a nested grid and carries an expandable toggle. A tab click sends a
 * page-one list request, using the "_friend" name when PanelRank's All toggle is off. A toggle
 * click announces the tab on UI_RANKTAB_SELECT, so PanelRank can collapse the other tabs.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行榜切换项
/// </summary>
public class RankTabItem : ItemRender
{
    /// <summary>
    /// Public so that PanelRank can compare tabs by Id, collapse their toggles and click the
    /// opening one.
    /// </summary>
    public ConfigRankMenuLine m_data;

    public ExpandDataGridToggle m_toggle;
    private DataGrid            m_menuGrid;
    private Text                m_txtName;

    public override void Awake()
    {
        var trans = transform;

        // Nested grid of RankMenuItem entries for boards under this tab.
        m_menuGrid = trans.Find("menuItems").gameObject.AddComponent<DataGrid>();
        m_menuGrid.SetItemRender(trans.Find("menuToggle").gameObject, typeof(RankMenuItem));
        m_menuGrid.autoSelectFirst = false;

        m_txtName     = trans.Find("ToggleSurvivor/Text").GetComponent<Text>(); ;

        m_toggle      = m_tran.Find("ToggleSurvivor").gameObject.AddComponent<ExpandDataGridToggle>();
        m_tran.Find("ToggleSurvivor").gameObject.AddComponent<ToggleLine>();
        m_toggle.onTabClick += OnTabClick;

        InitEvent();
    }

    /// <summary>
    /// Always requests page one of the clicked board, in the filter mode currently set on
    /// PanelRank.
    /// </summary>
    private void OnTabClick(string tabName)
    {
        NetLayer.Send(new tos_ranklist_get_list { name=PanelRank.m_fiterAll.isOn ?tabName: string.Format("{0}_friend",tabName), page=1 });
    }

    protected override void OnSetData(object data)
    {
        m_data = data as ConfigRankMenuLine;
        m_txtName.text = m_data.Name;

        // With more than one entry, entries from index 1 become submenu items and index 0 is not
        // listed. With a single entry, the grid is emptied and that board name is given to the tab
        // and toggle objects. Menu must hold at least one entry.
        if (m_data.Menu.Length > 1)
        {
            List<string> list = new List<string>();
            for (int i = 1; i < m_data.Menu.Length; i++)
            {
                list.Add(m_data.Menu[i]);
            }
            m_menuGrid.Data = list.ToArray();
        }
        else
        {
            m_menuGrid.Data = new string[0];
            gameObject.name = m_data.Menu[0];
            m_toggle.name = m_data.Menu[0];
        }
        // Rebuilds the toggle's menu state after the grid data changes.
        m_toggle.ResetMenu();
    }

    private void InitEvent()
    {
        UGUIClickHandler.Get(m_toggle.gameObject,true).onPointerClick += OnClickGo;
    }
    private void OnClickGo(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // PanelRank.SelectRankTab receives this and collapses every other tab.
        GameDispatcher.Dispatch("UI_RANKTAB_SELECT", this);
    }


    private void OnDataGridItemSelect(object data)
    {

    }
}
