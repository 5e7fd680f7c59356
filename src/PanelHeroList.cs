/*
 * Lists heroes of one camp and type from config, ordered so permanently owned heroes come first,
 * then trial heroes, then unowned heroes. The survivor and killer expand toggles set curCamp and
 * curType and call UpdateView. UpdateView fills the grid from either the full sorted list or only
 * the owned heroes, depending on the filter toggle. It then records hero and skin ids in grid
 * order, and OnHeroSelected passes these lists to PanelHeroInfo together with the clicked index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Logic;

public class PanelHeroList : BasePanel
{
	private Button              m_btnBack;

    private Toggle              m_heroFilter; //英雄过滤
    private Dropdown            m_heroSort; //英雄排序

    private ExpandToggle        m_ExpandSurvivor;
    private ExpandToggle        m_ExpandKiller;
    private DataGrid            m_heroList;

	/// <summary>
	/// Working lists reused on every Sort call. They are cleared and refilled, not reallocated.
	/// </summary>
	private List<ConfigActorLine> foreverList;
	private List<ConfigActorLine> experienceList;
	private List<ConfigActorLine> nothaveList;
	private List<ConfigActorLine> sortedList;
    private List<ConfigActorLine> haveList;
    
    /// <summary>
    /// Parallel lists in grid render order, where skinIDs[i] is the skin of actorIDs[i] or 0 when
    /// the player has no data for that hero.
    /// </summary>
    private List<int>           actorIDs;
    private List<int>           skinIDs;
    /// <summary>
    /// Last chosen camp (2 for survivor tabs, 1 for killer tabs) and type. They are reused when the
    /// filter or data events refresh the view.
    /// </summary>
    private int                 curCamp;
    private int                 curType;

    public PanelHeroList()
    {
    	SetPanelPrefabPath("UI/Hero/PanelHeroList");
        AddPreLoadRes("UI/Hero/PanelHeroList"       , EResType.UI);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
    }
        
    public override void Init()
    {
    	m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();

        m_heroFilter = m_tran.Find("bg/heroFilter").GetComponent<Toggle>();
        m_heroSort = m_tran.Find("bg/heroSort").GetComponent<Dropdown>();

        m_ExpandSurvivor = m_tran.Find("bg/ToggleList/content/Survivor/ToggleSurvivor").gameObject.AddComponent<ExpandToggle>();
        m_ExpandKiller = m_tran.Find("bg/ToggleList/content/Killer/ToggleKiller").gameObject.AddComponent<ExpandToggle>();

        m_tran.Find("bg/ToggleList/content/Survivor/ToggleSurvivor").gameObject.AddMissingComponent<ToggleLine>();
        m_tran.Find("bg/ToggleList/content/Killer/ToggleKiller").gameObject.AddMissingComponent<ToggleLine>();

        m_heroList = m_tran.Find("bg/heroList/content").gameObject.AddComponent<DataGrid>();
        m_heroList.SetItemRender(m_tran.Find("bg/heroList/content/heroItem").gameObject, typeof(ItemHeroRender));
        m_heroList.autoSelectFirst = false;

        foreverList = new List<ConfigActorLine>();
        experienceList = new List<ConfigActorLine>();
        nothaveList = new List<ConfigActorLine>();
        sortedList = new List<ConfigActorLine>();
        haveList = new List<ConfigActorLine>();      
        actorIDs = new List<int>();
        skinIDs = new List<int>();

        // The filter starts on, so the full sorted list shows, and the sort dropdown is hidden.
        m_heroFilter.isOn = true;
        ExtendFuncHelper.TrySetActive(m_heroSort.gameObject, false);
    }

    public override void InitEvent()
    {
        // Both mall data and hero skill changes redraw the current camp and type.
        AddEventListener("ui_mall_data_update", UpdateMall);
        AddEventListener("hero_skill_update", UpdateMall);
    	UGUIClickHandler.Get(m_btnBack   , true).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_heroFilter, true).onPointerClick += OnClickTgFilter;
        // Opening one expand toggle collapses the other, so only one camp's tabs are expanded.
        UGUIClickHandler.Get(m_ExpandSurvivor,true).onPointerClick += delegate { 
		        m_ExpandKiller.ViewFlag = false; 
		};
        UGUIClickHandler.Get(m_ExpandKiller, true).onPointerClick += delegate {
			m_ExpandSurvivor.ViewFlag = false;
		};
        m_ExpandSurvivor.onTabClick += OnSTabClick;
        m_ExpandKiller.onTabClick += OnKTabClick;

        m_heroList.onItemSelected += OnHeroSelected;
    }

    public override void OnShow()
    {
        m_ExpandKiller.HideToggle();		
        // Opens the view on the survivor group's All tab with the killer toggle hidden.
        m_ExpandSurvivor.ShowTab("All");

        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);
    }

    public override void OnHide()
    {
        m_ExpandKiller.Reset();
        m_ExpandSurvivor.Reset();
    }

    public override void OnDestroy()
    {
    }

	private void OnClickBtnBack(GameObject target, PointerEventData eventData)
	{
        UIManager.ShowPanel<PanelMain>();
	}

    private void OnClickTgFilter(GameObject target, PointerEventData eventData)
    {
        UpdateView(curCamp, curType);
    }

    /// <summary>
    /// Maps a survivor tab name to types 0 to 4. An unknown name leaves curType as it was, and camp
    /// is set to 2 either way.
    /// </summary>
    private void OnSTabClick(string tabName)
    {
        switch (tabName)
        {
            case "All":
                curType = 0;
                break;
            case "1":
                curType = 1;
                break;
            case "2":
                curType = 2;
                break;
            case "3":
                curType = 3;
                break;
            case "4":
                curType = 4;
                break;
            default:
                break;
        }

        curCamp = 2;
        UpdateView(curCamp, curType);
    }

    /// <summary>
    /// Killer tabs use types 0 and 5 to 8, with camp 1.
    /// </summary>
    private void OnKTabClick(string tabName)
    {
        switch (tabName)
        {
            case "All":
                curType = 0;
                break;
            case "5":
                curType = 5;
                break;
            case "6":
                curType = 6;
                break;
            case "7":
                curType = 7;
                break;
            case "8":
                curType = 8;
                break;
            default:
                break;
        }

        curCamp = 1;
        UpdateView(curCamp, curType);
    }

    private void OnHeroSelected(object renderData)
    {
        if (renderData == null) return;

        // The clicked item's position is found by reference comparison. If it is not found, the
        // index falls back to 0.
        int selectedIndex = 0;
        for (int index = 0; index < m_heroList.ItemRenders.Count; ++index)
        {
            if (m_heroList.ItemRenders[index].m_renderData == renderData)
            {
                selectedIndex = index;
                break;
            }
        }

        int heroId    = (renderData as ConfigActorLine).Id;
        int heroSkinId = PlayerSystem.heroData[heroId].skin_id;
        // PanelHeroInfo receives the hero config, its current skin, the parallel id lists and the
        // index, so it can step through the same list.
        UIManager.PopPanel<PanelHeroInfo>(new object[] { renderData, heroSkinId, actorIDs, skinIDs, selectedIndex });
    }

    private void UpdateMall()
    {
        UpdateView(curCamp, curType);
    }

    private void UpdateView(int _camp, int _type = 0)
    {
        ConfigActorLine[]   heros   = ConfigMgr.GetTextCfg<ConfigActor>().GetActors(_camp, _type);

        Sort(heros);

        // On shows every hero in the group, and off shows only owned or trial heroes.
        if (m_heroFilter.isOn)
        {
			m_heroList.Data = sortedList.ToArray();
		}
		else
		{
            m_heroList.Data = haveList.ToArray();
        }

        // Rebuilt from ItemRenders after Data is assigned, so the ids follow the order actually
        // shown.
        actorIDs.Clear();
        skinIDs.Clear();
        for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
        {

            ConfigActorLine hero = m_heroList.ItemRenders[i].m_renderData as ConfigActorLine;
            actorIDs.Add(hero.Id);
            // Heroes without player data get skin 0, which keeps skinIDs the same length as
            // actorIDs.
            HeroData heroData = PlayerSystem.heroData.GetValue<int, HeroData>(hero.Id);
            if (heroData != null)
            {
                skinIDs.Add(heroData.skin_id);
            }
            else
            {
                skinIDs.Add(0);
            }
        }
    }

	private void Sort(ConfigActorLine[] list)
	{
		foreverList.Clear();
		experienceList.Clear();
		nothaveList.Clear();

		for(int i=0; i<list.Length; i++)
		{
            // Heroes are grouped by item state. A hero whose state is none of the three listed is
            // left out of both lists.
            ITEM_STATE state = ItemDataManager.GetState(ItemDataManager.GetHeroItemId(list[i].Id));
            if (state == ITEM_STATE.FOREVER)
            {
                foreverList.Add(list[i]);
            }
            else if (state == ITEM_STATE.EXPERIENCE)
            {
                experienceList.Add(list[i]);
            }
            else if (state == ITEM_STATE.NOTHAVE)
            {
                nothaveList.Add(list[i]);
            }
        }

        sortedList.Clear();
        // Order is permanent first, then trial, then not owned, each keeping config order within
        // its group.
        sortedList.AddRange(foreverList);
        sortedList.AddRange(experienceList);
        sortedList.AddRange(nothaveList);

        // haveList is sortedList without the unowned group.
        haveList.Clear();
        haveList.AddRange(foreverList);
        haveList.AddRange(experienceList);
    }
}
