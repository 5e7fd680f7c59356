/*
 * Shows the purchase dialog for a hero sold in the mall and starts the buy flow for whichever
 * currency the player picks. OnShow takes the MallInfo passed as the first panel parameter. It
 * fills in the portrait, frame and name, and up to two price rows from info.mallData.Price, then
 * overwrites a row's price with a discount price wherever the currencies match. Each buy button
 * reads its price back from the label, passes it to PlayerSystem.OnMoneyCheck and, from that
 * callback, opens PanelConfirmTip with the item, currency, amount and a count of 1. Init has to
 * run before InitEvent and OnShow, because both use the components it looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;
using DG.Tweening;

public class PanelBuyHero : BasePanel
{
    private const int mallCount = 1;
    /// <summary>
    /// Despite the names, m_goCoin and its labels show whatever currency is in Price[0], and
    /// m_goCash shows Price[1], or Price[0] when the item has only one price.
    /// </summary>
    private GameObject m_goCoin;
    private GameObject m_goCash;
    private Image m_imgIcon;
    private Image m_imgFrame;
    private Image m_imgMoney1;
    private Image m_imgMoney2;
    private Text m_txtName;
    private Text m_txtCoin;
    private Text m_txtCash;
    private Text m_txtMoney1;
    private Text m_txtMoney2;
    private Text m_txtBuy1;
    private Text m_txtBuy2;
    private Button m_btnCoin;
    private Button m_btnCash;
    /// <summary>
    /// Set by OnShow and read by both click handlers; while it is null the buy buttons do nothing.
    /// </summary>
    private MallInfo info;

    public PanelBuyHero()
    {
        // The prefab and the two icon atlases that OnShow draws from are registered here for
        // preloading.
        SetPanelPrefabPath("UI/Mall/PanelBuyHero");
        AddPreLoadRes("UI/Mall/PanelBuyHero", EResType.UI);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        // All paths are relative to m_tran; if a child is missing, Find returns null and the
        // chained .gameObject or GetComponent call throws.
        m_goCoin = m_tran.Find("bg/priceGroup/Coin").gameObject;
        m_goCash = m_tran.Find("bg/priceGroup/Cash").gameObject;
        m_imgIcon = m_tran.Find("bg/heroItem/Icon").GetComponent<Image>();
        m_imgFrame = m_tran.Find("bg/heroItem/bgFrame").GetComponent<Image>();
        m_imgMoney1 = m_tran.Find("bg/priceGroup/Coin/Image").GetComponent<Image>();
        m_imgMoney2 = m_tran.Find("bg/priceGroup/Cash/Image").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/heroItem/Name/Text").GetComponent<Text>();
        m_txtCoin = m_tran.Find("bg/priceGroup/Coin/Text").GetComponent<Text>();
        m_txtCash = m_tran.Find("bg/priceGroup/Cash/Text").GetComponent<Text>();
        m_txtMoney1 = m_tran.Find("bg/priceGroup/Coin/Num").GetComponent<Text>();
        m_txtMoney2 = m_tran.Find("bg/priceGroup/Cash/Num").GetComponent<Text>();
        m_txtBuy1 = m_tran.Find("bg/btnGroup/btnCoin/Text").GetComponent<Text>();
        m_txtBuy2 = m_tran.Find("bg/btnGroup/btnCash/Text").GetComponent<Text>();
        m_btnCoin = m_tran.Find("bg/btnGroup/btnCoin").GetComponent<Button>();
        m_btnCash = m_tran.Find("bg/btnGroup/btnCash").GetComponent<Button>();
    }

    public override void InitEvent()
    {
        // Closing only hides the panel; info and the labels keep their values until the next
        // OnShow.
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += (go, evt) =>
        {
            HidePanel();
        };
        UGUIClickHandler.Get(m_btnCoin).onPointerClick += OnClickBtnCoin;
        UGUIClickHandler.Get(m_btnCash).onPointerClick += OnClickBtnCash;
    }

    public override void OnShow()
    {
        // With no parameter, the previous info and labels stay as they were. A parameter that is
        // not a MallInfo sets info to null, which turns both buy buttons into no-ops.
        if (!HasParams(1))
            return;
        info = m_params[0] as MallInfo;
        if (info == null)
            return;
        Sprite spBigIcon = ResourceManager.LoadHeadIcon(info.itemData.BigIcon);
        // The frame sprite is picked by grade, so Grade 3 loads "heroItem_bg_3" from the Common
        // atlas; it is applied only when the big icon loaded.
        Sprite spFrame = ResourceManager.LoadSprite("Common", "heroItem_bg_" + info.itemData.Grade);

        if (spBigIcon != null)
        {
            ExtendFuncHelper.SetSprite(m_imgIcon, spBigIcon);
            ExtendFuncHelper.SetSprite(m_imgFrame, spFrame);
            // Resizes the frame to its sprite's own pixel size, so frames of different grades keep
            // their artwork dimensions.
            m_imgFrame.SetNativeSize();
        }
        else
        {
            Logger.Error("道具Id: {0}找不到对应商城大图BigIcon", info.itemData.Id);
        }

        // Only hero items set the name; for any other item type m_txtName keeps its earlier text.
        if (info.itemData is ConfigItemHeroLine)
        {
            int heroId = (info.itemData as ConfigItemHeroLine).HeroId;
            ConfigActorLine heroCfg;
            if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(heroId, out heroCfg))
            {
                m_txtName.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", heroCfg.Name, heroCfg.Title);
            }
            else
            {
                Logger.Error("[ConfigItemHero] 道具Id: {0}对应英雄Id: {1}不存在", info.itemData.Id, heroId);
            }
        }

        // Both branches first write the normal prices and then overwrite them when isDiscount
        // holds, so a malformed discount entry still leaves the normal price on screen.
        bool isDiscount = PanelMall.IsDiscount(info.mallData);
        if (info.mallData.Price.Length > 1)
        {
            // The currency enum's integer value doubles as an item id, and that item's config
            // supplies the currency's icon and name.
            ConfigItemLine itemCfg1 = ItemDataManager.GetItem((int)(info.mallData.Price[0].moneyType));
            ConfigItemLine itemCfg2 = ItemDataManager.GetItem((int)(info.mallData.Price[1].moneyType));
            ExtendFuncHelper.SetSprite(m_imgMoney1, ResourceManager.LoadIcon(itemCfg1.Icon));
            ExtendFuncHelper.SetSprite(m_imgMoney2, ResourceManager.LoadIcon(itemCfg2.Icon));
            m_txtMoney1.text = info.mallData.Price[0].price.ToString();
            m_txtMoney2.text = info.mallData.Price[1].price.ToString();
            m_txtCoin.text = itemCfg1.Name;
            m_txtCash.text = itemCfg2.Name;
            m_txtBuy1.text = itemCfg1.Name + "购买";
            m_txtBuy2.text = itemCfg2.Name + "购买";

            ExtendFuncHelper.TrySetActive(m_goCoin, true);
            ExtendFuncHelper.TrySetActive(m_goCash, true);
            ExtendFuncHelper.TrySetActive(m_btnCoin.gameObject, true);
            ExtendFuncHelper.TrySetActive(m_btnCash.gameObject, true);
            if (isDiscount)
            {
                // Entries are paired by index, and a discount replaces a price only when its
                // currency matches. For example, Price [A 100, B 50] with Discount [A 80, C 40]
                // shows 80 and 50.
                if (info.mallData.Discount.Length > 1)
                {
                    bool priceIsA = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    bool priceIsB = info.mallData.Discount[1].moneyType == info.mallData.Price[1].moneyType;
                    m_txtMoney1.text = priceIsA ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                    m_txtMoney2.text = priceIsB ? info.mallData.Discount[1].price.ToString() : info.mallData.Price[1].price.ToString();
                }
                else if (info.mallData.Discount.Length == 1)
                {
                    // A single discount entry is tested against both slots and applies to
                    // whichever slot shares its currency, or to both if both do.
                    bool priceIsA = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    bool priceIsB = info.mallData.Discount[0].moneyType == info.mallData.Price[1].moneyType;
                    m_txtMoney1.text = priceIsA ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                    m_txtMoney2.text = priceIsB ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[1].price.ToString();
                }
                else
                {
                    // Any other discount length keeps the normal prices and only logs.
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }
        }
        else if (info.mallData.Price.Length == 1)
        {
            // With one price, only the second row and the second button are used; the first row
            // and its button are hidden.
            ConfigItemLine itemCfg = ItemDataManager.GetItem((int)(info.mallData.Price[0].moneyType));
            ExtendFuncHelper.SetSprite(m_imgMoney2, ResourceManager.LoadIcon(itemCfg.Icon));
            m_txtMoney2.text = info.mallData.Price[0].price.ToString();
            m_txtCash.text = itemCfg.Name;
            m_txtBuy2.text = itemCfg.Name + "购买";

            ExtendFuncHelper.TrySetActive(m_goCoin, false);
            ExtendFuncHelper.TrySetActive(m_goCash, true);
            ExtendFuncHelper.TrySetActive(m_btnCoin.gameObject, false);
            ExtendFuncHelper.TrySetActive(m_btnCash.gameObject, true);
            if (isDiscount)
            {
                if (info.mallData.Discount.Length == 1)
                {
                    bool priceIsB = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    // The discount applies only when its currency matches the sole price;
                    // otherwise the normal price stays.
                    m_txtMoney2.text = priceIsB ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();
                }
                else
                {
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }
        }
        else
        {
            // With no prices, nothing is written and the rows keep the visibility and text from
            // the previous show.
            Logger.Error("[ConfigMall] 商品Id: {0}出售价格配置出错", info.mallData.Id);
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// Acts only when there are two prices; with a single price the coin button is hidden and a
    /// click does nothing but hide the panel. The amount is parsed from the label, so it is the
    /// discounted price when one was shown. int.Parse throws if the label is not an integer.
    /// </summary>
    private void OnClickBtnCoin(GameObject target, PointerEventData eventData)
    {
        if (info == null)
            return;
        if (info.mallData.Price.Length > 1)
        {
            int count = int.Parse(m_txtMoney1.text);
            EnumMoneyType moneyType = info.mallData.Price[0].moneyType;
            // PanelConfirmTip opens only from the OnMoneyCheck callback, while HidePanel below
            // runs whatever the check decides.
            PlayerSystem.OnMoneyCheck(count, moneyType, () =>
            {
                UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[0].moneyType, int.Parse(m_txtMoney1.text), 1 }, true);
            });
        }
        HidePanel();
    }

    private void OnClickBtnCash(GameObject target, PointerEventData eventData)
    {
        if (info == null)
            return;
        // The slot used matches what OnShow wrote into m_txtMoney2: Price[1] when there are two
        // prices and Price[0] when there is one.
        if (info.mallData.Price.Length > 1)
        {
            int count = int.Parse(m_txtMoney2.text);
            EnumMoneyType moneyType = info.mallData.Price[1].moneyType;
            PlayerSystem.OnMoneyCheck(count, moneyType, () =>
            {
                UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[1].moneyType, int.Parse(m_txtMoney2.text), 1 }, true);
            });
        }
        else if (info.mallData.Price.Length == 1)
        {
            int count = int.Parse(m_txtMoney2.text);
            EnumMoneyType moneyType = info.mallData.Price[0].moneyType;
            PlayerSystem.OnMoneyCheck(count, moneyType, () =>
            {
                UIManager.PopPanel<PanelConfirmTip>(new object[] { info, info.mallData.Price[0].moneyType, int.Parse(m_txtMoney2.text), 1 }, true);
            });
        }
        HidePanel();
    }
}
