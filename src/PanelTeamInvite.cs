using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pop-up for a team invite, a join request or a room invite, shown one at a time. m_params is {
/// type string, proto, expiry time on the Time.timeSinceLevelLoad clock }.
/// </summary>
class PanelTeamInvite : BasePanel
{
    Text mTxtTitle;
    Text mTxtName;
    Text mTxtInvite;
    Toggle mToggleIngore;

    toc_player_be_invited mInviteData;
    toc_player_room_be_invited mRoomInviteData;
    toc_player_apply_enter_team mApplyData;
    LevelIcon m_levelIcon;
    headPortrait m_headPortrait;
    string mType;

    long playerid;//对方id

    public PanelTeamInvite()
    {
        SetPanelPrefabPath("UI/Main/PanelTeamInvite");
        //资源
        AddPreLoadRes("UI/Main/PanelTeamInvite", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
    }

    public override void Init()
    {
        mTxtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        mTxtName = m_tran.Find("bg/name").GetComponent<Text>();
        mTxtInvite = m_tran.Find("bg/tipDesc/txtContent").GetComponent<Text>();
        mToggleIngore = m_tran.Find("bg/ignore").GetComponent<Toggle>();
        m_levelIcon = m_tran.Find("bg/headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("bg/headPortrait").gameObject.AddComponent<headPortrait>();
        
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnGroup/btnOK")).onPointerClick += OnClickYesBtn;
        UGUIClickHandler.Get(m_tran.Find("bg/btnGroup/btnCancel")).onPointerClick += OnClickNoBtn;
	}
    public override void OnShow()
    {
        // Not shown during battle, loading or result screens; this return happens before any
        // parameter is read.
        if (UIManager.IsOpen<PanelBattleRoom>() || UIManager.IsOpen<PanelBattle>() || 
            UIManager.IsOpen<PanelLoadingWithProBar>() || UIManager.IsOpen<PanelBalance>())
        {
            return;
        }
        if (!HasParams(1))
        {
            UnityEngine.Debug.LogError("no param on showing invite panel");
        }
        mType = (string)m_params[0];
        // All three protos are cleared so the data from a previous request cannot fill the fields
        // for this one.
        mInviteData = null;
        mApplyData = null;
        mRoomInviteData = null;

        if (mType == "invite")//邀请
        {
            mInviteData = m_params[1] as toc_player_be_invited;
            mTxtInvite.text = string.Format("邀请您加入<color=#ffff00>{0}</color>", mInviteData.game_rule.Equals("rank") ? "排位匹配" : "快速匹配");
            mTxtTitle.text = "邀请";
        }
        else if (mType == "apply")//申请
        {
            mApplyData = m_params[1] as toc_player_apply_enter_team;
            mTxtInvite.text = "申请加入小队";
            mTxtTitle.text = "申请";
        }
        else if(mType == "room_invite")
        {
            mRoomInviteData = m_params[1] as toc_player_room_be_invited;
            mTxtInvite.text = string.Format("邀请您加入<color=#ffff00>{0}</color>", "房间模式");
            mTxtTitle.text = "邀请";
        }
        if(mInviteData != null)
        {
            mTxtName.text = mInviteData.player.name;
            playerid = mInviteData.player.playerid;
            m_levelIcon.SetData(mInviteData.player.level);
            m_headPortrait.SetData(mInviteData.player.icon);
        }
        else if(mApplyData != null)
        {
            mTxtName.text = mApplyData.player.name; 
            playerid = mApplyData.player.playerid;
            m_levelIcon.SetData(mApplyData.player.level);
            m_headPortrait.SetData(mApplyData.player.icon);
        }else if(mRoomInviteData != null)
        {
            mTxtName.text = mRoomInviteData.player.name;
            playerid = mRoomInviteData.player.playerid;
            m_levelIcon.SetData(mRoomInviteData.player.level);
            m_headPortrait.SetData(mRoomInviteData.player.icon);
        }
        mToggleIngore.isOn = false;
        // The wait is the expiry time minus the current time. Example: expiry 130 at time 100
        // declines automatically after 30 seconds.
        TimerManager.SetTimeOut((float)m_params[2] - Time.timeSinceLevelLoad, DefaultClose);
    }
    //确定按钮
    void OnClickYesBtn(GameObject go, PointerEventData pvd)
    {
        // A request from a player who is already in a fight is dropped without a reply.
        if(FriendModel.GetFriendData(playerid).fight)
        {
            TipsManager.Instance.showTips("对方已进入战斗！");
            HidePanel();
            return;
        }
        if (mType == "invite")
        {
            TeamModel.Instance.ReplyInvitation(mInviteData, 1, false);
            // Accepting one team invite declines every queued invite, without blocking the
            // senders.
            for (int i = 0; i < TeamModel.Instance.InviteList.Count; i++)
            {
                if (TeamModel.Instance.InviteList[i].IType == "invite")
                    TeamModel.Instance.ReplyInvitation(TeamModel.Instance.InviteList[i].protoParams as toc_player_be_invited, 2, false);//邀请列表里的取消，不屏蔽
            }
            TeamModel.Instance.InviteList.Clear();
            HidePanel();
        }
        else if(mType == "room_invite")
        {
            // A room invite closes the pop-up directly without looking at the queue.
            CustomRoomModel.Instance.ReplyInvitation(mRoomInviteData.player.playerid, 1, false);
            HidePanel();
        }
        else
        {
            // Accepting a join request moves on to the next queued request instead of closing.
            TeamModel.Instance.ReplyApplication(mApplyData, 1, false);
            CheckQueue();
        }
    }
    //取消按钮
    void OnClickNoBtn(GameObject go, PointerEventData pvd)
    {
        if (mType == "invite")
        {
            // The ignore toggle is passed only when declining.
            TeamModel.Instance.ReplyInvitation(mInviteData, 2, mToggleIngore.isOn);
        }
        else if(mType == "room_invite")
        {
            CustomRoomModel.Instance.ReplyInvitation(mRoomInviteData.player.playerid, 2, mToggleIngore.isOn);
        }
        else
        {
            TeamModel.Instance.ReplyApplication(mApplyData, 2, mToggleIngore.isOn);
        }
        CheckQueue();
    }

    /// <summary>
    /// A timeout counts as a decline, using the current state of the ignore toggle.
    /// </summary>
    public void DefaultClose()
    {
        OnClickNoBtn(null, null);
    }

    /// <summary>
    /// 检测是否有积攒邀请消息,有则自动显示
    /// </summary>
    void CheckQueue()
    {
        // Queue entries are turned into the same { type, proto, time } layout that OnShow reads.
        // The head entry is removed as it is shown.
        m_params = null;
        if (TeamModel.Instance.InviteList.Count > 0)
        {
            m_params = new object[] { TeamModel.Instance.InviteList[0].IType, TeamModel.Instance.InviteList[0].protoParams, TeamModel.Instance.InviteList[0].time };
            TeamModel.Instance.InviteList.RemoveAt(0);
        }
        if (m_params != null)
        {
            OnShow();
        }
        else
        {
            HidePanel();
        }
    }

    public override void Update()
    {
        // Runs every frame while the pop-up is open so that expired queued invitations are
        // handled.
        TeamModel.CheckInviteOverTime();
    }

    public override void OnHide()
    {
        // Removes the pending auto-decline so it cannot fire after the pop-up has closed.
        TimerManager.RemoveTimeOut(DefaultClose);
    }
    public override void OnDestroy()
    {
    }
	 
}
