/*
 * Renders one mall tile for a hero or a hero skin, filling its icon, names, prices, discount,
 * corner tip and buttons from the MallInfo passed to OnSetData. Tiles that belong to the
 * viewHeroSkin panel act as a scrolling carousel. OnSetData finds the tile's index in the parent
 * DataGrid and derives its scroll position, Update rescales the tile every frame as the grid
 * scrolls, and UpdateButtom shows buy, equip or status only on the centred tile. Tiles of other
 * panels show buy, get or owned states, a sale or HOT/NEW tip, and a day countdown for sales
 * ending within a week. The click handlers and UpdateButtom all read the mallInfo field that
 * OnSetData stores.
 */
using System;
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 商店页签-英雄、皮肤 侧物品类
/// </summary>
public class ItemMallHeroRender : ItemRender
{
    /// <summary>
    /// Container of all visible content. It is hidden when the data is not a MallInfo, and it is
    /// the transform that ScaleGo resizes.
    /// </summary>
    Transform m_scaleGo;

    GameObject m_goTips;
    GameObject m_goLimit;
    GameObject m_goName;
    GameObject m_goPrice;
    GameObject m_goBuy;
    GameObject m_goGet;
    GameObject m_goEquip;
    GameObject m_goHave;
    GameObject m_goStatus;
    GameObject m_goMoney1;
    GameObject m_goMoney2;
    GameObject m_goOrig1;
    GameObject m_goOrig2;

    Image m_imgIcon;
    Image m_imgFrame;
    Image m_imgLabel;
    Image m_imgMoney1;
    Image m_imgMoney2;

    Text m_txtLabel;
    Text m_txtDay;

    /// <summary>
    /// 短边按钮
    /// </summary>
    Text m_txtBuy;
    Text m_txtGet;

    /// <summary>
    /// 长边按钮
    /// </summary>
    Text m_txtStatus;

    /// <summary>
    /// 用于获得当前选择英雄
    /// </summary>
    DataGrid m_parentGrid;

    /// <summary>
    /// 用于处理英雄选择和放大动画
    /// </summary>
    float horPos;
    /// <summary>
    /// Distance between neighbouring tile centres in the grid's normalised scroll range. OnSetData
    /// sets it, and ScaleGo divides the scroll offset by it to get the scale drop.
    /// </summary>
    float perLen;

    /// <summary>
    /// Both name texts get the same string. m_txtName1 sits in the Name block and m_txtName2 in the
    /// Price block, so whichever block is active shows the name.
    /// </summary>
    Text m_txtName1;
    Text m_txtName2;
    Text m_txtMoney1;
    Text m_txtMoney2;
    Text m_txtOrig1;
    Text m_txtOrig2;

    /// <summary>
    /// Last non-null MallInfo given to OnSetData. A later null leaves the old value in place, and
    /// the handlers, Update and UpdateButtom return early only while it has never been set.
    /// </summary>
    MallInfo mallInfo;

