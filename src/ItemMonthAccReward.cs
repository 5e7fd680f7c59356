/*
 * Shows one monthly cumulative sign-in reward cell and claims it on click. The constructor looks
 * up its child widgets once and hooks the click. SetData fills the cell from a sign-in config row
 * and the reward table, and a click asks SignInManager to claim the reward. The row's Param is the
 * required number of signed days, used for the taken and claimable flags and for the click check.
 * SetData must run before any click, since OnClick reads mData.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 月度累计签到奖励
/// </summary>
class ItemMonthAccReward
{
    private Transform m_tran;

    // 名字
    private Text mName;
    // 计数
    private Text mCnt;
    // 图标
    private Image mIcon;
    // 品质框
    private Image m_imgFrame;

    // 已领取标记
    private GameObject mTaken;
    // 气泡
    private GameObject mBubble;

    private ConfigSignInLine mData;

    public ItemMonthAccReward(GameObject go)
    {
        m_tran = go.transform;
        mIcon = m_tran.Find("imgReward").GetComponent<Image>();
        m_imgFrame = m_tran.Find("imgFrame").GetComponent<Image>();
        mName = m_tran.Find("txtName").GetComponent<Text>();
        mCnt = m_tran.Find("txtNum").GetComponent<Text>();
        mTaken = m_tran.Find("iconTick").gameObject;
        mBubble = m_tran.Find("bubble").gameObject;

        UGUIClickHandler.Get(go, true).onPointerClick += (g, e) =>
        {
            OnClick();
        };
    }

    public void SetData(ConfigSignInLine cfgSign)
    {
        mData = cfgSign;
        var rewardDesc = cfgSign.Reward;
        mTaken.TrySetActive(SignInManager.IsMonthAccRewardTaken(this.mData.Param));
        mBubble.TrySetActive(SignInManager.CanTakeMonthAccReward(this.mData.Param));

        ConfigRewardLine configReward;
        if (Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet(rewardDesc, out configReward))
        {
            // Only the first item of the reward list is shown; if no item config is found, the
            // count is still set but icon, frame and name keep their earlier values.
            var itemCfg = ItemDataManager.GetItem(configReward.ItemList[0].ID);
            mCnt.text = configReward.ItemList[0].cnt.ToString();
            if (itemCfg != null)
            {
                mIcon.SetSprite(ResourceManager.LoadSprite("Icon", itemCfg.Icon));
                mIcon.SetNativeSize();
                m_imgFrame.SetSprite(ResourceManager.LoadItemFrame(itemCfg.Grade));
                mName.text = itemCfg.Name;
            }
        }
    }

    /// <summary>
    /// 点击领取奖励
    /// </summary>
    private void OnClick()
    {
        // 如果已领取直接返回
        if (SignInManager.IsMonthAccRewardTaken(this.mData.Param))
        {
            return;
        }

        // 如果天数不够
        if (SignInManager.mDailySignIn.days.Length < this.mData.Param)
        {
            // Param is compared with the number of signed days: with Param 7 and 5 days signed,
            // the click returns here and sends no request.
            return;
        }

        SignInManager.MonthSignIn(this.mData.Param);
    }
}
