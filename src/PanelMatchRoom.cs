/*
 * Runs the pre-match team room. OnShow reads the match type and camp from the panel parameters and
 * stores both in TeamModel. It then fills in the local player's level, icon and name and calls
 * UpdateView, which redraws the leader marker, button visibility, title sprite, teammate grid and
 * buff row. Team, camp, invite and buff events later call the matching refresh methods, so the
 * panel mirrors TeamModel and PlayerSystem rather than keeping its own team state. The start
 * button sends a start-match request, and a start-match reply pops the quick-match panel with the
 * same match type and camp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

class PanelMatchRoom : BasePanel
{
    Text mTxtLvl;
    Text mTxtName;
    LevelIcon m_levelIcon;
    headPortrait m_headPortrait;
    Image mImgCamp;
    Image m_imgTitle;
    GameObject mLeaderGo;

    GameObject mBtnStartMatch;
    GameObject mBtnSwitchCamp;
    GameObject mTxtSwitch;

    //加成显示
    Text mTxtCoin;
    Text mTxtExp;
    Text mTxtPro;
    GameObject m_buffCoin;
    GameObject m_buffExp;
    GameObject m_buffPro;

    DataGrid mTeamMateGrid;
    /// <summary>
    /// Slot array bound to the teammate grid; UpdateTeamMateView rebuilds it with one slot in camp
    /// 1 and three in any other camp.
    /// </summary>
    TeamPlayer[] mTeamPlayers;
    /// <summary>
    /// Holds the first show parameter and stays null until OnShow runs; the back, start and reply
    /// handlers call methods on it, so they rely on OnShow having run first.
    /// </summary>
    string mMatchType;

    public PanelMatchRoom()
    {
        SetPanelPrefabPath("UI/Main/PanelMatchRoom");
        //资源
        AddPreLoadRes("UI/Main/PanelMatchRoom", EResType.UI);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchBg", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);
        // The invite panel is preloaded because OnShow pops it every time this room opens.
        AddPreLoadPanel<PanelInviteInfo>();
    }

    public override void Init()
    {
        mTxtLvl = m_tran.Find("roleInfo/lvlInfo/lvl").GetComponent<Text>();
        mTxtName = m_tran.Find("bg/teammateItem/Text").GetComponent<Text>();
        // LevelIcon and headPortrait are added as new components at runtime, so Init must run only
        // once per prefab instance.
        m_levelIcon = m_tran.Find("bg/teammateItem/headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("bg/teammateItem/headPortrait").gameObject.AddComponent<headPortrait>();
        mImgCamp = m_tran.Find("bg/btnSwitchCamp/Camp_1").GetComponent<Image>();
        m_imgTitle = m_tran.Find("bg/imgTitle").GetComponent<Image>();
        mLeaderGo = m_tran.Find("bg/teammateItem/headPortrait/isLeader").gameObject;

        mBtnStartMatch = m_tran.Find("bg/btnStartMatch").gameObject;
        mBtnSwitchCamp = m_tran.Find("bg/btnSwitchCamp").gameObject;
        mTxtSwitch = m_tran.Find("bg/btnSwitchCamp/switchCamp_2").gameObject;

        //加成显示
        mTxtCoin = m_tran.Find("UnChange/buffGroup/Coin/Text").GetComponent<Text>();
        mTxtExp = m_tran.Find("UnChange/buffGroup/Exp/Text").GetComponent<Text>();
        mTxtPro = m_tran.Find("UnChange/buffGroup/Pro/Text").GetComponent<Text>();
        m_buffCoin = m_tran.Find("UnChange/buffGroup/Coin").gameObject;
        m_buffExp = m_tran.Find("UnChange/buffGroup/Exp").gameObject;
        m_buffPro = m_tran.Find("UnChange/buffGroup/Pro").gameObject;


        // The tip text is fetched inside the callback, so each tip shows the buff detail at the
        // moment it opens, not at Init time.
        MiniTipsManager.get(m_buffCoin).miniTipsDataFunc = (GameObject go) =>
        {
            return new MiniTipsData()
            {
                name = "金币加成",
                dec = PlayerSystem.GetBuffDetail("coin"),
            };
        };

        MiniTipsManager.get(m_buffExp).miniTipsDataFunc = (GameObject go) =>
        {
            return new MiniTipsData()
            {
                name = "经验加成",
                dec = PlayerSystem.GetBuffDetail("exp"),
            };
        };

        MiniTipsManager.get(m_buffPro).miniTipsDataFunc = (GameObject go) =>
        {
            return new MiniTipsData()
            {
                name = "熟练度加成",
                dec = PlayerSystem.GetBuffDetail("pro"),
            };
        };

        mTeamMateGrid = m_tran.Find("bg/TeammateList/content").gameObject.AddComponent<DataGrid>();
        // The grid clones the teamMateItem template for each entry and renders it with
        // ItemTeamMate; with autoSelectFirst off, no teammate starts out selected.
        mTeamMateGrid.SetItemRender(m_tran.Find("bg/TeammateList/content/teammateItem").gameObject, typeof(ItemTeamMate));
        mTeamMateGrid.autoSelectFirst = false;

        mTeamPlayers = new TeamPlayer[3];
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(mBtnSwitchCamp,true).onPointerClick += OnClickSwitchCamp;
        UGUIClickHandler.Get(mBtnStartMatch, "System/aud_match").onPointerClick += OnClickStartMatch;

        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;

        // Invite and apply results share one handler, and both refresh only on success.
        AddEventListener("UI_UPDATE_TEAM", UpdateView);
        AddEventListener<int, long>("UI_TEAM_INVITE_RESULT", UpdateInviteResult);
        AddEventListener<int, long>("UI_TEAM_APPLY_RESULT", UpdateInviteResult);
        AddEventListener("UI_CHANGE_CAMP", UpdateCamp);
        AddEventListener("UI_BUFF_DATA_UPDATE", UpdateBuff);

        // Embeds the chat hall view, passing 2 and the team channel as its arguments.
        ShowView(AddView<PanelChatHall>(), new object[] { 2, CHAT_CHANNEL.CC_TEAM });

    }

    void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        // Leaves any team before navigating away, so TeamModel no longer reports a team on the
        // next screen.
        if (TeamModel.Instance.IsInTeam())
        {
            TeamModel.Instance.LeaveTeam();
        }

        if (mMatchType.Equals("rank"))
        {
            UIManager.ShowPanel<PanelMatching>(new string[] { "rank" });
        }
        else
        {
            UIManager.ShowPanel<PanelMain>();
        }

        HidePanel();

        // Hides the invite panel that OnShow popped once this room has closed.
        if (!UIManager.IsOpen<PanelMatchRoom>())
        {
            UIManager.GetPanel<PanelInviteInfo>().HidePanel();
        }
    }

    void UpdateInviteResult(int ret,long playerid = 0)
    {
        if (ret == 1)
        {
            UpdateView();
        }
    }

    void OnClickSwitchCamp(GameObject go, PointerEventData pvd)
    {
        // The switch text is inactive for team members who are not the leader, so only a solo
        // player or the leader can change camp.
        if (!mTxtSwitch.activeSelf)
        {
            return;
        }
        // Camp toggles between 1 and 2. For example, in camp 2 with three entries in TeamMateList,
        // camp becomes 1 and 3 > 2, so a tip is shown and no switch is sent.
        int camp = TeamModel.Instance.Camp == 1 ? 2 : 1;
        if (camp == 1 && TeamModel.Instance.TeamMateList.Count > 2)
        {
            TipsManager.Instance.showTips("当前队伍人数过多，无法切换到馆长");
            return;
        }
        TeamModel.Instance.SwitchCamp(camp);
    }

    void OnClickStartMatch(GameObject go, PointerEventData pvd)
    {
        // Ranked matches outside the current season window are refused, and the button is grayed;
        // OnShow removes the gray on the next open.
        if(mMatchType.Equals("rank") && !MatchRankModel.isInTimeLimit(MatchRankModel.GetNowSeason(Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().All), TimeUtil.GetNowTimeStamp()))
        {
            TipsManager.Instance.showTips("排位赛开放时间已经结束");
            Util.SetGoGrayShader(mBtnStartMatch.gameObject, true);
            return;
        }
		NetLayer.Send(new tos_player_start_match() { match_type = mMatchType, camp = TeamModel.Instance.Camp });
    }

    void HandleProto(toc_player_start_match proto)
    {
        // The reply's fields are not read; the quick-match panel gets only mMatchType and
        // TeamModel's current camp.
        if (TeamModel.Instance.Camp == 1)
        {
            UIManager.PopPanel<PanelQuickMatch>(new object[] { mMatchType, TeamModel.Instance.Camp }, true, null, false, LayerType.TV, false, 0.5f);
        }
        else
        {
            UIManager.PopPanel<PanelQuickMatch>(new object[] { mMatchType, TeamModel.Instance.Camp }, true, null, false, LayerType.TV, false, 0.5f);
        }
    }

    public override void OnShow()
    {
        Util.SetGoGrayShader(mBtnStartMatch.gameObject, false);

        NetChatData.ClearTeamChat();
        // Match type and camp go into TeamModel before UpdateView, which reads
        // TeamModel.Instance.MatchType for the title sprite.
        mMatchType = m_params[0].ToString();
        TeamModel.Instance.MatchType = mMatchType;
        TeamModel.Instance.SetCamp((int)m_params[1]);
        mTxtLvl.text = "Lv." + PlayerSystem.roleData.level;
        m_levelIcon.SetData(PlayerSystem.roleData.level);
        m_headPortrait.SetData(PlayerSystem.roleData.icon);
        mTxtName.text = PlayerSystem.roleData.name;
        UpdateView();
        // Requests the follow list and tells listeners to hide the shared button group while the
        // room is shown.
        FriendModel.RequestFollowList(false);
        GameDispatcher.Dispatch("ui_show_btn_group", false);

        ExtendFuncHelper.SetSprite(m_imgTitle, ResourceManager.LoadSprite("MatchBg", TeamModel.Instance.MatchType.Equals("rank")?"rank_model" : "match_title"), "");
        //打开邀请列表 
        UIManager.PopPanel<PanelInviteInfo>();

        // Closes the small chat, event, month-sign and camp-select panels so none of them overlap
        // the room.
        if (UIManager.IsOpen<PanelChatSmall>())
        {
            UIManager.GetPanel<PanelChatSmall>().HidePanel();
        } 
        if (UIManager.IsOpen<PanelEvent>())
        {
            UIManager.GetPanel<PanelEvent>().HidePanel();
        }
        if (UIManager.IsOpen<PanelEventList>())
        {
            UIManager.GetPanel<PanelEventList>().HidePanel();
        }
        if (UIManager.IsOpen<PanelMonthSign>())
        {
            UIManager.GetPanel<PanelMonthSign>().HidePanel();
        }
        if (UIManager.IsOpen<PanelSelectCamp>())
        {
            UIManager.GetPanel<PanelSelectCamp>().HidePanel();
        }
    }

    void UpdateView()
    {
        // The start button and the switch text follow the same rule: they are visible when the
        // player is solo or leads the team.
        ExtendFuncHelper.TrySetActive(mLeaderGo, TeamModel.Instance.IsLeader(PlayerSystem.roleId));
        ExtendFuncHelper.TrySetActive(mBtnStartMatch, !TeamModel.Instance.IsInTeam() || TeamModel.Instance.IsLeader(PlayerSystem.roleId));
        ExtendFuncHelper.TrySetActive(mBtnSwitchCamp, true);

        ExtendFuncHelper.SetSprite(m_imgTitle, ResourceManager.LoadSprite("MatchBg", TeamModel.Instance.MatchType.Equals("rank") ? "rank_model" : "match_title"), "");

        ExtendFuncHelper.TrySetActive(mTxtSwitch, !TeamModel.Instance.IsInTeam() || TeamModel.Instance.IsLeader(PlayerSystem.roleId));
        UpdateTeamMateView();
        UpdateBuff();
    }

    void UpdateTeamMateView()
    {
        List<TeamPlayer> playerList = TeamModel.Instance.TeamMateList;
        int index = 0;
        // Camp 1 has room for one other player and other camps for three, which matches the
        // switch-camp limit of at most two list entries.
        if (TeamModel.Instance.Camp == 1)
        {
            mTeamPlayers = new TeamPlayer[1];
        }
        else
        {
            mTeamPlayers = new TeamPlayer[3];
        }
        // The local player and null entries are skipped. For example, in camp 2 with a list of
        // self, A and B, A and B fill slots 0 and 1, and the loop below fills slot 2.
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] != null && playerList[i].playerid != PlayerSystem.roleId)
            {
                mTeamPlayers[index] = playerList[i];
                index++;
            }
        }

        // Pads the remaining slots with entries whose playerid is 0, reusing any existing object,
        // so the grid always gets a full-length array.
        for (; index < mTeamPlayers.Length; index++)
        {
            if (mTeamPlayers[index] == null)
            {
                mTeamPlayers[index] = new TeamPlayer();
            }
            mTeamPlayers[index].playerid = 0;
        }

        // Assigning Data hands the padded array to the grid for rendering.
        mTeamMateGrid.Data = mTeamPlayers;
    }

    void UpdateCamp()
    {
        // Camp 1 shows the killer icon and any other camp the survivor icon, and the grid is
        // rebuilt because the slot count depends on camp.
        string imgName = TeamModel.Instance.Camp == 1 ? "iconKiller" : "iconSurvivor";
        ExtendFuncHelper.SetSprite(mImgCamp, ResourceManager.LoadSprite("Common", imgName), "");
        UpdateTeamMateView();
    }

    /// <summary>
    /// Each buff row sets its ratio text and is shown only while PlayerSystem reports that buff.
    /// </summary>
    void UpdateBuff()
    {
        mTxtCoin.text = PlayerSystem.GetBuffRatio("coin");
        mTxtExp.text = PlayerSystem.GetBuffRatio("exp");
        mTxtPro.text = PlayerSystem.GetBuffRatio("pro");
        ExtendFuncHelper.TrySetActive(m_buffCoin, PlayerSystem.HaveBuff("coin"));
        ExtendFuncHelper.TrySetActive(m_buffExp, PlayerSystem.HaveBuff("exp"));
        ExtendFuncHelper.TrySetActive(m_buffPro, PlayerSystem.HaveBuff("pro"));
    }
    public override void OnHide()
    {
        // Closes the small chat panel and calls ShowMiniTipPanel with null and a zero position, so
        // no buff tip stays on screen after the room hides.
        if (UIManager.IsOpen<PanelChatSmall>())
        {
            UIManager.GetPanel<PanelChatSmall>().HidePanel();
        }
        UIManager.ShowMiniTipPanel(null, Vector2.zero);
    }

    public override void OnDestroy()
    {
    }
}
