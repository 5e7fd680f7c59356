using System.Collections.Generic;
using System.Linq;
using Logic;

/// <summary>
/// 聊天数据：the chat model behind the chat strips and the chat window. It keeps the records of
/// each channel and of each private partner (newest at index 0), the partners with unread
/// messages, the non-friends talked with, offline messages until their conversation is opened,
/// and the tips the chat strips show. It sends tos_player_chat and handles the chat messages the
/// server pushes.
/// </summary>
public static class NetChatData
{
    // 每个列表保留的消息数，更早的丢弃.
    private const int MAX_CHAT_RECORDS = 100;
    // 聊天条保留的提示数，聊天条最多显示3行.
    private const int MAX_CHAT_TIPS = 3;
    // 语音消息在聊天条中的图标.
    private const string AUDIO_MOTION = "#98";

    // 频道消息.
    public static List<ChatRecord> m_lstLocalServerChatRcds = new List<ChatRecord>();
    public static List<ChatRecord> m_lstRoomChatRcds = new List<ChatRecord>();
    public static List<ChatRecord> m_lstTeamChatRcds = new List<ChatRecord>();
    public static List<ChatRecord> m_lstFightChatRcds = new List<ChatRecord>();

    // 私聊消息，按对方Id.
    public static Dictionary<long, List<ChatRecord>> m_dicPrivateChatRcds = new Dictionary<long, List<ChatRecord>>();

    // 有未读私聊消息的玩家.
    public static List<long> m_lstHasMsgPlayerId = new List<long>();

    // 最新的聊天提示.
    public static ChatMsgTips m_lastMsg;

    // 聊过天的玩家(访客)，最近的在前.
    private static List<PlayerChatRecord> m_lstGuest = new List<PlayerChatRecord>();

    // 离线私聊消息，按发送者，旧的在前；打开对话时才并入私聊消息.
    private static Dictionary<long, List<ChatRecord>> m_dicOfflineChatRcds = new Dictionary<long, List<ChatRecord>>();

    // 大厅聊天条(世界、私聊)和房间聊天条(房间、队伍、比赛)的提示，旧的在前.
    private static List<ChatMsgTips> m_lstChatMsgTips = new List<ChatMsgTips>();
    private static List<ChatMsgTips> m_lstChatMsgTipsRoom = new List<ChatMsgTips>();
    private static int m_iTipsRoomSlot = MAX_CHAT_TIPS;
    private static bool m_bTipsRoomWithTeam = true;

    /// <summary>
    /// 世界频道发言等级.
    /// </summary>
    public static int MinChatLvl
    {
        get { return ConfigMgr.GetTextCfg<ConfigMisc>()["world_chat_lvl"].ValueInt; }
    }

    /// <summary>
    /// Starts the chat data of a new login: drops what the last login kept and asks the server
    /// for its cached messages.
    /// </summary>
    public static void ReqChatData()
    {
        m_lstLocalServerChatRcds.Clear();
        m_lstRoomChatRcds.Clear();
        m_lstTeamChatRcds.Clear();
        m_lstFightChatRcds.Clear();
        m_dicPrivateChatRcds.Clear();
        m_lstHasMsgPlayerId.Clear();
        m_lstGuest.Clear();
        m_dicOfflineChatRcds.Clear();
        m_lstChatMsgTips.Clear();
        m_lstChatMsgTipsRoom.Clear();
        m_lastMsg = null;

        NetLayer.Send(new tos_player_view_chat_msg_cache());
    }

    /// <summary>
    /// 发送聊天消息. playerId is the partner of a private message, 0 otherwise; vcode and vtime
    /// describe an attached voice clip.
    /// </summary>
    public static void SndChatInfo(int channel, long playerId, string msg, string vcode, float vtime)
    {
        NetLayer.Send(new tos_player_chat
        {
            channel = channel,
            msg = msg,
            playerid = playerId,
            log_type = 1,       // 左侧的聊天框
            other_info = new ChatOtherInfo { vcode = vcode, vtime = vtime },
        });
    }

