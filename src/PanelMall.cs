/*
 * Shows the mall screen with four tabs, each bound to a sub-view. It also provides the static
 * helpers that build and order mall listings. Init creates the views keyed by tab name and
 * collects every Toggle under the tab container. OnShow opens a named tab or the first one.
 * OnClickToggle hides all views and shows the one whose key matches the clicked toggle's name.
 * GetMallList loads the config lines for a mall type and pairs each with its item config. SortList
 * orders them by SortOrder, then groups them as discounted, labelled and the rest, dropping
 * entries that are off sale or hidden. IsSale, IsDiscount and HasLabel compare the current
 * timestamp with each line's time windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// 商店
/// </summary>
public class PanelMall : BasePanel
{
    #region Tab字符常量
    public const string tabReco = "tabReco";
    public const string tabHero = "tabHero";
    public const string tabSkin = "tabSkin";
    public const string tabPref = "tabPref";
    #endregion

    #region 物品类型
    public const string HERO = "HERO";              // 英雄
    public const string SKIN = "SKIN";              // 皮肤
    public const string ITEM = "ITEM";              // 物品
    public const string GIFT = "GIFT";              // 礼包
    #endregion

    /// <summary>
    /// Maps tab names to their views; each toggle child of the container must be named after one of
    /// these keys, because the click and hide paths index it by toggle name.
    /// </summary>
    Dictionary<string, BasePanel> viewDic;

    #region 根节点
    private ToggleGroup m_tgGroup;                      // 容器
    private Toggle[] m_tabs;                            // tabs
    /// <summary>
    /// Name of the currently open tab, used to skip repeat clicks; cleared on hide so reopening the
    /// mall refreshes the same tab.
    /// </summary>
    private string mLastToggle;                         // 上次点击的节点
    #endregion

    public PanelMall()
    {
        SetPanelPrefabPath("UI/Mall/PanelMall");

        AddPreLoadRes("UI/Mall/PanelMall", EResType.UI);
        AddPreLoadRes("UI/Mall/ItemMallHeroRender", EResType.UI);
        AddPreLoadRes("UI/Mall/ItemMallWareRender", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        // Each view is created once here and only shown or hidden afterwards.
        viewDic = new Dictionary<string, BasePanel>();
        viewDic.Add(tabReco, AddView<viewMallReco>());
        viewDic.Add(tabHero, AddView<viewMallHero>());
        viewDic.Add(tabSkin, AddView<viewMallSkin>());
        viewDic.Add(tabPref, AddView<viewMallPref>());

        // 第三层级
        m_tgGroup = m_tran.Find("bg/ToggleList/content").GetComponent<ToggleGroup>();
        m_tgGroup.SetAllTogglesOff();
        foreach (string tab in viewDic.Keys)
            m_tgGroup.transform.Find(tab);
        // Tabs are taken from the container's children in hierarchy order, so m_tabs[0] is the
        // default tab.
        int cntTab = m_tgGroup.transform.childCount;
        m_tabs = new Toggle[cntTab];
        for(int i=0; i<cntTab; i++)
        {
            Transform item = m_tgGroup.transform.GetChild(i);
            m_tabs[i] = item.GetComponent<Toggle>();
            // Each tab object also gets a ToggleLine component added at runtime.
            item.gameObject.AddComponent<ToggleLine>();
        }
    }
    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;

        for (int i = 0; i < m_tabs.Length; i++)
            UGUIClickHandler.Get(m_tabs[i], true).onPointerClick += OnClickToggle;
    }
    public override void OnShow()
    {
        // The optional first parameter is a tab name; if no tab has that name, no view is
        // switched.
        if(HasParams(1))
        {
            for(int i=0; i<m_tabs.Length; i++)
            {
                if (m_tabs[i].name == m_params[0] as string)
                {
                    OnClickToggle(m_tabs[i].gameObject, null);
                    break;
                }
            }
        }
        else
        {
            // Passing a null event is fine because OnClickToggle reads only the target.
            OnClickToggle(m_tabs[0].gameObject, null);              // 默认打开第一个Tab
        }      

        // Asks listeners of this event to hide the shared button group while the mall is open.
        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);
    }
    public override void OnHide()
    {
        // Resetting these lets the next OnShow pass the same-tab check and turn its toggle back
        // on.
        mLastToggle = "";
        for(int i=0; i<m_tabs.Length; i++)
        {
            m_tabs[i].isOn = false;
        }
    }
    public override void OnDestroy()
    {
        
    }

    #region 返回按钮
    void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>(null, true);
    }
    #endregion

    void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // The name comparison is the only guard, so a repeated click on the open tab hides nothing
        // and reloads nothing.
        if(mLastToggle == target.name)          // 避免点击相同的Toggle节点造成多次刷新
        {
            return;
        }
        else
        {
            mLastToggle = target.name;
        }

        // All views are hidden before the matching one is shown, so only one is visible at a time.
        HideAllPanel();
        for (int i=0; i<m_tabs.Length; i++)
        {
            if (target.name == m_tabs[i].name)
            {       
                ShowView(viewDic[target.name]);
                m_tabs[i].isOn = true;                    
                return;
            }
        }     
    }

    void HideAllPanel()
    {
        for(int i=0; i<m_tabs.Length; i++)
        {
            // Looks up every tab's view by the tab's object name.
            viewDic[m_tabs[i].name].HidePanel();
        }
    }

    #region 获取数据方法
    /// <summary>
    /// 获取mall表数据
    /// </summary>
    public static void GetMallList(int _mallType, List<MallInfo> _mallList, string _panelName = null)
    {
        // The caller's list is reused and emptied first, so earlier contents never mix in.
        _mallList.Clear();
        ConfigMallLine[] cfgAry = Logic.ConfigMgr.GetTextCfg<ConfigMall>().GetLinesByMallType(_mallType);
        for(int i=0; i<cfgAry.Length; i++)
        {
            // Each config line is paired with its item config, and the optional panel name is
            // carried into every MallInfo.
            ConfigItemLine itemCfg = ItemDataManager.GetItem(cfgAry[i].ItemId);
            _mallList.Add(new MallInfo()
            {
                mallData = cfgAry[i],
                itemData = itemCfg,
                panelName = _panelName
            });
        }

        SortList(_mallList);
    }

    static void SortList(List<MallInfo> list)
    {
        // 先按照sortOrder进行排序
        list.Sort((a, b) => { return a.mallData.SortOrder - b.mallData.SortOrder; });

        List<MallInfo> discountList = new List<MallInfo>();         // 折扣
        List<MallInfo> labelList = new List<MallInfo>();            // 热点
        List<MallInfo> otherList = new List<MallInfo>();            // 其他
        for (int i = 0; i < list.Count; i++)
        {
            // Entries outside their sale window or with IsShow false are dropped. Example: A
            // (order 2, discounted), B (order 1, labelled), C (order 3, plain) and an off-sale D
            // end up as A, B, C.
            if (IsSale(list[i].mallData) && list[i].mallData.IsShow)                     // 过滤上下架
            {
                // 第一类：处于优惠、热点时段的商品
                if (IsDiscount(list[i].mallData))
                {
                    discountList.Add(list[i]);
                }
                // 第二类：处于热点时段但非优惠时段的商品
                else if (HasLabel(list[i].mallData))
                {
                    labelList.Add(list[i]);
                }
                // 第三类：非优惠、热点时段内的商品
                else
                {
                    otherList.Add(list[i]);
                }
            }
        }

        // The list is rebuilt in place, so the caller's reference now holds the filtered, grouped
        // order.
        list.Clear();
        list.AddRange(discountList);
        list.AddRange(labelList);
        list.AddRange(otherList);
    }
    #endregion

    #region 状态判断
    /// <summary>
    /// 是否处于销售状态
    /// </summary>
    public static bool IsSale(ConfigMallLine cfg)
    {
        int cur = TimeUtil.GetNowTimeStamp();
        // Both window ends are inclusive: a timestamp equal to SaleStartTime or SaleEndTime counts
        // as on sale.
        bool isDiff = cur < cfg.SaleStartTime || cur > cfg.SaleEndTime;
        return !isDiff;
    }

    /// <summary>
    /// 是否有折扣
    /// </summary>
    public static bool IsDiscount(ConfigMallLine cfg)
    {
        int cur = TimeUtil.GetNowTimeStamp();
        bool isDiff = cur < cfg.DiscountStartTime || cur > cfg.DiscountEndTime;
        // A discount needs both the current time inside its window and a non-empty Tag; either
        // alone is not enough.
        bool hasTag = !string.IsNullOrEmpty(cfg.Tag);
        return !isDiff && hasTag;
    }

    /// <summary>
    /// 是否含有标签
    /// </summary>
    public static bool HasLabel(ConfigMallLine cfg)
    {
        int cur = TimeUtil.GetNowTimeStamp();
        bool isDiff = cur < cfg.LabelStartTime || cur > cfg.LabelEndTime;
        // A label counts only when the current time is inside its window and Label is non-empty.
        bool hasTag = !string.IsNullOrEmpty(cfg.Label);
        return !isDiff && hasTag;
    }
    #endregion
}
