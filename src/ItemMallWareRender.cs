/*
 * Renders one mall tile for chests and value-added goods from the MallInfo given to OnSetData.
 * Awake caches the child objects by fixed paths. OnSetData then sets the icon, name, a
 * single-currency price with an optional discount, a sale or HOT/NEW tip, a countdown for sales
 * ending within seven days, and any purchase limit. For limited goods it finds the player's
 * purchase record for this mall id and swaps the buy button for a sold-out marker once the count
 * reaches the limit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// 商店页签  宝箱和增值页物品类
/// </summary>
public class ItemMallWareRender : ItemRender
{
    GameObject m_goTips;
    GameObject m_goLimit;
    GameObject m_goRestrict;
    GameObject m_goDiscount;
    GameObject m_goBuy;
    GameObject m_goHave;

    Image m_imgIcon;
    Image m_imgLabel;
    Image m_imgMoney;

    Text m_txtLabel;
    Text m_txtDay;
    Text m_txtResTime;
    Text m_txtResNum;
    Text m_txtName;
    Text m_txtMoney;
    Text m_txtDiscount;
    Text m_txtHave;

    /// <summary>
    /// A child missing from any of these fixed paths makes the chained .gameObject or GetComponent
    /// call throw.
    /// </summary>
    public override void Awake()
    {
        m_goTips = m_tran.Find("scaleGo/Top/tips").gameObject;
        m_goLimit = m_tran.Find("scaleGo/Top/limit").gameObject;
        m_goRestrict = m_tran.Find("scaleGo/Top/restrict").gameObject;
        m_goDiscount = m_tran.Find("scaleGo/btnBuy/money/discount").gameObject;
        m_goBuy = m_tran.Find("scaleGo/btnBuy").gameObject;
        m_goHave = m_tran.Find("scaleGo/Have").gameObject;

        m_imgIcon = m_tran.Find("scaleGo/Top/Icon").GetComponent<Image>();
        m_imgLabel = m_tran.Find("scaleGo/Top/tips").GetComponent<Image>();
        m_imgMoney = m_tran.Find("scaleGo/btnBuy/money/Icon").GetComponent<Image>();

        m_txtLabel = m_tran.Find("scaleGo/Top/tips/Text").GetComponent<Text>();
        m_txtDay = m_tran.Find("scaleGo/Top/limit/day").GetComponent<Text>();
        m_txtResTime = m_tran.Find("scaleGo/Top/restrict/time").GetComponent<Text>();
        m_txtResNum = m_tran.Find("scaleGo/Top/restrict/time/num").GetComponent<Text>();
        m_txtName = m_tran.Find("scaleGo/Top/Name").GetComponent<Text>();
        m_txtMoney = m_tran.Find("scaleGo/btnBuy/money").GetComponent<Text>();
        m_txtDiscount = m_tran.Find("scaleGo/btnBuy/money/discount/Text").GetComponent<Text>();
        m_txtHave = m_tran.Find("scaleGo/Have/Text").GetComponent<Text>();
    }

    protected override void OnSetData(object data)
    {
        MallInfo info = data as MallInfo;

        // Null or non-MallInfo data leaves the tile exactly as the previous data left it.
        if (info == null)
        {
            return;
        }
        
        Sprite icon = null;

        //有大图优先大图
        if(!string.IsNullOrEmpty(info.itemData.BigIcon))
        {
            icon = ResourceManager.LoadIcon(info.itemData.BigIcon);
        }
        else
        {
            icon = ResourceManager.LoadIcon(info.itemData.Icon);
        }

        if (icon != null)
        {
            ExtendFuncHelper.SetSprite(m_imgIcon, icon);
            // The native size follows the loaded sprite, so big and small icons each keep their
            // own dimensions.
            m_imgIcon.SetNativeSize();
        }
        else
        {
            Logger.Error("道具Id: {0}找不到对应商城图标Icon", info.itemData.Id);
        }

        m_txtName.text = info.itemData.Name;

        bool isDiscount = PanelMall.IsDiscount(info.mallData);

        // Only single-currency prices are handled. Any other count logs an error and leaves the
        // previous price and badge.
        if (info.mallData.Price.Length == 1)
        {
            Sprite money = ResourceManager.LoadIcon(((int)info.mallData.Price[0].moneyType).ToString());

            ExtendFuncHelper.SetSprite(m_imgMoney, money);

            m_txtMoney.text = info.mallData.Price[0].price.ToString();

            // The discount badge starts hidden and is shown only when the single discount entry
            // uses the price's currency. Its text is written even when it stays hidden.
            ExtendFuncHelper.TrySetActive(m_goDiscount, false);

            if (isDiscount)
            {
                if (info.mallData.Discount.Length == 1)
                {
                    //判断折扣是否对应上
                    bool discountMatch = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;

                    ExtendFuncHelper.TrySetActive(m_goDiscount, discountMatch);

                    //显示现价和原价
                    m_txtDiscount.text = info.mallData.Discount[0].price.ToString();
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

        bool isLabel = PanelMall.HasLabel(info.mallData);
        // The tip shows for a discount or a label, and the discount text wins when both apply.
        // Ownership never hides it on this tile.
        ExtendFuncHelper.TrySetActive(m_goTips, isDiscount ? true : isLabel);

        if(isDiscount)
        {
            m_txtLabel.text = string.Format("{0}折", info.mallData.Tag);
            ExtendFuncHelper.SetSprite(m_imgLabel, ResourceManager.LoadSprite("Common", "label_bg3"));
        }
        else if(isLabel)
        {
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

        m_txtDay.text = Mathf.CeilToInt((float)remainTime.TotalDays).ToString();
        // Days round up, so 0.5 days left shows 1. The countdown appears only for more than 0 and
        // at most 7 days left.
        ExtendFuncHelper.TrySetActive(m_goLimit, remainTime.TotalDays > 0 && remainTime.TotalDays <= 7);

        // Buy and have are reset before the limit check, so a reused tile does not keep an earlier
        // sold-out state.
        ExtendFuncHelper.TrySetActive(m_goBuy, true);
        ExtendFuncHelper.TrySetActive(m_goHave, false);

        ExtendFuncHelper.TrySetActive(m_goRestrict, info.mallData.Limitation != null);

        if (info.mallData.Limitation != null)
        {
            // Each limit period sets a matching limit text and sold-out text. Any other type
            // blanks both.
            switch (info.mallData.Limitation.limitType)
            {
                case EnumLimitType.Forever:
                    m_txtResTime.text = "永久限购";
                    m_txtHave.text = "已售完";
                    break;

                case EnumLimitType.Daily:
                    m_txtResTime.text = "今日限购";
                    m_txtHave.text = "今日售完";
                    break;

                case EnumLimitType.Weekly:
                    m_txtResTime.text = "本周限购";
                    m_txtHave.text = "本周售完";
                    break;

                case EnumLimitType.Monthly:
                    m_txtResTime.text = "本月限购";
                    m_txtHave.text = "本月售完";
                    break;

                default:
                    m_txtResTime.text = "";
                    m_txtHave.text = "";
                    break;
            }

            // The count stays blank until a record for this mall id is found. Without a record the
            // buy button stays visible.
            m_txtResNum.text = "";

            MallRecord[] records = PlayerSystem.mallRecord;

            for(int i = 0; i < records.Length; i++)
            {
                if(records[i].mall_id == info.mallData.Id)
                {
                    // The item is sold out once the bought count reaches Limitation.num. For
                    // example, 3 of 3 hides buy, shows the sold-out text and displays 3/3.
                    bool isFull = records[i].buy_cnt >= info.mallData.Limitation.num;

                    ExtendFuncHelper.TrySetActive(m_goBuy, !isFull);
                    ExtendFuncHelper.TrySetActive(m_goHave, isFull);

                    m_txtResNum.text = string.Format("{0}/{1}", records[i].buy_cnt, info.mallData.Limitation.num);
                    // Stops at the first record that matches this mall id.
                    return;
                }
            }
        }
    }
}
