/*
 * Renders one survivor's slot in the battle HUD: head icon by status, a trimmed name, a life bar
 * for fallen or hung-up states, and a short quick-chat bubble. OnSetData is called with the slot's
 * ViewSurvivor, or null to clear the slot. It also plays a status effect when the status changes.
 * Awake also subscribes to quick-chat events, and OnDestroy removes that listener.
 * NewQuickInputMsg shows messages meant for this slot and sets m_cd. Update counts m_cd down and
 * hides the bubble when it expires.
 */
using UnityEngine;
using UnityEngine.UI;


class PlayerItemRender : ItemRender
{

    private Image mheadImg;
    private Transform mProgressBar;
    private Image mProgressValue;
    private Text mPlayerNameText;
    private UIEffect mPlayerStatusEffect;
    /// <summary>
    /// Last status seen by this slot. It is kept across survivor changes and only decides whether
    /// the status effect plays.
    /// </summary>
    private Logic.SurvivorStatus mPrevStatus;

    private Image m_objQuickInfo;
    private Text m_txtQuickInfo;
    /// <summary>
    /// Seconds left for the quick-chat bubble. A negative value means no bubble should be showing.
    /// </summary>
    private float m_cd = -1;

    private ViewSurvivor m_survivor;
    private string mPlayerNameCache;

    public override void Awake()
    {
        mheadImg = m_tran.Find("headIcon").GetComponent<Image>();
        mProgressBar = m_tran.Find("pgBar");
        mProgressValue = m_tran.Find("pgBar/value").GetComponent<Image>();
        mPlayerNameText = m_tran.Find("Text").GetComponent<Text>();

        m_objQuickInfo = m_tran.Find("bg").GetComponent<Image>();
        m_txtQuickInfo = m_tran.Find("bg/Text").GetComponent<Text>();

        // One status effect is created per slot and kept hidden until a status change plays it.
        mPlayerStatusEffect = UIEffect.ShowEffect(m_tran, "UI_status", -1, new Vector3(0, 0, 0), true);
        mPlayerStatusEffect.Hide();

        GameDispatcher.AddEventListener<ChatRecord>("UI_NEW_CHAT_FIGHT_QUICK_MSG", NewQuickInputMsg);
    }

    void OnDestroy()
    {
        GameDispatcher.RemoveEventListener<ChatRecord>("UI_NEW_CHAT_FIGHT_QUICK_MSG", NewQuickInputMsg);
    }

    void Update()
    {
        // While time remains, the bubble stays up. The first frame after it goes negative
        // deactivates the bubble once.
        if (m_cd >= 0)
        {
            m_cd -= Time.deltaTime;
        }
        else if (m_objQuickInfo.gameObject.activeInHierarchy)
        {
            ExtendFuncHelper.TrySetActive(m_objQuickInfo.gameObject, false);
        }
    }

    void NewQuickInputMsg(ChatRecord msg)
    {
        // Quick-chat bubbles are shown only when the local actor is a survivor, and only on the
        // slot whose survivor sent the message.
        if (!Driver.singleton.mViewGame.MyViewActor.IsSurvivor)
        {
            return;
        }

        if (m_survivor == null || msg.m_iPlayerId != m_survivor.Survivor.Player.PlayerId)
        {
            return;
        }

        // The message text must be the integer id of a quick-input config line.
        ConfigQuickInputLine line = Logic.ConfigMgr.GetTextCfg<ConfigQuickInput>().GetLine(int.Parse(msg.m_strChatInfo));

        m_txtQuickInfo.text = line.Text;
        ExtendFuncHelper.TrySetActive(m_objQuickInfo.gameObject, true);
        ExtendFuncHelper.SetSprite(m_objQuickInfo, ResourceManager.LoadSprite("Battle", msg.m_iPlayerId == PlayerSystem.roleId ? "bgQuickChat2" : "bgQuickChat"));
        // The width is the text width plus 30, capped at 98. For example, 50 gives 80 and 90 gives
        // 98. Texts longer than 4 characters get the taller 72 height.
        m_objQuickInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Min(m_txtQuickInfo.preferredWidth + 30, 98), m_txtQuickInfo.text.Length > 4 ? 72 : 55);
        m_cd = line.Duration;
    }

    protected override void OnSetData(object data)
    {
        ViewSurvivor oldSurvivor = m_survivor;
        // Null clears the slot: the head is hidden, the bar is hidden and the name is empty.
        m_survivor = data as ViewSurvivor;
        if (m_survivor == null)
        {
            mheadImg.enabled = false;
            ExtendFuncHelper.TrySetActive(mProgressBar.gameObject, false);
            mPlayerNameText.text = "";

            return;
        }

        mheadImg.enabled = true;

        if (m_survivor != oldSurvivor)
        {
            string playerName = m_survivor.Survivor.Player.PlayerName;
            // The name is only recomputed when a different survivor is assigned. For example,
            // "Alexander" becomes "Alexa..".
            mPlayerNameCache = playerName.Length > 5 ? playerName.Substring(0, 5) + ".." : playerName;
        }

        mPlayerNameText.text = mPlayerNameCache;

        // The life bar shows only in Fall and HangUp, the two cases below that set its fill from
        // LifeRatio.
        ExtendFuncHelper.TrySetActive(mProgressBar.gameObject, m_survivor.Survivor.Status == Logic.SurvivorStatus.Fall || m_survivor.Survivor.Status == Logic.SurvivorStatus.HangUp);

        switch (m_survivor.Survivor.Status)
        {
            case Logic.SurvivorStatus.Normal:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", m_survivor.Actor.CfgSkin.BattleIcon));
                }
                break;

            case Logic.SurvivorStatus.Injured:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_injured"));
                }
                break;

            case Logic.SurvivorStatus.Fall:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_fall"));
                    mProgressValue.fillAmount = (float)m_survivor.Survivor.LifeRatio;
                }
                break;

            case Logic.SurvivorStatus.Lifted:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_lifted"));
                }
                break;

            case Logic.SurvivorStatus.HangUp:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_hangup"));
                    mProgressValue.fillAmount = (float)m_survivor.Survivor.LifeRatio;
                }
                break;

            case Logic.SurvivorStatus.Dead:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_dead"));
                }
                break;

            case Logic.SurvivorStatus.Escaped:
                {
                    ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "survivor_escaped"));
                }
                break;

            default:
                ExtendFuncHelper.SetSprite(mheadImg, ResourceManager.LoadSprite("Battle", "headIcon1"));
                break;
        }

        if (mPrevStatus != m_survivor.Survivor.Status)
        {
            // The effect plays on every change except one coming from Normal. For example, Normal
            // to Injured plays nothing, while Injured to Fall plays it.
            if (mPrevStatus != Logic.SurvivorStatus.Normal)
            {
                mPlayerStatusEffect.Play(false);
            }
            mPrevStatus = m_survivor.Survivor.Status;
        }
    }


}
