/*
 * Keeps the client's copy of the player's missions on one singleton: per-mission progress objects,
 * per-kind id lists and the counters behind the UI red-dot bubbles. Static classifiers look up a
 * mission id in the config and test its Type (and GroupId for achievements). Those tests decide
 * which list a mission goes into and which counter it moves. A full sync rebuilds the finished-id
 * list and runs every mission through ServerSyncMissiondata without events. A single-mission
 * modify runs through the same method with events on, so counters move, bubbles refresh and update
 * events are dispatched. An instance must be built first, because the static members read
 * singleton and FinishList.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 玩玩家个人身上保存的任务数据
/// </summary>
public class PlayerMissionData
{
    /// <summary>
    /// Set by the constructor to the newest instance. Every static classifier and both proto
    /// handlers read through it, so they throw a null reference until an instance exists.
    /// </summary>
    public static PlayerMissionData singleton = null;
    

    public PlayerMissionData()
    {
        // A second construction only logs an error. It still replaces singleton and runs Init
        // again, which also gives the static FinishList a new empty list.
        if (singleton != null)
        {
            Logger.Error("PlayerMissionData is a singleton");
        }
        singleton = this;
        Init();
    }
     /// <summary>
     /// Ids tested by isCardMission. It starts empty, so isCardMission is false for every id until
     /// this array is assigned elsewhere. Card ids stay out of the daily lists and, when counted,
     /// go to reward_CardMissionNum ahead of every kind except new-hand.
     /// </summary>
     public static int[] ItemCardMission = new int[0];
    /// <summary>
    /// 任务类型枚举
    /// </summary>
    public enum MISSION_TYPE
    {
        /// <summary>
        /// Values are compared as ints with the Type column of config lines, so each value must
        /// equal the number the config uses for that kind of mission.
        /// </summary>
        NONE = 0,               // 未知
        DAILY = 1,              // 每日
        DAILYACTIVE = 2,        // 每日活跃度
        WEEKLYACTIVE = 3,       // 每周活跃度

        LEVEL = 4,              // 成长
        ACHIEVEMENT = 5,        // 成就

        NEWHAND_LEVEL = 6,      // 新手级别任务
        NEWHAND_OTHER = 7,      // 新手其他任务

        PRIMARY = 8,            // 预备
        BRANCH = 9,             // 支线

        HERONORMAL = 11,        // 英雄-初级
        HEROSUPER = 12,         // 英雄-高级
        HEROLEGEND = 13,        // 英雄-传奇

        HEROMISSION = 41,       // 英雄入队任务
        HEROMISSIONAWARD = 42,  // 英雄专属奖励
        HEROTRAINMISSION = 43,  // 英雄阵型培养任务
        
        APPRENTICE = 52,        // 我是师傅
        MASTER = 53,            // 我是弟子
        BOUNTY = 61,            // 悬赏
        BOUNTYACTIVE = 62,      // 悬赏-活跃度
        SOUL = 64,              // 魂将之路

		QUIZ=70,                //答题任务

        HEROMEDAL = 80,         // 英雄徽章

        /// <summary>
        /// isTrainTask maps this type to reward_TrainNum and the TrainBubble bubble.
        /// </summary>
        TRAIN = 22,
        INVITEOLDPLAYER = 100,             //邀请老玩家
        OLDPLAYER = 101,             //老玩家回馈
        AD = 102,                    //广点通任务
    }
    /// <summary>
    /// 新手任务小类型
    /// </summary>
    public enum TASKNEWHAND_TYPE
    {
        LEVEL = 1,              // 提升级别/成长任务-级别类
        OTHER = 2,              // 提升级别/成长任务-其它类
    }

    /// <summary>
    /// 任务数据的处理类型
    /// </summary>
    public const string DEALTYPE_ADD = "add";
    /// <summary>
    /// ServerSyncMissiondata only tests for DEALTYPE_DEL. Every other string, add and update
    /// included, takes the insert-if-absent path, and DEALTYPE_ADD is the default the full sync
    /// relies on.
    /// </summary>
    public const string DEALTYPE_DEL = "del";
    public const string DEALTYPE_UPDATE = "update";

    /// <summary>
    /// Mission config table, loaded in Init and again in Reset. Every lookup, classifier and list
    /// decision goes through it.
    /// </summary>
    private ConfigMission m_configMissionData = null;
    /// <summary>
    /// Per-kind id lists, filled and emptied by ServerSyncMissiondata. Each insert checks IndexOf
    /// first, so an add never duplicates an id. Getters return these list objects themselves, not
    /// copies.
    /// </summary>
    private List<int> m_dailyMissionList = null;
    private List<int> m_achievementMissionList = null;
    private List<int> m_masterMissionList = null;           // 师傅列表
    private List<int> m_quizMissionList = null;             // 问答任务列表
    private List<int> m_dailyEventMissionList = null;
    private List<int> m_newHandMissionList = null;
    private List<int> m_bountyMissionList = null;
    private List<int> m_bountyActiveMissionList = null;
    private List<int> m_soulMissionList = null;
    private List<int> m_heroMedalMissionList = null;

    /// <summary>
    /// 所有英雄初级中级高级的任务列表
    /// Key:type(info.pro)  value:任务id数组
    /// </summary>
    private Dictionary<int, List<int>> m_heroCardMissionDIC = null; 

    // 训练外包任务
    List<int> m_herotrainMissionList = null;

    // 成长级别任务
    List<int> m_levelMissionList = null;
    /// <summary>
    /// LEVEL-type config lines sorted by GroupId in Init. The three GetLevelMission methods scan it
    /// in that order.
    /// </summary>
    List<ConfigMissionLine> m_levelClientCfgList = null;

    /// <summary>
    /// 红点信息
    /// </summary>
    public int reward_num = 0;                     //普通任务列表界面的小红点 只显示主线、支线和daaily不显示预备                                         
    /// <summary>
    /// The counters are raised by HandleProto for DONE missions it has not cached yet.
    /// ServerSyncMissiondata moves them by one on DONE and GOTREWARD modifies, and Reset zeroes
    /// them all.
    /// </summary>
    public int reward_newHandNum = 0;              //新手任务界面右侧页签小红点  和列表排序那边的小红点一样
    public int reward_DailyTaskNum = 0;            //DailyMission的小红点
    public int reward_Achievement_Killer_TaskNum = 0;  //成就任务的小红点 
    public int reward_Achievement_Survivor_TaskNum = 0;
    public int reward_Achievement_Common_TaskNum = 0;

    public int reward_BountyMissionNum = 0;   //悬赏任务按钮小红点
    public int reward_GrowTaskNum = 0;   //成长任务按钮小红点
    public int reward_TrainNum = 0;           //训练任务按钮小红点
    public int reward_OldplayerNum = 0;      //老玩家回馈任务按钮小红点
    public int reward_InviteOldPlayerNum = 0;          //邀请老玩家任务按钮小红点
    public int reward_CardMissionNum =0;//英雄任务
    

    /// <summary>
    /// 同步来的任务数据map
    /// </summary>
    private Dictionary<int, SyncMission> m_syncMissionData = null;

    public int dailyMissionActivity = 0;   //DailyMission获取的活跃度数量
    /// <summary>
    /// 任务数据初始化
    /// </summary>
    private void Init()
    {
        // Every list must exist before a proto handler runs, since ServerSyncMissiondata adds to
        // and removes from them without null checks.
        m_dailyMissionList = new List<int>();
        m_achievementMissionList = new List<int>();
        m_masterMissionList = new List<int>();
        m_quizMissionList = new List<int>();
        m_dailyEventMissionList = new List<int>();
        m_newHandMissionList = new List<int>();
        m_bountyMissionList = new List<int>();
        m_bountyActiveMissionList = new List<int>();
        m_soulMissionList = new List<int>();
        m_heroMedalMissionList = new List<int>();
        
        m_syncMissionData = new Dictionary<int, SyncMission>();
        m_heroCardMissionDIC = new Dictionary<int, List<int>>();

        // Loaded before the level list below, which is read out of it.
        m_configMissionData = Logic.ConfigMgr.GetTextCfg<ConfigMission>();

        // FinishList is static, so building an instance swaps in a new list for all users of the
        // class.
        FinishList = new List<int>();
        m_herotrainMissionList = new List<int>();

        // GetLevelMissionCanRewardGroupId relies on this ascending order. Its fallback keeps the
        // GroupId of the last GOTREWARD line seen, which is then the highest claimed group.
        m_levelClientCfgList = m_configMissionData.GetListByType((int)MISSION_TYPE.LEVEL);
        m_levelClientCfgList.Sort((a, b) =>
        {
            // Ascending GroupId. Equal groups keep no defined relative order.
            return a.GroupId.CompareTo(b.GroupId);
        });
    }
    /// <summary>
    /// 任务数据初始化
    /// </summary>
    public void Reset()
    {
        // Clears the kind lists, the sync cache and the badge counters. dailyMissionActivity,
        // FinishList and the level config list keep their values.
        m_dailyMissionList = new List<int>();
        // New list objects are created rather than cleared. A list a caller got from a getter
        // before Reset therefore no longer receives updates.
        m_achievementMissionList = new List<int>();
        m_masterMissionList = new List<int>();
        m_quizMissionList = new List<int>();
        m_dailyEventMissionList = new List<int>();
        m_newHandMissionList = new List<int>();
        m_bountyMissionList = new List<int>();
        m_bountyActiveMissionList = new List<int>();
        m_soulMissionList = new List<int>();
        m_heroMedalMissionList = new List<int>();

        m_syncMissionData = new Dictionary<int, SyncMission>();
        m_heroCardMissionDIC = new Dictionary<int, List<int>>();

        // Only the config object is reloaded. m_levelClientCfgList still holds lines taken from
        // the config loaded in Init.
        m_configMissionData = Logic.ConfigMgr.GetTextCfg<ConfigMission>();

        m_herotrainMissionList = new List<int>();


        // Reset sets no bubbles and dispatches no events, so the UI keeps its last bubble state
        // until the next sync.
        reward_num = 0;
        reward_newHandNum = 0;
        reward_DailyTaskNum = 0;
        reward_BountyMissionNum = 0;
        reward_GrowTaskNum = 0;
        reward_TrainNum = 0;
        reward_InviteOldPlayerNum = 0;
        reward_OldplayerNum = 0;
        reward_CardMissionNum = 0;
        reward_Achievement_Killer_TaskNum = 0;
        reward_Achievement_Survivor_TaskNum = 0;
        reward_Achievement_Common_TaskNum = 0;
    }



    /// <summary>
    /// 取得任务信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SyncMission GetMission(int id)
    {
        SyncMission mission = null;
        // A cached entry is returned as is, even if FinishList has changed since the entry was
        // built.
        if (m_syncMissionData.TryGetValue(id, out mission))
        {
            return mission;
        }
        // An id with no config line yields null and is never cached, so callers must handle null.
        ConfigMissionLine missionLine = m_configMissionData.GetLine(id);
        if (missionLine == null)
        {
            return null;
        }

        mission = new SyncMission();
        mission.m_iMissionId = id;
        mission.m_configCount = missionLine.Count;
        mission.m_doneCount = 0;                      // 默认0
        mission.m_status = SyncMission.MISSION_STATE.ACCEPT;
        
        // A configured id the server has not sent appears as ACCEPT with progress 0 unless
        // FinishList holds it. Example: id 500 is in FinishList and not cached, so a new entry is
        // built with GOTREWARD, the config Count and a done count of 0.
        if (FinishList.Contains(id))
        {
            mission.m_status = SyncMission.MISSION_STATE.GOTREWARD;
        }

        // This is the only place the cache is filled, so every cached id has a config line. An
        // entry added here also makes HandleProto treat that id as already seen.
        m_syncMissionData.Add(id, mission);

        return mission;
    }
    /// <summary>
    /// 取得任务信息【客户端没有同步过】
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SyncMission GetMissionInServer(int id)
    {
        SyncMission mission = null;
        // Unlike GetMission, this never builds an entry. It returns null for any uncached id,
        // including configured ids that GetMission would create.
        if (m_syncMissionData.TryGetValue(id, out mission))
        {
            return mission;
        }

        return mission;
    }

    /// <summary>
    /// 得到Config表的任务配置数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ConfigMissionLine GetMissionCfg(int id)
    {
        // Null when the id has no config line.
        ConfigMissionLine line = m_configMissionData.GetLine(id);
        return line;
    }

    /// <summary>
    /// 获得任务的描述
    /// </summary>
    /// <param name="id"></param>
    public string GetMissionDesc(int id)
    {
        var record = m_configMissionData.GetLine(id);
        // An unknown id gives an empty string, not null.
        if (record == null)
        {
            return "";
        }
        return record.Desc;
    }

    /// <summary>
    /// 获得任务的名称
    /// </summary>
    /// <param name="id"></param>
    public string GetMissionName(int id)
    {
        var record = m_configMissionData.GetLine(id);
        // Same fallback as GetMissionDesc: an empty string for an unknown id.
        if (record == null)
        {
            return "";
        }
        return record.Name;
    }
    /// <summary>
    /// 得到任务的标题
    /// </summary>
    /// <returns></returns>
    public string GetMissionBigTitle(int id)
    {
        var record = m_configMissionData.GetLine(id);
        // There are two different fallbacks. An unknown id returns nobigtitle, and a known id with
        // null or empty ClientParams returns no big title. Otherwise the first client parameter is
        // the title.
        if (record == null)
        {
            return "nobigtitle";
        }
        if (record == null || record.ClientParams == null || record.ClientParams.Length <= 0)
        {
            return "no big title";
        }
        return record.ClientParams[0];
    }

    /// <summary>
    /// 获得任务对应的奖励Id
    /// </summary>
    /// <returns></returns>
    public string GetMissionRewardId(int id)
    {
        // An empty string for an unknown id. Otherwise the RewardId column is passed through
        // unchanged.
        var record = m_configMissionData.GetLine(id);
        if (record == null)
        {
            return "";
        }
        return record.RewardId;
    }

    /// <summary>
    /// 获得任务的图标
    /// </summary>
    /// <returns></returns>
    public string GetMissionIcon(int id)
    {
        var record = m_configMissionData.GetLine(id);
        // An empty string for an unknown id, as in the other text getters.
        if (record == null)
        {
            return "";
        }
        return record.Icon;
    }

    /// <summary>
    /// 新手任务是否存在
    /// </summary>
    /// <returns></returns>
    public bool isHasNewHandMission()
    {
        // True once ServerSyncMissiondata has filed at least one new-hand mission. The full sync
        // starts this list empty, so it reflects the latest full sync plus later modifies.
        return m_newHandMissionList.Count > 0;
    }

    /// <summary>
    /// 取得新手任务列表
    /// </summary>
    public List<int> GetNewHandMissionList()
    {
        // The full sync and Reset both swap in a new list object, so a held reference stops
        // tracking after either.
        return m_newHandMissionList;
    }

    /// <summary>
    /// 取得每日任务列表
    /// </summary>
    public List<int> GetDailyMissionList()
    {
        // Daily missions whose EVENT is Normal. Event-flagged dailies are in the list from
        // GetDailyEventMissonList.
        return m_dailyMissionList;
    }

    /// <summary>
    /// 取得成就任务列表
    /// </summary>
    public List<int> GetAchievementMissionList()
    {
        return m_achievementMissionList;
    }

    /// <summary>
    /// 取得师傅任务列表
    /// </summary>
    public List<int> GetMasterMissionList()
    {
        return m_masterMissionList;
    }

    /// <summary>
    /// 得到问答任务列表
    /// </summary>
    /// <returns></returns>
    public List<int> GetQuizMissionList()
    {
        return m_quizMissionList;
    }
    /// <summary>
    /// 取得悬赏任务列表
    /// </summary>
    public List<int> GetBountyMissionList()
    {
        return m_bountyMissionList;
    }

    /// <summary>
    /// 取得悬赏活跃任务列表
    /// </summary>
    public List<int> GetBountyActiveMissionList()
    {
        return m_bountyActiveMissionList;
    }

    /// <summary>
    /// 取得魂将任务列表
    /// </summary>
    public List<int> GetSoulMissionList()
    {
        return m_soulMissionList;
    }

    /// <summary>
    /// 取得英雄徽章任务列表
    /// </summary>
    public List<int> GetHeroMedalMissionList()
    {
        return m_heroMedalMissionList;
    }
    /// <summary>
    /// 获取成长Config表的任务数据列表
    /// </summary>
    /// <returns></returns>
    public List<ConfigMissionLine> GetLevelClientCfgList()
    {
        // The list is shared and already sorted. A caller that sorts or edits it changes what the
        // other level methods see.
        return m_levelClientCfgList;
    }

    /// <summary>
    /// 获取成长任务当前可以领取的奖励组ID(优先取已经达成的，已经领取的)
    /// </summary>
    /// <returns></returns>
    public int GetLevelMissionCanRewardGroupId()
    {
        // A result of 0 means no level line is DONE or GOTREWARD.
        int tempId = 0;
        for (int i = 0; i < m_levelClientCfgList.Count; i++)
        {
            // GetMission caches an entry for each level line it reaches. A later full sync then
            // treats those ids as seen and does not count them toward the badges.
            SyncMission mission = GetMission(m_levelClientCfgList[i].ID);
            // The first DONE line in GroupId order returns at once, so a claimable group beats any
            // claimed one. Example: groups 1 and 2 are GOTREWARD and group 3 is DONE, giving 3.
            // With group 3 still ACCEPT, the result is 2.
            if (mission.m_status == SyncMission.MISSION_STATE.DONE)
            {
                return m_levelClientCfgList[i].GroupId;
            }
            else if (mission.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                tempId = m_levelClientCfgList[i].GroupId;
            }
        }
        return tempId;
    }

    /// <summary>
    /// 获取成长任务指定奖励组的奖励任务ID
    /// </summary>
    /// <param name="cfgLev"></param>
    /// <returns></returns>
    public int GetLevelMissionRewardTaskId(int cfgLev)
    {
        for (int i = 0; i < m_levelClientCfgList.Count; i++)
        {
            // Only a line of the group whose Cond is level_up qualifies. The first such line in
            // list order wins, and 0 means there is none.
            if (cfgLev == m_levelClientCfgList[i].GroupId && m_levelClientCfgList[i].Cond == "level_up")
            {
                return m_levelClientCfgList[i].ID;
            }
        }
        return 0;
    }
    /// <summary>
    /// 获取成长任务某指定级别的奖励任务列表
    /// </summary>
    /// <param name="cfgLev"></param>
    /// <returns></returns>
    public ConfigMissionLine[] GetLevelMissionTaskArr(int cfgLev)
    {
        ConfigMissionLine[] arr = new ConfigMissionLine[0];
        List<ConfigMissionLine> list = new List<ConfigMissionLine>();
        for (int i = 0; i < m_levelClientCfgList.Count; i++)
        {
            // Lines are collected in the GroupId-sorted list order, which is undefined within a
            // group. That is why they are sorted again by ID below.
            if (cfgLev == m_levelClientCfgList[i].GroupId)
            {
                list.Add(m_levelClientCfgList[i]);
            }
        }
        // An unknown group yields an empty array, never null.
        if (list.Count > 0)
        {
            list.Sort((a, b) =>
            {
                return a.ID.CompareTo(b.ID);
            });
            arr = list.ToArray();
        }
        return arr;
    }

    /// <summary>
    /// 取得每日活动任务列表
    /// </summary>
    public List<int> GetDailyEventMissonList()
    {
        return m_dailyEventMissionList;
    }

    /// <summary>
    /// 取得英雄任务列表
    /// </summary>
    public List<ConfigMissionLine> GetHeroMissions(int heroId)
    {
        List<ConfigMissionLine> lst = new List<ConfigMissionLine>();
        foreach (ConfigMissionLine line in m_configMissionData.All)
        {
            // A full scan of every config line on each call. Only HEROMISSION lines of this hero
            // whose Cond is finish_mission are kept.
            if (line.Type == (int)MISSION_TYPE.HEROMISSION && line.HeroId == heroId && line.Cond == "finish_mission")
            {
                lst.Add(line);
            }
        }
        return lst;
    }

    /// <summary>
    /// 取得英雄任务列表完成后的总活跃值
    /// </summary>
    public int GetHeroMissionsAllActiveNum(int heroId)
    {
        int allActiveNum = 0;
        foreach (ConfigMissionLine line in m_configMissionData.All)
        {
            if (line.Type == (int)MISSION_TYPE.HEROMISSION && line.HeroId == heroId && line.Cond == "finish_mission")
            {
                // A sum of ActivityAdd over exactly the lines GetHeroMissions returns. It is 0
                // when the hero has none.
                allActiveNum += line.ActivityAdd;
            }
        }

        return allActiveNum;
    }

    /// <summary>
    /// 取得英雄任务奖励列表
    /// </summary>
    public List<ConfigMissionLine> GetHeroMissionsAward(int heroId)
    {
        List<ConfigMissionLine> lst = new List<ConfigMissionLine>();
        foreach (ConfigMissionLine line in m_configMissionData.All)
        {
            // Unlike the two methods above there is no Cond filter: every HEROMISSIONAWARD line
            // for the hero is returned.
            if (line.Type == (int)MISSION_TYPE.HEROMISSIONAWARD && line.HeroId == heroId)
            {
                lst.Add(line);
            }
        }
        return lst;
    }

    /// <summary>
    ///  得到任务对应的跳转系统
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetGoSystem(int id)
    {
        // An empty string for an unknown id.
        ConfigMissionLine line = m_configMissionData.GetLine(id);
        if (line == null)
        {
            return "";
        }
        return line.GoSystem;
    }
    /// <summary>
    /// 请求领取任务的奖励
    /// </summary>
    /// <param name="missionId"></param>
    public static void getMissionReward(int missionId)
    {
        // Sends the claim request and changes no local state. Counters and lists only move when a
        // HandleProto method runs.
        NetLayer.Send(new tos_player_get_mission_reward()
        {
            mission_id = missionId,
        });
    }

    //服务器传来的数据
    public static p_mission_data_toc[] m_pMissionData;
    /// <summary>
    /// Handles the full mission list. The new-hand list is rebuilt from this message alone, while
    /// the other kind lists only gain ids here and keep any they already had.
    /// </summary>
    private static void HandleProto(toc_player_mission_data data)
    {
        singleton.m_newHandMissionList = new List<int>();

        m_pMissionData = data.missions;

        // Only these two counters are zeroed here. The others keep their values from earlier syncs
        // and modifies until Reset.
        singleton.reward_num = 0;               //普通任务列表界面的小红点
        singleton.reward_newHandNum = 0;        //新手任务界面右侧页签小红点

       
        // Entries for ids in this payload take their status from the payload anyway. The refreshed
        // list therefore matters for later GetMission calls on ids the payload omits.
        FinishList.Clear();
        
        FinishList.AddRange(data.finished_missions);


        for (int i = 0; i < m_pMissionData.Length; i++)
        {
            p_mission_data_toc missionData = m_pMissionData[i];

            // Ids already in the cache are updated and listed, but they are not counted again.
            bool isNewMission = !singleton.m_syncMissionData.ContainsKey(missionData.id);
            // The new-mission test must come before this call, because the call's GetMission
            // caches the id. An id with no config line is never cached, so it counts as new on
            // every sync.
            singleton.ServerSyncMissiondata(missionData); //更新活动数据
            if (isNewMission)
            {
                // The checks run in a fixed order and the first match takes the mission. A card id
                // that is also a daily mission therefore counts only toward reward_CardMissionNum.
                // Each branch adds 1 only when the payload status is DONE.
                if (isNewHandTask(missionData.id))
                {
                    singleton.reward_newHandNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //新手任务
                }
                else if (isCardMission(missionData.id))
                {
                    singleton.reward_CardMissionNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //英雄任务                  
                }
                else if (isDailyTask(missionData.id))
                {
                    singleton.reward_DailyTaskNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //每日任务
                }
                else if (isBountyMission(missionData.id))
                {
                    singleton.reward_BountyMissionNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //悬赏任务
                }
                else if (isGrowTask(missionData.id))
                {
                    singleton.reward_GrowTaskNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //成长任务
                }
                else if (isTrainTask(missionData.id))
                {
                    singleton.reward_TrainNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //培养任务
                }
                else if (isOldPlayerTask(missionData.id))
                {
                    singleton.reward_OldplayerNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //老玩家回馈任务
                }

                else if (isInviteOldPlayerTask(missionData.id))
                {
                    singleton.reward_InviteOldPlayerNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //邀请老玩家任务
                }
                else if (isAchievementKillerTask(missionData.id))
                {
                    // Achievements are split by config GroupId: 1 killer, 2 survivor, 3 common.
                    singleton.reward_Achievement_Killer_TaskNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0;
                }
                else if (isAchievementSurvivorTask(missionData.id))
                {
                    singleton.reward_Achievement_Survivor_TaskNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0;
                }
                else if (isAchievementCommonTask(missionData.id))
                {
                    singleton.reward_Achievement_Common_TaskNum += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0;
                }
                else
                {
                    // An ACHIEVEMENT line with any other GroupId, an AD mission and any id no
                    // check matches all land here.
                    singleton.reward_num += (missionData.status == (int) SyncMission.MISSION_STATE.DONE) ? 1 : 0; //普通列表任务
                }
            }
        }

        // NewHandTask gets an on/off flag. MissionNormal, DailyMission, GrowUpMission and the
        // achievement bubbles get counts, with AchievementAll set to the sum of the three
        // achievement counters. The bounty, train and old-player bubbles get flags.
        if (singleton.reward_newHandNum > 0)
        {
            BubbleManager.SetBubble("NewHandTask", true,true);
        }
        else
        {
            BubbleManager.SetBubble("NewHandTask", false, true);
        }

        BubbleManager.SetBubble("MissionNormal", singleton.reward_num, true);
        BubbleManager.SetBubble("AchievementAll", singleton.reward_Achievement_Killer_TaskNum + singleton.reward_Achievement_Survivor_TaskNum + singleton.reward_Achievement_Common_TaskNum,true);
        BubbleManager.SetBubble("AchievementCommon", singleton.reward_Achievement_Common_TaskNum,true);
        BubbleManager.SetBubble("AchievementKiller", singleton.reward_Achievement_Killer_TaskNum,true);
        BubbleManager.SetBubble("AchievementSurvivor", singleton.reward_Achievement_Survivor_TaskNum,true);

        BubbleManager.SetBubble("DailyMission", singleton.reward_DailyTaskNum, true);
        BubbleManager.SetBubble("BountyMission", singleton.reward_BountyMissionNum>0 , true);

        BubbleManager.SetBubble("GrowUpMission", singleton.reward_GrowTaskNum, true);
        BubbleManager.SetBubble("TrainBubble",singleton.reward_TrainNum > 0,true);
        BubbleManager.SetBubble("Old_player", singleton.reward_OldplayerNum > 0,true);
        BubbleManager.SetBubble("Old_player_invite", singleton.reward_InviteOldPlayerNum > 0, true);
        
        // Both events are dispatched after every full sync, whether or not anything changed.
        GameDispatcher.Dispatch("proxy_daily_mission_data_updated");
        GameDispatcher.Dispatch("proxy_bounty_mission_data_updated");
    }
    // 用于支持数据统计入英雄相关的任务
    public static int getHeroTaskType(int missionId)
    {
        int type = -1;
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return type;
        }

        return type;
    }

    /// <summary>
    /// 是否是新手任务
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public static bool isNewHandTask(int missionId)
    {
        // Like every is-classifier that uses the config, this resolves the id through the
        // singleton's table and answers false for an unknown id.
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // 客户端新手任务类型有两个
        return
            line.Type == (int)MISSION_TYPE.NEWHAND_LEVEL ||
            line.Type == (int)MISSION_TYPE.NEWHAND_OTHER;
    }

    public static bool isTrainTask(int missionId)
    {

        // Only TRAIN-typed lines match. In both counting chains this test comes after new-hand,
        // card, daily, bounty and grow.
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // 训练外包任务
        return
            line.Type == (int)MISSION_TYPE.TRAIN;
    }
    public static bool isOldPlayerTask(int missionId)
    {

        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // 老玩家任务
        return
            line.Type == (int)MISSION_TYPE.OLDPLAYER;
    }
    public static bool isInviteOldPlayerTask(int missionId)
    {

        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // 邀请老玩家任务
        return
            line.Type == (int)MISSION_TYPE.INVITEOLDPLAYER;
    }
    /// <summary>
    /// No list or counter in this class has an AD branch. In HandleProto, DONE AD missions fall
    /// through to reward_num.
    /// </summary>
    public static bool isAdTask(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // 广点通
        return
            line.Type == (int)MISSION_TYPE.AD;
    }
    /// <summary>
    /// 是否是每日任务
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public static bool isDailyTask(int missionId)
    {
        // This is broader than the DAILY branch in ServerSyncMissiondata. DAILYACTIVE and
        // WEEKLYACTIVE missions count toward the daily badge but are put into neither daily list.
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }

        return
            line.Type == (int)MISSION_TYPE.DAILY ||
            line.Type == (int)MISSION_TYPE.DAILYACTIVE ||
            line.Type == (int)MISSION_TYPE.WEEKLYACTIVE;
    }


    /// <summary>
    /// 是否是成就任务【杀戮】
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public static bool isAchievementKillerTask(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        // The GroupId picks the subgroup. A line of type ACHIEVEMENT still matches none of the
        // three tests unless its GroupId is 1, 2 or 3.
        return line.Type == (int)MISSION_TYPE.ACHIEVEMENT && line.GroupId == 1;
    }

    /// <summary>
    /// 是否是成就任务【生存】
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public static bool isAchievementSurvivorTask(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        return line.Type == (int)MISSION_TYPE.ACHIEVEMENT && line.GroupId == 2;
    }

    /// <summary>
    /// 是否是成就任务【通用】
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public static bool isAchievementCommonTask(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }
        return line.Type == (int)MISSION_TYPE.ACHIEVEMENT && line.GroupId == 3;
    }
    /// <summary>
    /// 是否是悬赏任务
    /// </summary>
    public static bool isBountyMission(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }

        // Both bounty types share one counter and one bubble, while ServerSyncMissiondata keeps
        // them in separate lists.
        return line.Type == (int)MISSION_TYPE.BOUNTY || line.Type == (int)MISSION_TYPE.BOUNTYACTIVE;
    }
    /// <summary>
    /// 英雄派遣任务id
    /// </summary>
    /// <param name="missionid"></param>
    /// <returns></returns>
    public static bool isCardMission(int missionid)
    {
         // Pure array membership with no config lookup, so it can be true for an id the config
         // lacks.
         return Logic.LogicUtil.ArrayContain(PlayerMissionData.ItemCardMission, missionid);
        
    }

    /// <summary>
    /// 是否是成长任务
    /// </summary>
    public static bool isGrowTask(int missionId)
    {
        ConfigMissionLine line = singleton.m_configMissionData.GetLine(missionId);
        if (line == null)
        {
            return false;
        }

        // LEVEL is also the type behind m_levelClientCfgList, so grow missions are the lines the
        // GetLevelMission methods scan.
        return line.Type == (int)MISSION_TYPE.LEVEL;
    }


    private static void HandleProto(toc_player_modify_mission data)
    {
        // The message supplies the deal type, and fire_event is true, so counters, bubbles and
        // events react to this one mission.
        singleton.ServerSyncMissiondata(data.mission, data.type, true);
    }
    public void ServerSyncMissiondata(p_mission_data_toc missionData, string dealType = DEALTYPE_ADD, bool fire_event = false)
    {
        // There are two callers. The full sync passes the default add without events, and the
        // modify handler passes the message's type with events.
        int missionId = missionData.id;
        SyncMission mission = GetMission(missionId);
        // GetMission creates the cache entry if needed. An id without config stops here, before
        // any list or counter changes.
        if (mission == null)
        {
            return;
        }
        // Status and progress are written even for a delete, before the entry is dropped below.
        mission.m_status = (SyncMission.MISSION_STATE)missionData.status;
        mission.m_doneCount = missionData.progress;
        // Not null here, since the cache only holds ids GetMission found in the config.
        ConfigMissionLine missionCfg = m_configMissionData.GetLine(missionId);
        if (dealType == DEALTYPE_DEL)
        {
            // FinishList is added to before the cache entry is dropped. The next GetMission for
            // this id therefore rebuilds it as GOTREWARD with progress 0.
            FinishList.Add(missionId);

            if (m_syncMissionData.ContainsKey(missionId))
            {
                m_syncMissionData.Remove(missionId);
            }

            // Each kind is removed from the list its insert branch below would use. A daily card
            // mission was never listed, so it is skipped.
            if (missionCfg.Type == (int)MISSION_TYPE.DAILY)
            {
                if (!isCardMission(missionId))
                {
                    // EVENT picks between the two daily lists. Any value other than
                    // MissionEvent.Normal means the event list.
                    if (missionCfg.EVENT == (int)MissionEvent.Normal)
                    {
                        m_dailyMissionList.Remove(missionId);
                    }
                    else
                    {
                        m_dailyEventMissionList.Remove(missionId);
                    }
                }
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.APPRENTICE ||
                     missionCfg.Type == (int)MISSION_TYPE.MASTER)
            {
                m_masterMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.QUIZ)
            {
                m_quizMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.ACHIEVEMENT)
            {
                m_achievementMissionList.Remove(missionId);
            }
            else if (isNewHandTask(missionId))
            {
                m_newHandMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.BOUNTY)
            {
                m_bountyMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.BOUNTYACTIVE)
            {
                m_bountyActiveMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.SOUL)
            {
                m_soulMissionList.Remove(missionId);
            }
            else if (missionCfg.Type == (int)MISSION_TYPE.HEROMEDAL)
            {
                m_heroMedalMissionList.Remove(missionId);
            }
            else
            {
                int type = getHeroTaskType(missionId);
                if (type > 0 && m_heroCardMissionDIC.ContainsKey(type) && m_heroCardMissionDIC[type].IndexOf(missionId) != -1)
                {
                    m_heroCardMissionDIC[type].Remove(missionId);
                }
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.DAILY)
        {
            if (!isCardMission(missionId))
            {
                // An id already in either daily list is left where it is, so it never sits in
                // both.
                if (m_dailyMissionList.IndexOf(missionId) == -1 &&
                m_dailyEventMissionList.IndexOf(missionId) == -1)
                {
                    if (missionCfg.EVENT == (int)MissionEvent.Normal)
                    {
                        m_dailyMissionList.Add(missionId);
                    }
                    else
                    {
                        m_dailyEventMissionList.Add(missionId);
                    }
                }
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.APPRENTICE ||
                 missionCfg.Type == (int)MISSION_TYPE.MASTER)
        {
            if (m_masterMissionList.IndexOf(missionId) == -1)
            {
                m_masterMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.QUIZ)
        {
            if (m_quizMissionList.IndexOf(missionId) == -1)
            {
                m_quizMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.ACHIEVEMENT)
        {
            if (m_achievementMissionList.IndexOf(missionId) == -1)
            {
                m_achievementMissionList.Add(missionId);
            }
        }
        else if (isNewHandTask(missionId))
        {
            if (m_newHandMissionList.IndexOf(missionId) == -1)
            {
                m_newHandMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.HEROTRAINMISSION)
        {
            if (m_herotrainMissionList.IndexOf(missionId) == -1)
            {
                m_herotrainMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.BOUNTY)
        {
            if (m_bountyMissionList.IndexOf(missionId) == -1)
            {
                m_bountyMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.BOUNTYACTIVE)
        {
            if (m_bountyActiveMissionList.IndexOf(missionId) == -1)
            {
                m_bountyActiveMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.SOUL)
        {
            if (m_soulMissionList.IndexOf(missionId) == -1)
            {
                m_soulMissionList.Add(missionId);
            }
        }
        else if (missionCfg.Type == (int)MISSION_TYPE.HEROMEDAL)
        {
            if (m_heroMedalMissionList.IndexOf(missionId) == -1)
            {
                m_heroMedalMissionList.Add(missionId);
            }
        }
        else
        {
            int type = getHeroTaskType(missionId);
            if (type > 0)
            {
                if (!m_heroCardMissionDIC.ContainsKey(type))
                {
                    m_heroCardMissionDIC.Add(type, new List<int>());
                }
                if (m_heroCardMissionDIC[type].IndexOf(missionId) == -1)
                {
                    m_heroCardMissionDIC[type].Add(missionId);
                }
            }
        }

        // Counters move only for modifies that are not deletes. DONE adds 1, GOTREWARD subtracts
        // 1, and any other status leaves them. Example: reward_DailyTaskNum is 2 and a daily
        // mission is modified to DONE, giving 3 and DailyMission shows 3. Its later GOTREWARD
        // modify brings the count back to 2.
        if (fire_event && dealType != DEALTYPE_DEL)
        {
            if (mission.m_status == SyncMission.MISSION_STATE.DONE)
            {
                // New-hand, card and daily come first, as in HandleProto. The remaining kinds have
                // distinct config types, so their order does not change which counter moves.
                if (isNewHandTask(missionId))
                {
                    reward_newHandNum++;
                }
                else if (isCardMission(missionId))
                {
                    singleton.reward_CardMissionNum++;
                }
                else if (isDailyTask(missionId))
                {
                    singleton.reward_DailyTaskNum++;
                }
                else if (isAchievementKillerTask(missionId))
                {
                    singleton.reward_Achievement_Killer_TaskNum++;
                    // Achievement completions are also reported to AchievementDataMananger.
                    // Claiming one reports nothing there.
                    AchievementDataMananger.singleton.AchievementDone(missionId);
                }
                else if (isAchievementSurvivorTask(missionId))
                {
                    singleton.reward_Achievement_Survivor_TaskNum++;
                    AchievementDataMananger.singleton.AchievementDone(missionId);
                }
                else if (isAchievementCommonTask(missionId))
                {
                    singleton.reward_Achievement_Common_TaskNum++;
                    AchievementDataMananger.singleton.AchievementDone(missionId);
                }
                else if (isBountyMission(missionId))
                {
                    singleton.reward_BountyMissionNum++;
                }
                else if (isGrowTask(missionId))
                {
                    singleton.reward_GrowTaskNum++;
                }
                else if (isTrainTask(missionId))
                {
                    singleton.reward_TrainNum++;
                }
                else if (isInviteOldPlayerTask(missionId))
                {
                    singleton.reward_InviteOldPlayerNum++;
                }
                else if (isOldPlayerTask(missionId))
                {
                    singleton.reward_OldplayerNum++;
                }
                else
                {
                    reward_num++;
                }
            }
            else if (mission.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                // This mirrors the DONE chain above branch for branch, so a claim undoes the
                // increment its completion made.
                if (isNewHandTask(missionId))
                {
                    reward_newHandNum--;
                }
                else if (isCardMission(missionId))
                {
                    singleton.reward_CardMissionNum--;
                }
                else if (isDailyTask(missionId))
                {
                    singleton.reward_DailyTaskNum--;
                }
                else if (isAchievementKillerTask(missionId))
                {
                    singleton.reward_Achievement_Killer_TaskNum--;
                }
                else if (isAchievementSurvivorTask(missionId))
                {
                    singleton.reward_Achievement_Survivor_TaskNum--;
                }
                else if (isAchievementCommonTask(missionId))
                {
                    singleton.reward_Achievement_Common_TaskNum--;
                }
                else if (isBountyMission(missionId))
                {
                    singleton.reward_BountyMissionNum--;
                }
                else if (isGrowTask(missionId))
                {
                    singleton.reward_GrowTaskNum--;
                }
                else if (isTrainTask(missionId))
                {
                    singleton.reward_TrainNum--;
                }
                else if (isInviteOldPlayerTask(missionId))
                {
                    singleton.reward_InviteOldPlayerNum--;
                }
                else if (isOldPlayerTask(missionId))
                {
                    singleton.reward_OldplayerNum--;
                }
                else
                {
                    reward_num--;
                }
            }

            // Bubbles and events refresh for every non-delete modify, whatever its status, using
            // the counters as they now stand.
            if (singleton.reward_newHandNum > 0)
            {
                BubbleManager.SetBubble("NewHandTask", true, true);
            }
            else
            {
                BubbleManager.SetBubble("NewHandTask", false, true);
            }
          
            BubbleManager.SetBubble("DailyMission", reward_DailyTaskNum,true);
            BubbleManager.SetBubble("AchievementAll", reward_Achievement_Killer_TaskNum + reward_Achievement_Survivor_TaskNum + reward_Achievement_Common_TaskNum,true);
            BubbleManager.SetBubble("AchievementCommon", reward_Achievement_Common_TaskNum,true);
            BubbleManager.SetBubble("AchievementKiller", reward_Achievement_Killer_TaskNum,true);
            BubbleManager.SetBubble("AchievementSurvivor", reward_Achievement_Survivor_TaskNum,true);
            BubbleManager.SetBubble("BountyMission", reward_BountyMissionNum > 0, true);
            BubbleManager.SetBubble("GrowUpMission", reward_GrowTaskNum,true);
            BubbleManager.SetBubble("TrainBubble", (singleton.reward_TrainNum > 0), true);
            BubbleManager.SetBubble("Old_player_invite", reward_InviteOldPlayerNum > 0, true);
            BubbleManager.SetBubble("Old_player", reward_OldplayerNum > 0, true);


            GameDispatcher.Dispatch("proxy_daily_mission_data_updated");
            GameDispatcher.Dispatch("proxy_bounty_mission_data_updated");
        }
    }

    /// <summary>
    /// 请求玩家任务状态的数据
    /// </summary>
    public static void RequestPlayerMissionData()
    {
        // Sends the request and returns at once. Nothing local changes here.
        NetLayer.Send(new tos_player_mission_data());
    }
    /// <summary>
    /// Ids treated as claimed. It is refilled by the full sync, appended to by deletes and read by
    /// GetMission, and it stays null until the first instance is built.
    /// </summary>
    public static List<int> FinishList;
}
