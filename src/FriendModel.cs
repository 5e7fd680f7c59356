/*
 * Keeps client-side copies of three player lists (people followed, fans and recommendations) plus
 * daily gift counters, all in static fields, and keeps them in step with the server. The Request
 * methods send list requests, and a per-message timestamp table limits how often unforced requests
 * go out. The HandleProto overloads each take one message type. They merge pages or single-player
 * changes into the lists, re-sort them with DivideList, and dispatch named UI update events. The
 * query helpers read the same lists, so their answers only reflect whatever replies have been
 * applied so far.
 */
using System.Collections.Generic;
using UnityEngine;


public class FriendModel
{
    public static List<FriendData> mFollowList = new List<FriendData>();
    public static List<FriendData> mFansList = new List<FriendData>();
    public static List<FriendData> mRcmndList = new List<FriendData>();
    /// <summary>
    /// Time.time of the last send for each request key; forced sends also stamp it, so they restart
    /// the cooldown.
    /// </summary>
    static Dictionary<string, float> m_lastTosTimeDic = new Dictionary<string, float>();
    static float m_CDPeriod = 10;

    /// <summary>
    /// These page sizes and the gift limits below are read from config during static
    /// initialization, so the config must already be loaded when the class is first touched.
    /// </summary>
    static int FollowPageSize = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["follow_page_size"].ValueInt;
    static int FansPageSize = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["fans_page_size"].ValueInt;
    static int RcmndPageSize = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["recommend_page_size"].ValueInt;

    public static int SedDailyGift = 0;
    public static int RecDailyGift = 0;
    public static int SedDailyGiftLimit = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["friend_daily_can_send"].ValueInt;
    public static int RecDailyGiftLimit = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["friend_daily_can_receive"].ValueInt;

    /// <summary>
    /// Forces all three list refreshes, bypassing the cooldown, then asks for the gift counters.
    /// </summary>
    public static void RequestFriendData()
    {
        RequestFollowList(true);
        RequestFansList(true);
        RequestRcmndList(true);

        RequestDailyGiftInfo();
    }

