/// <summary>
/// One chat message as the chat views show it; the channel lists keep the newest at index 0.
/// </summary>
public class ChatRecord
{
    public CHAT_CHANNEL m_eChannel;
    /// <summary>
    /// The sender.
    /// </summary>
    public long m_iPlayerId;
    public string m_strName;
    public int m_iHead;
    public int m_level;
    /// <summary>
    /// The sender's rank score, and whether the sender holds a top rank.
    /// </summary>
    public int m_rankScore;
    public bool isTop100;
    public string m_strChatInfo;
    /// <summary>
    /// Voice attachment: vcode is empty for a text message.
    /// </summary>
    public ChatOtherInfo m_otherInfo;
    public bool m_isMyself;
}
