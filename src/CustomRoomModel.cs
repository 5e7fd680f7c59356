/*
 * Keeps the client-side state of one custom game room: its id, map index, rule, leader and list of
 * room mates. Server messages arrive through the static HandleProto overloads. These write into
 * the single shared instance and then dispatch "UI_UPDATE_ROOM" so panels redraw. The public
 * methods either read that state or send requests through NetLayer. Requests never change local
 * state themselves; the list and leader change only when the matching server message comes in.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CustomRoomModel
{
    public int mapIndex;
    public int roomId;
    /// <summary>
    /// Room mates in arrival order. A join appends, a leave removes the first entry with a matching
    /// id, and a room info message replaces the whole list.
    /// </summary>
    List<RoomPlayer> m_roomMateList;
    public List<RoomPlayer> RoomMateList { get { return m_roomMateList; } }

    /// <summary>
    /// Id of the current leader, compared by IsRoomLeader. It stays 0 until a join, room info or
    /// leader transfer message sets it.
    /// </summary>
    public long LeaderId = 0;

    static CustomRoomModel mInstace;
    public static CustomRoomModel Instance
    {
        get
        {
            // Created on first read and shared afterwards. The HandleProto handlers read the
            // backing field directly, so Instance must have been read before any of them runs.
            return mInstace ?? (mInstace = new CustomRoomModel());
        }
    }
    /// <summary>
    /// Rule key used to look up names in ConfigCustomRoom; join and room info messages overwrite
    /// it.
    /// </summary>
    public string gameRule = "Classic_1";

    CustomRoomModel()
    {
        m_roomMateList = new List<RoomPlayer>();
    }

    static void HandleProto(toc_player_create_room data)
    {
        mInstace.roomId = data.room_id;
    }
    static void HandleProto(toc_player_transfer_room_leader data)
    {
        mInstace.LeaderId = data.to_id;
        GameDispatcher.Dispatch("UI_UPDATE_ROOM");
    }
    static void HandleProto(toc_player_leave_room data)
    {
        // When the local player is the one leaving, the whole list is dropped instead of only that
        // entry.
        if (data.playerid == PlayerSystem.roleId)
            mInstace.m_roomMateList.Clear();
        else
        {
            for (int i = 0; i < mInstace.m_roomMateList.Count; i++)
            {
                if (mInstace.m_roomMateList[i].playerid == data.playerid)
                {
                    mInstace.m_roomMateList.RemoveAt(i);
                    break;
                }
            }
        }
        GameDispatcher.Dispatch("UI_UPDATE_ROOM");
    }

    static void HandleProto(toc_player_room_join_player proto)
    {
        // The joiner is appended even when it is the local player. Only then do the rule and map
        // come from the message and the room panel open; other joins just play the invite sound.
        mInstace.m_roomMateList.Add(proto.player);
        if (proto.player.playerid == PlayerSystem.roleId)
        {
            Instance.gameRule = proto.gamerule;
            // map_id arrives as a string, so "2" becomes map index 2; a non-numeric value makes
            // int.Parse throw.
            Instance.mapIndex = int.Parse(proto.map_id);
            UIManager.ShowPanel<PanelCustomRoom>();
        }
        else
        {
            AudioManager.PlayUISound("System/aud_invite");
        }
        mInstace.LeaderId = proto.leader_id;
        mInstace.roomId = proto.room_id;
        GameDispatcher.Dispatch("UI_UPDATE_ROOM");
    }

    static void HandleProto(toc_player_room_info proto)
    {
        mInstace.m_roomMateList.Clear();
        for (int i = 0; i < proto.players.Length; i++)
        {
            mInstace.m_roomMateList.Add(proto.players[i]);
        }
        mInstace.LeaderId = proto.leader_id;
        Instance.gameRule = proto.gamerule;
        Instance.mapIndex = int.Parse(proto.map_id);
        GameDispatcher.Dispatch("UI_UPDATE_ROOM");
        // Dispatched after the list is rebuilt, so camp views read the new players.
        GameDispatcher.Dispatch("UI_CHANGE_ROOM_CAMP");
    }

    static void HandleProto(toc_player_room_change_camp proto)
    {
        // Updates every entry with the id, not only the first, and leaves the list order
        // unchanged.
        for (int i = 0; i < mInstace.m_roomMateList.Count; i++)
        {
            if (mInstace.m_roomMateList[i].playerid == proto.playerid)
            {
                mInstace.m_roomMateList[i].camp = proto.camp;
                mInstace.m_roomMateList[i].pos = proto.pos;
            }
        }
        GameDispatcher.Dispatch("UI_UPDATE_ROOM");
    }


    public string GetModeName(string rule)
    {
        ConfigCustomRoomLine line = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(rule);
        return line.Name;
    }
    public string GetMapName(int map)
    {
        // Takes the row of the current gameRule. map indexes that row's MapName, so map 1 gives
        // MapName[1].
        ConfigCustomRoomLine line = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(gameRule);
        return line.MapName[map];
    }
    public void CreatRoom()
    {
        // Always asks for the "Classic_1" rule on map "0"; roomId is filled in later by the create
        // reply.
        NetLayer.Send(new tos_player_create_room()
        {
            gamerule = "Classic_1",
            map_id = "0"
        });
    }
    public void InviteRoomMate(long playerid)
    {
        NetLayer.Send(new tos_player_room_invite()
        {
            room_id = roomId,
            guest_id = playerid,
        });
    }
    public void RemoveRoomMate(long playerId)
    {
        // The request carries the player's camp, so only players already in the local list can be
        // removed; an unknown id sends nothing.
        RoomPlayer player = GetPlayer(playerId);
        if (player != null)
        {
            NetLayer.Send(new tos_player_remove_room_player()
            {
                room_id = roomId,
                camp = player.camp,
                playerid = playerId,
            });
        }
    }
    public void SetRoomLeader(long playerid)
    {
        NetLayer.Send(new tos_player_room_invite()
        {
            room_id = roomId,
            guest_id = playerid,
        });
    }
    public void ReplyInvitation(long playerid, int ret, bool shield)
    {
        NetLayer.Send(new tos_player_room_reply_invite()
        {
            host_id = playerid,
            ret = ret,
            shield = shield
        });
    }
    public bool IsRoomLeader(long playerid)
    {
        return LeaderId == playerid;
    }
    public List<RoomPlayer> GetViewer()
    {
        List<RoomPlayer> viewer = new List<RoomPlayer>();
        for (int i = 0; i < mInstace.m_roomMateList.Count; i++)
        {
            // Copies the players whose camp equals 3 into a new list; the stored list is left as
            // it is.
            if (mInstace.m_roomMateList[i].camp == 3)
            {
                viewer.Add(mInstace.m_roomMateList[i]);
            }
        }
        return viewer;
    }
    public RoomPlayer GetPlayer(long playerid)
    {
        // Linear search that returns the first match, or null when the id is absent.
        for (int i = 0; i < mInstace.m_roomMateList.Count; i++)
        {
            if (mInstace.m_roomMateList[i].playerid == playerid)
                return mInstace.m_roomMateList[i];
        }
        return null;
    }
}

public class RoomModelData
{
    public RoomModelType type;
    public string name;
    public string model;
}
