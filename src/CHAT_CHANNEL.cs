/// <summary>
/// Chat channel, sent as tos_player_chat.channel and read back from toc_player_chat_msg.channel:
/// 1 is the world channel and 2 private chat, as the protocol notes them.
/// </summary>
public enum CHAT_CHANNEL
{
    CC_LOCALSERVER = 1,     // 世界
    CC_FRIEND = 2,          // 私聊
    CC_ROOM = 3,            // 房间
    CC_TEAM = 4,            // 队伍
    CC_FIGHT = 5,           // 比赛
    /// <summary>
    /// Battle quick messages; the text is a ConfigQuickInput id.
    /// </summary>
    CC_FIGHT_KILLER = 6,
    CC_FIGHT_SURVIVOR = 7,
}

/// <summary>
/// The tab shown in the chat window; SendChatMsg maps it to the channel a message goes to.
/// </summary>
public enum FRAME_TYPE
{
    SMALL_WORLD,
    SMALL_FRIEND,
    SMALL_ROOM,
    SMALL_TEAM,
    SMALL_FIGHT,
    FIGHT_KILLER,
    FIGHT_SURVIVOR,
}