    /// <summary>
    /// 与某玩家的私聊消息，没有时建一个空的.
    /// </summary>
    public static List<ChatRecord> GetPersonChatRcds(long playerId)
    {
        List<ChatRecord> rcds;
        if (!m_dicPrivateChatRcds.TryGetValue(playerId, out rcds))
        {
            rcds = new List<ChatRecord>();
            m_dicPrivateChatRcds[playerId] = rcds;
        }
        return rcds;
    }

    /// <summary>
    /// 记录聊过天的玩家；已有的按新数据更新并移到最前.
    /// </summary>
    public static void AddGuest(PlayerChatRecord rcd)
    {
        PlayerChatRecord guest = FindGuest(rcd.m_iPlayerId);
        if (guest == null)
        {
            guest = new PlayerChatRecord();
        }
        else
        {
            m_lstGuest.Remove(guest);
        }
        guest.Clone(rcd);
        m_lstGuest.Insert(0, guest);
    }

    /// <summary>
    /// 与某玩家的消息已读. A guest's own unread flag is cleared as well.
    /// </summary>
    public static void DecNewMsgId(long playerId, bool isFriend)
    {
        if (!isFriend)
        {
            PlayerChatRecord guest = FindGuest(playerId);
            if (guest != null)
            {
                guest.m_bHasMsg = false;
                guest.m_bHasOfflineMsg = false;
            }
        }

        if (m_lstHasMsgPlayerId.Remove(playerId))
        {
            GameDispatcher.Dispatch("UI_NEW_MSG_PLAYER_NUM");
        }
    }

    /// <summary>
    /// 拉取离线消息: moves the offline messages from this player into the private chat list, behind
    /// the messages of this session, and tells the server they were read.
    /// </summary>
    public static void FlushOfflineMsg(long playerId)
    {
        List<ChatRecord> offline;
        if (!m_dicOfflineChatRcds.TryGetValue(playerId, out offline))
        {
            return;
        }
        m_dicOfflineChatRcds.Remove(playerId);

        List<ChatRecord> rcds = GetPersonChatRcds(playerId);
        for (int i = offline.Count - 1; i >= 0; --i)
        {
            rcds.Add(offline[i]);
        }

        PlayerChatRecord guest = FindGuest(playerId);
        if (guest != null)
        {
            guest.m_bHasOfflineMsg = false;
        }

        NetLayer.Send(new tos_player_comfirm_offline_msg { send_id = playerId });
    }

    /// <summary>
    /// 设置房间聊天条: the number of rows it keeps, and whether team messages join room and
    /// fight messages in it.
    /// </summary>
    public static void InitChatMsgTipsRoom(int slot, bool withTeam)
    {
        m_iTipsRoomSlot = slot;
        m_bTipsRoomWithTeam = withTeam;
        TrimTips(m_lstChatMsgTipsRoom, m_iTipsRoomSlot);
    }

    /// <summary>
    /// 聊天条的提示，旧的在前: the hall strip's for the world and private channels, the room
    /// strip's for the others.
    /// </summary>
    public static List<ChatMsgTips> GetChatMsgTips(CHAT_CHANNEL channel)
    {
        return IsHallChannel(channel) ? m_lstChatMsgTips : m_lstChatMsgTipsRoom;
    }

    public static void ClearRoomChat()
    {
        m_lstRoomChatRcds.Clear();
        ClearTips(CHAT_CHANNEL.CC_ROOM);
    }

    public static void ClearTeamChat()
    {
        m_lstTeamChatRcds.Clear();
        ClearTips(CHAT_CHANNEL.CC_TEAM);
    }

    public static void ClearFightChat()
    {
        m_lstFightChatRcds.Clear();
        ClearTips(CHAT_CHANNEL.CC_FIGHT);
    }

