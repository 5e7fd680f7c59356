/*
 * Lists hero items from mall type 1, split by camp tab (all, camp 2, camp 1) and by a filter
 * toggle that shows only heroes not owned forever. Init fetches mallList once. Each show or
 * "ui_mall_data_update" event rebuilds the sub-lists in DivideList, and UpdateView then picks the
 * list for curCamp and the filter. UpdateView also records hero and skin ids of the shown rows in
 * parallel lists. OnHeroSelected passes those lists, with the chosen row's index, to the hero info
 * panel.
 */
using System.Collections.Generic;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 商城英雄
public class viewMallHero : BasePanel
{
    private Toggle m_tabAll;
    private Toggle m_tabSurvivor;
    private Toggle m_tabKiller;
    private Toggle m_heroFilter;
    private DataGrid m_heroList;

    /// <summary>
    /// Tab code: 0 for all, 2 for tabSurvivor, 1 for tabKiller; 1 and 2 are compared with the
    /// ConfigActor Camp value in DivideList.
    /// </summary>
    private int curCamp;
    /// <summary>
    /// Name of the last clicked tab, used to ignore repeat clicks; OnHide clears it so the first
    /// click after reopening always redraws.
    /// </summary>
    private string mLastToggle;
    //商城heroList
    private List<MallInfo> mallList = new List<MallInfo>();
    //全部 未拥有英雄列表
    private List<MallInfo> notHaveList = new List<MallInfo>();
    //求生列表
    private List<MallInfo> survivorList = new List<MallInfo>();
    //求生未拥有列表
    private List<MallInfo> snotHaveList = new List<MallInfo>();
    //心智
    private List<MallInfo> killerList = new List<MallInfo>();
    //心智未拥有列表
    private List<MallInfo> knotHaveList = new List<MallInfo>();

    /// <summary>
    /// Parallel to the grid rows: entry i of actorIDs is row i's hero id, and entry i of skinIDs is
    /// that hero's current skin id, or 0 when the player has no HeroData for it.
    /// </summary>
    private List<int> actorIDs = new List<int>();
    private List<int> skinIDs = new List<int>();
                
    public viewMallHero()
    {
        SetPanelPrefabPath("bg/viewMallHero");
    }

    public override void Init()
    {
        m_tabAll = m_tran.Find("heroTab/tabAll").GetComponent<Toggle>();
        m_tabSurvivor = m_tran.Find("heroTab/tabSurvivor").GetComponent<Toggle>();
        m_tabKiller = m_tran.Find("heroTab/tabKiller").GetComponent<Toggle>();        
        m_heroFilter = m_tran.Find("heroFilter").GetComponent<Toggle>();
        // The filter starts on, so unowned lists show by default; Reset never touches it, so its
        // state carries across shows.
        m_heroFilter.isOn = true;

        m_heroList = m_tran.Find("heroList/content").gameObject.AddComponent<DataGrid>();
        m_heroList.SetItemRender(ResourceManager.LoadUIRef("UI/Mall/ItemMallHeroRender"), typeof(ItemMallHeroRender));
        m_heroList.autoSelectFirst = false;

        //商城商品 Hero 类型：1
        PanelMall.GetMallList(1, mallList, null);
    }

    public override void InitEvent()
    {
        AddEventListener("ui_mall_data_update", UpdateMall);

        UGUIClickHandler.Get(m_tabAll, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabSurvivor, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabKiller, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_heroFilter, true).onPointerClick += OnClickTgFilter;

        m_heroList.onItemSelected += OnHeroSelected;
    }

    public override void OnShow()
    {
        // Reset runs before UpdateMall so every show opens on the all tab with curCamp 0.
        Reset();
        UpdateMall();
    }

    public override void OnHide()
    {
        Reset();
        mLastToggle = "";
    }

    public override void OnDestroy()
    {
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // A repeat click on the active tab is ignored; a name matching none of the three tabs
        // keeps curCamp but still records the name and redraws.
        if (mLastToggle == target.name)
        {
            return;
        }
        mLastToggle = target.name;
        if(target.name == "tabAll")
        {
            curCamp = 0;
        }
        else if(target.name == "tabSurvivor")        
        {
            curCamp = 2;
        }
        else if (target.name == "tabKiller")
        {
            curCamp = 1;
        }
        UpdateView(curCamp);
    }

    //点击过滤筛选
    private void OnClickTgFilter(GameObject target, PointerEventData eventData)
    {
        UpdateView(curCamp);
    }