    #region 相关请求
    /// <summary>
    /// 请求关注列表
    /// </summary>
    public static bool RequestFollowList(bool force=false)
    {        
        tos_friend_follow_list proto = new tos_friend_follow_list();
        proto.page = 1;
        string key = "tos_friend_follow_list";
        // With the default cooldown of 10, a request sent at 3.0 and retried at 12.5 gives 9.5 <
        // 10, so it is skipped and false is returned.
        if (force || IsNeedRequestTos(key, m_CDPeriod))
        {
            m_lastTosTimeDic[key] = Time.time;
            NetLayer.Send(proto);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 请求粉丝列表
    /// </summary>
    public static bool RequestFansList(bool force = false)
    {
        tos_friend_fans_list proto = new tos_friend_fans_list();
        proto.page = 1;
        string key = "tos_friend_fans_list";
        if (force || IsNeedRequestTos(key, m_CDPeriod))
        {
            m_lastTosTimeDic[key] = Time.time;
            NetLayer.Send(proto);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 请求推荐列表
    /// </summary>
    public static bool RequestRcmndList(bool force = false)
    {
        string key = "tos_friend_recommend_list";
        tos_friend_recommend_list proto = new tos_friend_recommend_list();
        // Every refresh starts at page 1; the handler then asks for the following pages itself
        // until the list is complete.
        proto.page = 1;
        if (force || IsNeedRequestTos(key, m_CDPeriod))
        {
            m_lastTosTimeDic[key] = Time.time;
            NetLayer.Send(proto);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 关注某玩家
    /// </summary>
    public static void FollowPlayer(long _playerId)
    {
        // Following yourself is refused locally with a tip and nothing is sent.
        if (_playerId != PlayerSystem.roleId)
        {
            tos_friend_follow_player proto = new tos_friend_follow_player();
            proto.playerId = _playerId;
            NetLayer.Send(proto);
        }
        else
        {
            TipsManager.Instance.showTips("不能关注自己");
        }
    }

    /// <summary>
    /// 取关某玩家
    /// </summary>
    public static void UnFollowPlayer(long _playerId)
    {
        tos_friend_unfollow_player proto = new tos_friend_unfollow_player();
        proto.playerId = _playerId;
        NetLayer.Send(proto);
    }

    /// <summary>
    /// 查询玩家信息
    /// </summary>
    public static void ViewPlayerInfo(long _playerId)
    {
        UIManager.PopPanel<PanelPlayerInfo>(new object[] { _playerId }, true);
    }

    public static void TryViewPlayer(long _playerId)
    {
        tos_player_view_player proto = new tos_player_view_player();
        proto.playerid = _playerId;
        NetLayer.Send(proto);
    }

    /// <summary>
    /// The check uses only the locally cached counter. The info request goes out whether or not the
    /// gift was sent, so the counters are refreshed from the server afterwards.
    /// </summary>
    public static void SendDailyGift(long _playerId)
    {
        if (CanSendDailyGift())
        {
            tos_friend_send_daily_gift proto = new tos_friend_send_daily_gift();
            proto.playerId = _playerId;
            NetLayer.Send(proto);
        }
        else
        {
            TipsManager.Instance.showTips("金币赠送数量超过限制");
        }
        RequestDailyGiftInfo();
    }

    public static void RequestDailyGiftInfo()
    {
        tos_friend_daily_gift_info proto = new tos_friend_daily_gift_info();
        NetLayer.Send(proto);
    }
    #endregion 

    /// <summary>
    /// 获取关注列表中的好友
    /// </summary>
    public static List<FriendData> GetFriendList()
    {
        // Keeps only entries flagged isFriend, in the order DivideList left them.
        List<FriendData> friendList = new List<FriendData>();
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].isFriend)
            {
                friendList.Add(mFollowList[i]);
            }
        }
        return friendList;
    }

    #region tos处理
    private static void HandleProto(toc_friend_follow_list proto)
    {
        // Page 1 clears the list, so a fresh request replaces old data; later pages append.
        if ( proto.page == 1 )
        {
            mFollowList.Clear();
        }
        mFollowList.AddRange(proto.follow_list);
        // With page size 20 and total 45, pages 1 and 2 give 20 and 40 (both below 45), so pages 2
        // and 3 are requested; page 3 gives 60 >= 45, so the list is sorted and the UI is notified
        // once.
        if ( FollowPageSize * proto.page >= proto.total_number )
        {
            DivideList(mFollowList);
            GameDispatcher.Dispatch("ui_friend_follow_update");
        }
        else
        {
            tos_friend_follow_list request = new tos_friend_follow_list();
            request.page = proto.page + 1;
            NetLayer.Send(request);
        }
    }

    private static void HandleProto(toc_friend_fans_list proto)
    {
        if (proto.page == 1)
        {
            mFansList.Clear();
        }
        mFansList.AddRange(proto.fans_list);
        if (FansPageSize * proto.page >= proto.total_number)
        {
            DivideList(mFansList);
            GameDispatcher.Dispatch("ui_friend_fans_update");
        }
        else
        {
            tos_friend_fans_list request = new tos_friend_fans_list();
            request.page = proto.page + 1;
            NetLayer.Send(request);
        }
    }

    private static void HandleProto(toc_friend_recommend_list proto)
    {
        if (proto.page == 1)
        {
            mRcmndList.Clear();
        }
        mRcmndList.AddRange(proto.recommend_list);
        if (RcmndPageSize * proto.page >= proto.total_number)
        {
            DivideList(mRcmndList);
            GameDispatcher.Dispatch("ui_friend_rcmnd_update");
        }
        else
        {
            tos_friend_recommend_list request = new tos_friend_recommend_list();
            request.page = proto.page + 1;
            NetLayer.Send(request);
        }
    }

    private static void HandleProto(toc_friend_follow_player proto)
    {
        // The newly followed player leaves the recommendations.
        for (int i = 0; i < mRcmndList.Count; i++)
        {
            if (mRcmndList[i].playerId == proto.friend_data.playerId)
            {                
                mRcmndList.RemoveAt(i);
                GameDispatcher.Dispatch("ui_friend_rcmnd_update");
                break;
            }
        }
        // Returns early if the player is already followed; in that case the fans list is also left
        // untouched.
        for ( int i = 0;i<mFollowList.Count;i++)
        {
            if (mFollowList[i].playerId == proto.friend_data.playerId)
            {
                return;
            }
        }
        mFollowList.Add(proto.friend_data);
        DivideList(mFollowList);
        GameDispatcher.Dispatch("ui_friend_follow_update");

        // If the player is also a fan, their fan entry is replaced with the new data, which can
        // change its isFriend flag and so its sort position.
        for (int i = 0; i < mFansList.Count; i++)
        {
            if (mFansList[i].playerId == proto.friend_data.playerId)
            {
                mFansList[i] = proto.friend_data;
                DivideList(mFansList);
                GameDispatcher.Dispatch("ui_friend_fans_update");
                return;
            }
        }
    }

    private static void HandleProto(toc_friend_unfollow_player proto)
    {
        // Removing an entry keeps the remaining order, so no re-sort is needed here.
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].playerId == proto.playerId)
            {
                mFollowList.RemoveAt(i);
                GameDispatcher.Dispatch("ui_friend_follow_update");
                break;
            }
        }
        for (int i = 0; i < mFansList.Count; i++)
        {
            if (mFansList[i].playerId == proto.playerId)
            {
                // Only the flag on the fan entry changes, and the entry stays in the fans list;
                // re-sorting moves it according to the new flag.
                mFansList[i].isFriend = false;
                DivideList(mFansList);
                GameDispatcher.Dispatch("ui_friend_fans_update");
                return;
            }
        }   
    }

