/*
 * Renders one day cell of the monthly sign-in calendar and turns a click into a sign-in or a paid
 * re-sign request. OnSetData takes a config row whose Param is a day of the month, or null for an
 * empty cell. It compares Param with today's day and the signed state to pick a look: past and
 * unsigned (re-sign mark, blank date), today and unsigned (selection mark with effects), or
 * otherwise just the date. OnClick reuses the re-sign mark's visibility to choose between the two
 * requests, so it depends on OnSetData having run for the current data.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 月度签到
/// </summary>
public class ItemMonthSignIn : ItemRender
{
    // 整体数据
    private ConfigSignInLine mData;
    // 图标
    public Image mImgItemIcon;
    private Image mImgItemIcon2;
    // 当天日期选中
    private GameObject mGoSelected;
    // 已经签到
    private GameObject mGoChecked;
    // vip会员标记
    private GameObject mGoVip;
    // 补签标记
    private GameObject mGoResign;
    // 遮罩
    private GameObject mGoMask;
    // 文本数值
    private Text mTxtCnt;
    // 日期文本
    private Text mTxtDom;
    // 背景
    private Image mImgBg;

    // 数量底板
    private Image mImgCnt;
    /// <summary>
    /// Both effects are created on the first selected render and then reused; they are hidden
    /// rather than destroyed when the cell is no longer selected.
    /// </summary>
    public UIEffect mNormalEffect;
    public UIEffect mSpecialEffect;

    public override void Awake()
    {
        mImgBg = m_tran.GetComponent<Image>();
        {
            mImgItemIcon = m_tran.Find("icon").GetComponent<Image>();
        }
        {
            mImgItemIcon2 = m_tran.Find("icon2").GetComponent<Image>();
        }
        {
            mGoChecked = m_tran.Find("checked").gameObject;
        }
        mGoSelected = m_tran.Find("selected").gameObject;
        mGoVip = m_tran.Find("vip").gameObject;
        mGoResign = m_tran.Find("resign").gameObject;
        mImgCnt = m_tran.Find("cnt").GetComponent<Image>();
        mGoMask = m_tran.Find("mask").gameObject;
        mTxtCnt = m_tran.Find("cnt/Text").GetComponent<Text>();
        mTxtDom = m_tran.Find("date").GetComponent<Text>();

        UGUIClickHandler.Get(m_tran).onPointerClick += (g, e) =>
        {
            OnClick();
        };
    }

    protected override void OnSetData(object data)
    {
        if (data != null)
        {
            mData = data as ConfigSignInLine;

            // The background stays inactive while the cell is filled and is turned back on at the
            // end of both branches.
            mImgBg.gameObject.TrySetActive(false);
            mImgBg.enabled = true;

            bool isSpecial = mData.BigReward == 1;

            // 背景
            mImgBg.SetSprite(ResourceManager.LoadSprite("SignIn", isSpecial ? "bigRewardBg" : "signRewardBg"));

            // 物品
            var rewardDesc = mData.Reward;
            ConfigRewardLine configReward;
            if (Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet(rewardDesc, out configReward))
            {
                var itemCfg = ItemDataManager.GetItem(configReward.ItemList[0].ID);
                if (itemCfg != null)
                {
                    mImgItemIcon.SetSprite(ResourceManager.LoadSprite("Icon", itemCfg.Icon));
                    mImgItemIcon.SetNativeSize();

                    mImgItemIcon2.SetSprite(ResourceManager.LoadSprite("Icon", itemCfg.Icon));
                    mImgItemIcon2.SetNativeSize();
                    mTxtCnt.text = configReward.ItemList[0].cnt.ToString();
                }
            }

            // 遮罩、已签到
            var signed = SignInManager.IsDailySigned(mData.Param);
            mGoMask.TrySetActive(signed);
            mGoChecked.TrySetActive(signed);
            // Signed cells swap to the second icon, which holds the same sprite, and show the mask
            // and tick instead.
            mImgItemIcon.gameObject.TrySetActive(!signed);
            mImgItemIcon2.gameObject.TrySetActive(signed);
            // 当天选中
            var selected = !signed && TimeUtil.GetNowTime().Day == mData.Param;
            // Example: today is the 10th; an unsigned cell with Param 10 is selected, an unsigned
            // Param 7 gets the re-sign mark below, and Param 12 only shows its date.
            mGoSelected.TrySetActive(selected);
            if (selected)
            {
                if (this.mNormalEffect == null)
                {
                    this.mNormalEffect = UIEffect.ShowEffectBefore(this.mImgItemIcon.transform, "UI_gezi", Vector3.zero);
                }

                this.mNormalEffect.Play(false);

                // Big-reward days also get a glow effect placed after the icon, in addition to the
                // normal one.
                if (isSpecial)
                {
                    if (this.mSpecialEffect == null)
                    {
                        this.mSpecialEffect = UIEffect.ShowEffectAfter(this.mImgItemIcon.transform, "UI_wp_glow", Vector3.zero);
                    }

                    this.mSpecialEffect.Play(false);
                }
            }
            else
            {
                if (this.mNormalEffect != null)
                {
                    this.mNormalEffect.Hide();
                }

                if (this.mSpecialEffect != null)
                {
                    this.mSpecialEffect.Hide();
                }
            }

            // vip
            mGoVip.TrySetActive(mData.Vip == 1);
            mGoResign.TrySetActive(TimeUtil.GetNowTime().Day > mData.Param && !signed);
            // A past unsigned day shows the re-sign mark in place of its number, so the date text
            // is blank; every other day shows Param.
            mTxtDom.text = TimeUtil.GetNowTime().Day > mData.Param && !signed ? "" : mData.Param.ToString();
            mImgCnt.SetSprite(ResourceManager.LoadSprite("SignIn", mData.BigReward == 1 ? "orange_bg" : "blue_bg"));
            mImgCnt.gameObject.TrySetActive(true);
            mImgBg.gameObject.TrySetActive(true);
        }
        else
        {
            // Null data produces an empty cell: every part is hidden and the background image
            // disabled, while its game object is still reactivated.
            mImgBg.gameObject.TrySetActive(false);
            mImgBg.enabled = false;
            this.mImgItemIcon.gameObject.TrySetActive(false);
            this.mImgItemIcon2.gameObject.TrySetActive(false);
            this.mGoChecked.TrySetActive(false);
            this.mGoSelected.TrySetActive(false);
            this.mGoVip.TrySetActive(false);
            this.mGoResign.TrySetActive(false);
            this.mTxtDom.text = "";
            this.mGoMask.TrySetActive(false);
            this.mImgCnt.gameObject.TrySetActive(false);
            mImgBg.gameObject.TrySetActive(true);
        }
    }

    /// <summary>
    /// 点击补签或者签到
    /// </summary>
    private void OnClick()
    {
        // 未传数据
        if (this.mData == null)
        {
            return;
        }

        // 时间未到或者已经签到
        if (TimeUtil.GetNowTime().Day < mData.Param || SignInManager.IsDailySigned(this.mData.Param))
        {
            // Future days and days already signed ignore the click.
            return;
        }

        // 如果可以补签
        if (mGoResign.activeInHierarchy)
        {
            // The re-sign mark, active only for a past unsigned day, selects the paid path;
            // activeInHierarchy also needs the cell itself to be active. The prompt shows the
            // price and currency name from the row's paid sign-in data, and the request with the
            // re-sign flag is sent only after the player confirms.
            string tip = string.Format("是否花费{0}{1}进行补签?", this.mData.PaySignIn.price, PlayerSystem.GetMoneyName(this.mData.PaySignIn.moneyType));
            UIManager.ShowTipPanel(tip, () =>
            {
                SignInManager.DailySignIn(mData.Param, true);
            });
            return;
        }

        // Today's cell signs in without paying.
        SignInManager.DailySignIn(mData.Param, false);
    }
}
