/*
 * Shows the purchase dialog for a hero skin with a single price, offering to buy it or, when
 * mallData.CanSend allows, to buy it as a gift. OnShow fills in the art, name, description and
 * price from the MallInfo passed as the first parameter, and shows the discount price instead when
 * its currency matches. Both buttons check funds through PlayerSystem.OnMoneyCheck using the
 * displayed price. Buying continues in PanelConfirmTip and gifting in PanelSendSkin, and the panel
 * hides itself after either click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Logic;
using DG.Tweening;

public class PanelBuySkin : BasePanel
{
    private const int mallCount = 1;
    private Image m_imgIcon;
    private Image m_imgFrame;
    private Image m_imgMoney;
    private Text m_txtName;
    private Text m_txtIntro;
    private Text m_txtCash;
    private Text m_txtMoney;
    private Text m_txtBuy1;
    private Text m_txtBuy2;
    private Button m_btnCash;
    private Button m_btnGift;
    /// <summary>
    /// Set by OnShow; both click handlers return at once while it is null.
    /// </summary>
    private MallInfo info;

    public PanelBuySkin()
    {
        SetPanelPrefabPath("UI/Mall/PanelBuySkin");
        AddPreLoadRes("UI/Mall/PanelBuySkin", EResType.UI);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_imgIcon = m_tran.Find("bg/skinItem/Icon").GetComponent<Image>();
        m_imgFrame = m_tran.Find("bg/skinItem/bgFrame").GetComponent<Image>();
        m_imgMoney = m_tran.Find("bg/priceCash/Image").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/skinItem/Name/Text").GetComponent<Text>();
        m_txtIntro = m_tran.Find("bg/skinIntro/txtIntro").GetComponent<Text>();
        m_txtCash = m_tran.Find("bg/priceCash/Text").GetComponent<Text>();
        m_txtMoney = m_tran.Find("bg/priceCash/Num").GetComponent<Text>();
        m_txtBuy1 = m_tran.Find("bg/btnGroup/btnCash/Text").GetComponent<Text>();
        m_txtBuy2 = m_tran.Find("bg/btnGroup/btnGift/Text").GetComponent<Text>();
        m_btnCash = m_tran.Find("bg/btnGroup/btnCash").GetComponent<Button>();
        m_btnGift = m_tran.Find("bg/btnGroup/btnGift").GetComponent<Button>();
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += (go, evt) =>
        {
            HidePanel();
        };
        UGUIClickHandler.Get(m_btnCash).onPointerClick += OnClickBtnCash;
        UGUIClickHandler.Get(m_btnGift).onPointerClick += OnClickBtnGift;
    }

    public override void OnShow()
    {
        if (!HasParams(1))
            return;
        // With no parameter, the previous info and labels remain; a non-MallInfo parameter nulls
        // info, so both buttons then do nothing.
        info = m_params[0] as MallInfo;
        if (info == null)
            return;

        Sprite spBigIcon = ResourceManager.LoadHeadIcon(info.itemData.BigIcon);
        // The frame uses the same "heroItem_bg_" + Grade naming as the hero panel and is applied
        // only when the big icon loaded.
        Sprite spFrame = ResourceManager.LoadSprite("Common", "heroItem_bg_" + info.itemData.Grade);

        if (spBigIcon != null)
        {
            ExtendFuncHelper.SetSprite(m_imgIcon, spBigIcon);
            ExtendFuncHelper.SetSprite(m_imgFrame, spFrame);
            m_imgFrame.SetNativeSize();
        }
        else
        {
            Logger.Error("道具Id: {0}找不到对应商城大图BigIcon", info.itemData.Id);
        }

        if (info.itemData is ConfigItemHeroSkinLine)
        {
            ConfigItemHeroSkinLine itemSkinCfg = info.itemData as ConfigItemHeroSkinLine;
            m_txtName.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", itemSkinCfg.Name, itemSkinCfg.Title);
            // The description text holds a backslash followed by n as two literal characters; this
            // turns each such pair into a real line break.
            m_txtIntro.text = itemSkinCfg.Descript.Replace("\\n", "\n");
        }

        bool isDiscount = PanelMall.IsDiscount(info.mallData);
        // Only exactly one price is supported. Any other count logs an error and leaves the price
        // labels as the last show set them.
        if (info.mallData.Price.Length == 1)
        {
            ConfigItemLine itemCfg = ItemDataManager.GetItem((int)(info.mallData.Price[0].moneyType));
            ExtendFuncHelper.SetSprite(m_imgMoney, ResourceManager.LoadIcon(itemCfg.Icon));
            m_txtMoney.text = info.mallData.Price[0].price.ToString();
            m_txtCash.text = itemCfg.Name;
            m_txtBuy1.text = itemCfg.Name + "购买";
            m_txtBuy2.text = "赠送好友";
            if (isDiscount)
            {
                // A discount replaces the shown price only when there is exactly one entry and its
                // currency equals the price's.
                if (info.mallData.Discount.Length == 1)
                {
                    bool priceIsB = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    m_txtMoney.text = priceIsB ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                }
                else
                {
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }
        }
        else
        {
            Logger.Error("[ConfigMall] 商品Id: {0}出售价格配置出错", info.mallData.Id);
        }

        // CanSend drives both the enabled flag and the visibility, and OnClickBtnGift checks the
        // flag as well.
        m_btnGift.enabled = info.mallData.CanSend;
        ExtendFuncHelper.TrySetActive(m_btnGift.gameObject, info.mallData.CanSend);
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnCash(GameObject target, PointerEventData eventData)
    {
        if (info == null)
            return;
        if (info.mallData.Price.Length == 1)
        {
            // The amount checked is parsed from the label, so it is the discounted price when one
            // was shown; int.Parse throws on non-numeric text.
            int count = int.Parse(m_txtMoney.text);
            EnumMoneyType moneyType = info.mallData.Price[0].moneyType;
            PlayerSystem.OnMoneyCheck(count, moneyType, () =>
            {
                UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[0].moneyType, int.Parse(m_txtMoney.text), 1 }, true);
            });
        }
        HidePanel();
    }

    private void OnClickBtnGift(GameObject target, PointerEventData eventData)
    {
        if (info == null || !m_btnGift.enabled)
            return;
        if (info.mallData.Price.Length == 1)
        {
            int count = int.Parse(m_txtMoney.text);
            EnumMoneyType moneyType = info.mallData.Price[0].moneyType;
            // Funds are checked against the displayed price, but PanelSendSkin receives only info,
            // not the price or the currency.
            PlayerSystem.OnMoneyCheck(count, moneyType, () =>
            {
                UIManager.PopPanel<PanelSendSkin>(new object[] { info }, true);
            });
        }
        HidePanel();
    }
}
