/*
 * Renders one friend row in a list, showing level, portrait, name and a status, and decides
 * whether its invite and join buttons appear. OnSetData picks the status text and button
 * visibility from the FriendData fields handle, fight and team_id. Update runs a per-row countdown
 * in m_cdTime that disables and greys both buttons and prints the remaining whole seconds on them.
 * A click on either button or a team-invite result event starts the countdown, which is also
 * stored in TeamModel per player so a reused row picks up the remaining time when data is set
 * again.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class ItemInvite : ItemRender
{
    /// <summary>
    /// Bound row data; every member that reads it casts it to FriendData.
    /// </summary>
    protected object mData;

    private LevelIcon m_levelIcon;
    private headPortrait m_headPortrait;
    protected Text mTxtName;
    protected Text mInFight;
    protected Button mBtnInvite;
    protected Button mBtnApply;
    protected Text mTxtInvite;
    protected Text mTxtApply;

    public override void Awake()
    {
        m_levelIcon = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();

        mTxtName = m_tran.Find("txtName").GetComponent<Text>();
        mInFight = m_tran.Find("txtStatus").GetComponent<Text>();

        mBtnInvite = m_tran.Find("btnInvite").GetComponent<Button>();
        mTxtInvite = m_tran.Find("btnInvite/Text").GetComponent<Text>();

        mBtnApply = m_tran.Find("btnApply").GetComponent<Button>();
        mTxtApply = m_tran.Find("btnApply/Text").GetComponent<Text>();

        UGUIClickHandler.Get(mBtnInvite, true).onPointerClick += OnBtnInvite;
        UGUIClickHandler.Get(mBtnApply, true).onPointerClick += OnBtnApply;
        // Removed again in OnDestroy through Destroy, so each row object adds and removes exactly
        // one listener.
        GameDispatcher.AddEventListener<int, long>("UI_TEAM_INVITE_RESULT", UpdateCd);
    }

    private void Destroy()
    {
        GameDispatcher.RemoveEventListener<int, long>("UI_TEAM_INVITE_RESULT", UpdateCd);
    }

    private void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Only result code 2 for the player shown in this row starts a 20 second cooldown, recorded
    /// both locally and in TeamModel; other codes or players leave the row unchanged.
    /// </summary>
    public void UpdateCd(int ret, long playerid)
    {
        if (ret == 2 && (mData as FriendData).playerId == playerid)
        {
            mBtnInvite.enabled = false;
            mBtnApply.enabled = false;
            Util.SetGoGrayShader(mBtnInvite.gameObject, true);
            Util.SetGoGrayShader(mBtnApply.gameObject, true);
            m_cdTime = 20f;
            TeamModel.Instance.SetPlayerInviteCd((mData as FriendData).playerId, 20f);
        }
    }

    protected override void OnSetData(object data)
    {
        mData = data;

        FriendData d = mData as FriendData;

        m_levelIcon.SetData(d.level);
        m_headPortrait.SetData(d.icon);

        mTxtName.text = d.name;

        // Re-enables the buttons and resets the labels first, because a recycled row may still
        // show a previous player's countdown.
        mBtnInvite.enabled = true;
        mBtnApply.enabled = true;
        mTxtInvite.text = "邀请";
        mTxtApply.text = "加入";

        // TeamModel stores an expiry time, so the remaining cooldown is expiry minus now; e.g.
        // expiry 105 at time 100 gives 5 seconds. With no entry the value is -1, which Update
        // treats as idle.
        m_cdTime = TeamModel.Instance.m_playerInviteCd.ContainsKey(d.playerId) ? TeamModel.Instance.m_playerInviteCd[d.playerId] - Time.timeSinceLevelLoad : -1;


        // handle 0 counts as offline: the status shows the last logout time, both buttons are
        // hidden and the whole row is greyed.
        if (d.handle == 0)
        {
            mInFight.text = TimeUtil.LastStateString(d.logout_time);
            ExtendFuncHelper.TrySetActive(mBtnInvite.gameObject, false);
            ExtendFuncHelper.TrySetActive(mBtnApply.gameObject, false);
            Util.SetGoGrayShader(gameObject, true);
        }
        else
        {
            Util.SetGoGrayShader(gameObject, false);
            // Status priority is fight, then a positive team_id, then a negative team_id, then
            // plain online.
            if (d.fight)
            {
                mInFight.text = "比赛中";
            }
            else if (d.team_id > 0)
            {
                mInFight.text = "队伍中";
            }
            else if (d.team_id < 0)
            {
                mInFight.text = "房间中";
            }
            else
            {
                mInFight.text = "在线";
            }

            if (d.fight)
            {
                ExtendFuncHelper.TrySetActive(mBtnInvite.gameObject, false);
                ExtendFuncHelper.TrySetActive(mBtnApply.gameObject, false);
            }
            else if (d.team_id != 0)
            {
                ExtendFuncHelper.TrySetActive(mBtnInvite.gameObject, false);
                if (d.team_id > 0)
                {
                    ExtendFuncHelper.TrySetActive(mBtnApply.gameObject, d.team_id != TeamModel.Instance.TeamId && !TeamModel.Instance.IsInTeam());
                }
                else
                {
                    ExtendFuncHelper.TrySetActive(mBtnApply.gameObject, false);
                }
            }
            else
            {
                // A free player can be invited unless our team is full; Apply stays hidden since
                // there is no team to join.
                ExtendFuncHelper.TrySetActive(mBtnInvite.gameObject, !TeamModel.IsFull());
                ExtendFuncHelper.TrySetActive(mBtnApply.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Seconds left in the cooldown; any negative value means none.
    /// </summary>
    float m_cdTime = -1;

    void Update()
    {
        if (m_cdTime >= 0)
        {
            // Shows the ceiling of the time left, e.g. 9.2 seconds shows 10; the buttons are
            // re-greyed every frame until the timer goes negative.
            mTxtInvite.text = Mathf.CeilToInt(m_cdTime).ToString();
            mTxtApply.text = Mathf.CeilToInt(m_cdTime).ToString();

            mBtnInvite.enabled = false;
            mBtnApply.enabled = false;
            Util.SetGoGrayShader(mBtnInvite.gameObject, true);
            Util.SetGoGrayShader(mBtnApply.gameObject, true);
            m_cdTime -= Time.deltaTime;
        }
        else
        {
            // Restores the buttons once after a cooldown ends, so idle frames do no work.
            if (!mBtnInvite.enabled || !mBtnApply.enabled)
            {
                mTxtInvite.text = "邀请";
                mTxtApply.text = "加入";

                mBtnInvite.enabled = true;
                mBtnApply.enabled = true;
                Util.SetGoGrayShader(mBtnInvite.gameObject, false);
                Util.SetGoGrayShader(mBtnApply.gameObject, false);
            }
        }
    }

    protected void OnBtnInvite(GameObject go, PointerEventData pvd)
    {
        if (!mBtnInvite.enabled)
            return;
        // Rank groups use the current camp: camp 1 compares killer scores, any other camp survivor
        // scores, for both us and the friend.
        ConfigRankLevelLine selfLvCfg = ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(TeamModel.Instance.Camp == 1 ? PlayerSystem.roleData.grade_killer : PlayerSystem.roleData.grade_survivor);
        ConfigRankLevelLine otherLvCfg =  ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore((int)(TeamModel.Instance.Camp == 1 ? (mData as FriendData).rank_killer : (mData as FriendData).rank_survivor));
        // In the match room with match type "match", a rank group gap of 2 or more blocks the
        // invite; the custom room sends the invite through CustomRoomModel without that check.
        if(UIManager.IsOpen<PanelMatchRoom>())
        {
            if (Mathf.Abs(selfLvCfg.GroupId - otherLvCfg.GroupId) >= 2 && TeamModel.Instance.MatchType.Equals("match"))
            {
                TipsManager.Instance.showTips("该玩家与队伍内成员段位差距太大，无法邀请入队！");
                return;
            }
            TeamModel.Instance.Invite((mData as FriendData).playerId);
        }
        else if(UIManager.IsOpen<PanelCustomRoom>())
        {
            CustomRoomModel.Instance.InviteRoomMate((mData as FriendData).playerId);
        }
        // The 10 second cooldown is applied after either branch, and also when neither room panel
        // is open.
        mBtnInvite.enabled = false;
        Util.SetGoGrayShader(mBtnInvite.gameObject, true);
        m_cdTime = 10f;
        TeamModel.Instance.SetPlayerInviteCd((mData as FriendData).playerId, 10f);
    }

    /// <summary>
    /// Requests to join the friend's team under the same rank-gap rule as inviting, with no check
    /// of which panel is open, then starts the same 10 second cooldown.
    /// </summary>
    protected void OnBtnApply(GameObject go, PointerEventData pvd)
    {
        if (!mBtnApply.enabled)
            return;
        ConfigRankLevelLine selfLvCfg = ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(TeamModel.Instance.Camp == 1 ? PlayerSystem.roleData.grade_killer : PlayerSystem.roleData.grade_survivor);
        ConfigRankLevelLine otherLvCfg = ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore((int)(TeamModel.Instance.Camp == 1 ? (mData as FriendData).rank_killer : (mData as FriendData).rank_survivor));
        if (Mathf.Abs(selfLvCfg.GroupId - otherLvCfg.GroupId) >= 2 && TeamModel.Instance.MatchType.Equals("match"))
        {
            TipsManager.Instance.showTips("该玩家与队伍内成员段位差距太大，无法邀请入队！");
            return;
        }
        FriendData fd = mData as FriendData;
        TeamModel.Instance.Join(fd.team_id, fd.playerId);
        mBtnApply.enabled = false;
        Util.SetGoGrayShader(mBtnApply.gameObject, true);
        m_cdTime = 10f;
        TeamModel.Instance.SetPlayerInviteCd((mData as FriendData).playerId, 10f);
    }
}
