/*
 * Shows the eight-day newbie sign-in panel: each day slot shows its configured reward, signed days
 * get a tick and mask, and the next signable day gets a highlight effect. Rewards come from the
 * newbie config lines and the reward config, and sign state from SignInManager.mNewbieSignIn.
 * Pressing the button sends the sign-in request for the remembered day, and the panel hides when
 * SignInManager dispatches ui_newbie_signin_update after the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelNewbieSignIn : BasePanel
{
    /// <summary>
    /// Wraps one reward slot's child objects and its single lazily created effect.
    /// </summary>
    public class SignInItem
    {
        Image m_imgReward;
        Text m_txtNum;
        Text m_txtName;
        GameObject m_checkmark;
        GameObject m_goEffect;
        GameObject m_goTick;
        GameObject m_goDay;
        GameObject m_goMask;
        UIEffect mCheckEffect;

        public bool Checkmark
        {
            get
            {
                return m_checkmark.activeSelf;
            }

            set
            {
                ExtendFuncHelper.TrySetActive(m_checkmark, value);
            }
        }

        public bool IsSignIn
        {
            set
            {
                // A signed slot swaps its day label for the tick and shows the mask; false
                // reverses that.
                ExtendFuncHelper.TrySetActive(m_goDay, !value);
                ExtendFuncHelper.TrySetActive(m_goTick, value);
                ExtendFuncHelper.TrySetActive(m_goMask, value);
            }
        }

        public SignInItem(GameObject go)
        {
            Transform tran = go.transform;
            m_imgReward = tran.Find("imgReward").GetComponent<Image>();
            m_txtNum = tran.Find("txtNum").GetComponent<Text>();
            m_txtName = tran.Find("txtName").GetComponent<Text>();
            m_checkmark = tran.Find("checkmark").gameObject;
            m_goEffect = tran.Find("checkEffect").gameObject;
            m_goTick = tran.Find("day/iconTick").gameObject;
            m_goDay = tran.Find("day/Text").gameObject;
            m_goMask = tran.Find("mask").gameObject;
        }

        public void SetValue(ItemInfo itemInfo)
        {
            ConfigItemLine itemConfig = ItemDataManager.GetItem(itemInfo.ID);
            if (null != itemConfig)
            {
                ExtendFuncHelper.SetSprite(m_imgReward, ResourceManager.LoadIcon(itemConfig.Icon));
                m_imgReward.SetNativeSize();
                // A count of 1 is left blank so only stacks show a number.
                m_txtNum.text = (itemInfo.cnt == 1) ? "" : itemInfo.cnt.ToString();
                m_txtName.text = itemConfig.Name;
            }
        }

        public void ShowEffect1()
        {
            // The effect is created once, so whichever of ShowEffect1 or ShowEffect2 runs first
            // fixes the effect name; later calls of either just replay it.
            if (mCheckEffect == null)
            {
                mCheckEffect = UIEffect.ShowEffect(m_goEffect.transform, "UI_xuanzhong", Vector3.zero);
            }
            mCheckEffect.Play(false);
        }

        public void ShowEffect2()
        {
            if (mCheckEffect == null)
            {
                mCheckEffect = UIEffect.ShowEffect(m_goEffect.transform, "UI_juese_b", Vector3.zero);
            }
            mCheckEffect.Play(false);
        }

        public void HideEffect()
        {
            if (mCheckEffect != null)
            {
                mCheckEffect.Hide();
            }
        }

        public void DestroyEffect()
        {
            if (mCheckEffect != null)
            {
                mCheckEffect.Destroy();
            }
        }
    }

    /// <summary>
    /// Also read by SignInManager.IsNewbieOver to decide all days are taken; slots are found as
    /// signIn_1 to signIn_8.
    /// </summary>
    public static int SIGNIN_NUM = 8;

    Text m_txtTime;
    Text m_txtSignIn;
    Button m_btnSignIn;

    SignInItem[] m_signInItem;

    /// <summary>
    /// Indexed by day minus one for the first SIGNIN_NUM days, so the config must hold at least
    /// that many newbie lines.
    /// </summary>
    ConfigSignInLine[] cfgNewbie;

    /// <summary>
    /// Day number sent when the button is pressed; set by UpdateSignIn and kept from an earlier
    /// showing when no day in range is found.
    /// </summary>
    int mCurDay = 0;

    public PanelNewbieSignIn() : base()
    {
        SetPanelPrefabPath("UI/SignIn/PanelNewbieSignIn");

        AddPreLoadRes("UI/SignIn/PanelNewbieSignIn", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_txtTime = m_tran.Find("bg/txtTime").GetComponent<Text>();
        m_txtSignIn = m_tran.Find("bg/btnSignIn/Text").GetComponent<Text>();
        m_btnSignIn = m_tran.Find("bg/btnSignIn").GetComponent<Button>();

        // Loaded once in Init, so config read later by other code does not reach this panel.
        cfgNewbie = Logic.ConfigMgr.GetTextCfg<ConfigSignIn>().GetLineByType(SignInManager.NEWBIE);

        m_signInItem = new SignInItem[SIGNIN_NUM];
        for (int i = 0; i < SIGNIN_NUM; i++)
        {
            string path = string.Format("bg/rewardList/signIn_{0}", i + 1);
            m_signInItem[i] = new SignInItem(m_tran.Find(path).gameObject);
            // Slots start unmarked; UpdateSignIn only ever sets IsSignIn to true, so these
            // defaults stand for unsigned days.
            m_signInItem[i].Checkmark = false;
            m_signInItem[i].IsSignIn = false;
        }
    }

    public override void InitEvent()
    {
        AddEventListener("ui_newbie_signin_update", HidePanel);
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_btnSignIn, true).onPointerClick += OnClickBtnSignIn;
    }

    public override void OnShow()
    {
        UpdateView();

        UpdateSignIn();
    }

    public override void OnHide()
    {
        for (int i = 0; i < SIGNIN_NUM; i++)
        {
            m_signInItem[i].HideEffect();
        }
    }

    public override void OnDestroy()
    {
        for (int i = 0; i < SIGNIN_NUM; i++)
        {
            m_signInItem[i].DestroyEffect();
        }
    }

    void OnClickBtnSignIn(GameObject target, PointerEventData eventData)
    {
        // The click arrives through UGUIClickHandler, so the Button's enabled flag, cleared once
        // today is signed, is checked here.
        if (m_btnSignIn.enabled)
        {
            SignInManager.NewbieSignIn(mCurDay);
        }
    }

    void UpdateView()
    {
        for (int i = 0; i < SIGNIN_NUM; i++)
        {
            // The first missing day stops the loop, leaving later slots without reward data.
            if (null == cfgNewbie[i])
            {
                Logger.Error("[ConfigSignIn]新手八天签到，第{0}天配置为空", i + 1);
                return;
            }
            string rewardCfgID = cfgNewbie[i].Reward;
            ConfigRewardLine cfgReward;
            if (Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet(rewardCfgID, out cfgReward))
            {
                // Only the first item of a reward is shown in a slot.
                m_signInItem[i].SetValue(cfgReward.ItemList[0]);
            }
        }
    }

    void UpdateSignIn()
    {
        if (SignInManager.mNewbieSignIn == null)
        {
            return;
        }
        int signLen = SignInManager.mNewbieSignIn.days.Length;
        for (int i = 0; i < signLen; i++)
        {
            int day = SignInManager.mNewbieSignIn.days[i];
            // Day numbers are 1-based; values outside 1 to SIGNIN_NUM are logged and skipped.
            if (0 < day && day <= SIGNIN_NUM)
            {
                m_signInItem[day - 1].IsSignIn = true;
            }
            else
            {
                Logger.Error("新手第{0}日签到不存在", day);
            }
        }
        if (SignInManager.mNewbieSignIn.canSignin)//canSignin在月签界面需要用到
        {
            // The next day to sign follows the last entry in days: with days [1, 2, 3] it is 4, so
            // slot index 3 gets the effect and mCurDay becomes 4. With no days it is day 1.
            int checkmarkDay = (signLen == 0) ? 1 : SignInManager.mNewbieSignIn.days[signLen - 1] + 1;
            if (0 < checkmarkDay && checkmarkDay <= SIGNIN_NUM)
            {
                m_signInItem[checkmarkDay - 1].ShowEffect1();
                mCurDay = checkmarkDay;
            }
            m_txtSignIn.text = "签到";
            m_btnSignIn.enabled = true;
            Util.SetNormalShader(m_btnSignIn);
        }
        else
        {
            // When signing is not allowed, the last signed day is treated as current and its
            // effect is hidden.
            int checkmarkDay = (signLen == 0) ? 1 : SignInManager.mNewbieSignIn.days[signLen - 1];
            if (0 < checkmarkDay && checkmarkDay <= SIGNIN_NUM)
            {
                m_signInItem[checkmarkDay - 1].HideEffect();
                mCurDay = checkmarkDay;
            }
            m_txtSignIn.text = "已签到";
            m_btnSignIn.enabled = false;
            Util.SetGrayShader(m_btnSignIn);
        }
        // Start and end timestamps are shown as year.month.day.
        m_txtTime.text = string.Format("活动时间：{0}~{1}", TimeUtil.GetTime(SignInManager.mNewbieSignIn.startTime).ToString("yyyy.MM.dd"), TimeUtil.GetTime(SignInManager.mNewbieSignIn.endTime).ToString("yyyy.MM.dd"));
    }
}
