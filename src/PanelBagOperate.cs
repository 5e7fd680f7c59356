/*
 * Dialog for buying, selling or using a bag item with a chosen count. OnShow reads the operation
 * type and the item from the panel params and sets a whole-number slider from 1 to the owned
 * count. It also fills in the title, icon and price fields. The slider, the plus and minus buttons
 * and the confirm button all work from those stored values. Confirm closes the panel; for sell it
 * first opens a confirmation tip whose callback sends the sale, and for use it sends the request
 * directly.
 */
#region Using


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
#endregion

/// <summary>
/// 背包操作界面。使用、出售
/// </summary>
internal class PanelBagOperate : BasePanel
{
    Text mTxtTitle;
    Image mItemIcon;
    Image mItemIconFrame;
    Text mItemName;
    Text mItemCnt;
    Text mOperateCnt;
    Slider mOperateSlider;
    Image mBtnConfirmMoneyIcon;
    Text mBtnConfirmText;
    /// <summary>
    /// "buy" and "sell" are matched exactly; any other value is treated as use.
    /// </summary>
    string mOperateType;
    ConfigItemLine mItemCfg;
    ItemBag mItem;
    GameObject mSellPriceGo;
    Image mImgSellPriceType;
    Text mTxtSellPrice;

    public PanelBagOperate()
    {
        SetPanelPrefabPath("UI/Bag/PanelBagOperate");
        AddPreLoadRes("UI/Bag/PanelBagOperate", EResType.UI, 0);
    }

    public override void Init()
    {
        mItemIconFrame = m_tran.Find("ItemInfo/IconBg").GetComponent<Image>();
        mItemIcon = m_tran.Find("ItemInfo/IconBg/Icon").GetComponent<Image>();
        mItemName = m_tran.Find("ItemInfo/Name").GetComponent<Text>();
        mItemCnt = m_tran.Find("ItemInfo/Cnt").GetComponent<Text>();
        mTxtTitle = m_tran.Find("Title/Title").GetComponent<Text>();
        mOperateCnt = m_tran.Find("Cnt/Text").GetComponent<Text>();
        mBtnConfirmMoneyIcon = m_tran.Find("btnConfirm/Image").GetComponent<Image>();
        mBtnConfirmText = m_tran.Find("btnConfirm/Text").GetComponent<Text>();

        mOperateSlider = m_tran.Find("CntSlider/Slider").GetComponent<Slider>();
        mSellPriceGo = m_tran.Find("ItemInfo/Sell").gameObject;
        mImgSellPriceType = m_tran.Find("ItemInfo/Sell/Image").GetComponent<Image>();
        mTxtSellPrice = m_tran.Find("ItemInfo/Sell/Val").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        mOperateSlider.onValueChanged.AddListener(OnSliderValueChange);
        AddEventListener<int, int>("bag_sell", BagSellPanelOpen);
        // Each handler here reads mItem, mItemCfg or mOperateType, so it depends on OnShow having
        // set them.
        UGUIClickHandler.Get(m_tran.Find("btnConfirm")).onPointerClick += Confirm;
        UGUIClickHandler.Get(m_tran.Find("CntSlider/btnInc")).onPointerClick += IncOperateCnt;
        UGUIClickHandler.Get(m_tran.Find("CntSlider/btnDec")).onPointerClick += DecOperateCnt;
        UGUIClickHandler.Get(m_tran.Find("Title/Close")).onPointerClick += (GameObject go, PointerEventData eventData) =>
        {
            HidePanel();
        };
    }

    /// <summary>
    /// Shows the chosen count over the owned count, e.g. "3/10", and the confirm button for it; this
    /// needs mItem, so it only works
    /// after OnShow has set it.
    /// </summary>
    void OnSliderValueChange(float value)
    {
        mOperateCnt.text = value + "/" + mItem.item_cnt;
        SetConfirmBtn();
    }

    void BagSellPanelOpen(int itemId, int cnt) { }

