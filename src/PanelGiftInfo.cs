/*
 * Shows the details of a mall gift bag and lets the player pick a quantity and buy it. OnShow
 * reads the MallInfo passed as the first panel parameter. It fills the gift contents grid from the
 * reward config and records any purchase limit and the player's past purchases. Then it resets the
 * slider. Every slider change, whether dragged or stepped by the +/- buttons, goes through
 * OnSliderValueChange. That handler recomputes totalCount and totalPrice. OnClickBtnBuy then
 * passes both to a money check, which opens a confirm panel. ItemGiftRender draws each grid cell
 * as either a hero card or a plain reward icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 礼包商品详情
/// </summary>
public class PanelGiftInfo : BasePanel
{
    #region 脚本工具生成的代码
    private Image m_imgMoney;
    private Text m_txtDesc;
    private Text m_txtTip;
    private Text m_txtNum;
    private Text m_txtMoney;
    private Button m_btnInc;
    private Button m_btnDec;
    private Slider m_CntSlider;
    private DataGrid m_giftList;
    #endregion

    /// <summary>
    /// Set only in OnShow from m_params[0]; while it is null the slider and buy handlers return
    /// early.
    /// </summary>
    private MallInfo info;

    #region 限购相关
    /// <summary>
    /// Filled in OnShow only when the mall line has a Limitation; mLimitNum - mBuyCount is the
    /// quantity still purchasable.
    /// </summary>
    private bool isLimit;
    private int mLimitNum;
    private int mBuyCount;
    #endregion

    #region 购买斜杆
    /// <summary>
    /// Last values computed by OnSliderValueChange, kept so the buy click sends exactly what the
    /// labels show.
    /// </summary>
    private int totalPrice;
    private int totalCount;
    #endregion

    public PanelGiftInfo()
    {
        SetPanelPrefabPath("UI/Mall/PanelGiftInfo");

        AddPreLoadRes("UI/Mall/PanelGiftInfo", EResType.UI);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_imgMoney = m_tran.Find("bg/btnBuy/Text/money").GetComponent<Image>();
        m_txtDesc = m_tran.Find("bg/txtDesc").GetComponent<Text>();
        m_txtTip = m_tran.Find("bg/CntSlider/Cnt/Text").GetComponent<Text>();
        m_txtNum = m_tran.Find("bg/CntSlider/Cnt/Num").GetComponent<Text>();
        m_txtMoney = m_tran.Find("bg/btnBuy/Text").GetComponent<Text>();
        m_btnInc = m_tran.Find("bg/CntSlider/btnInc").GetComponent<Button>();
        m_btnDec = m_tran.Find("bg/CntSlider/btnDec").GetComponent<Button>();
        m_CntSlider = m_tran.Find("bg/CntSlider/Slider").GetComponent<Slider>();

        // DataGrid is added at runtime and clones the giftItem template, rendering each entry with
        // ItemGiftRender.
        m_giftList = m_tran.Find("bg/giftList/content").gameObject.AddComponent<DataGrid>();
        m_giftList.SetItemRender(m_tran.Find("bg/giftList/content/giftItem").gameObject, typeof(ItemGiftRender));
        m_giftList.autoSelectFirst = false;
    }
    public override void InitEvent()
    {
        // Setting m_CntSlider.value in code also fires this listener, so the +/- buttons and
        // ResetSlider refresh the labels through the same path as dragging.
        m_CntSlider.onValueChanged.AddListener(OnSliderValueChange);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;

        UGUIClickHandler.Get(m_btnInc, true).onPointerClick += OnClickBtnInc;
        UGUIClickHandler.Get(m_btnDec, true).onPointerClick += OnClickBtnDec;
        UGUIClickHandler.Get(m_tran.Find("bg/btnBuy")).onPointerClick += OnClickBtnBuy;
    }
    public override void OnShow()
    {
        // Without a MallInfo parameter the panel keeps whatever it showed last.
        if(!HasParams(1)) { return; }
        info = m_params[0] as MallInfo;
        if (info == null) { return; }

        // 加载物品列表
        ConfigRewardLine _giftBagData;
        // itemData is cast to the gift bag line type to reach its RewardId; when the reward line
        // is missing, the grid keeps its previous Data.
        if(Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet((info.itemData as ConfigItemGiftbagLine).RewardId, out _giftBagData))
        {
            m_giftList.Data = _giftBagData.ItemList;
        }
        else
        {
            Logger.Error("[ConfigReward] Id: {0}对应配置项不存在");
        }

        // The currency icon is looked up by the numeric value of the first price's money type,
        // turned into a string.
        ExtendFuncHelper.SetSprite(m_imgMoney, ResourceManager.LoadIcon(((int)info.mallData.Price[0].moneyType).ToString()));

        // Config text stores line breaks as the two characters backslash and n; they are turned
        // into real newlines here.
        m_txtDesc.text = info.itemData.Descript.Replace("\\n", "\n");

        // Limit state is recomputed on every show, so a previous item's limit never carries over.
        isLimit = info.mallData.Limitation != null;
        if (isLimit)
        {
            mLimitNum = info.mallData.Limitation.num;
            mBuyCount = 0;

            // Only the first record with a matching mall id counts; with no record the bought
            // count stays 0.
            MallRecord[] mallRecordAry = PlayerSystem.mallRecord;
            for (int i = 0; i < mallRecordAry.Length; i++)
            {
                if (mallRecordAry[i].mall_id == info.mallData.Id)
                {
                    mBuyCount = mallRecordAry[i].buy_cnt;
                    break;
                }
            }
        }

        // Must run after the limit fields are set, because the slider maximum depends on them.
        ResetSlider();
    }
    public override void OnHide()
    {
               
    }
    public override void OnDestroy()
    {
        
    }

    /// <summary>
    /// Example: price 10, same-currency discount 8, value 3 gives totalCount 3 and totalPrice 24.
    /// If the discount is in another currency, the total stays 30.
    /// </summary>
    void OnSliderValueChange(float value)
    {
        if(info == null) { return; }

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
        // Limited items show chosen/remaining, e.g. limit 5 with 2 bought and value 1 shows "1/3";
        // unlimited items show only the count.
        m_txtNum.text = isLimit ? string.Format("{0}/{1}", value, mLimitNum - mBuyCount) : ((int)value).ToString();

        m_txtMoney.text = string.Format("{0}购买", totalPrice);
    }

    void OnClickBtnInc(GameObject target, PointerEventData eventData)
    {
        // The enabled flag is what UpdateButton clears at the slider ends.
        if (!m_btnInc.enabled) { return;  }

        // Steps by one within the slider range; the value setter then triggers
        // OnSliderValueChange.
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

        // The confirm panel opens only from this callback, receiving the item, currency, total
        // price and count in that order.
        PlayerSystem.OnMoneyCheck(totalPrice, info.mallData.Price[0].moneyType, () =>
        {
            UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[0].moneyType, totalPrice, totalCount });
        });

        // The panel hides right after the money check is requested, whatever its outcome.
        HidePanel();
    }

    void ResetSlider()
    {
        // The maximum is the remaining limit for limited items, otherwise a fixed cap of 100.
        m_CntSlider.value = 1;
        m_CntSlider.minValue = 1;
        m_CntSlider.maxValue = isLimit ? mLimitNum - mBuyCount : 100;      // slider最大刻度
        m_CntSlider.wholeNumbers = true;

        // Called directly because assigning a value the slider already holds fires no change
        // event, so labels would keep the previous item's numbers.
        OnSliderValueChange(1);
    }

    /// <summary>
    /// Greys out and disables the decrease button at the minimum and the increase button at the
    /// maximum.
    /// </summary>
    void UpdateButton()
    {
        bool isMin = m_CntSlider.value == m_CntSlider.minValue;
        Util.SetGoGrayShader(m_btnDec.gameObject, isMin);
        m_btnDec.enabled = !isMin;

        bool isMax = m_CntSlider.value == m_CntSlider.maxValue;
        Util.SetGoGrayShader(m_btnInc.gameObject, isMax);
        m_btnInc.enabled = !isMax;
    }

    // 礼包物品
    private class ItemGiftRender : ItemRender
    {
        #region 脚本工具生成的代码
        /// <summary>
        /// Each cell has a hero card and a reward card; OnSetData activates one of them based on
        /// the item config type.
        /// </summary>
        private GameObject m_goHero;
        private GameObject m_goReward;
        private Image m_imgHero;
        private Image m_imgFrame;
        private Image m_imgReward;
        private Text m_heroName;
        private Text m_rewardName;
        private Text m_rewardNum;
        #endregion

        public override void Awake()
        {
            m_goHero = m_tran.Find("scaleGo/heroItem").gameObject;
            m_goReward = m_tran.Find("scaleGo/rewardItem").gameObject;
            m_imgHero = m_tran.Find("scaleGo/heroItem/Icon").GetComponent<Image>();
            m_imgFrame = m_tran.Find("scaleGo/heroItem/bgFrame").GetComponent<Image>();
            m_imgReward = m_tran.Find("scaleGo/rewardItem/Item/imgReward").GetComponent<Image>();
            m_heroName = m_tran.Find("scaleGo/heroItem/Name/Text").GetComponent<Text>();
            m_rewardName = m_tran.Find("scaleGo/rewardItem/txtName").GetComponent<Text>();
            m_rewardNum = m_tran.Find("scaleGo/rewardItem/Item/txtNum").GetComponent<Text>();
        }

        protected override void OnSetData(object data)
        {
            // Non-ItemInfo data is ignored, leaving the cell as it was.
            ItemInfo itemInfo = data as ItemInfo;
            if(itemInfo == null) { return; }

            ConfigItemLine itemCfg = ItemDataManager.GetItem(itemInfo.ID);
            // Items that are neither hero nor other lines leave both sub-objects in their previous
            // active state.
            if(itemCfg is ConfigItemHeroLine)           // 如果为英雄
            {
                ExtendFuncHelper.SetSprite(m_imgHero, ResourceManager.LoadHeadIcon(itemCfg.BigIcon));
                // The frame sprite name is built from the item grade, e.g. grade 3 gives
                // "heroItem_bg_3".
                ExtendFuncHelper.SetSprite(m_imgFrame, ResourceManager.LoadSprite("Common", "heroItem_bg_" + itemCfg.Grade));
                m_imgFrame.SetNativeSize();

                // 设置英雄名
                int heroId = (itemCfg as ConfigItemHeroLine).HeroId;
                ConfigActorLine heroCfg;
                if(Logic.ConfigMgr.GetTextCfg<ConfigActor>().TryGet(heroId, out heroCfg))
                {
                    // Shows the hero name followed by its title in a fixed colour; on a missing
                    // actor config the name text is left unchanged.
                    m_heroName.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", heroCfg.Name, heroCfg.Title);
                }
                else
                {
                    Logger.Error("[ConfigItemHero] 道具Id: {0}对应英雄Id: {1}不存在", itemCfg.Id, heroId);
                }

                m_goHero.TrySetActive(true);
                m_goReward.TrySetActive(false);
            }
            else if(itemCfg is ConfigItemOtherLine)     // 如果为其他
            {
                ExtendFuncHelper.SetSprite(m_imgReward, ResourceManager.LoadIcon(itemCfg.Icon));
                m_imgReward.SetNativeSize();

                m_rewardName.text = itemCfg.Name;
                // A count of 1 is left blank; only larger stacks show a number.
                m_rewardNum.text = itemInfo.cnt == 1 ? "" : itemInfo.cnt.ToString();

                m_goHero.TrySetActive(false);
                m_goReward.TrySetActive(true);
            }
                
        }
    }
}