    public override void Awake()
    {
        // Every lookup uses a fixed child path. If a prefab renames or moves any of these
        // children, Find returns null and the chained .gameObject or GetComponent call throws.
        m_scaleGo = m_tran.Find("scaleGo");

        m_goTips = m_tran.Find("scaleGo/Top/tips").gameObject;
        m_goLimit = m_tran.Find("scaleGo/Top/limit").gameObject;
        m_goName = m_tran.Find("scaleGo/Top/Name").gameObject;
        m_goPrice = m_tran.Find("scaleGo/Top/Price").gameObject;
        m_goBuy = m_tran.Find("scaleGo/Buttom/btnBuy").gameObject;
        m_goGet = m_tran.Find("scaleGo/Buttom/btnGet").gameObject;
        m_goEquip = m_tran.Find("scaleGo/Buttom/btnEquip").gameObject;
        m_goHave = m_tran.Find("scaleGo/Buttom/Have").gameObject;
        m_goStatus = m_tran.Find("scaleGo/Buttom/Status").gameObject;
        m_goMoney1 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money1").gameObject;
        m_goMoney2 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money2").gameObject;
        m_goOrig1 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money1/Orig").gameObject;
        m_goOrig2 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money2/Orig").gameObject;

        m_imgIcon = m_tran.Find("scaleGo/Top/Icon").GetComponent<Image>();
        m_imgFrame = m_tran.Find("scaleGo/Top/bgFrame").GetComponent<Image>();
        m_imgLabel = m_tran.Find("scaleGo/Top/tips").GetComponent<Image>();
        m_imgMoney1 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money1/Icon").GetComponent<Image>();
        m_imgMoney2 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money2/Icon").GetComponent<Image>();

        m_txtLabel = m_tran.Find("scaleGo/Top/tips/Text").GetComponent<Text>();
        m_txtDay = m_tran.Find("scaleGo/Top/limit/day").GetComponent<Text>();
        m_txtBuy = m_tran.Find("scaleGo/Buttom/btnBuy/Text").GetComponent<Text>();
        m_txtGet = m_tran.Find("scaleGo/Buttom/btnGet/Text").GetComponent<Text>();
        m_txtStatus = m_tran.Find("scaleGo/Buttom/Status/Text").GetComponent<Text>();

        m_txtName1 = m_tran.Find("scaleGo/Top/Name/Text").GetComponent<Text>();
        m_txtName2 = m_tran.Find("scaleGo/Top/Price/Text").GetComponent<Text>();
        m_txtMoney1 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money1/Num").GetComponent<Text>();
        m_txtMoney2 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money2/Num").GetComponent<Text>();
        m_txtOrig1 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money1/Orig").GetComponent<Text>();
        m_txtOrig2 = m_tran.Find("scaleGo/Top/Price/moneyGrid/money2/Orig").GetComponent<Text>();

        // The tile's direct parent must carry the DataGrid, because the carousel code reads its
        // Data array and horizonPos.
        m_parentGrid = m_tran.parent.GetComponent<DataGrid>();

        //默认添加点击监听，方便判断并过滤某些商品不能点击按钮
        UGUIClickHandler.Get(m_imgIcon.gameObject).RemoveAllHandler();
        UGUIClickHandler.Get(m_goBuy).RemoveAllHandler();
        UGUIClickHandler.Get(m_goGet).RemoveAllHandler();
        UGUIClickHandler.Get(m_goEquip).RemoveAllHandler();

        // Because every handler was removed just above, each button ends with exactly one
        // subscription even if Awake runs again on the same object. The icon is cleared but gets
        // no handler.
        UGUIClickHandler.Get(m_goBuy).onPointerClick += OnClickBtnBuy;
        UGUIClickHandler.Get(m_goGet).onPointerClick += OnClickBtnGet;
        UGUIClickHandler.Get(m_goEquip).onPointerClick += OnClickBtnEquip;
    }

    protected override void OnSetData(object data)
    {
        MallInfo info = data as MallInfo;

        // Null or non-MallInfo data hides the whole tile and returns before mallInfo is touched.
        ExtendFuncHelper.TrySetActive(m_scaleGo.gameObject, info != null);

        if (info == null)
        {
            return;
        }

        mallInfo = info;

        //显示图标物品
        Sprite icon = ResourceManager.LoadHeadIcon(info.itemData.BigIcon);
        // The frame sprite name is built from the item grade. For example, grade 3 loads
        // heroItem_bg_3 under Common.
        Sprite frame = ResourceManager.LoadSprite("Common", "heroItem_bg_" + info.itemData.Grade);

        // The icon and frame are set only when the icon loads. A missing icon leaves both images
        // showing whatever the previous data put there.
        if (icon != null)
        {
            ExtendFuncHelper.SetSprite(m_imgIcon, icon);
            ExtendFuncHelper.SetSprite(m_imgFrame, frame);
            m_imgFrame.SetNativeSize();
        }
        else
        {
            Logger.Error("道具Id: {0}找不到对应商城大图BigIcon", info.itemData.Id);
        }

        // These locals are assigned only in the branch that matches the item's config type. An
        // item of neither type leaves both name texts unchanged.
        int heroId;
        ConfigActorLine hero;
        ConfigItemHeroSkinLine skin;

        //如果道具是英雄
        if (info.itemData is ConfigItemHeroLine)
        {
            heroId = (info.itemData as ConfigItemHeroLine).HeroId;

            if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(heroId, out hero))
            {
                // The name and the title go into one rich-text string, with the title wrapped in a
                // colour tag.
                m_txtName1.text = m_txtName2.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", hero.Name, hero.Title);
            }
            else
            {
                Logger.Error("[ConfigItemHero] 道具Id: {0}对应英雄Id: {1}不存在", info.itemData.Id, heroId);
            }
        }
        else if (info.itemData is ConfigItemHeroSkinLine)
        {
            skin = info.itemData as ConfigItemHeroSkinLine;
            m_txtName1.text = m_txtName2.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", skin.Name, skin.Title);
        }

