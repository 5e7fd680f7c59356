/*
 * Lists skin items from mall type 2, grouped by grade tabs (all, then grades 1 to 4) and by a
 * filter toggle that shows only skins not owned forever. Init fetches mallList once. Each show or
 * "ui_mall_data_update" event runs DivideList to rebuild the nine derived lists. UpdateView then
 * picks one from curGrade and the filter. It also records the hero and skin ids of the shown rows,
 * which OnSkinSelected passes to the hero info panel with the chosen row's index.
 */
using System.Collections.Generic;
using DG.Tweening;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 商城皮肤
public class viewMallSkin : BasePanel 
{
    /// <summary>
    /// Tab codes: 1 to 4 equal the item Grade values switched on in DivideList, and 0 selects the
    /// all tab.
    /// </summary>
    const int ALL = 0;
    const int NORMAL = 1;
    const int RARE = 2;
    const int EPIC = 3;
    const int LEGEND = 4;

    private Toggle m_tabAll;
    private Toggle m_tabNormal;
    private Toggle m_tabRare;
    private Toggle m_tabEpic;
    private Toggle m_tabLegend;
    private Toggle m_skinFilter;
    private DataGrid m_skinList;

    /// <summary>
    /// Active grade code; Reset sets it to ALL.
    /// </summary>
    private int curGrade;
    //视图渲染类型不同，为每一种类型分开
    private string mLastToggle;
    //商城skinList
    private List<MallInfo> mallList = new List<MallInfo>();
    private List<MallInfo> normalList = new List<MallInfo>();
    private List<MallInfo> rareList = new List<MallInfo>();
    private List<MallInfo> epicList = new List<MallInfo>();
    private List<MallInfo> legendList = new List<MallInfo>();
    //过滤
    private List<MallInfo> NmallList = new List<MallInfo>();
    private List<MallInfo> NnormalList = new List<MallInfo>();
    private List<MallInfo> NrareList = new List<MallInfo>();
    private List<MallInfo> NepicList = new List<MallInfo>();
    private List<MallInfo> NlegendList = new List<MallInfo>();

    /// <summary>
    /// Parallel to the grid rows: entry i holds row i's hero id and skin item id, consumed by the
    /// hero info panel through OnSkinSelected.
    /// </summary>
    private List<int> actorIDs = new List<int>();
    private List<int> skinIDs = new List<int>();

    public viewMallSkin()
    {
        SetPanelPrefabPath("bg/viewMallSkin");
    }

    public override void Init()
    {
        m_tabAll = m_tran.Find("skinTab/tabAll").GetComponent<Toggle>();
        m_tabNormal = m_tran.Find("skinTab/tabNormal").GetComponent<Toggle>();
        m_tabRare = m_tran.Find("skinTab/tabRare").GetComponent<Toggle>();
        m_tabEpic = m_tran.Find("skinTab/tabEpic").GetComponent<Toggle>();
        m_tabLegend = m_tran.Find("skinTab/tabLegend").GetComponent<Toggle>();
        m_skinFilter = m_tran.Find("skinFilter").GetComponent<Toggle>();
        // Filter starts on and Reset never touches it, so its state carries across shows.
        m_skinFilter.isOn = true;
        m_skinList = m_tran.Find("skinList/content").gameObject.AddComponent<DataGrid>();
        m_skinList.SetItemRender(ResourceManager.LoadUIRef("UI/Mall/ItemMallHeroRender"), typeof(ItemMallHeroRender));
        m_skinList.autoSelectFirst = false;

        //商城商品 SKIN 类型：2
        PanelMall.GetMallList(2, mallList, null);

    }

    public override void InitEvent()
    {
        AddEventListener("ui_mall_data_update", UpdateMall);

        UGUIClickHandler.Get(m_tabAll, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabNormal, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabRare, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabEpic, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabLegend, true).onPointerClick += OnClickToggle;

        UGUIClickHandler.Get(m_skinFilter, true).onPointerClick += OnClickTgFilter;

        m_skinList.onItemSelected += OnSkinSelected;
    }

    public override void OnShow()
    {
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
        // A repeat click on the active tab is ignored; a name matching no tab keeps curGrade but
        // still redraws.
        if(mLastToggle == target.name)
        {
            return;
        }
        mLastToggle = target.name;

        //切换类型
        if(target.name == "tabAll")
        {
            curGrade = ALL;
        }
        else if (target.name == "tabNormal")
        {
            curGrade = NORMAL;
        }
        else if (target.name == "tabRare")
        {
            curGrade = RARE;
        }
        else if (target.name == "tabEpic")
        {
            curGrade = EPIC;
        }
        else  if (target.name == "tabLegend")
        {
            curGrade = LEGEND;
        }
        //渲染类型发生改变，更新
        UpdateView(curGrade);
    }

    //点击过滤筛选
    private void OnClickTgFilter(GameObject target, PointerEventData eventData)
    {
        UpdateView(curGrade);
    }

