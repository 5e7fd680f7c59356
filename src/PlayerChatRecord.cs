/*
 * Holds one player's entry in the chat list. Reset blanks every field. Init fills the entry from
 * FriendData, marks it as a friend, and sets it online when the friend's handle is non-zero. Init
 * leaves m_iSex, m_iHead and vip_lvl unchanged. Clone copies every field except vip_lvl.
 */
using UnityEngine;

// 聊天列表的玩家数据记录
public class PlayerChatRecord {
	public long    m_iPlayerId;           // 玩家Id
	public string  m_strName;             // 玩家名称
	public bool    m_bOnline; 	            // 是否在线
	public int     m_iSex; 		        // 性别
	public bool    m_bHasMsg;   	        // 是否达到聊天申请条件 = dynamic
	public int     m_iLevel; 		        // 等级
	public int     m_iHead; 	            // 头像
	public bool    m_isFriend;	        // 是否为好友
	public bool    m_bHasOfflineMsg;	    // 是否有离线消息
	public string  m_area = "";            // IP地址对应省份，中文
	public int     vip_lvl = 0;            // vip等级
	public void Reset() {
		m_iPlayerId = 0;
		m_strName = "";
		m_bOnline = false;
		m_iSex = 0;
		
		m_bHasMsg = false;
        m_iLevel = 0;
        m_iHead = 0;
        m_isFriend = false;
        m_bHasOfflineMsg = false;
		m_area = "";
		vip_lvl = 0;
	}

	/// <summary>
    /// 从好友初始化id
    /// </summary>
    /// <param name="friend"></param>
    public void Init(FriendData friend)
    {
        m_iPlayerId = friend.playerId;
        m_strName = friend.name;
        m_bOnline = friend.handle != 0;
        m_bHasMsg = false;
        m_iLevel = friend.level;
        m_isFriend = true;
        m_bHasOfflineMsg = false;
		m_area = "";
    }

    public void Clone(PlayerChatRecord rcd)
    {
        m_iPlayerId = rcd.m_iPlayerId;
        m_strName = rcd.m_strName;
        m_bOnline = rcd.m_bOnline;
        m_iSex = rcd.m_iSex;

        m_bHasMsg = rcd.m_bHasMsg;
        m_iLevel = rcd.m_iLevel;
        m_iHead = rcd.m_iHead;
        m_isFriend = rcd.m_isFriend;
        m_bHasOfflineMsg = rcd.m_bHasOfflineMsg;
		m_area = rcd.m_area;
    }
}