        bool isDiscount = PanelMall.IsDiscount(info.mallData);

        // With two price entries both currency rows are shown. Every original-price strike starts
        // hidden and is shown for a row only when a discount entry's money type matches that row's
        // price.
        if (info.mallData.Price.Length > 1)
        {
            Sprite money1 = ResourceManager.LoadIcon(((int)info.mallData.Price[0].moneyType).ToString());
            Sprite money2 = ResourceManager.LoadIcon(((int)info.mallData.Price[1].moneyType).ToString());

            ExtendFuncHelper.SetSprite(m_imgMoney1, money1);
            ExtendFuncHelper.SetSprite(m_imgMoney2, money2);

            m_txtMoney1.text = info.mallData.Price[0].price.ToString();
            m_txtMoney2.text = info.mallData.Price[1].price.ToString();

            ExtendFuncHelper.TrySetActive(m_goMoney1, true);
            ExtendFuncHelper.TrySetActive(m_goMoney2, true);
            ExtendFuncHelper.TrySetActive(m_goOrig1, false);
            ExtendFuncHelper.TrySetActive(m_goOrig2, false);

            if (isDiscount)
            {
                // With two discount entries, each is paired with the price at the same index. A
                // row whose types differ keeps its normal price and gets no original price.
                if (info.mallData.Discount.Length > 1)
                {
                    //判断折扣是否对应上
                    bool discountMatch1 = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    bool discountMatch2 = info.mallData.Discount[1].moneyType == info.mallData.Price[1].moneyType;

                    ExtendFuncHelper.TrySetActive(m_goOrig1, discountMatch1);
                    ExtendFuncHelper.TrySetActive(m_goOrig2, discountMatch2);

                    //显示现价和原价
                    m_txtMoney1.text = discountMatch1 ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                    m_txtMoney2.text = discountMatch2 ? info.mallData.Discount[1].price.ToString() : info.mallData.Price[1].price.ToString();
                    m_txtOrig1.text = info.mallData.Price[0].price.ToString();
                    m_txtOrig2.text = info.mallData.Price[1].price.ToString();
                }
                else if (info.mallData.Discount.Length == 1)
                {
                    //判断折扣是否对应上
                    bool discountMatch1 = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    // A single discount entry is compared against both prices, so it applies to
                    // whichever row shares its money type. For example, a discount in the second
                    // row's currency lowers only row two.
                    bool discountMatch2 = info.mallData.Discount[0].moneyType == info.mallData.Price[1].moneyType;

                    ExtendFuncHelper.TrySetActive(m_goOrig1, discountMatch1);
                    ExtendFuncHelper.TrySetActive(m_goOrig2, discountMatch2);

                    //显示现价和原价
                    m_txtMoney1.text = discountMatch1 ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                    m_txtMoney2.text = discountMatch2 ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[1].price.ToString();
                    m_txtOrig1.text = info.mallData.Price[0].price.ToString();
                    m_txtOrig2.text = info.mallData.Price[1].price.ToString();
                }
                else
                {
                    // A discounted item without discount entries keeps the plain prices written
                    // above.
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }
        }
        else if (info.mallData.Price.Length == 1)
        {
            // A single price hides the second row. Only a Discount length of 1 is accepted here;
            // any other count logs an error and keeps the plain price.
            Sprite money1 = ResourceManager.LoadIcon(((int)info.mallData.Price[0].moneyType).ToString());

            ExtendFuncHelper.SetSprite(m_imgMoney1, money1);

            m_txtMoney1.text = info.mallData.Price[0].price.ToString();

            ExtendFuncHelper.TrySetActive(m_goMoney1, true);
            ExtendFuncHelper.TrySetActive(m_goMoney2, false);
            ExtendFuncHelper.TrySetActive(m_goOrig1, false);
            ExtendFuncHelper.TrySetActive(m_goOrig2, false);

            if (isDiscount)
            {
                if(info.mallData.Discount.Length == 1)
                {
                    //判断折扣是否对应上
                    bool discountMatch1 = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;

                    ExtendFuncHelper.TrySetActive(m_goOrig1, discountMatch1);

                    //显示现价和原价
                    m_txtMoney1.text = discountMatch1 ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                    m_txtOrig1.text = info.mallData.Price[0].price.ToString();
                }
                else
                {
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }
        }
        else
        {
            // With no price entries the money rows keep the state the previous data left.
            Logger.Error("[ConfigMall] 商品Id: {0}出售价格配置出错", info.mallData.Id);
        }

        // Permanent ownership of the sold item and the non-sale flag decide below which of price,
        // name, buy, get and have are shown.
        bool isHaveForever = ItemDataManager.haveItemForever(info.mallData.ItemId);
        bool isNotSale = info.mallData.isNonSale;

        //判断商品是否为打开商城时间覆盖的可放大项
        if(info.panelName == UIManager.GetPanelName(typeof(viewHeroSkin)))
        {
            // In the skin-view carousel the tip, countdown and owned marker are hidden, and the
            // name replaces the price when the item is owned or not for sale. UpdateButtom decides
            // the buttons.
            ExtendFuncHelper.TrySetActive(m_goTips, false);
            ExtendFuncHelper.TrySetActive(m_goLimit, false);
            ExtendFuncHelper.TrySetActive(m_goHave, false);
            ExtendFuncHelper.TrySetActive(m_goPrice, !isHaveForever && !isNotSale);
            ExtendFuncHelper.TrySetActive(m_goName, isHaveForever || isNotSale);

            m_txtBuy.text = "购买并穿戴";
            m_txtGet.text = info.mallData.GetWay;

            // Finds this tile's index by reference comparison with the grid's data array. If there
            // is no match the index stays 0.
            int index = 0;

            for(int i = 0; i < m_parentGrid.Data.Length; i++)
            {
                if(m_parentGrid.Data[i] == data)
                {
                    index = i;
                    break;
                }
            }

            // Normalized spacing assumes the grid shows three tiles at once, so a scroll range of
            // 0..1 covers Length - 3 steps. Example: 7 items give perLen = 0.25, and item index 3
            // is centred at horPos = 0.5. With three items or fewer the step count is held at one,
            // and ScaleGo gives exactly three items its own branch.
            perLen = (1f) / Mathf.Max(m_parentGrid.Data.Length - 3, 1);
            horPos = perLen * (index - 1);

            // Scale and buttons are refreshed at once so the tile is correct before the next
            // Update. Both calls read horPos and perLen, so they must follow the lines above.
            ScaleGo();
            UpdateButtom();
        }
        else
        {
            // Outside the carousel equip and the long status bar are hidden. For every combination
            // of the two flags, exactly one of buy, get or have is active.
            ExtendFuncHelper.TrySetActive(m_goEquip, false);
            ExtendFuncHelper.TrySetActive(m_goStatus, false);

            ExtendFuncHelper.TrySetActive(m_goBuy, !isHaveForever && !isNotSale);
            ExtendFuncHelper.TrySetActive(m_goGet, !isHaveForever && isNotSale);
            ExtendFuncHelper.TrySetActive(m_goHave, isHaveForever);
            ExtendFuncHelper.TrySetActive(m_goPrice, !isHaveForever && !isNotSale);
            ExtendFuncHelper.TrySetActive(m_goName, isHaveForever || isNotSale);

            m_txtBuy.text = "购买";
            m_txtGet.text = info.mallData.GetWay;

            bool isLabel = PanelMall.HasLabel(info.mallData);
            // The corner tip shows for a discount or a label but never on a permanently owned
            // item. When both apply, the discount text wins.
            ExtendFuncHelper.TrySetActive(m_goTips, (isDiscount || isLabel) && !isHaveForever);

            if (isDiscount)
            {
                // Tag supplies the number shown before the 折 suffix. For example, Tag 8 gives 8折.
                m_txtLabel.text = string.Format("{0}折", info.mallData.Tag);
                ExtendFuncHelper.SetSprite(m_imgLabel, ResourceManager.LoadSprite("Common", "label_bg3"));
            }
            else if (isLabel)
            {
                // Labels other than HOT or NEW leave the tip text and sprite from the previous
                // data.
                if(info.mallData.Label == "HOT")
                {
                    m_txtLabel.text = "热卖";
                    ExtendFuncHelper.SetSprite(m_imgLabel, ResourceManager.LoadSprite("Common", "label_bg1"));
                }
                else if(info.mallData.Label == "NEW")
                {
                    m_txtLabel.text = "新品";
                    ExtendFuncHelper.SetSprite(m_imgLabel, ResourceManager.LoadSprite("Common", "label_bg2"));
                }
            }

            var remainTime = TimeUtil.GetRemainTime(Convert.ToUInt32(info.mallData.SaleEndTime));

            // Days round up, so 2.1 days left shows 3. The countdown appears only for more than 0
            // and at most 7 days left, and never on owned items.
            m_txtDay.text = Mathf.CeilToInt((float)remainTime.TotalDays).ToString();
            ExtendFuncHelper.TrySetActive(m_goLimit, remainTime.TotalDays > 0 && remainTime.TotalDays <= 7 && !isHaveForever);
        }
    }

    /// <summary>
    /// 点击购买
    /// </summary>
    void OnClickBtnBuy(GameObject target, PointerEventData eventData)
    {
        if (mallInfo == null)
        {
            return;
        }

        // Only a hero item in a HERO entry or a skin item in a SKIN entry opens a purchase panel;
        // any other pairing does nothing.
        if(mallInfo.itemData is ConfigItemHeroLine && mallInfo.mallData.Type == "HERO")
        {
            UIManager.PopPanel<PanelBuyHero>(new object[] { mallInfo }, true);
        }
        else if(mallInfo.itemData is ConfigItemHeroSkinLine && mallInfo.mallData.Type == "SKIN")
        {
            UIManager.PopPanel<PanelBuySkin>(new object[] { mallInfo }, true);
        }
    }

    /// <summary>
    /// 点击获取
    /// </summary>
    void OnClickBtnGet(GameObject target, PointerEventData eventData)
    {
        if (mallInfo == null)
        {
            return;
        }

        // Navigates to the target panel configured on the mall entry.
        UIManager.GotoPanel(mallInfo.mallData.GotoPanel);
    }

    void OnClickBtnEquip(GameObject target, PointerEventData eventData)
    {
        if (mallInfo == null)
        {
            return;
        }

        ConfigItemHeroSkinLine skin = mallInfo.itemData as ConfigItemHeroSkinLine;

        // The choose-skin request pairs the skin's HeroId with the item's own Id. The buttons here
        // change only when UpdateButtom runs again.
        NetLayer.Send(new tos_player_choose_skin()
                      {
                          hero_id = skin.HeroId,
                          skin_id = skin.Id
                      });
    }

    void Update()
    {
        // Runs every frame so carousel tiles follow the grid's scroll position. Tiles of other
        // panels are laid out only once, in OnSetData.
        if(mallInfo == null || string.IsNullOrEmpty(mallInfo.panelName))
        {
            return;
        }

        //判断商品是否为打开商城时间覆盖的可放大项
        if(mallInfo.panelName == UIManager.GetPanelName(typeof(viewHeroSkin)))
        {
            ScaleGo();
        }
    }

    /// <summary>
    /// 用于选中时放大效果
    /// 处理方式：有点投机，因为原件会影响两侧，则在原物体上进行缩放
    /// </summary>
    void ScaleGo()
    {
        // With exactly three items every tile is drawn at the full scale of 1.1.
        if (m_parentGrid != null && m_parentGrid.Data.Length == 3)
        {
            m_scaleGo.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else
        {
            float destLen = Mathf.Abs(m_parentGrid.horizonPos - horPos);
            // The scale falls by 0.3 per tile step away from the centre. The centred tile gets
            // 1.1, half a step away gets 0.95, and one step away (destLen equal to perLen) gets
            // 0.8.
            float scaleFac = 1.1f - (destLen / perLen * 0.3f);

            // The scale is assigned only when it differs, so a still grid does not rewrite the
            // transform each frame.
            if (m_scaleGo.localScale != new Vector3(scaleFac, scaleFac, scaleFac))
            {
                m_scaleGo.localScale = new Vector3(scaleFac, scaleFac, scaleFac);
            }
        }
    }

    /// <summary>
    /// 更新按钮状态和显示状况，选中或部分状况才在外部调用
    /// </summary>
    public void UpdateButtom()
    {
        if (mallInfo == null)
        {
            return;
        }

        // The current skin is read from the player's hero data, indexed by the skin's HeroId, and
        // compared with this item's Id.
        int heroId = (mallInfo.itemData as ConfigItemHeroSkinLine).HeroId;
        int itemId = mallInfo.itemData.Id;
        int nowSkin = PlayerSystem.heroData[heroId].skin_id;

        //是否拥有皮肤
        bool isSkin = itemId == nowSkin;
        //是否拥有英雄
        bool isHero = ItemDataManager.haveHeroForever(heroId);
        //是否拥有皮肤道具
        bool isHave = ItemDataManager.haveItemForever(mallInfo.mallData.ItemId);
        //是否是获得物品
        bool isGet = mallInfo.mallData.isNonSale;

        //判断是否是选中项
        float destLen = Mathf.Abs(m_parentGrid.horizonPos - horPos);

        // Only a tile within 0.00001 of the scroll position counts as selected. While scrolling,
        // and on every other tile, only the status bar is shown.
        if (destLen < 0.00001f)
        {
            //选中项才设置按钮状态
            ExtendFuncHelper.TrySetActive(m_goBuy, isHero && !isHave && !isSkin && !isGet);
            ExtendFuncHelper.TrySetActive(m_goGet, false);
            ExtendFuncHelper.TrySetActive(m_goEquip, isHave && !isSkin);
            // Status reads the active flags set just above, so it must stay after those three
            // lines. It shows only when no button does.
            ExtendFuncHelper.TrySetActive(m_goStatus, !m_goBuy.activeSelf && !m_goGet.activeSelf && !m_goEquip.activeSelf);
        }
        else
        {
            ExtendFuncHelper.TrySetActive(m_goBuy, false);
            ExtendFuncHelper.TrySetActive(m_goGet, false);
            ExtendFuncHelper.TrySetActive(m_goEquip, false);
            ExtendFuncHelper.TrySetActive(m_goStatus, true);
        }

        // An owned skin shows hero-needed, worn or owned. An unowned skin shows its get-way text
        // when it is get-only, hero-needed when the hero is missing, and otherwise an empty
        // status.
        if (isHave)
        {
            if (!isHero)
            {
                m_txtStatus.text = "<color='#F0F00AFF'>需要先获得英雄</color>";
            }
            else
            {
                if(isSkin)
                {
                    m_txtStatus.text = "<color='#FFFFFFFF'>已穿戴</color>";
                }
                else
                {
                    m_txtStatus.text = "<color='#2DF02DFF'>已拥有</color>";
                }
            }
        }
        else
        {
            if (isGet)
            {
                m_txtStatus.text = string.Format("<color='#B1DBFF1FF'>{0}</color>", mallInfo.mallData.GetWay);
            }
            else if (!isHero)
            {
                m_txtStatus.text = "<color='#F0F00AFF'>需要先获得英雄</color>";
            }
            else
            {
                m_txtStatus.text = "";
            }
        }
    }
}
