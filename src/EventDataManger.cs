/*
 * Tracks the player's event records from the server, decides which events and event themes are
 * shown today, and keeps the event red-dot bubbles in step with them. Init must run first, because
 * it fills the per-theme-type config lists that OnShowEventTheme filters. HandleProto stores each
 * incoming record in a shared dictionary and sets a per-event bubble, then calls RefreshBubble.
 * RefreshBubble reads those records through GetEventState, groups the theme ids that have rewards
 * waiting by theme type, and sets the per-type and overall "Event" bubbles. The other public
 * helpers answer visibility, state and navigation questions for the event UI from the same records
 * and config tables.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;





public class EventDataManger
{
    /// <summary>
    /// Latest server record per event id; HandleProto overwrites existing entries, and
    /// GetEventData, GetEventState and isOpenLimit read it.
    /// </summary>
    static Dictionary<int, p_player_event> m_EventDic = new Dictionary<int, p_player_event>();
    /// <summary>
    /// Holds, per event id whose config target is online_time and whose state is Doing, the event's
    /// progress multiplied by 60; the entry is removed once the state leaves Doing.
    /// </summary>
    static Dictionary<int, int> m_OnlineDic = new Dictionary<int, int>();

    /// <summary>
    /// Theme config lines per theme type, replaced by Init; until Init runs they are empty, so
    /// OnShowEventTheme returns nothing.
    /// </summary>
    static List<ConfigEventThemeLine> lstTimeLimit = new List<ConfigEventThemeLine>();
    static List<ConfigEventThemeLine> lstDailyWeal = new List<ConfigEventThemeLine>();
    static List<ConfigEventThemeLine> lstRecharge = new List<ConfigEventThemeLine>();
    static List<ConfigEventThemeLine> lstAnnounce = new List<ConfigEventThemeLine>();
    static List<ConfigEventThemeLine> lstNewPlayer = new List<ConfigEventThemeLine>();
    static List<ConfigEventThemeLine> lstOldPlayer = new List<ConfigEventThemeLine>();
    const string TARGET_ONLINE_TIME = "online_time";
    /// <summary>
    /// Values stored in PlayerPrefs under the role id followed by the theme id; a ShowBubble theme
    /// whose stored value is still DefaultVal gets a bubble.
    /// </summary>
    public const string DefaultVal = "false";
    public const string ClickedVal = "true";

    public const string GoTo = "GoTo";
    public const string GoBuy = "GoBuy";
    public const string GoCharge = "GoCharge";

    public const string TimeLimit = "TimeLimit";
    public const string DailyWeal = "DailyWeal";
    public const string Recharge = "Recharge";
    public const string Announce = "Announce";
    public const string NewPlayer = "NewPlayer";
    public const string OldPlayer = "OldPlayer";

    /// <summary>
    /// Theme ids that also take a bubble from the BubbleManager keys "NewbieSignIn" and
    /// "DailySignIn".
    /// </summary>
    const int NewbieSignIn = 103;
    const int DailySignIn = 104;

    /// <summary>
    /// Theme ids with a bubble, one list per theme type; RefreshBubble clears and rebuilds them on
    /// each call, and SetThemeTypeBubble appends to them.
    /// </summary>
    static List<int> TimeLimitBubble    = new List<int>();
    static List<int> DailyWealBubble    = new List<int>();
    static List<int> RechargeBubble     = new List<int>();
    static List<int> AnnounceBubble     = new List<int>();
    static List<int> NewPlayerBubble    = new List<int>();
    static List<int> OldPlayerBubble    = new List<int>();

    /// <summary>
    /// 初始化
    /// </summary>
    public static void Init()
    {
        // Splits the theme config by ThemeType once so that later filtering only walks the lines
        // of one type.
        ConfigEventTheme config = Logic.ConfigMgr.GetTextCfg<ConfigEventTheme>();

        lstTimeLimit = config.GetLineByThemeType(TimeLimit);
        lstDailyWeal = config.GetLineByThemeType(DailyWeal);
        lstRecharge = config.GetLineByThemeType(Recharge);
        lstAnnounce = config.GetLineByThemeType(Announce);
        lstNewPlayer = config.GetLineByThemeType(NewPlayer);
        lstOldPlayer = config.GetLineByThemeType(OldPlayer);
    }

    /// <summary>
    /// Upserts each event record, updates the online-time table, sets that event's bubble, then
    /// rebuilds the theme bubbles and raises UI_EVENT_DATA_UPDATE.
    /// </summary>
    static void HandleProto(toc_player_event_list proto)
    {
        p_player_event playerEvent;
        ConfigEventListLine eventListLine;
        EnumEventState eventState;
        bool dispatchNotify = false;

        for (int i = 0; i < proto.list.Length; i++)
        {
            playerEvent = proto.list[i];

            // The record is stored before the config lookup, so an event id missing from
            // ConfigEventList is still kept in m_EventDic.
            if (m_EventDic.ContainsKey(playerEvent.id))
            {
                m_EventDic[playerEvent.id] = playerEvent;
            }
            else
            {
                m_EventDic.Add(playerEvent.id, playerEvent);
            }

            if (!Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(playerEvent.id, out eventListLine))
            {
                Logger.Error("[ConfigEventList] 活动Id: {0}不存在", playerEvent.id);
                continue;
            }

            // State is read after the upsert, so it reflects the record that has just arrived.
            eventState = GetEventState(eventListLine);
            
            #region//在线时间
            if (eventListLine != null && eventListLine.Target == TARGET_ONLINE_TIME)
            {
                if (eventState == EnumEventState.Doing)
                {
                    if (m_OnlineDic.ContainsKey(playerEvent.id))
                    {
                        // For example, a progress of 5 is stored as 300.
                        m_OnlineDic[playerEvent.id] = playerEvent.progress * 60;
                    }
                    else
                    {
                        m_OnlineDic.Add(playerEvent.id, playerEvent.progress * 60);
                    }
                }
                else
                {
                    if (m_OnlineDic.ContainsKey(playerEvent.id))
                    {
                        m_OnlineDic.Remove(playerEvent.id);
                    }
                }
            }
            #endregion

            // Only the last entry passes true, so the notify flag is sent at most once per message
            // rather than once per event.
            if (i == proto.list.Length - 1)
            {
                dispatchNotify = true;
            }

            // An event shows its own bubble only in the Did state, and even then only if
            // isNeedBubble allows it; every other state clears it.
            if (eventState == EnumEventState.Did)
            {
                Logger.Log("活动Id: {0}已完成未领取, 是否派发通知: {1}", playerEvent.id, dispatchNotify);
                BubbleManager.SetBubble(playerEvent.id.ToString(),
                    isNeedBubble(playerEvent.id), dispatchNotify);
            }
            else
            {
                Logger.Log("活动Id: {0}不可领取, 是否派发通知: {1}", playerEvent.id, dispatchNotify);
                BubbleManager.SetBubble(playerEvent.id.ToString(),
                        false, dispatchNotify);
            }
        }

        // Runs after the loop so that the grouping sees every record from this message.
        RefreshBubble();

        GameDispatcher.Dispatch(GameEvent.UI_EVENT_DATA_UPDATE);
    }

    static void HandleProto(toc_player_take_event_reward proto)
    {
        // A taken reward changes no local state here; the UI only gets the update event and reads
        // the records again.
        GameDispatcher.Dispatch(GameEvent.UI_EVENT_DATA_UPDATE);
    }

    /// <summary>
    /// Returns true only when the event and its theme both exist in config, the theme's PageType is
    /// not "Exchange", and the theme's EventList contains this event id; every other case returns
    /// false.
    /// </summary>
    static bool isNeedBubble(int eventId)
    {
        ConfigEventListLine eventListLine;
        if (Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(eventId, out eventListLine))
        {
            ConfigEventThemeLine themeLine;
            if (Logic.ConfigMgr.GetTextCfg<ConfigEventTheme>().TryGet(eventListLine.ThemeId, out themeLine))
            {
                if (themeLine.PageType == "Exchange")
                {
                    return false;
                }
                else
                {
                    if (Array.IndexOf(themeLine.EventList, eventId) == -1)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// 当前活动主题下是否需要红点
    /// </summary>
    /// <param name="themeId"></param>
    /// <returns></returns>
    public static bool isEventThemeHasBubble(int themeId)
    {
        // The theme gets a bubble if any of three sources applies: a listed event has a bubble, a
        // ShowBubble theme has no clicked value stored, or the sign-in bubble matches this theme
        // id.
        bool ret = false;

        ConfigEventThemeLine evThemeLine;

        if (Logic.ConfigMgr.GetTextCfg<ConfigEventTheme>().TryGet(themeId, out evThemeLine))
        {
            if (evThemeLine.EventList != null)
            {
                for (int i = 0; i < evThemeLine.EventList.Length; i++)
                {
                    if (BubbleManager.HasBubble(evThemeLine.EventList[i].ToString()))
                    {
                        ret = true;
                        break;
                    }
                }
            }

            //配置了展示红点的策划表活动,也需要处理
            if (evThemeLine.ShowBubble)
            {
                // The key is the role id followed by the theme id, and a missing key reads as
                // DefaultVal, so a theme never clicked counts as having a bubble.
                string localVal = PlayerPrefs.GetString(string.Format("{0}{1}", PlayerSystem.roleId, themeId), EventDataManger.DefaultVal);
                if (localVal == EventDataManger.DefaultVal)
                {
                    ret = true;
                }
            }

            if (themeId == NewbieSignIn && BubbleManager.HasBubble("NewbieSignIn"))
            {
                ret = true;
            }

            if (themeId == DailySignIn && BubbleManager.HasBubble("DailySignIn"))
            {
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Collects each theme id that has at least one event in the Did state passing isNeedBubble,
    /// with no duplicates, and sorts it into the per-type lists.
    /// </summary>
    public static void RefreshBubble()
    {
        ConfigEventListLine eventListLine;
        EnumEventState evState;

        // Contains is checked before isNeedBubble, so a theme already found skips the extra config
        // lookups.
        List<int> lstBubblePrepare = new List<int>();

        List<int> eventKeys = new List<int>(m_EventDic.Keys);
        for (int i = 0; i < eventKeys.Count; i++)
        {
            if (!Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(eventKeys[i], out eventListLine))
            {
                Logger.Error("[ConfigEventList] 活动Id: {0}不存在", eventKeys[i]);
                continue;
            }
            
            evState = GetEventState(eventListLine);
            if (evState == EnumEventState.Did 
                && !lstBubblePrepare.Contains(eventListLine.ThemeId)
                && isNeedBubble(eventKeys[i]))
            {
                lstBubblePrepare.Add(eventListLine.ThemeId);
            }
        }

        // The lists are static and are rebuilt on every call, so they must be cleared before
        // refilling or stale theme ids would remain.
        TimeLimitBubble.Clear();
        DailyWealBubble.Clear();
        RechargeBubble.Clear();
        AnnounceBubble.Clear();
        NewPlayerBubble.Clear();
        OldPlayerBubble.Clear();
        for (int i = 0; i < lstBubblePrepare.Count; i++)
        {
            // The indexer is used without TryGet; the theme id was already resolved by
            // isNeedBubble in the first pass.
            var evTheme = Logic.ConfigMgr.GetTextCfg<ConfigEventTheme>()[lstBubblePrepare[i]];
            switch (evTheme.ThemeType)
            {
            case TimeLimit:
                TimeLimitBubble.Add(lstBubblePrepare[i]);
                break;
            case DailyWeal:
                DailyWealBubble.Add(lstBubblePrepare[i]);
                break;
            case Recharge:
                RechargeBubble.Add(lstBubblePrepare[i]);
                break;
            case Announce:
                AnnounceBubble.Add(lstBubblePrepare[i]);
                break;
            case NewPlayer:
                NewPlayerBubble.Add(lstBubblePrepare[i]);
                break;
            case OldPlayer:
                OldPlayerBubble.Add(lstBubblePrepare[i]);
                break;
            }
        }

        // Each call can add ShowBubble and sign-in themes to its list, so the overall check below
        // must come after all six.
        SetThemeTypeBubble(TimeLimit, TimeLimitBubble);
        SetThemeTypeBubble(DailyWeal, DailyWealBubble);
        SetThemeTypeBubble(Recharge, RechargeBubble);
        SetThemeTypeBubble(Announce, AnnounceBubble);
        SetThemeTypeBubble(NewPlayer, NewPlayerBubble);
        SetThemeTypeBubble(OldPlayer, OldPlayerBubble);

        // The top-level "Event" bubble is on when any theme type list is non-empty after
        // SetThemeTypeBubble has run.
        BubbleManager.SetBubble("Event", (TimeLimitBubble.Count > 0) || (DailyWealBubble.Count > 0) || (RechargeBubble.Count > 0) || (AnnounceBubble.Count > 0)
            || (NewPlayerBubble.Count > 0) || (OldPlayerBubble.Count > 0), true);
    }

    /// <summary>
    /// Adds to bubbleList the shown themes that need a bubble for other reasons, then passes the
    /// list's count as that theme type's bubble value.
    /// </summary>
    static void SetThemeTypeBubble(string themeType, List<int> bubbleList)
    {
        // Only themes shown today are considered, so a ShowBubble theme whose events are all
        // hidden adds nothing.
        var lstThemeToday = OnShowEventTheme(themeType);

        int themeId;
        for (int i = 0; i < lstThemeToday.Count; i++)
        {
            themeId = lstThemeToday[i].ThemeId;

            //配置了展示红点的策划表活动,也需要处理
            if (lstThemeToday[i].ShowBubble)
            {
                string localVal = PlayerPrefs.GetString(string.Format("{0}{1}", PlayerSystem.roleId, themeId), EventDataManger.DefaultVal);
                //消除了红点的认为是点击过,计做已经完成策划表的配置目标
                if (!bubbleList.Contains(themeId) && localVal == EventDataManger.DefaultVal)
                {
                    bubbleList.Add(themeId);
                }
            }
            
            // Contains guards each add so that a theme already listed by RefreshBubble is not
            // counted twice.
            if (themeId == NewbieSignIn && !bubbleList.Contains(themeId) 
                && BubbleManager.HasBubble("NewbieSignIn"))
            {
                bubbleList.Add(themeId);
            }

            if (themeId == DailySignIn && !bubbleList.Contains(themeId)
                && BubbleManager.HasBubble("DailySignIn"))
            {
                bubbleList.Add(themeId);
            }
        }

        // A theme type outside the six constants sets no bubble.
        switch (themeType)
        {
        case TimeLimit:
            BubbleManager.SetBubble(TimeLimit, bubbleList.Count);
            break;
        case DailyWeal:
            BubbleManager.SetBubble(DailyWeal, bubbleList.Count);
            break;
        case Recharge:
            BubbleManager.SetBubble(Recharge, bubbleList.Count);
            break;
        case Announce:
            BubbleManager.SetBubble(Announce, bubbleList.Count);
            break;
        case NewPlayer:
            BubbleManager.SetBubble(NewPlayer, bubbleList.Count);
            break;
        case OldPlayer:
            BubbleManager.SetBubble(OldPlayer, bubbleList.Count);
            break;
        }
    }

    /// <summary>
    /// These compare the config strings with the enum member names, so the config must hold the
    /// exact name text.
    /// </summary>
    public static bool isClient(ConfigEventListLine eventListLine)
    {
        return (eventListLine.EventType == EnumEventType.client.ToString());
    }

    public static bool isTask(ConfigEventListLine eventListLine)
    {
        return (eventListLine.EventType == EnumEventType.task.ToString());
    }

    public static bool isRewardTake(ConfigEventListLine eventListLine)
    {
        return (eventListLine.RewardWay == EnumEventRewardWay.take.ToString());
    }

    public static bool isRewardMail(ConfigEventListLine eventListLine)
    {
        return (eventListLine.RewardWay == EnumEventRewardWay.mail.ToString());
    }

    public static p_player_event GetEventData(int eventId)
    {
        // Returns null for an id the server has not sent, which GetEventState treats as Undo.
        if (m_EventDic.ContainsKey(eventId))
        {
            return m_EventDic[eventId];
        }

        return null;
    }
    
    /// <summary>
    /// 获取活动的状态
    /// </summary>
    public static EnumEventState GetEventState(ConfigEventListLine eventListLine)
    {
        // Order of checks: a null line gives None, a missing or closed record gives Undo,
        // unfinished progress gives Doing, and finished progress gives Did while rewards remain
        // and Done after that.
        if (eventListLine == null)
        {
            return EnumEventState.None;
        }

        p_player_event playerEvent = GetEventData(eventListLine.Id);
        if (playerEvent == null || !playerEvent.open)
        {
            return EnumEventState.Undo;
        }

        if (playerEvent.progress >= playerEvent.total)
        {
            // For example, with progress 10 and total 10, RewardTimes 2 and reward 1 give Did;
            // once reward reaches 2 the state is Done.
            if (eventListLine.RewardTimes > playerEvent.reward)
            {
                return EnumEventState.Did;
            }
            else
            {
                return EnumEventState.Done;
            }

        }
        else
        {
            return EnumEventState.Doing;
        }

    }

    /// <summary>
    /// Visible only inside the inclusive VisibleStart to VisibleEnd window and, when a weekday list
    /// is set, on a listed weekday.
    /// </summary>
    public static bool isVisibleLimit(ConfigEventListLine eventListLine)
    {
        bool ret = true;
        var timeStamp = TimeUtil.GetNowTimeStamp();
        if (timeStamp < eventListLine.VisibleStart
            || timeStamp > eventListLine.VisibleEnd)
        {
            ret = false;
        }

        DateTime now = TimeUtil.GetNowTime();
        if (eventListLine.VisibleWeekLimit != null && eventListLine.VisibleWeekLimit.Length > 0)
        {
            // DayOfWeek numbers Sunday as 0, so the config uses 7 for Sunday and 1 to 6 for Monday
            // to Saturday; a Saturday matches 6.
            if (now.DayOfWeek == System.DayOfWeek.Sunday)
            {
                if (!LogicUtil.ArrayContain(eventListLine.VisibleWeekLimit, 7))
                {
                    ret = false;
                }
            }
            else
            {
                if (!LogicUtil.ArrayContain(eventListLine.VisibleWeekLimit, (int)now.DayOfWeek))
                {
                    ret = false;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns false when the server has sent no record for the event, otherwise the record's open
    /// flag.
    /// </summary>
    public static bool isOpenLimit(ConfigEventListLine eventListLine)
    {
        bool ret = false;
        if (m_EventDic.ContainsKey(eventListLine.Id))
        {
            ret = m_EventDic[eventListLine.Id].open;
        }

        return ret;
    }

    /// <summary>
    /// A null or empty ServerLimit allows every server; otherwise the current server id must be
    /// listed. int.Parse throws if serverId is not an integer.
    /// </summary>
    public static bool isServerLimit(ConfigEventListLine eventListLine)
    {
        bool ret = true;
        if (eventListLine.ServerLimit != null && eventListLine.ServerLimit.Length > 0)
        {
            if (LogicUtil.ArrayContain(eventListLine.ServerLimit, int.Parse(ConnectToServer.serverId)))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
        }

        return ret;
    }

    /// <summary>
    /// The server filter applies first, whatever the VisibleType; after that, VisibleType chooses
    /// how the time window and the server open flag combine.
    /// </summary>
    public static bool isEventShow(ConfigEventListLine eventListLine)
    {
        //全局每次渲染都会调用,放这里作为数据接口最好
        if (!isServerLimit(eventListLine))
        {
            return false;
        }

        bool ret = false;
        bool isVisible = isVisibleLimit(eventListLine);  //时间过滤
        bool isOpen = isOpenLimit(eventListLine);        //开启结束后端控制展示活动

        if (eventListLine.VisibleType == (int)EnumEventVisibleType.OnlyTime)
        {
            //仅时间过滤
            ret = isVisible;
        }
        else if (eventListLine.VisibleType == (int)EnumEventVisibleType.OnlyOpen)
        {
            //仅后端开关
            ret = isOpen;
        }
        else if (eventListLine.VisibleType == (int)EnumEventVisibleType.BothTimeOpen)
        {
            //时间过滤 + 后端开关
            ret = isVisible && isOpen;
        }
        else if (eventListLine.VisibleType == (int)EnumEventVisibleType.OneofTimeOpen)
        {
            //两者任意
            ret = isVisible || isOpen;
        }
        else
        {
            //默认执行 时间过滤 + 后端开关
            ret = isVisible && isOpen;
        }

        return ret;
    }

    /// <summary>
    /// 检测子活动列表是否有效
    /// </summary>
    /// <param name="eventThemeLine"></param>
    public static bool isEventListValid(ConfigEventThemeLine eventThemeLine)
    {
        if (eventThemeLine == null)
        {
            return false;
        }

        if (eventThemeLine.EventList == null)
        {
            return false;
        }

        bool ret = false;
        ConfigEventListLine eventLine;
        for (int i = 0; i < eventThemeLine.EventList.Length; i++)
        {
            if (Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(eventThemeLine.EventList[i], out eventLine))
            {
                ret = isEventShow(eventLine);
                if (ret)
                {
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// 检测兑换列表是否有效
    /// </summary>
    /// <param name="eventThemeLine"></param>
    /// <returns></returns>
    public static bool isExchangeListValid(ConfigEventThemeLine eventThemeLine)
    {
        return false;
    }

    /// <summary>
    /// 活动主题过滤
    /// </summary>
    /// <param name="themeType"></param>
    /// <returns></returns>
    public static List<ConfigEventThemeLine> OnShowEventTheme(string themeType)
    {
        List<ConfigEventThemeLine> lstTemp = new List<ConfigEventThemeLine>();
        
        // An unknown theme type leaves lstTemp empty, so the result is an empty list.
        switch (themeType)
        {
        case EventDataManger.TimeLimit:
            lstTemp = lstTimeLimit;
            break;
        case EventDataManger.DailyWeal:
            lstTemp = lstDailyWeal;
            break;
        case EventDataManger.Recharge:
            lstTemp = lstRecharge;
            break;
        case EventDataManger.Announce:
            lstTemp = lstAnnounce;
            break;
        case EventDataManger.NewPlayer:
            lstTemp = lstNewPlayer;
            break;
        case EventDataManger.OldPlayer:
            lstTemp = lstOldPlayer;
            break;
        }

        List<ConfigEventThemeLine> lstThemeToday = new List<ConfigEventThemeLine>();
        for (int i = 0; i < lstTemp.Count; i++)
        {
            bool isShowTab = true;
            if (lstTemp[i].ThemeId == NewbieSignIn)
            {
                isShowTab &= (!SignInManager.IsNewbieOver());
            }

            if (isShowTab)
            {
                if (isEventListValid(lstTemp[i]) || isExchangeListValid(lstTemp[i])) 
                {
                    lstThemeToday.Add(lstTemp[i]);
                }
            }
        }

        return lstThemeToday;
    }

    /// <summary>
    /// 跳转号内对应系统
    /// </summary>
    /// <param name="eventListLine"></param>
    public static void GotoSystem(ConfigEventListLine eventListLine)
    {
        if (eventListLine == null)
        {
            return;
        }

        if (PlayerSystem.roleData.level >= eventListLine.GotoLevel)
        {
            if (!string.IsNullOrEmpty(eventListLine.GotoPanel))
            {
                UIManager.GotoPanel(eventListLine.GotoPanel);
            }

            if (!string.IsNullOrEmpty(eventListLine.GotoURL))
            {
                Application.OpenURL(eventListLine.GotoURL);
            }

            if (eventListLine.HidePanel)
            {
                UIManager.HidePanel<PanelEvent>();
            }
        }
        else
        {
            TipsManager.Instance.showTips(string.Format("达到{0}级才可前往", eventListLine.GotoLevel));
        }
    }

    /// <summary>
    /// 领取活动奖励
    /// </summary>
    /// <param name="eventId"></param>
    public static void GetReward(int eventId)
    {
        NetLayer.Send(new tos_player_take_event_reward() { event_id = eventId });
    }

    /// <summary>
    /// A non-empty tabbar is passed to PanelEvent as its single open parameter; null or empty opens
    /// the panel with no parameters.
    /// </summary>
    public static void OpenEvent(string tabbar = null)
    {
        if (string.IsNullOrEmpty(tabbar))
        {
            UIManager.PopPanel<PanelEvent>(null, true, null, false, LayerType.TV, false, 0.5f);
        }
        else
        {
            UIManager.PopPanel<PanelEvent>(new object[] { tabbar }, true, null, false, LayerType.TV, false, 0.5f);
        }
    }
}