    void SetConfirmBtn()
    {
        // Buy and sell show the total price, unit price times slider count (e.g. 20 and 3 show
        // 60), next to the money icon for Price.Key.
        if (mOperateType == "sell" || mOperateType == "buy")
        {
            mBtnConfirmMoneyIcon.gameObject.TrySetActive(true);
            mBtnConfirmMoneyIcon.SetSprite(ResourceManager.LoadMoneyIcon(mItemCfg.Price.Key));
            mBtnConfirmText.text = (mItemCfg.Price.Val * mOperateSlider.value).ToString();
        }
        else // use
        {
            mBtnConfirmMoneyIcon.gameObject.TrySetActive(false);
            mBtnConfirmText.text = "确定";
        }
    }

    void Confirm(GameObject go, PointerEventData pvd)
    {
        if (mOperateType == "buy")
        {
        }
        else if (mOperateType == "sell")
        {
            ConfigItemLine item = ItemDataManager.GetItem(mItem.item_id);
            string str = string.Format("是否出售{0}个{1}", (int)mOperateSlider.value, item.Name);

            // The sell request is sent from the tip's callback, while the HidePanel below runs
            // straight away.
            UIManager.ShowTipPanel(str, delegate
            {
                BagModel.SellItem(mItem.item_uid, (int)mOperateSlider.value);
            });
        }
        else 
        {
            // Any type other than buy or sell consumes the chosen count.
            BagModel.UseItem(mItem.item_uid, (int)mOperateSlider.value);
        }
        HidePanel();
    }

    void IncOperateCnt(GameObject go, PointerEventData pvd)
    {
        // Same bounds as the slider's minValue and maxValue set in OnShow: 1 and item_cnt.
        if (mOperateSlider.value < mItem.item_cnt)
        {
            mOperateSlider.value += 1;
        }
    }

    void DecOperateCnt(GameObject go, PointerEventData pvd)
    {
        if (mOperateSlider.value > 1)
        {
            mOperateSlider.value -= 1;
        }
    }

    public override void OnShow()
    {
        if (HasParams(1))
        {
            mOperateType = (string)m_params[0];
            mItem = (ItemBag)m_params[1];
            mItemCfg = ItemDataManager.GetItem(mItem.item_id);
            mItemIconFrame.SetSprite(ResourceManager.LoadItemFrame(mItemCfg.Grade));
            mOperateSlider.minValue = 1;
            mOperateSlider.maxValue = mItem.item_cnt;
            mOperateSlider.wholeNumbers = true;
            // Setting the value to 1 may not raise onValueChanged when it was already 1, so the
            // labels are refreshed by a direct call. That call must follow the assignments of
            // mOperateType and mItemCfg above, which SetConfirmBtn reads.
            mOperateSlider.value = 1;
            OnSliderValueChange(1);
            if (mOperateType == "buy") // buy
            {
                mTxtTitle.text = "道具购买";
                mItemCnt.gameObject.TrySetActive(false);

                // Buy and sell show the same unit-price block and hide the owned-count label; only
                // the title differs.
                mImgSellPriceType.SetSprite(ResourceManager.LoadMoneyIcon(mItemCfg.Price.Key));
                mTxtSellPrice.text = mItemCfg.Price.Val.ToString();
                mSellPriceGo.TrySetActive(true);
            }
            else if (mOperateType == "sell") // sell
            {
                mTxtTitle.text = "道具出售";
                mItemCnt.gameObject.TrySetActive(false);

                mImgSellPriceType.SetSprite(ResourceManager.LoadMoneyIcon(mItemCfg.Price.Key));
                mTxtSellPrice.text = mItemCfg.Price.Val.ToString();
                mSellPriceGo.TrySetActive(true);
            }
            else // use
            {
                mTxtTitle.text = "道具使用";
                // Use shows the owned count instead of a price.
                mItemCnt.text = "数量：" + mItem.item_cnt;
                mItemCnt.gameObject.TrySetActive(true);

                mSellPriceGo.TrySetActive(false);
            }
            mItemIcon.SetSprite(ResourceManager.LoadIcon(mItemCfg.Icon));
            mItemName.text = mItemCfg.Name;
        }
        else
        {
            Logger.Error("bag operate: no param");
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {

    }

}