    private void OnHeroSelected(object renderData)
    {
        if (renderData == null)
        {
            return;
        }

        // Finds the row by reference equality of render data; if none matches, index stays 0 and
        // points at the first row.
        int index = 0;
        for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
        {
            if (m_heroList.ItemRenders[i].m_renderData == renderData)
            {
                index = i;
                break;
            }
        }

        MallInfo data = (MallInfo)renderData;
        int ActorId = ((ConfigItemHeroLine)(data.itemData)).HeroId;
        HeroData heroData = ExtendFuncHelper.GetValue(PlayerSystem.heroData, ActorId);
        // Passes the skin the player currently has on this hero, or 0 without hero data.
        int skinId = heroData != null ? heroData.skin_id : 0;
        ConfigActorLine actorData;
        // The info panel opens only when the actor config holds this hero id; otherwise the click
        // does nothing.
        if (Logic.ConfigMgr.GetTextCfg<ConfigActor>().TryGet(ActorId, out actorData))
        {
            UIManager.PopPanel<PanelHeroInfo>(new object[] { actorData,skinId,actorIDs,skinIDs,index }, false, null, false, LayerType.POP, false, 0.5f);
        }
    }

    

    //更新商品表
    private void UpdateMall()
    {
        // DivideList must run first, since UpdateView only reads the divided lists.
        DivideList();
        UpdateView(curCamp);
    }


    //更新视图数据
    private void UpdateView(int _camp)
    {
        //全部
        if (_camp == 0)
        {
            // With the filter off, the all tab shows the raw mallList rather than a divided list.
            m_heroList.Data = m_heroFilter.isOn ? notHaveList.ToArray() : mallList.ToArray();
            
        }
        //求生
        else if (_camp == 2)
        {
            m_heroList.Data = m_heroFilter.isOn ? snotHaveList.ToArray() : survivorList.ToArray();
        }
        // 心智
        else if (_camp == 1)
        {
            m_heroList.Data = m_heroFilter.isOn ? knotHaveList.ToArray() : killerList.ToArray();
        }

        // Rebuilt after Data is set, reading render data back from ItemRenders, so indexes match
        // those found in OnHeroSelected; a camp code outside 0 to 2 keeps the old grid data but
        // still rebuilds them.
        actorIDs.Clear();
        skinIDs.Clear();
        for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
        {
            MallInfo mallInfo = (MallInfo)m_heroList.ItemRenders[i].m_renderData;
            int ActorId = ((ConfigItemHeroLine)(mallInfo.itemData)).HeroId;
            actorIDs.Add(ActorId);
            HeroData heroData = ExtendFuncHelper.GetValue(PlayerSystem.heroData, ActorId);
            if(heroData!=null)
            {
                skinIDs.Add(heroData.skin_id);
            }
            else
            {
                skinIDs.Add(0);
            }
        }
    }

    private void Reset()
    {
        curCamp = 0;
        // Resets only curCamp and the tab toggles; the caller redraws the list.
        m_tabAll.isOn = true;
        m_tabKiller.isOn = false;
        m_tabSurvivor.isOn = false;
    }

    //划分list
    private void DivideList()
    {
        survivorList.Clear();
        killerList.Clear();

        notHaveList.Clear();
        snotHaveList.Clear();
        knotHaveList.Clear();

        for (int i = 0; i < mallList.Count; i++)
        {
            // Entries whose item is not a hero are left out of every divided list.
            if (mallList[i].itemData is ConfigItemHeroLine)
            {
                // Unowned heroes go into notHaveList whatever their camp, so a hero of another
                // camp can still appear under the all tab.
                bool have = ItemDataManager.haveItemForever(mallList[i].itemData.Id);
                if (!have)
                {
                    notHaveList.Add(mallList[i]);
                }
                int heroId = ((ConfigItemHeroLine)mallList[i].itemData).HeroId;
                // Camp 2 fills the survivor lists and camp 1 the killer lists; any other camp
                // appears in neither tab.
                if (Logic.ConfigMgr.GetTextCfg<ConfigActor>()[heroId].Camp == 2)
                {
                    survivorList.Add(mallList[i]);
                    if (!have)
                    {
                        snotHaveList.Add(mallList[i]);
                    }
                }
                else if (Logic.ConfigMgr.GetTextCfg<ConfigActor>()[heroId].Camp == 1)
                {
                    killerList.Add(mallList[i]);
                    if (!have)
                    {
                        knotHaveList.Add(mallList[i]);
                    }
                }
            }
        }
    }


}