    private static void HandleProto(toc_friend_update_data proto)
    {
        // The same record replaces the entry in whichever lists contain the player, and each
        // changed list is re-sorted.
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].playerId == proto.data.playerId)
            {
                mFollowList[i] = proto.data;                
                DivideList(mFollowList);
                GameDispatcher.Dispatch("ui_friend_follow_update");
                break;
            }
        }
        for (int i = 0; i < mFansList.Count; i++)
        {
            if (mFansList[i].playerId == proto.data.playerId)
            {
                mFansList[i] = proto.data;
                DivideList(mFansList);
                GameDispatcher.Dispatch("ui_friend_fans_update");
                return;
            }
        }
    }

    private static void HandleProto(toc_player_view_player proto)
    {
        // The player info panel is only popped if it is not already open.
        if (!UIManager.IsOpen<PanelPlayerInfo>())
        {
            ViewPlayerInfo(proto.playerid);
        }
    }

    private static void HandleProto(toc_friend_send_daily_gift proto)
    {
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].playerId == proto.friend_data.playerId)
            {
                // The entry is replaced without re-sorting, so its position stays the same.
                mFollowList[i] = proto.friend_data;
                TipsManager.Instance.showTips("成功向好友赠送金币");
                GameDispatcher.Dispatch("ui_friend_follow_update");
                return;
            }
        }
    }

    private static void HandleProto(toc_friend_daily_gift_info proto)
    {
        SedDailyGift = proto.daily_send;
        RecDailyGift = proto.daily_receive;
    }
    #endregion

    #region 内部逻辑    
    /// <summary>
    /// 判断是否需要进行tos请求
    /// </summary>
    static bool IsNeedRequestTos(string key, float cd = 0)
    {
        // A key that has never been sent always passes; otherwise the elapsed time must reach cd.
        // With cd 0, any later call passes.
        return (!m_lastTosTimeDic.ContainsKey(key)) || (Time.time - m_lastTosTimeDic[key]) >= cd;
    }

    /// <summary>
    /// 将列表中正在对战，在线，离线进行分类且进行分类
    /// </summary>
    static void DivideList(List<FriendData> list)
    {
        // Three stable buckets keep each group's original relative order: entries with a nonzero
        // handle first, then remaining entries with isFriend set, then the rest. The list is
        // refilled in place, so callers holding the same list see the result.
        List<FriendData> inFightList = new List<FriendData>();
        List<FriendData> onLineList = new List<FriendData>();
        List<FriendData> offLineList = new List<FriendData>();
        for ( int i= 0;i<list.Count;i++ )
        {
            if (list[i].handle != 0)
            {
                inFightList.Add(list[i]);
            }
            else if (list[i].isFriend)
            {
                onLineList.Add(list[i]);
            }
            else
            {
                offLineList.Add(list[i]);
            }
        }

        list.Clear();
        list.AddRange(inFightList);
        list.AddRange(onLineList);
        list.AddRange(offLineList);
    }
    #endregion

    public static FRIEND_STATE GetState(FriendData data)
    {
        FRIEND_STATE state = FRIEND_STATE.OFFLINE;
        // A zero handle is treated as offline before fight is checked; a nonzero handle gives
        // INFIGHT if fight is set, ONLINE otherwise.
        if (data.handle == 0)
        {
            state = FRIEND_STATE.OFFLINE;
        }
        else if (data.fight)
        {
            state = FRIEND_STATE.INFIGHT;
        }
        else
        {
            state = FRIEND_STATE.ONLINE;
        }        
        return state;
    }

    public static bool IsFollow(long _playerId)
    {
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].playerId == _playerId)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsFan(long _playerId)
    {
        for (int i = 0; i < mFansList.Count; i++)
        {
            if (mFansList[i].playerId == _playerId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The lists are searched in the order follow, fans, recommend, and the first match wins; null
    /// means the player is in none of them.
    /// </summary>
    public static FriendData GetFriendData(long _playerID)
    {
        for (int i = 0; i < mFollowList.Count; i++)
        {
            if (mFollowList[i].playerId == _playerID)
            {
                return mFollowList[i];
            }
        }

        for (int i = 0; i < mFansList.Count; i++)
        {
            if (mFansList[i].playerId == _playerID)
            {
                return mFansList[i];
            }
        }

        for (int i = 0; i < mRcmndList.Count; i++)
        {
            if (mRcmndList[i].playerId == _playerID)
            {
                return mRcmndList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True only if the player appears in both the follow list and the fans list.
    /// </summary>
    public static bool IsFriend(long _playerId)
    {
        return (IsFollow(_playerId) && IsFan(_playerId));
    }

    public static bool CanSendDailyGift()
    {
        // Strict comparison: with a limit of 5 and 5 already sent, no more can be sent.
        if (SedDailyGift < SedDailyGiftLimit)
        {
            return true;
        }
        return false;
    }

    public static bool CanReceiveDailyGift()
    {
        if (RecDailyGift < RecDailyGiftLimit)
        {
            return true;
        }
        return false;
    }
}
