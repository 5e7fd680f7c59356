/*
 * Shows a reward panel with seven fixed rows, each with a DataGrid of ItemRewardRender items. Init
 * binds the grids once by prefab path. OnShow refills every row from the ConfigReward lines
 * "season01" to "season07" each time the panel opens. The close button only hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelRankMatchReward : BasePanel
{
    private List<DataGrid> m_gridList;
   
    public PanelRankMatchReward()
    {
        SetPanelPrefabPath("UI/MatchRank/PanelRankMatchReward");
        AddPreLoadRes("UI/MatchRank/PanelRankMatchReward", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
    }

    public override void Init()
    {
        m_gridList = new List<DataGrid>();
        // Seven rows must match item0 to item6 in the prefab; OnShow indexes m_gridList with the
        // same count.
        for (int i = 0; i < 7; i++)
        {
            DataGrid grid = m_tran.Find(string.Format("mainView/ScrollDataGrid/content/item{0}/rewardList/content", i)).gameObject.AddComponent<DataGrid>();
            grid.SetItemRender(m_tran.Find(string.Format("mainView/ScrollDataGrid/content/item{0}/rewardList/content/ItemRewardRender", i)).gameObject, typeof(ItemRewardRender));
            grid.autoSelectFirst = false;
            m_gridList.Add(grid);
        }
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += OnClickBtnClose;
    }

    private void OnClickBtnClose(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        HidePanel();
    }

    public override void OnDestroy()
    {
    }

    public override void OnHide()
    {
    }

    public override void OnShow()
    {
        for (int i = 0; i < 7; i++)
        {
            // The key is "season0" plus i + 1, so i = 0 gives "season01" and i = 6 gives
            // "season07".
            m_gridList[i].Data = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(string.Format("season0{0}", i + 1)).ItemList;
        }
    }
}