    private void OnSkinSelected(object renderData)
    {
        if(renderData == null)
        {
            return;
        }

        // Finds the row by reference equality of render data; with no match index stays 0, the
        // first row.
        int index = 0;
        for (int i = 0; i < m_skinList.ItemRenders.Count; i++)
        {
            if (m_skinList.ItemRenders[i].m_renderData == renderData)
            {
                index = i;
                break;
            }
        }

        MallInfo data = (MallInfo)renderData;
        int ActorId = ((ConfigItemHeroSkinLine)(data.itemData)).HeroId;
        // The skin id is the item's own id, so the info panel opens on the skin being sold.
        int skinId = data.itemData.Id;
        ConfigActorLine actorData;
        // The info panel opens only when the actor config holds this hero id.
        if (Logic.ConfigMgr.GetTextCfg<ConfigActor>().TryGet(ActorId, out actorData))
        {
            UIManager.PopPanel<PanelHeroInfo>(new object[] { actorData, skinId, actorIDs, skinIDs, index }, false, null, false, LayerType.POP, false, 0.5f);
        }
    }

    //更新商品表
    private void UpdateMall()
    {
        // DivideList must run first, since UpdateView only reads the divided lists.
        DivideList();
        UpdateView(curGrade);
    }

    //更新视图数据
    private void UpdateView(int _grade)
    {
        switch (_grade)
        {
            //全部
            case ALL:
                // With the filter off, the all tab shows the raw mallList, including entries
                // DivideList skipped as non-skins.
                m_skinList.Data = m_skinFilter.isOn ? NmallList.ToArray() : mallList.ToArray();
                break;

            //白色
            case NORMAL:
                m_skinList.Data = m_skinFilter.isOn ? NnormalList.ToArray() : normalList.ToArray();

                break;
            //蓝色
            case RARE:
                m_skinList.Data = m_skinFilter.isOn ? NrareList.ToArray() : rareList.ToArray();

                break;
            //紫色
            case EPIC:
                m_skinList.Data = m_skinFilter.isOn ? NepicList.ToArray() : epicList.ToArray();
                break;
            //橙色
            case LEGEND:
                m_skinList.Data = m_skinFilter.isOn ? NlegendList.ToArray() : legendList.ToArray();
                break;
        }

        // Rebuilt from ItemRenders after Data is set, so indexes match those found in
        // OnSkinSelected.
        actorIDs.Clear();
        skinIDs.Clear();
        for (int i = 0; i < m_skinList.ItemRenders.Count; i++)
        {
            MallInfo mallInfo = (MallInfo)m_skinList.ItemRenders[i].m_renderData;
            int ActorId = ((ConfigItemHeroSkinLine)(mallInfo.itemData)).HeroId;
            int skinId = mallInfo.itemData.Id;
            actorIDs.Add(ActorId);
            skinIDs.Add(skinId);
        }
    }

    private void Reset()
    {
        // Resets only curGrade and the tab toggles; the caller redraws the list.
        curGrade = ALL;
        m_tabAll.isOn = true;
        m_tabNormal.isOn = false;
        m_tabRare.isOn = false;
        m_tabEpic.isOn = false;
        m_tabLegend.isOn = false;

    }

    //划分list
    private void DivideList()
    {
        normalList.Clear();
        rareList.Clear();
        epicList.Clear();
        legendList.Clear();

        NmallList.Clear();
        NnormalList.Clear();
        NrareList.Clear();
        NepicList.Clear();
        NlegendList.Clear();

        for (int i = 0; i < mallList.Count; i++)
        {
            // Entries whose item is not a skin are left out of every divided list.
            if (mallList[i].itemData is ConfigItemHeroSkinLine)
            {
                // Unowned skins always go into NmallList, so one with a grade outside 1 to 4 still
                // shows under the filtered all tab.
                bool have = ItemDataManager.haveItemForever(mallList[i].itemData.Id);
                if(!have)
                {
                    NmallList.Add(mallList[i]);
                }
                // An unowned grade-3 skin, for example, lands in NmallList, epicList and
                // NepicList; an owned one only in epicList.
                switch (mallList[i].itemData.Grade)
                {
                    case 1:
                        normalList.Add(mallList[i]);
                        if(!have)
                        {
                            NnormalList.Add(mallList[i]);
                        }
                        break;
                    case 2:
                        rareList.Add(mallList[i]);
                        if (!have)
                        {
                            NrareList.Add(mallList[i]);
                        }
                        break;
                    case 3:
                        epicList.Add(mallList[i]);
                        if (!have)
                        {
                            NepicList.Add(mallList[i]);
                        }
                        break;
                    case 4:
                        legendList.Add(mallList[i]);
                        if (!have)
                        {
                            NlegendList.Add(mallList[i]);
                        }
                        break;
                }
            }
        }
    }
}
