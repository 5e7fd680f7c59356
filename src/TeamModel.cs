/*
 * Client-side team state kept in one shared instance. Request methods run local checks and then
 * send messages through NetLayer. Static HandleProto overloads apply incoming toc_ messages to the
 * shared state and raise UI events through GameDispatcher. Most handlers use mInstace directly, so
 * Instance must have been read once before such a message is handled. Incoming invitations and
 * join applications are queued in mInviteList, newest first with a 10-second deadline, only while
 * PanelTeamInvite is open; otherwise that panel is popped with the same data. A team id of 0 means
 * the local player has no team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class TeamModel
{
	/// <summary>
	/// Sent as game_rule by Invite and Join, and replaced with the joined team's game_rule when the
	/// local player enters a team.
	/// </summary>
	public string MatchType = string.Empty;

	private static TeamModel mInstace;

	/// <summary>
	/// Maps a player id to the Time.timeSinceLevelLoad value at which that player's invite cooldown
	/// ends, as written by SetPlayerInviteCd.
	/// </summary>
	public Dictionary<long, float> m_playerInviteCd;

	/// <summary>
	/// Set by the join_team handler and reset to 0 when the leave_team handler sees the local
	/// player leave.
	/// </summary>
	private int mTeamId;

	private int mCamp;

	private long mLeaderId;

	private List<TeamPlayer> mTeamMateList;

	private List<InviteInfo> mInviteList;

	public static TeamModel Instance
	{
		get
		{
			// The constructor is private, so this lazy getter is the only way to create the
			// instance.
			return mInstace ?? (mInstace = new TeamModel());
		}
	}

	public int Camp
	{
		get
		{
			return mCamp;
		}
	}

	public int TeamId
	{
		get
		{
			return mTeamId;
		}
	}

	public List<TeamPlayer> TeamMateList
	{
		get
		{
			return mTeamMateList;
		}
	}

	public List<InviteInfo> InviteList
	{
		get
		{
			return mInviteList;
		}
	}

	private TeamModel()
	{
		mTeamMateList = new List<TeamPlayer>();
		mInviteList = new List<InviteInfo>();
		m_playerInviteCd = new Dictionary<long, float>();
	}

	public bool IsInTeam()
	{
		return mTeamId != 0;
	}

	public bool IsLeader(long playerId)
	{
		// Returns false outside a team even when playerId equals the stored leader id.
		return IsInTeam() && mLeaderId == playerId;
	}

	public bool IsInTeam(FriendData friendData)
	{
		return false;
	}

	public void Invite(long playerId)
	{
		NetLayer.Send(new tos_player_invite
		{
			camp = mCamp,
			guest_id = playerId,
			game_rule = MatchType
		});
	}

	/// <summary>
	/// Only an accept (ret 1) is blocked locally while in a team, with a tip. Any other ret, such
	/// as the 2 used for declines, is still sent. The host id comes from the invitation's player.
	/// </summary>
	public void ReplyInvitation(toc_player_be_invited data, int ret, bool shield)
	{
		if (mTeamId != 0 && ret == 1)
		{
			TipsManager.Instance.showTips("当前已经有队伍");
		}
		else
		{
			NetLayer.Send(new tos_player_reply_invite
			{
				camp = data.camp,
				host_id = data.player.playerid,
				ret = ret,
				shield = shield
			});
		}
	}

	public void Join(int teamId, long playerId)
	{
		// Does nothing, and shows no tip, when already in a team.
		if (mTeamId == 0)
		{
			NetLayer.Send(new tos_player_apply_enter_team
			{
				team_id = teamId,
				playerid = playerId,
				game_rule = MatchType
			});
		}
	}

	public void ReplyApplication(toc_player_apply_enter_team data, int ret, bool shield)
	{
		// Only a team member can answer an application; the reply carries this client's camp and
		// team id.
		if (mTeamId == 0)
		{
			TipsManager.Instance.showTips("当前并没有队伍");
			return;
		}
		NetLayer.Send(new tos_player_reply_apply
		{
			camp = mCamp,
			playerid = data.player.playerid,
			team_id = mTeamId,
			ret = ret,
			shield = shield
		});
	}

	public void SelectLeader(long playerId)
	{
		// The leader check uses local state only: PlayerSystem.roleId compared with the last
		// leader id received.
		if (mTeamId != 0 && PlayerSystem.roleId == mLeaderId)
		{
			NetLayer.Send(new tos_player_transfer_leader
			{
				team_id = mTeamId,
				to_id = playerId
			});
		}
		else
		{
			TipsManager.Instance.showTips("您现在不是队长,没权限转让队长");
		}
	}

	public void RemoveTeamMate(long removePlayerId)
	{
		if (mTeamId != 0 && PlayerSystem.roleId == mLeaderId)
		{
			NetLayer.Send(new tos_player_remove_teammate
			{
				team_id = mTeamId,
				remove_id = removePlayerId
			});
		}
		else
		{
			TipsManager.Instance.showTips("您现在不是队长,没权限移除队友");
		}
	}

	public void LeaveTeam()
	{
		LeaveTeam(mTeamId);
	}

	public void LeaveTeam(long teamId)
	{
		if (mTeamId == 0)
		{
			TipsManager.Instance.showTips("还没有队伍");
		}
		else
		{
			NetLayer.Send(new tos_player_leave_team
			{
				team_id = mTeamId
			});
		}
	}

	public void SwitchCamp(int newCamp, bool force = false)
	{
		// When CanSwitchCamp refuses, nothing is sent and no tip is shown.
		if (CanSwitchCamp(newCamp))
		{
			NetLayer.Send(new tos_player_change_camp
			{
				new_camp = newCamp
			});
		}
	}

	/// <summary>
	/// Updates the local camp only; the change_camp handler calls it once the server confirms.
	/// </summary>
	public void SetCamp(int newCamp)
	{
		mCamp = newCamp;
		GameDispatcher.Dispatch("UI_CHANGE_CAMP");
	}

	/// <summary>
	/// Outside a team a switch is always allowed, and a member who is not the leader is never
	/// allowed. The leader may pick camp 1 only with at most 2 teammates: with 3 teammates, camp 1
	/// is refused (3 &lt;= 2 is false) but camp 2 is allowed.
	/// </summary>
	private bool CanSwitchCamp(int camp)
	{
		if (IsInTeam() && PlayerSystem.roleId == mLeaderId)
		{
			return camp != 1 || mTeamMateList.Count <= 2;
		}
		return !IsInTeam();
	}

	private static void HandleProto(toc_player_transfer_leader proto)
	{
		mInstace.mLeaderId = proto.to_id;
		GameDispatcher.Dispatch("UI_UPDATE_TEAM");
	}

	private static void HandleProto(toc_player_team_info proto)
	{
		// Replaces the teammate list, leader and camp as a whole, then raises both the team and
		// camp events.
		mInstace.mTeamMateList.Clear();
		for (int i = 0; i < proto.players.Length; i++)
		{
			mInstace.mTeamMateList.Add(proto.players[i]);
		}
		mInstace.mLeaderId = proto.leader_id;
		mInstace.mCamp = proto.camp;
		GameDispatcher.Dispatch("UI_UPDATE_TEAM");
		GameDispatcher.Dispatch("UI_CHANGE_CAMP");
	}

	private static void HandleProto(toc_player_start_match proto)
	{
		// Pending invitations are dropped without any reply, and an open invite panel is hidden.
		Instance.InviteList.Clear();
		if (UIManager.IsOpen<PanelTeamInvite>())
		{
			UIManager.GetPanel<PanelTeamInvite>().HidePanel();
		}
	}

	private static void HandleProto(toc_player_join_team proto)
	{
		// When the local player joins, the player is already in the list before the check at the
		// next loop. Pending "invite" entries from anyone who is not a teammate are declined with
		// ret 2, and then the list is cleared. The team's game rule becomes MatchType, and every
		// rule except "leisure" opens PanelMatchRoom. A join by another player only plays a sound.
		// Leader and team id are updated in both cases.
		mInstace.mTeamMateList.Add(proto.player);
		if (proto.player.playerid == PlayerSystem.roleId)
		{
			for (int i = 0; i < Instance.InviteList.Count; i++)
			{
				if (Instance.InviteList[i].IType == "invite" && GetTeamMateInfo(Instance.InviteList[i].playerId) == null)
				{
					Instance.ReplyInvitation(Instance.InviteList[i].protoParams as toc_player_be_invited, 2, false);
				}
			}
			Instance.InviteList.Clear();
			Instance.MatchType = proto.game_rule;
			if (proto.game_rule != "leisure")
			{
				UIManager.PopPanel<PanelMatchRoom>(new object[2] { proto.game_rule, proto.camp }, true, null, false, LayerType.POP, false, 0.5f);
			}
			if (UIManager.IsOpen<PanelTeamInvite>())
			{
				UIManager.GetPanel<PanelTeamInvite>().DefaultClose();
			}
		}
		else
		{
			AudioManager.PlayUISound("System/aud_invite");
		}
		mInstace.mLeaderId = proto.leader_id;
		mInstace.mTeamId = proto.team_id;
		GameDispatcher.Dispatch("UI_UPDATE_TEAM");
	}

	private static TeamPlayer GetTeamMateInfo(long playerId)
	{
		// Linear search by player id that returns null when no teammate matches.
		for (int i = 0; i < mInstace.mTeamMateList.Count; i++)
		{
			TeamPlayer teamPlayer = mInstace.mTeamMateList[i];
			if (teamPlayer.playerid == playerId)
			{
				return teamPlayer;
			}
		}
		return null;
	}

	private static void HandleProto(toc_player_be_invited proto)
	{
		// Any earlier invite from the same player is replaced. The new entry goes to the front
		// with a deadline 10 s after arrival, measured on Time.timeSinceLevelLoad.
		if (UIManager.IsOpen<PanelTeamInvite>())
		{
			RemoveSameInvite("invite", proto.player.playerid);
			mInstace.mInviteList.Insert(0, new InviteInfo
			{
				IType = "invite",
				protoParams = proto,
				playerId = proto.player.playerid,
				time = Time.timeSinceLevelLoad + 10f
			});
		}
		else
		{
			UIManager.PopPanel<PanelTeamInvite>(new object[3] { "invite", proto, Time.timeSinceLevelLoad + 10f }, false, null, false, LayerType.Tip, false, 0.5f);
		}
	}

	private static void HandleProto(toc_player_room_be_invited proto)
	{
		if (UIManager.IsOpen<PanelTeamInvite>())
		{
			RemoveSameInvite("room_invite", proto.player.playerid);
			mInstace.mInviteList.Insert(0, new InviteInfo
			{
				IType = "room_invite",
				protoParams = proto,
				playerId = proto.player.playerid,
				time = Time.timeSinceLevelLoad + 10f
			});
		}
		else
		{
			UIManager.PopPanel<PanelTeamInvite>(new object[3] { "room_invite", proto, Time.timeSinceLevelLoad + 10f }, false, null, false, LayerType.Tip, false, 0.5f);
		}
	}

	private static void HandleProto(toc_player_reply_invite proto)
	{
		// The refusal tip appears only for ret 2, but the result event is raised for every ret
		// together with the guest id.
		if (proto.ret == 2)
		{
			TipsManager.Instance.showTips(string.Format("{0}拒绝了你的组队邀请", proto.name));
		}
		GameDispatcher.Dispatch("UI_TEAM_INVITE_RESULT", proto.ret, proto.guest_id);
	}

	private static void HandleProto(toc_player_apply_enter_team proto)
	{
		if (UIManager.IsOpen<PanelTeamInvite>())
		{
			RemoveSameInvite("apply", proto.player.playerid);
			mInstace.mInviteList.Insert(0, new InviteInfo
			{
				IType = "apply",
				protoParams = proto,
				playerId = proto.player.playerid,
				time = Time.timeSinceLevelLoad + 10f
			});
		}
		else
		{
			UIManager.PopPanel<PanelTeamInvite>(new object[3] { "apply", proto, Time.timeSinceLevelLoad + 10f }, false, null, false, LayerType.Tip, false, 0.5f);
		}
	}

	private static void RemoveSameInvite(string type, long playerID)
	{
		for (int i = 0; i < mInstace.mInviteList.Count; i++)
		{
			// Matches both the entry type and the player id, so an invite and an application from
			// one player can both stay queued.
			if (mInstace.mInviteList[i].IType.Equals(type) && mInstace.mInviteList[i].playerId == playerID)
			{
				mInstace.mInviteList.Remove(mInstace.mInviteList[i]);
			}
		}
	}

	/// <summary>
	/// Expired entries are answered with a decline (2): "room_invite" through CustomRoomModel,
	/// anything else that is not "invite" as a join application.
	/// </summary>
	public static void CheckInviteOverTime()
	{
		for (int i = 0; i < mInstace.mInviteList.Count; i++)
		{
			// An entry expires once the clock reaches its deadline: an invite that arrived at 20.0
			// has time 30.0 and is answered from 30.0 on.
			if (!(Time.timeSinceLevelLoad < mInstace.mInviteList[i].time))
			{
				if (mInstace.mInviteList[i].IType == "invite")
				{
					Instance.ReplyInvitation(mInstace.mInviteList[i].protoParams as toc_player_be_invited, 2, false);
				}
				else if (mInstace.mInviteList[i].IType == "room_invite")
				{
					CustomRoomModel.Instance.ReplyInvitation(mInstace.mInviteList[i].playerId, 2, false);
				}
				else
				{
					// If the team has been left in the meantime, ReplyApplication shows a tip and
					// sends nothing, but the entry is still removed.
					Instance.ReplyApplication(mInstace.mInviteList[i].protoParams as toc_player_apply_enter_team, 2, false);
				}
				mInstace.mInviteList.Remove(mInstace.mInviteList[i]);
			}
		}
	}

	private static void HandleProto(toc_player_reply_apply proto)
	{
		// An accepted application (ret 1) takes the camp carried in the reply.
		if (proto.ret == 1)
		{
			Instance.mCamp = proto.camp;
			GameDispatcher.Dispatch("UI_CHANGE_CAMP");
		}
		else if (proto.ret == 2)
		{
			TipsManager.Instance.showTips(string.Format("{0}拒绝了你的入队申请", proto.name));
		}
		GameDispatcher.Dispatch("UI_TEAM_INVITE_RESULT", proto.ret, proto.playerid);
	}

	private static void HandleProto(toc_player_leave_team proto)
	{
		// Removes only the first teammate with the matching id. When that id is the local
		// player's, the team id and leader are reset and the list is emptied.
		for (int i = 0; i < mInstace.mTeamMateList.Count; i++)
		{
			TeamPlayer teamPlayer = mInstace.mTeamMateList[i];
			if (teamPlayer.playerid == proto.playerid)
			{
				mInstace.mTeamMateList.RemoveAt(i);
				break;
			}
		}
		if (proto.playerid == PlayerSystem.roleId)
		{
			mInstace.mTeamId = 0;
			mInstace.mLeaderId = 0L;
			mInstace.mTeamMateList.Clear();
		}
		GameDispatcher.Dispatch("UI_UPDATE_TEAM");
	}

	public static bool IsFull()
	{
		// Exact counts decide fullness: camp 2 is full at 4 teammates and camp 1 at 2, and no
		// other camp value is ever full.
		return mInstace.mTeamMateList != null && ((mInstace.mCamp == 2 && mInstace.mTeamMateList.Count == 4) || (mInstace.mCamp == 1 && mInstace.mTeamMateList.Count == 2));
	}

	private static void HandleProto(toc_player_change_camp proto)
	{
		// The camp changes only when the server reports success.
		if (proto.ret)
		{
			Instance.SetCamp(proto.new_camp);
		}
	}

	public void SetPlayerInviteCd(long playerId, float cd)
	{
		if (m_playerInviteCd.ContainsKey(playerId))
		{
			// Stores an absolute end time: a cd of 30 at timeSinceLevelLoad 12 stores 42.
			m_playerInviteCd[playerId] = Time.timeSinceLevelLoad + cd;
		}
		else
		{
			m_playerInviteCd.Add(playerId, Time.timeSinceLevelLoad + cd);
		}
	}
}