    /// <summary>
    /// 聊天文本中的链接: the key of a link is a panel key as UIManager.GotoPanel takes it.
    /// </summary>
    public static void HandleLinkAction(string link)
    {
        if (!UIManager.GotoPanel(link))
        {
            Logger.Warning("未处理的链接：" + link);
        }
    }

    #region 协议处理
    private static void HandleProto(toc_player_chat_msg proto)
    {
        AddRecord(CreateRecord(proto.channel, proto.from, proto.msg, proto.info, proto.other_info));
    }

    /// <summary>
    /// Offline private messages wait, oldest first, until their conversation is opened; messages
    /// of other channels are taken as they come.
    /// </summary>
    private static void HandleProto(toc_player_offline_chat_msg proto)
    {
        bool newMsg = false;
        foreach (toc_player_offline_chat_msg.OfflineMsg msg in proto.list.OrderBy(m => m.time))
        {
            ChatRecord rcd = CreateRecord(msg.channel, msg.from, msg.msg, msg.info, msg.other_info);
            if (rcd.m_eChannel != CHAT_CHANNEL.CC_FRIEND)
            {
                AddRecord(rcd);
                continue;
            }

            List<ChatRecord> offline;
            if (!m_dicOfflineChatRcds.TryGetValue(msg.from, out offline))
            {
                offline = new List<ChatRecord>();
                m_dicOfflineChatRcds[msg.from] = offline;
            }
            offline.Add(rcd);

            PlayerChatRecord sender = CreatePlayerRecord(rcd);
            sender.m_bOnline = false;
            sender.m_bHasOfflineMsg = true;
            newMsg |= MarkNewMsg(sender);
        }

        if (newMsg)
        {
            GameDispatcher.Dispatch("UI_NEW_MSG_PLAYER_NUM");
        }
    }
    #endregion

    private static ChatRecord CreateRecord(int channel, long from, string msg, ChatPlayerInfo info, ChatOtherInfo otherInfo)
    {
        ChatRecord rcd = new ChatRecord();
        rcd.m_eChannel = (CHAT_CHANNEL)channel;
        rcd.m_iPlayerId = from;
        rcd.m_strName = info.name;
        rcd.m_iHead = info.icon;
        rcd.m_level = info.level;
        rcd.m_rankScore = (int)info.rank;
        rcd.isTop100 = info.rank_king > 0;
        rcd.m_strChatInfo = msg;
        rcd.m_otherInfo = otherInfo;
        rcd.m_isMyself = from == PlayerSystem.roleId;
        return rcd;
    }

    private static PlayerChatRecord CreatePlayerRecord(ChatRecord rcd)
    {
        PlayerChatRecord player = new PlayerChatRecord();
        player.m_iPlayerId = rcd.m_iPlayerId;
        player.m_strName = rcd.m_strName;
        player.m_iLevel = rcd.m_level;
        player.m_iHead = rcd.m_iHead;
        player.m_bOnline = true;
        player.m_isFriend = FriendModel.IsFriend(rcd.m_iPlayerId);
        return player;
    }

    /// <summary>
    /// Files a received message under its channel, then tells the chat views and strips. Quick
    /// messages of a battle only go to the battle views.
    /// </summary>
    private static void AddRecord(ChatRecord rcd)
    {
        switch (rcd.m_eChannel)
        {
            case CHAT_CHANNEL.CC_FIGHT_KILLER:
            case CHAT_CHANNEL.CC_FIGHT_SURVIVOR:
                GameDispatcher.Dispatch<ChatRecord>("UI_NEW_CHAT_FIGHT_QUICK_MSG", rcd);
                return;
            case CHAT_CHANNEL.CC_LOCALSERVER:
                AddToList(m_lstLocalServerChatRcds, rcd);
                break;
            case CHAT_CHANNEL.CC_ROOM:
                AddToList(m_lstRoomChatRcds, rcd);
                break;
            case CHAT_CHANNEL.CC_TEAM:
                AddToList(m_lstTeamChatRcds, rcd);
                break;
            case CHAT_CHANNEL.CC_FIGHT:
                AddToList(m_lstFightChatRcds, rcd);
                break;
            case CHAT_CHANNEL.CC_FRIEND:
                // 自己发的私聊在发送时已加入列表.
                if (rcd.m_isMyself)
                {
                    return;
                }
                AddToList(GetPersonChatRcds(rcd.m_iPlayerId), rcd);
                PlayerChatRecord sender = CreatePlayerRecord(rcd);
                if (MarkNewMsg(sender))
                {
                    GameDispatcher.Dispatch("UI_NEW_MSG_PLAYER_NUM");
                }
                break;
            default:
                Logger.Warning("未知的聊天频道：" + rcd.m_eChannel);
                return;
        }

        GameDispatcher.Dispatch<ChatRecord>("UI_NEW_CHAT_MSG", rcd);
        AddChatMsgTips(rcd);
    }

