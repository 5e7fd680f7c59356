// Chat系统消息
public class ChatMsgTips
{
    /// <summary>
    /// Plain data holder for one chat notice; it has only public fields and no behaviour.
    /// </summary>
    public CHAT_CHANNEL m_eChannel;
    public string m_strName;
    public string m_strChatMsg;
    public PlayerChatRecord m_rcd;
    public bool m_is_audio;             // 是否音频消息
    public string m_area;
    public int m_heroType;
}
