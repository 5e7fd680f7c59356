/*
 * Drives the in-battle surrender vote panel. OnShow receives the id of the player who started the
 * vote, shows the vote buttons only to other players, fills one coloured cell per vote, and resets
 * the countdown. Every frame, Update reads the remaining time from the game and draws a progress
 * bar and a seconds label. When time runs out it switches once to a result state and may send a
 * vote. After about five more seconds it closes. Button clicks and the timeout send vote commands
 * through the player's skill buttons. Every path through SetBtnGroup(false) disables both buttons,
 * so each player can vote at most once per show.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using UnityEngine.UI;
using Logic;

public class PanelSurrender : BasePanel
{
    private Text m_txtTitle;
    private Text m_txtAgree;
    private Image m_imgPgBar;
    private Button m_btnAgree;
    private Button m_btnReject;

    private GameObject m_goTips;
    private GameObject m_goBtn;

    private DataGrid mVoteGrid;
    private ViewGame viewGame;

    /// <summary>
    /// Panel size while the vote buttons and tips are visible. MovedSize is used once they are
    /// hidden.
    /// </summary>
    private Vector2 OriginSize = new Vector2(300, 140.0f);
    private Vector2 MovedSize = new Vector2(300, 85);

    private List<VoteInfo> mVoteList;
    private Dictionary<long, EnumVoteType> mDicVote;

    /// <summary>
    /// Total vote duration, copied from the game on each show. It is the divisor for the progress
    /// bar.
    /// </summary>
    private int mValidTime;
    private double mRemainTime;
    /// <summary>
    /// Seconds left after the vote ends before the panel hides itself.
    /// </summary>
    private double mCloseTime;

    /// <summary>
    /// True while the vote is still counting down. It is cleared on the first frame with no time
    /// left, so the result state is applied only once.
    /// </summary>
    private bool viewFlag;

    public PanelSurrender()
    {
        SetPanelPrefabPath("Surrender");
    }

    public override void Init()
    {
        m_txtTitle = m_tran.Find("Title").GetComponent<Text>();
        m_txtAgree = m_tran.Find("btnGroup/btnAgree/Text").GetComponent<Text>();
        m_imgPgBar = m_tran.Find("pgBar/Fill").GetComponent<Image>();
        m_btnAgree = m_tran.Find("btnGroup/btnAgree").GetComponent<Button>();
        m_btnReject = m_tran.Find("btnGroup/btnReject").GetComponent<Button>();
        m_goTips = m_tran.Find("Tips").gameObject;
        m_goBtn = m_tran.Find("btnGroup").gameObject;

        mVoteGrid = m_tran.Find("voteList/content").gameObject.AddComponent<DataGrid>();
        mVoteGrid.SetItemRender(m_tran.Find("voteList/content/voteItem"), typeof(ItemVoteRender));
        mVoteGrid.autoSelectFirst = false;

        viewGame = Driver.singleton.mViewGame;
        mVoteList = new List<VoteInfo>();
        mDicVote = new Dictionary<long, EnumVoteType>();
    }

    public override void InitEvent()
    {
        AddEventListener("update_surrender", UpdateView);

        UGUIClickHandler.Get(m_btnAgree).onPointerClick += OnClickBtnAgree;
        UGUIClickHandler.Get(m_btnReject).onPointerClick += OnClickBntReject;
    }

    public override void OnShow()
    {
        if (!HasParams(1))
        {
            return;
        }


        long PlayerId = (long)m_params[0];
        long MyPlayerId = viewGame.MyViewActor.Actor.Player.PlayerId;

        // The player who started the vote gets no buttons. Everyone else can agree or reject.
        SetBtnGroup((PlayerId == MyPlayerId) ? false : true);
        UpdateView();
        Reset();
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {

    }

    /// <summary>
    /// The panel does nothing while closed or outside battle, so the countdown pauses there.
    /// </summary>
    public override void Update()
    {
        if (!IsOpen() || !Driver.singleton.InBattle())
        {
            return;
        }

        mRemainTime = viewGame.Game.RemainValidTime;

        if (mRemainTime > 0)
        {
            // For example, 7.3 s left of 10 fills the bar to 0.73, and the label rounds up to 8 s.
            m_imgPgBar.fillAmount = (float)(mRemainTime) / mValidTime;
            m_txtAgree.text = string.Format("投降({0}s)", Mathf.CeilToInt((float)mRemainTime));
        }
        else
        {
            if (viewFlag)
            {
                viewFlag = !viewFlag;
                m_imgPgBar.fillAmount = 0;
                m_txtAgree.text = string.Format("投降({0}s)", 0);
                m_txtTitle.text = "投票结果";

                //时间到了，投票给投降者
                if (viewGame != null && viewGame.Game.CanLogicVote)
                {
                    // When the timer runs out, the same command as the agree button is sent if the
                    // game still allows a vote.
                    viewGame.PlayerOp.SkillButton(1002, true);
                }
                SetBtnGroup(false);
            }
            else
            {
                // mCloseTime starts at 5 in Reset and drops by frame time. The panel hides on the
                // first frame it is negative.
                if (mCloseTime >= 0)
                {
                    mCloseTime -= Time.deltaTime;
                    return;
                }
                else
                {
                    HidePanel();
                }
            }
        }
    }

    private void OnClickBtnAgree(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // SetBtnGroup disables the buttons after a vote, so later clicks on the same button do
        // nothing.
        if (!m_btnAgree.enabled)
        {
            return;
        }

        //玩家投降游戏逻辑
        if (viewGame != null && viewGame.Game.CanViewVote)
        {
            viewGame.PlayerOp.SkillButton(1002, true);
        }

        SetBtnGroup(false);
    }

    private void OnClickBntReject(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!m_btnReject.enabled)
        {
            return;
        }

        //玩家拒绝投降游戏逻辑
        if (viewGame != null && viewGame.Game.CanViewVote)
        {
            viewGame.PlayerOp.SkillButton(1003, true);
        }

        SetBtnGroup(false);
    }

    private void SetBtnGroup(bool active)
    {
        ExtendFuncHelper.TrySetActive(m_goTips, active);
        ExtendFuncHelper.TrySetActive(m_goBtn, active);

        m_btnAgree.enabled = active;
        m_btnReject.enabled = active;

        // Shrinks the panel to the 85-high size when the buttons are hidden, so no empty space is
        // left where they were.
        m_tran.sizeDelta = active ? OriginSize : MovedSize;
    }

    private void Reset()
    {
        // Called from OnShow after UpdateView, so every show restarts with a full bar, a fresh 5 s
        // close delay and the title text.
        mValidTime = viewGame.Game.SurrenderValidTime;
        mCloseTime = 5;
        viewFlag = true;
        m_imgPgBar.fillAmount = 1;
        m_txtTitle.text = "正在发起投降";
    }

    private void UpdateView()
    {
        // Takes the game's vote dictionary and rebuilds the list from its values. Cells come in
        // that dictionary's value order, one per entry.
        mDicVote = viewGame.Game.surrenderParam.mDicVote;
        mVoteList.Clear();
        foreach (EnumVoteType voteType in mDicVote.Values)
        {
            mVoteList.Add(new VoteInfo() { voteType = voteType });
        }

        mVoteGrid.Data = mVoteList.ToArray();
    }

    private class ItemVoteRender : ItemRender
    {
        private Image m_imgBg;
        public override void Awake()
        {
            m_imgBg = m_tran.GetComponent<Image>();
        }

        protected override void OnSetData(object data)
        {
            VoteInfo voteInfo = data as VoteInfo;

            // Each vote type maps to a background sprite. Any other value leaves the previous
            // sprite in place.
            switch (voteInfo.voteType)
            {
                case EnumVoteType.None:
                    ExtendFuncHelper.SetSprite(m_imgBg, ResourceManager.LoadSprite("Common", "bg_black"), "");
                    return;
                case EnumVoteType.Agree:
                    ExtendFuncHelper.SetSprite(m_imgBg, ResourceManager.LoadSprite("Common", "bg_green"), "");
                    return;
                case EnumVoteType.Reject:
                    ExtendFuncHelper.SetSprite(m_imgBg, ResourceManager.LoadSprite("Common", "bg_red"), "");
                    return;
            }
        }
    }

    private class VoteInfo
    {
        public EnumVoteType voteType;
    }
}