    private static void AddToList(List<ChatRecord> rcds, ChatRecord rcd)
    {
        rcds.Insert(0, rcd);
        if (rcds.Count > MAX_CHAT_RECORDS)
        {
            rcds.RemoveRange(MAX_CHAT_RECORDS, rcds.Count - MAX_CHAT_RECORDS);
        }
    }

    /// <summary>
    /// Marks the sender of a private message as unread; a non-friend is kept as a guest. True when
    /// the sender was not marked yet.
    /// </summary>
    private static bool MarkNewMsg(PlayerChatRecord sender)
    {
        sender.m_bHasMsg = true;
        if (!sender.m_isFriend)
        {
            AddGuest(sender);
        }

        if (m_lstHasMsgPlayerId.Contains(sender.m_iPlayerId))
        {
            return false;
        }
        m_lstHasMsgPlayerId.Add(sender.m_iPlayerId);
        return true;
    }

    private static PlayerChatRecord FindGuest(long playerId)
    {
        return m_lstGuest.Find(guest => guest.m_iPlayerId == playerId);
    }

    private static void AddChatMsgTips(ChatRecord rcd)
    {
        ChatMsgTips tips = new ChatMsgTips();
        tips.m_eChannel = rcd.m_eChannel;
        tips.m_strName = rcd.m_strName;
        tips.m_is_audio = rcd.m_otherInfo != null && !string.IsNullOrEmpty(rcd.m_otherInfo.vcode);
        tips.m_strChatMsg = tips.m_is_audio ? AUDIO_MOTION + rcd.m_strChatInfo : rcd.m_strChatInfo;
        tips.m_rcd = CreatePlayerRecord(rcd);

        if (IsHallChannel(rcd.m_eChannel))
        {
            m_lstChatMsgTips.Add(tips);
            TrimTips(m_lstChatMsgTips, MAX_CHAT_TIPS);
        }
        else if (rcd.m_eChannel != CHAT_CHANNEL.CC_TEAM || m_bTipsRoomWithTeam)
        {
            m_lstChatMsgTipsRoom.Add(tips);
            TrimTips(m_lstChatMsgTipsRoom, m_iTipsRoomSlot);
        }

        m_lastMsg = tips;
        GameDispatcher.Dispatch<ChatMsgTips>("UI_GET_CHAT_MSG", tips);
    }

    private static bool IsHallChannel(CHAT_CHANNEL channel)
    {
        return channel == CHAT_CHANNEL.CC_LOCALSERVER || channel == CHAT_CHANNEL.CC_FRIEND;
    }

    private static void TrimTips(List<ChatMsgTips> tips, int max)
    {
        if (tips.Count > max)
        {
            tips.RemoveRange(0, tips.Count - max);
        }
    }

    private static void ClearTips(CHAT_CHANNEL channel)
    {
        m_lstChatMsgTipsRoom.RemoveAll(tips => tips.m_eChannel == channel);
        if (m_lastMsg != null && m_lastMsg.m_eChannel == channel)
        {
            m_lastMsg = null;
        }
    }
}
