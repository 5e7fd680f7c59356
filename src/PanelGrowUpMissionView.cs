/*
 * Shows grow-up levels as GrowUpLevelItem nodes in a left DataGrid and the chosen level's missions
 * as GrowUpMissionItem rows in a right DataGrid. Init builds both grids and fills each config
 * line's NextLevel. It also picks the line for the role level, or the first line. On show and on
 * each mission data update, the panel refills the left grid if the role level changed. It then
 * prefers a level with a claimable reward, selects it and, after 0.3 seconds, scrolls it to the
 * middle. Level item clicks come back through SelectLevelItem, which keeps one highlighted item
 * and reloads the mission grid.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGrowUpMissionView : BasePanel
{
    private DataGrid m_levelDataGrid;
    private DataGrid m_levelMissionDataGrid;
    private ConfigGrowUpMission cfgGrowUpMission;
    private ConfigGrowUpMissionLine m_cfg = null;
    private GrowUpLevelItem m_selectLevelItem = null;
    private ScrollRect m_scroll;
    /// <summary>
    /// Group id returned by PlayerMissionData for a claimable reward; RewardDefaultCfg sets it.
    /// </summary>
    private int done_task_level = 0;
    /// <summary>
    /// Role level the left grid was last filled for; -1 makes the first UpdateLevelDataGrid call
    /// fill it.
    /// </summary>
    private int roleLv = -1;
    public PanelGrowUpMissionView()
    {
        SetPanelPrefabPath("GrowUpMissionView");
    }

    public override void Init()
    {
        m_levelDataGrid = m_tran.Find("leftObj/ScrollDataGrid/content").gameObject.AddComponent<DataGrid>();
        m_levelDataGrid.SetItemRender(m_tran.Find("leftObj/ScrollDataGrid/content/item").gameObject,
            typeof(GrowUpLevelItem));
        m_levelDataGrid.autoSelectFirst = false;
        m_scroll = m_tran.Find("leftObj/ScrollDataGrid").gameObject.GetComponent<ScrollRect>();
        cfgGrowUpMission = Logic.ConfigMgr.GetTextCfg<ConfigGrowUpMission>();
        UpdateGrowUpMissonData();
        m_cfg = cfgGrowUpMission.GetLine(PlayerSystem.roleData.level);
        if (m_cfg == null) {
            m_cfg =cfgGrowUpMission.All[0];
        }
        m_levelMissionDataGrid = m_tran.Find("rightObj/ScrollDataGrid/content").gameObject.AddComponent<DataGrid>();
        m_levelMissionDataGrid.SetItemRender(m_tran.Find("rightObj/ScrollDataGrid/content/item").gameObject,
            typeof(GrowUpMissionItem));
        m_levelMissionDataGrid.autoSelectFirst = false;
    }

    /// <summary>
    /// Each line's NextLevel is the following line's Level, and the last line gets 1000. Example:
    /// levels 5, 10, 20 get 10, 20, 1000, so the last node's line is drawn filled only at role
    /// level 1000.
    /// </summary>
    public void UpdateGrowUpMissonData()
    {
        for (int i = 0; i < cfgGrowUpMission.Count; i++)
        {
            if (i+1 < cfgGrowUpMission.Count)
            {
                cfgGrowUpMission.All[i].NextLevel = cfgGrowUpMission.All[i + 1].Level;
            }
            else
            {
                cfgGrowUpMission.All[i].NextLevel = 1000;
            }
        }
    }

    public override void InitEvent()
    {
        AddEventListener<bool, GrowUpLevelItem>("ui_panelgrowupmission_updateselect", SelectLevelItem);
        // A mission data update redoes the whole default selection, as OnShow does.
        AddEventListener("proxy_growup_mission_data_updated", UpdateMissionView);
    }

    public void UpdateMissionView()
    {
        UpdateLevelDataGrid();
        RewardDefaultCfg();
        SelectLevelItem(true, GetDefaultItem());
        // Centering is delayed by 0.3 seconds and looks the default item up again when the timer
        // fires.
        TimerManager.SetTimeOut(0.3f, () => {
            var item = GetDefaultItem();
            if (item != null) CenterToSeleced(item.gameObject);
        });
    }

    public override void OnDestroy()
    {
    }

    public override void OnHide()
    {
    }

    public override void OnShow()
    {
        UpdateLevelDataGrid();
        RewardDefaultCfg();
        SelectLevelItem(true, GetDefaultItem());

        TimerManager.SetTimeOut(0.3f, () => {
            var item = GetDefaultItem();
            if (item != null) CenterToSeleced(item.gameObject);
        });
    }

    private GrowUpLevelItem GetDefaultItem()
    {
        if (m_levelDataGrid.Data.Length == 0)
        {
            return null;
        }

        if (m_cfg == null)
        {
            return m_levelDataGrid.ItemRenders[0] as GrowUpLevelItem;
        }

        // The default item is the render whose level equals m_cfg.Level; null is returned if none
        // matches.
        for (int i = 0; i < m_levelDataGrid.ItemRenders.Count; i++) {
            if ((m_levelDataGrid.ItemRenders[i] as GrowUpLevelItem).gMission.Level == m_cfg.Level)
            {
                return m_levelDataGrid.ItemRenders[i] as GrowUpLevelItem;
            }
        }

        return null;
    }

    private void RewardDefaultCfg()
    {
        // A positive group id with a matching line selects that line. A positive id with no line
        // leaves m_cfg as it was. Zero or a negative id falls back to the first line.
        done_task_level = PlayerMissionData.singleton.GetLevelMissionCanRewardGroupId();
        if (done_task_level > 0)
        {
            var cfg = cfgGrowUpMission.GetLine(done_task_level);
            if (cfg != null)
            {
                m_cfg = cfg;
                return;
            }
        }
        else
        {
            m_cfg = cfgGrowUpMission.All[0];
        }
    }

    public void UpdateLevelDataGrid()
    {
        // The grid data is set again only when the role level has changed since the last fill, so
        // other updates keep the existing renders.
        if (roleLv != PlayerSystem.roleData.level)
        {
            if (cfgGrowUpMission.All.Length > 0)
            {
                m_levelDataGrid.Data = cfgGrowUpMission.All;
            }
            else
            {
                m_levelDataGrid.Data = new object[0];
            }
            roleLv = PlayerSystem.roleData.level;
        }
    }

    private void SelectLevelItem(bool isSelect, GrowUpLevelItem levelIetm)
    {
        if (levelIetm == null)
        {
            return;
        }
        // m_cfg changes before the lock check, so a locked level still becomes m_cfg but leaves
        // the highlight and mission grid unchanged.
        m_cfg = levelIetm.gMission;
        if (m_cfg.Level > PlayerSystem.roleData.level)
        {
            return;
        }
        // Only one item stays highlighted: the previous one is cleared before the new one is set.
        if (m_selectLevelItem != null)
        {
            m_selectLevelItem.Select(false);
        }
        m_selectLevelItem = levelIetm;
        m_selectLevelItem.Select(true);
        UpdateView();
    }

    public void CenterToSeleced(GameObject selected)
    {
        // Moves the content by the world-space gap between the viewport centre and the item's
        // position, with z zeroed so only x and y shift.
        RectTransform item_rect = selected.GetComponent<RectTransform>();
        Vector3 viewport_center = m_scroll.viewport.position + (Vector3)m_scroll.viewport.rect.center;
        Vector3 selected_center = item_rect.position;
        Vector3 vector = viewport_center - selected_center;
        vector.z = 0;
        var contentPos = m_scroll.content.position + vector;
        m_scroll.content.position = contentPos;
    }

    public void UpdateView()
    {
        UpdateLevTask();
    }

    // 选中
    private void UpdateLevTask()
    {
        // The right grid shows the mission config lines for the current m_cfg level.
        m_levelMissionDataGrid.Data = PlayerMissionData.singleton.GetLevelMissionTaskArr(m_cfg.Level);
    }


    private void OnDataGridItemSelect(object data)
    {

    }

    private void HandleProto(toc_player_get_mission_reward data)
    {
        // Re-broadcasts the mission update so level items refresh their stars and this panel
        // reselects its default level.
        GameDispatcher.Dispatch("proxy_growup_mission_data_updated");
    }
}
