/*
 * Shows recommended goods in three tabs mapped to mall types 3, 4 and 5, each list fetched once in
 * Init. A tab click sets curMall and redraws the grid from that list. Selecting an item first
 * checks the player's purchase record against the item's limit. It then opens an item or gift info
 * panel, depending on both the item class and the mall type string.
 */
using System;
using System.Collections.Generic;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 商城推荐
public class viewMallPref : BasePanel 
{
    private Toggle m_tabHot; 
    private Toggle m_tabDaily; 
    private Toggle m_tabNewbie; 
    private DataGrid m_prefList;

    /// <summary>
    /// Mall type of the active tab: 3, 4 or 5, set by Reset and tab clicks.
    /// </summary>
    private int curMall;

    private string mLastToggle;
    //商城prefList
    private List<MallInfo> hotList = new List<MallInfo>();
    private List<MallInfo> dailyList = new List<MallInfo>();
    private List<MallInfo> newbieList = new List<MallInfo>();

    public viewMallPref()
    {
        SetPanelPrefabPath("bg/viewMallPref");
    }

    public override void Init()
    {
        m_tabHot    = m_tran.Find("prefTab/tabHot").GetComponent<Toggle>();
        m_tabDaily   = m_tran.Find("prefTab/tabDaily").GetComponent<Toggle>();
        m_tabNewbie = m_tran.Find("prefTab/tabNewbie").GetComponent<Toggle>();

        m_prefList = m_tran.Find("prefList/content").gameObject.AddComponent<DataGrid>();
        m_prefList.SetItemRender(ResourceManager.LoadUIRef("UI/Mall/ItemMallWareRender"), typeof(ItemMallWareRender));
        m_prefList.autoSelectFirst = false;
        
        //商城商品 HOT 类型：3
        PanelMall.GetMallList(3, hotList, null);
        //商城商品 DAILY 类型：4
        PanelMall.GetMallList(4, dailyList, null);
        //商城商品 NEWBIE 类型：5
        PanelMall.GetMallList(5, newbieList, null);
    }

    public override void InitEvent()
    {
        // This event only redraws from the lists built in Init; it does not fetch them again.
        AddEventListener("ui_mall_data_update", UpdateMall);

        UGUIClickHandler.Get(m_tabHot, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabDaily, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabNewbie, true).onPointerClick += OnClickToggle;

        m_prefList.onItemSelected += OnPrefSelected;
    }

    public override void OnShow()
    {
        Reset();
        UpdateMall();
    }

    public override void OnHide()
    {
        Reset();
        // Cleared so the first tab click after reopening is never treated as a repeat.
        mLastToggle = "";
    }

    public override void OnDestroy()
    {
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // A repeat click on the active tab is ignored; an unknown name keeps curMall and still
        // redraws.
        if (mLastToggle == target.name)
        {
            return;
        }
        mLastToggle = target.name;

        if (target.name == "tabHot")
        {
            curMall = 3; // 商城商酒 HOT 类型：3
        }
        else if (target.name == "tabDaily")
        {
            curMall = 4; // 商城商酒 DAILY 类型：4
        }
        else if (target.name == "tabNewbie")
        {
            curMall = 5; // 商城商酒 NEWBIE 类型：5
        }
        UpdateMall();
    }

    private void OnPrefSelected(object renderData)
    {
        if (renderData == null)
        {
            return;
        }

        MallInfo data = (MallInfo)renderData;

        // The first record with this mall id decides: with Limitation.num 1, buy_cnt 1 shows the
        // limit tip and stops, buy_cnt 0 goes on. Having no record never blocks.
        if(data.mallData.Limitation != null)
        {
            //一次购买数量限制
            MallRecord[] records = PlayerSystem.mallRecord;
            for (int i = 0; i < records.Length; i++)
            {
                if (records[i].mall_id == data.mallData.Id)
                {
                    if (records[i].buy_cnt >= data.mallData.Limitation.num)
                    {
                        //提示购买数量已经超过最大限制
                        UIManager.ShowTipPanel("本次可购买数量已达上限");

                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }


        // Item class and Type string must both match; any other pairing opens no panel.
        if (data.itemData is ConfigItemOtherLine && data.mallData.Type == "ITEM")
        {
            UIManager.PopPanel<PanelItemInfo>(new object[] { data }, true,null,false,LayerType.TV,false,0.5f);
        }
        else if (data.itemData is ConfigItemGiftbagLine && data.mallData.Type == "GIFT")
        {
            UIManager.PopPanel<PanelGiftInfo>(new object[] { data }, true,null,false,LayerType.TV,false,0.5f);
        }
    }

    //更新商品表
    private void UpdateMall()
    {
        UpdateView(curMall);
    }

    //按类型更新
    private void UpdateView(int _mallType)
    {
        // 热卖
        if (_mallType == 3)
        {
            // A type other than 3, 4 or 5 leaves the grid as it was.
            m_prefList.Data = hotList.ToArray();
        }
        // 每日特惠
        else if (_mallType == 4)
        {
            m_prefList.Data = dailyList.ToArray();

        }
        // 新手特惠
        else if (_mallType == 5)
        {
            m_prefList.Data = newbieList.ToArray();
        }
    }

    private void Reset()
    {
        // Every show opens on the hot tab.
        curMall = 3; // 商城商酒 HOT 类型：3
        m_tabHot.isOn = true;
        m_tabDaily.isOn = false;
        m_tabNewbie.isOn = false;
    }
}
