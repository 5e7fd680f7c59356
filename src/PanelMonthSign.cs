/*
 * Shows the monthly sign-in panel: a calendar grid of daily rewards, a four-node progress bar for
 * cumulative-day rewards, and theme and big-reward pictures chosen by SignInManager for the
 * current time. OnShow sets the pictures, then builds the grid and the bar, and the three sign-in
 * events from SignInManager rebuild them. Update clips the fill of effect-bearing reward icons as
 * they scroll past the grid's upper or lower bound, using the band and bounds set in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class PanelMonthSign : BasePanel
{
    private Text mTxtMonthAccDay;
    /// <summary>
    /// Node, label and reward arrays all hold this many entries, and UpdateMonthAccRewardView reads
    /// that many monthly lines, so the config must supply at least four.
    /// </summary>
    private const int PROGRESS_CHECKED_CNT = 4;
    private DataGrid mSignRewardDataGrid;
    private GameObject[] mGoProgressCheckedList = new GameObject[PROGRESS_CHECKED_CNT];
    private Text[] mTxtProgressCheckedList = new Text[PROGRESS_CHECKED_CNT];
    private ItemMonthAccReward[] mMonthAccRewards = new ItemMonthAccReward[PROGRESS_CHECKED_CNT];
    private RectTransform mRectBigReward;
    private RectTransform mRectMainTheme;
    private Image mImgBigReward;
    private Image mImgMainTheme;
    private RectTransform mProgressForeRect;
    /// <summary>
    /// Base negative width of the progress fill before any node distance is added.
    /// </summary>
    private const int PROGRESS_START_OFFSET = 424;
    private List<ConfigSignInLine> mCfgDailySignIn;

    public PanelMonthSign() : base()
    {
        SetPanelPrefabPath("UI/SignIn/PanelMonthSign");

        AddPreLoadRes("UI/SignIn/PanelMonthSign", EResType.UI);
        AddPreLoadRes("Atlas/SignIn", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        for (int i = 0; i < PROGRESS_CHECKED_CNT; i++)
        {
            mGoProgressCheckedList[i] = m_tran.Find("bg/Right/progress/nodes/node_" + i).gameObject;
            mTxtProgressCheckedList[i] = mGoProgressCheckedList[i].transform.Find("Text").GetComponent<Text>();
            mMonthAccRewards[i] = new ItemMonthAccReward(m_tran.Find("bg/Right/total_reward/itemReward_" + i).gameObject);
        }
        mProgressForeRect = m_tran.Find("bg/Right/progress/bg/fore").GetComponent<RectTransform>();
        mTxtMonthAccDay = m_tran.Find("bg/Right/month_total/Text").GetComponent<Text>();
        mSignRewardDataGrid = m_tran.Find("bg/SignDataGrid/content").gameObject.AddComponent<DataGrid>();
        mSignRewardDataGrid.SetItemRender(m_tran.Find("bg/SignDataGrid/content/item").gameObject, typeof(ItemMonthSignIn));
        mSignRewardDataGrid.autoSelectFirst = false;

        mRectBigReward = m_tran.Find("bg/BigReward").GetComponent<RectTransform>();
        mImgBigReward = m_tran.Find("bg/BigReward").GetComponent<Image>();
        mRectMainTheme = m_tran.Find("bg/MonthTheme").GetComponent<RectTransform>();
        mImgMainTheme = m_tran.Find("bg/MonthTheme").GetComponent<Image>();

        // The clip band is 70% of the grid item icon's height; 188 and -188 are the local y values
        // where clipping starts.
        float iconHeight = m_tran.Find("bg/SignDataGrid/content/item/icon").GetComponent<RectTransform>().sizeDelta.y;
        height = iconHeight * 0.7f;
        startUpY = 188;
        startDownY = -188;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        AddEventListener("ui_daily_signin_update", UpdateTotalView);
        AddEventListener("ui_signin_data_update", UpdateTotalView);
        AddEventListener("ui_month_acc_signin_update", UpdateMonthAccRewardView);
    }

    public override void OnShow()
    {
        //设置主题图
        ConfigSignInPicLine monthThemeLine = SignInManager.GetMonthThemeCfg();
        ExtendFuncHelper.SetSprite(mImgMainTheme, ResourceManager.LoadSprite("SignIn", monthThemeLine.AdvertPic));
        mImgMainTheme.SetNativeSize();
        mRectMainTheme.anchoredPosition = new Vector2(monthThemeLine.PicPos[0], monthThemeLine.PicPos[1]);
        
        //设置大奖图
        ConfigSignInPicLine bigRewardLine = SignInManager.GetBigRewardCfg();
        ExtendFuncHelper.SetSprite(mImgBigReward, ResourceManager.LoadSprite("SignIn", bigRewardLine.AdvertPic));
        mImgBigReward.SetNativeSize();
        mRectBigReward.anchoredPosition = new Vector2(bigRewardLine.PicPos[0], bigRewardLine.PicPos[1]);

        UpdateTotalView();

        // Indexes here include the leading null placeholders added by UpdateDailySignView, so 28
        // is a grid cell position, not a day number.
        for(int i = 0;i< mCfgDailySignIn.Count;i++)
        {
            if(mCfgDailySignIn[i] != null)
            {
                // Finds the cell whose Param equals today's day of month and scrolls it to the top
                // only when it sits at index 28 or later.
                if(mCfgDailySignIn[i].Param == TimeUtil.GetNowTime().Day)
                {
                    if( i >= 28 )
                    mSignRewardDataGrid.ShowItemOnTop(i);
                }
            }
        }
    }

    private void UpdateTotalView()
    {
        UpdateDailySignView();

        UpdateMonthAccRewardView();
    }

    private void UpdateMonthAccRewardView()
    {
        // The accumulated day count is how many entries the daily sign-in data lists.
        mTxtMonthAccDay.text = SignInManager.mDailySignIn.days.Length.ToString();
        List<ConfigSignInLine> monthAccSignInLines = SignInManager.GetMonthAccSignInLines();
        int maxCheckedIndex = -1;
        // Until the first node is reached, progress is the share of the first threshold; for
        // example 2 signed days against a first Param of 5 gives 0.4.
        float currentCheckPercent = (float)(SignInManager.mDailySignIn.days.Length) / monthAccSignInLines[0].Param;
        for (int i = 0; i < PROGRESS_CHECKED_CNT; i++)
        {
            mTxtProgressCheckedList[i].text = monthAccSignInLines[i].Param.ToString();
            mMonthAccRewards[i].SetData(monthAccSignInLines[i]);
            // Each reached node overwrites the index and fraction, so after the loop they describe
            // the highest reached node. With thresholds 5, 10, 15 and 20 and 12 signed days,
            // maxCheckedIndex ends at 1 and the fraction is (12 - 10) / (15 - 10) = 0.4.
            if (SignInManager.mDailySignIn.days.Length >= monthAccSignInLines[i].Param)
            {
                maxCheckedIndex = i;
                if (i + 1 < monthAccSignInLines.Count)
                {
                    currentCheckPercent = (float)(SignInManager.mDailySignIn.days.Length - monthAccSignInLines[i].Param) / (monthAccSignInLines[i + 1].Param - monthAccSignInLines[i].Param);
                }
                else
                {
                    // With no later line there is nothing to interpolate toward, so the fraction
                    // is reset.
                    currentCheckPercent = 0;
                }
            }
        }
        Vector2 sizeDelta = mProgressForeRect.sizeDelta;
        if (-1 == maxCheckedIndex)
        {
            // No node reached: the fill extends from the base offset toward the first node's
            // position, scaled by the fraction.
            sizeDelta.x = -(PROGRESS_START_OFFSET + (ExtendFuncHelper.GetRectTransform(mGoProgressCheckedList[0]).anchoredPosition.y + 12) * currentCheckPercent);
        }
        else if (maxCheckedIndex + 1 < mGoProgressCheckedList.Length)
        {
            Vector2 PointA = ExtendFuncHelper.GetRectTransform(mGoProgressCheckedList[maxCheckedIndex]).anchoredPosition;
            Vector2 PointB = ExtendFuncHelper.GetRectTransform(mGoProgressCheckedList[maxCheckedIndex + 1]).anchoredPosition;

            // Between two nodes the width blends the two nodes' y positions by the fraction, with
            // a small offset on each side, and is capped at 0 so it never exceeds the full bar.
            sizeDelta.x = Mathf.Min(0, -(PROGRESS_START_OFFSET + (PointA.y - 8) * (1 - currentCheckPercent) + (PointB.y + 8) * (currentCheckPercent)));
        }
        else
        {
            // The last node reached means a full bar.
            sizeDelta.x = 0;
        }
        mProgressForeRect.sizeDelta = sizeDelta;
    }

    private void UpdateDailySignView()
    {
        DateTime d = TimeUtil.GetNowTime();
        // Maps the weekday to 1 for Monday through 7 for Sunday.
        int n = (d.DayOfWeek == DayOfWeek.Sunday) ? 7 : (int)d.DayOfWeek; //周几
        // Steps back from today to the first of the month within the week: for a Wednesday (3) on
        // the 10th, (3 - 9 % 7 + 7) % 7 = 1, so the month starts on a Monday. A result of 0 means
        // Sunday and becomes 7.
        int m = (n - ((d.Day - 1) % 7) + 7) % 7; //本月第一天周几
        m = m == 0 ? 7 : m;
        mCfgDailySignIn = SignInManager.GetDailySignInLines();
        //初始化前面的占位
        if (m > 1)
        {
            // Adds one null cell per weekday before the first of the month so day 1 lands in its
            // weekday column. The list is SignInManager's cached instance, so the null check stops
            // padding from being added again on a same-day rebuild; with m = 3, two nulls are
            // inserted the first time and none afterwards.
            for (int i = 0; i < m-1; i++)
            {
                if(mCfgDailySignIn[i] != null)
                {
                    mCfgDailySignIn.Insert(0, null);
                }
            }
        }
        mSignRewardDataGrid.Data = mCfgDailySignIn.ToArray();
    }

    private float height;
    private float startUpY;
    private float startDownY;
    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
        if (!IsOpen())
            return;
        for (int i = 0; i < mSignRewardDataGrid.ItemRenders.Count; ++i)
        {
            ItemMonthSignIn ge = mSignRewardDataGrid.ItemRenders[i] as ItemMonthSignIn;
            // Only items holding a normal or special effect are clipped, and the loop breaks after
            // the first such item, so one icon is adjusted per frame.
            if (null != ge.mNormalEffect || null != ge.mSpecialEffect)
            {
                // Sums the icon, item and content local y values to place the icon in the grid's
                // space.
                float curY = ge.mImgItemIcon.transform.localPosition.y + ge.transform.localPosition.y + ge.transform.parent.localPosition.y;
                if (curY > 0)
                {
                    if (ge.mImgItemIcon.fillOrigin != (int)Image.OriginVertical.Bottom)
                    {
                        ge.mImgItemIcon.fillOrigin = (int)Image.OriginVertical.Bottom;
                    }
                    // Above the upper bound the icon fills from the bottom and shrinks as it
                    // rises: with a 100-unit icon the band is 70, and at y 223 the fill is (70 -
                    // 223 + 188) / 70 = 0.5.
                    if (curY > this.startUpY) ge.mImgItemIcon.fillAmount = (this.height - curY + this.startUpY) / this.height;
                    if (curY < this.startUpY)
                    {
                        ge.mImgItemIcon.fillAmount = 1;
                    }
                    break;
                }
                else
                {
                    if (ge.mImgItemIcon.fillOrigin != (int)Image.OriginVertical.Top)
                    {
                        ge.mImgItemIcon.fillOrigin = (int)Image.OriginVertical.Top;
                    }
                    // Mirrors the upper case: below the lower bound the icon fills from the top
                    // and shrinks as it drops.
                    if (curY < this.startDownY) ge.mImgItemIcon.fillAmount = (this.height + curY - this.startDownY) / this.height;
                    if (curY > this.startDownY)
                    {
                        ge.mImgItemIcon.fillAmount = 1;
                    }
                    break;
                }
            }
        }
    }
}
