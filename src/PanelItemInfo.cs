/*
 * Shows the details of a single mall item and lets the player choose a quantity to buy. It follows
 * the same flow as the gift detail panel, but shows the item's frame, icon, name and unit price
 * instead of a contents grid. OnShow reads the MallInfo parameter and works out the displayed unit
 * price and the purchase limit, then resets the slider. OnSliderValueChange keeps totalCount and
 * totalPrice in step with the slider. The buy click hands those totals to a money check that opens
 * the confirm panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelItemInfo : BasePanel
{
    #region 脚本工具生成的代码
    private Image m_imgFrame;
    private Image m_imgIcon;
    private Image m_imgMoney;
    private Text m_txtName;
    private Text m_txtDesc;
    private Text m_txtPrice;
    private Text m_txtTip;
    private Text m_txtNum;
    private Text m_txtMoney;
    private Button m_btnInc;
    private Button m_btnDec;
    private Slider m_CntSlider;
    #endregion

    /// <summary>
    /// Set in OnShow from the first panel parameter; the slider and buy handlers do nothing while
    /// it is null.
    /// </summary>
    private MallInfo info;

    #region 限购相关
    private bool isLimit;
    private int mLimitNum;
    private int mBuyCount;
    #endregion

    #region 购买斜杆
    private int totalPrice;
    private int totalCount;
    #endregion

    public PanelItemInfo()
    {
        SetPanelPrefabPath("UI/Mall/PanelItemInfo");

        AddPreLoadRes("UI/Mall/PanelItemInfo", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_imgFrame = m_tran.Find("bg/itemInfo/imgFrame").GetComponent<Image>();
        m_imgIcon = m_tran.Find("bg/itemInfo/imgIcon").GetComponent<Image>();
        m_imgMoney = m_tran.Find("bg/btnBuy/Text/money").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/itemInfo/txtName").GetComponent<Text>();
        m_txtDesc = m_tran.Find("bg/itemInfo/txtDesc").GetComponent<Text>();
        m_txtPrice = m_tran.Find("bg/itemInfo/txtPrice").GetComponent<Text>();
        m_txtTip = m_tran.Find("bg/CntSlider/Cnt/Text").GetComponent<Text>();
        m_txtNum = m_tran.Find("bg/CntSlider/Cnt/Num").GetComponent<Text>();
        m_txtMoney = m_tran.Find("bg/btnBuy/Text").GetComponent<Text>();
        m_btnInc = m_tran.Find("bg/CntSlider/btnInc").GetComponent<Button>();
        m_btnDec = m_tran.Find("bg/CntSlider/btnDec").GetComponent<Button>();
        m_CntSlider = m_tran.Find("bg/CntSlider/Slider").GetComponent<Slider>();
    }
    public override void InitEvent()
    {
        m_CntSlider.onValueChanged.AddListener(OnSliderValueChange);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;

        UGUIClickHandler.Get(m_btnInc, true).onPointerClick += OnClickBtnInc;
        UGUIClickHandler.Get(m_btnDec, true).onPointerClick += OnClickBtnDec;
        UGUIClickHandler.Get(m_tran.Find("bg/btnBuy")).onPointerClick += OnClickBtnBuy;
    }
    public override void OnShow()
    {
        if(!HasParams(1)) { return; }
        info = m_params[0] as MallInfo;
        if (info == null) { return; }

        // The frame sprite is chosen by item grade, e.g. grade 2 loads "item_cell_bg_2" from the
        // Common atlas.
        ExtendFuncHelper.SetSprite(m_imgFrame, ResourceManager.LoadSprite("Common", "item_cell_bg_" + info.itemData.Grade));
        ExtendFuncHelper.SetSprite(m_imgIcon, ResourceManager.LoadIcon(info.itemData.Icon));
        m_imgIcon.SetNativeSize();
        // The currency icon name is the integer value of the first price's money type.
        ExtendFuncHelper.SetSprite(m_imgMoney, ResourceManager.LoadIcon(((int)info.mallData.Price[0].moneyType).ToString()));

        m_txtName.text = info.itemData.Name;
        m_txtDesc.text = info.itemData.Descript.Replace("\\n", "\n");
        // The base price is shown first and replaced below only when a single discount entry in
        // the same currency is active.
        m_txtPrice.text = info.mallData.Price[0].price.ToString();
        bool isDisCount = PanelMall.IsDiscount(info.mallData);
        if (isDisCount)
        {
            if (info.mallData.Discount.Length == 1)             // 双货币
            {
                bool isSingle = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                m_txtPrice.text = isSingle ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
            }
            else
            {
                Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
            }
        }

        // Limit state is rebuilt on every show, so values from a previously shown item are
        // cleared.
        isLimit = info.mallData.Limitation != null;
        if(isLimit)
        {
            mLimitNum = info.mallData.Limitation.num;
            mBuyCount = 0;

            // The first purchase record with this mall id gives the bought count; without one the
            // count stays 0.
            MallRecord[] mallRecordAry = PlayerSystem.mallRecord;
            for(int i=0; i<mallRecordAry.Length; i++)
            {
                if(mallRecordAry[i].mall_id == info.mallData.Id)
                {
                    mBuyCount = mallRecordAry[i].buy_cnt;
                    break;
                }
            }
        }
        
        // Runs last because the slider maximum uses mLimitNum and mBuyCount.
        ResetSlider();
    }
    public override void OnHide()
    {
               
    }
    public override void OnDestroy()
    {
        
    }

    void OnSliderValueChange(float value)
    {
        if(info== null) { return; }

        // The total uses the same discount rule as the unit price label, e.g. 4 units at
        // discounted 5 give 20.
        totalCount = (int)value;
        totalPrice = totalCount * info.mallData.Price[0].price;
        bool isDisCount = PanelMall.IsDiscount(info.mallData);
        if (isDisCount)
        {
            if (info.mallData.Discount.Length == 1)             // 双货币
            {
                bool isSingle = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                totalPrice = isSingle ? totalCount * info.mallData.Discount[0].price : totalCount * info.mallData.Price[0].price;
            }
            else
            {
                Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
            }
        }

        // 限购
        m_txtTip.text = isLimit ? "限购" : "数量";
        // For limited items the label reads chosen/remaining, e.g. limit 10 with 4 bought and
        // value 2 gives "2/6".
        m_txtNum.text = isLimit ? string.Format("{0}/{1}", value, mLimitNum - mBuyCount) : ((int)value).ToString();

        m_txtMoney.text = string.Format("{0}购买", totalPrice);
    }

    void OnClickBtnInc(GameObject target, PointerEventData eventData)
    {
        if (!m_btnInc.enabled) { return;  }

        // Each step changes the slider value by one, and the onValueChanged listener refreshes the
        // totals.
        if(m_CntSlider.value < m_CntSlider.maxValue)
        {
            m_CntSlider.value += 1;
        }
    }
    void OnClickBtnDec(GameObject target, PointerEventData eventData)
    {
        if (!m_btnDec.enabled) { return; }

        if (m_CntSlider.value > m_CntSlider.minValue)
        {
            m_CntSlider.value -= 1;
        }
    }
    void OnClickBtnBuy(GameObject target, PointerEventData eventData)
    {
        if(info == null) { return; }

        // The confirm panel receives the item, currency, total price and count, and opens only
        // from the check's callback.
        PlayerSystem.OnMoneyCheck(totalPrice, info.mallData.Price[0].moneyType, () =>
        {
            UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[0].moneyType, totalPrice, totalCount });
        });

        // Hiding happens immediately after the money check call, not inside its callback.
        HidePanel();
    }

    void ResetSlider()
    {
        // The range becomes 1 to the remaining limit, or 1 to 100 for unlimited items, in whole
        // steps.
        m_CntSlider.value = 1;
        m_CntSlider.minValue = 1;
        m_CntSlider.maxValue = isLimit ? mLimitNum - mBuyCount : 100;      // slider最大刻度
        m_CntSlider.wholeNumbers = true;

        // The explicit call refreshes labels even when setting the value to 1 fired no change
        // event.
        OnSliderValueChange(1);
    }

    void UpdateButton()
    {
        // Disables and greys the decrease button at the minimum and the increase button at the
        // maximum.
        bool isMin = m_CntSlider.value == m_CntSlider.minValue;
        Util.SetGoGrayShader(m_btnDec.gameObject, isMin);
        m_btnDec.enabled = !isMin;

        bool isMax = m_CntSlider.value == m_CntSlider.maxValue;
        Util.SetGoGrayShader(m_btnInc.gameObject, isMax);
        m_btnInc.enabled = !isMax;
    }

}
