/*
 * Final confirmation step for a mall purchase or gift, opened as PanelBuyHero and PanelBuySkin do
 * with the item, currency, price and count. OnShow builds the item's display name and picks one of
 * three layouts. Players who can pay outright see the plain cost. Players whose shortfall can be
 * covered in vounch see a top-up prompt. Everyone else sees no text, and gifts always use the
 * plain layout. OK sends tos_player_mall_buy_item or tos_player_mall_send once, guarded by
 * m_bRequested; the panel closes on cancel or on any ui_mall_data_update event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Logic;

public class PanelConfirmTip : BasePanel
{
    private Text m_txtNormal;
    private Text m_txtReplace;
    private Image m_imgMoney;
    private Image m_imgMoney1;
    private Image m_imgMoney2;
    private Button m_btnOK;
    private Button m_btnCancel;
    private GameObject m_goNormal;
    private GameObject m_goReplace;
    private MallInfo mallInfo;
    private EnumMoneyType moneyType;
    private int price;
    private int count;
    private bool isSend;
    private long friendId;
    /// <summary>
    /// True from an OK click until the next OnShow or a buy_item error handled in HandleProto;
    /// while it is true, further OK taps are ignored.
    /// </summary>
    private bool m_bRequested;

    public PanelConfirmTip()
    {
        SetPanelPrefabPath("UI/Mall/PanelConfirmTip");
        AddPreLoadRes("UI/Mall/PanelConfirmTip", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_txtNormal = m_tran.Find("bg/txtNormal").GetComponent<Text>();
        m_txtReplace = m_tran.Find("bg/txtReplace").GetComponent<Text>();
        m_imgMoney = m_tran.Find("bg/txtNormal/money").GetComponent<Image>();
        m_imgMoney1 = m_tran.Find("bg/txtReplace/money1").GetComponent<Image>();
        m_imgMoney2 = m_tran.Find("bg/txtReplace/money2").GetComponent<Image>();
        m_btnOK = m_tran.Find("bg/btnGroup/btnOK").GetComponent<Button>();
        m_btnCancel = m_tran.Find("bg/btnGroup/btnCancel").GetComponent<Button>();
        m_goNormal = m_tran.Find("bg/txtNormal").gameObject;
        m_goReplace = m_tran.Find("bg/txtReplace").gameObject;
    }

    public override void InitEvent()
    {
        // Any ui_mall_data_update event closes the dialog, whichever purchase caused it.
        AddEventListener("ui_mall_data_update", () =>
        {
            HidePanel();
        });
        UGUIClickHandler.Get(m_btnCancel).onPointerClick += (go, evt) =>
        {
            HidePanel();
        };
        UGUIClickHandler.Get(m_btnOK).onPointerClick += OnClickBtnOK;
    }

    public override void OnShow()
    {
        // Parameter order is [0] MallInfo, [1] EnumMoneyType, [2] int price and [3] int count,
        // with an optional [4] bool gift flag and [5] long friend id. The unboxing casts throw if
        // a value arrives as another type, for example a boxed long for the price.
        if (!HasParams(4))
            return;
        mallInfo = m_params[0] as MallInfo;
        moneyType = (EnumMoneyType)m_params[1];
        price = (int)m_params[2];
        count = (int)m_params[3];
        isSend = false;
        m_bRequested = false;
        if (m_params.Length > 4)
            isSend = (bool)m_params[4];
        if (m_params.Length > 5)
            friendId = (long)m_params[5];

        string itemName = "";
        // The item is looked up again by id so its config type decides the naming: heroes take
        // title and name from the actor table, and skins from their own config.
        ConfigItemLine itemCfg = ItemDataManager.GetItem(mallInfo.itemData.Id);
        if (itemCfg is ConfigItemHeroLine)
        {
            int heroId = (itemCfg as ConfigItemHeroLine).HeroId;
            ConfigActorLine heroCfg = ConfigMgr.GetTextCfg<ConfigActor>()[heroId];
            itemName = string.Format("{0}-{1}", heroCfg.Title, heroCfg.Name);
        }
        else if (itemCfg is ConfigItemHeroSkinLine)
        {
            ConfigItemHeroSkinLine itemSkinCfg = itemCfg as ConfigItemHeroSkinLine;
            itemName = string.Format("{0}-{1}", itemSkinCfg.Title, itemSkinCfg.Name);
        }
        else
        {
            // Other items get a count prefix only when buying more than one; for count 3, the text
            // is "3个" followed by the name.
            if (count == 1)
                itemName = itemCfg.Name;
            else
                itemName = string.Format("{0}个{1}", count, itemCfg.Name);
        }

        // The currency icon is loaded under the enum's integer value, and the second icon under a
        // fixed id for the replacement layout.
        Sprite spMoney = ResourceManager.LoadIcon(((int)moneyType).ToString());
        Sprite spMoney1 = ResourceManager.LoadIcon(6003.ToString());
        // This is the shortfall converted at the exchange ratio and rounded up. Holding 40 of a
        // price of 100 at ratio 10 gives 60 / 10 = 6, and holding 45 gives 5.5, which rounds up to
        // 6.
        int needVounch = Mathf.CeilToInt(((float)(price - PlayerSystem.GetMoneyNum(moneyType)) / (float)PlayerSystem.GetExchangeRatio(moneyType)));
        if (!isSend)
        {
            bool checkNormal = PlayerSystem.CheckMoney(price, moneyType);
            bool checkDouble = PlayerSystem.CheckMoney(needVounch, EnumMoneyType.vounch);
            // The full-price check is tested first, so the vounch prompt appears only when the
            // player cannot pay in the chosen currency.
            if (checkNormal)
            {
                ExtendFuncHelper.TrySetActive(m_goNormal, true);
                ExtendFuncHelper.TrySetActive(m_goReplace, false);
                ExtendFuncHelper.SetSprite(m_imgMoney, spMoney);
                // The zero-alpha filler text takes up width in the sentence without being visible.
                m_txtNormal.text = string.Format("是否花费<color='#00000000'>占位</color><size=23><color='#FFC000FF'>{0}</color></size> 购买<color='#FFC000FF'>{1}</color> ?", price, itemName);
            }
            else if (checkDouble)
            {
                ExtendFuncHelper.TrySetActive(m_goNormal, false);
                ExtendFuncHelper.TrySetActive(m_goReplace, true);
                ExtendFuncHelper.SetSprite(m_imgMoney1, spMoney);
                ExtendFuncHelper.SetSprite(m_imgMoney2, spMoney1);
                m_txtReplace.text = string.Format("剩余<color='#00000000'>占位</color>不足，是否再花费<color='#00000000'>占位</color><size=23><color='#FFC000FF'>{0}</color></size> 完成购买 ?", needVounch);
            }
            else
            {
                // Neither layout is shown, but OK still sends the purchase request.
                ExtendFuncHelper.TrySetActive(m_goNormal, false);
                ExtendFuncHelper.TrySetActive(m_goReplace, false);
            }
        }
        else
        {
            // Gifts skip both balance checks and always show the plain price.
            ExtendFuncHelper.TrySetActive(m_goNormal, true);
            ExtendFuncHelper.TrySetActive(m_goReplace, false);
            ExtendFuncHelper.SetSprite(m_imgMoney, spMoney);
            m_txtNormal.text = string.Format("是否花费<color='#00000000'>占位</color><size=23><color='#FFC000FF'>{0}</color></size> 购买并赠送<color='#FFC000FF'>{1}</color> ?", price, itemName);
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    void HandleProto(toc_player_err_msg proto)
    {
        // A refused purchase or gift leaves the dialog open, so OK may be tapped again.
        if (proto.proto_type == "player" && proto.proto_key == "buy_item")
            m_bRequested = false;
    }

    private void OnClickBtnOK(GameObject target, PointerEventData eventData)
    {
        if (m_bRequested)
            return;
        // Set before sending so that a second tap during the round trip sends nothing.
        m_bRequested = true;
        if (!isSend)
        {
            NetLayer.Send(new tos_player_mall_buy_item
            {
                mall_id = mallInfo.mallData.Id,
                cnt = count,
                money_type = Enum.GetName(typeof(EnumMoneyType), moneyType)
            });
        }
        else
        {
            // The gift request carries no currency; only the friend, the mall entry and the count
            // are sent.
            NetLayer.Send(new tos_player_mall_send
            {
                friend_id = friendId,
                mall_id = mallInfo.mallData.Id,
                cnt = count
            });
        }
    }
}
