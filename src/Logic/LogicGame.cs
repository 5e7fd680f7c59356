/*
 * Runs one match as a frame-stepped simulation fed by commands. DoCmd can write each command to a
 * stream. It then sends player commands to their PlayerCtrl and system commands to the init, join,
 * skill-cast and stop handlers. InitGame must come first: it loads the rule and map configs, seeds
 * the random generator, builds Physics and PathFinder, spawns scene items and sets the end frame.
 * Each Update ticks live objects, moves pending creations and removals into the typed lists,
 * re-evaluates buff conditions and the surrender vote, runs the game mode, and asks the mode for a
 * result when flagged or at the end frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Logic
{
    /// <summary>
    /// Instances come only from CreateGame because the constructor is private; callers normally
    /// hold the ILogicGame interface.
    /// </summary>
    class LogicGame : ILogicGame
    {
        #region 公共对外接口
        /// <summary>
        /// Starts at int.MaxValue so Update cannot stop on time before InitGame replaces it with
        /// the MatchTime config in seconds multiplied by FPS.
        /// </summary>
        private int mEndFrame = int.MaxValue;

        /// <summary>
        /// Update compares the frame counter with this value after the game mode has run, so
        /// setting it at or below the current frame ends the match on the next Update.
        /// </summary>
        public int EndFrame    // 游戏结束帧
        {
            get { return mEndFrame; }
            set { mEndFrame = value; }
        }
        /// <summary>
        /// Stays null until InitGame runs CreateGameModeObj.
        /// </summary>
        public BaseGameMode CurGameMode
        {
            get { return mCurrentGameMode; }
        }
        public int MyCtrlId
        {
            get { return mMyCtrlId; }
        }
        public ConfigGameRuleLine CfgGameRule
        {
            get { return mGameRuleLine; }
        }
        public int FrameCount
        {
            get { return mFrameCount; }
        }
        public ConfigMap CurMap
        {
            get { return mMapCfg; }
        }
        public ConfigTiledMap CurTiledMap
        {
            get { return mTiledMapCfg; }
        }
        public PathFinder PathFinder
        {
            get { return mPathFinder; }
        }
        public ConfigMapListLine CurMapList
        {
            get { return mMapListCfg; }
        }
        public Physics Physics
        {
            get { return mPhysics; }
        }

        /// <summary>
        /// 当场上的庄家或者闲家死亡或者逃脱时，
        /// 设置检查游戏结果的标记，GameClassic.Update方法中会设置到NotifyCheckGameResult上
        /// </summary>
        public bool NotifyCheckGameResult
        {
            // Update consumes this flag: when it is set, Update calls CalcGameResult on the game
            // mode and clears it in the same frame.
            get;
            set;
        }
        /// <summary>
        /// While false, Update returns at once, so neither the frame counter nor any object
        /// advances; StopGame and ResumeGame toggle it.
        /// </summary>
        private bool mRunning = true;
        private string mGameRule = "";
        /// <summary>
        /// InitGame passes this list and mSceneItemList to Physics by reference, so Physics sees
        /// every object that a later Update merges into them.
        /// </summary>
        private List<Actor> mActorList = new List<Actor>();
        private List<SceneItem> mSceneItemList = new List<SceneItem>();

        /// <summary>
        /// Filled in Update's merge step with every merged actor that is not a Survivor, and
        /// trimmed in the removal step.
        /// </summary>
        private List<Killer> mKillerList = new List<Killer>();
        public List<Killer> Killers
        {
            get { return mKillerList;}
        }
        private List<Survivor> mSurvivorList = new List<Survivor>();
        public List<Survivor> Survivors
        {
            get { return mSurvivorList;}
        }
        /// <summary>
        /// Gets every merged ExitGate but is not trimmed on removal, so readers check Removed
        /// themselves, as UpdateEscapeAvailable does.
        /// </summary>
        private List<ExitGate> mExitGateList = new List<ExitGate>();
      
        public List<ExitGate> ExitGates
        {
            get { return mExitGateList;}
        }
        private List<Launcher> mLauncherList = new List<Launcher>();
        /// <summary>
        /// Like mExitGateList, this list keeps removed machines; the repair count in
        /// UpdateEscapeAvailable skips them through Removed.
        /// </summary>
        private List<FireworksMachine> mFireworksList = new List<FireworksMachine>();
        public List<FireworksMachine> FireworksList
        {
            get { return mFireworksList; }
        }
        public List<Actor> Actors
        {
            get { return mActorList;}
        }
        public List<Launcher> Launchers
        {
            get { return mLauncherList; }
        }

        /// <summary>
        /// mObjectList holds the objects that Update ticks. mCreateList and mRemoveList buffer
        /// changes made during a frame, so the tick loop never adds to or removes from the list it
        /// is walking.
        /// </summary>
        private List<MapObj> mObjectList = new List<MapObj>();
        private List<MapObj> mCreateList = new List<MapObj>();
        private List<MapObj> mRemoveList = new List<MapObj>();
        /// <summary>
        /// Slot i belongs to PlayerCtrlId i+1; JoinPlayer fills gaps with null, so a slot can be
        /// null until its player joins.
        /// </summary>
        private List<Actor.PlayerCtrl> mPlayerCtrlList = new List<Actor.PlayerCtrl>();

        /// <summary>
        /// Only UpdateEscapeAvailable sets this, once the repaired count reaches
        /// mTotalFireworkMachineCnt; nothing in this class resets it.
        /// </summary>
        private bool mUnlockGateAvailable = false;
        public bool UnlockGateAvailable
        {
            get { return mUnlockGateAvailable; }
        }
        private bool mUnlockExitHoleAvailable = false;
        public bool UnlockExitHoleAvailable
        {
            get { return mUnlockExitHoleAvailable; }
            set { mUnlockExitHoleAvailable = value; }
        }
        /// <summary>
        /// Becomes true when the repaired-machine count reaches the ExitHoleShow config value.
        /// </summary>
        private bool mShowExitHoleAvailable = false;
        public bool ShowExitHoleAvailable
        {
            get { return mShowExitHoleAvailable; }
        }
        public bool ExitGateOpen;
        /// <summary>
        /// 当前状态是否可以发起投票
        /// </summary>
        public bool CanSurrender
        {
            get
            {
                // The CanLaunch part comes from the last UpateSurrenderParam call, so it lags by
                // up to a frame. The CD part is true once the stored CD frame of the surrender
                // config line is no longer ahead of FrameCount.
                return mSurrenderParam.CanLaunch && (!IsSkillInCD(mSurrenderCfgLine));
            }
        }

        public bool CanLogicVote
        {
            get
            {
                // Needs the logic-valid frame of the surrender line to be ahead of FrameCount;
                // CanViewVote checks a separate view-valid frame, so the two windows can end on
                // different frames.
                return mSurrenderParam.IsVoting && IsSkillInLogicValid(mSurrenderCfgLine);
            }
        }

        public bool CanViewVote
        {
            get
            {
                return mSurrenderParam.IsVoting && IsSkillInViewValid(mSurrenderCfgLine);
            }
        }
        /// <summary>
        /// 大门解锁进度
        /// </summary>
        public double ExitGateUnLockStageRatio
        {
            get
            {
                // Stage -1 means no stage has been reached and gives 0; a stage past the end of
                // the array gives 1; otherwise the OpenGateRatio config entry at that stage is
                // returned, e.g. ratios {0.3, 0.6} and stage 1 give 0.6.
                if (mExitGateUnLockStage < 0 || mExitGateUnLockStageRatioArray == null)
                    return 0;
                else if (mExitGateUnLockStage >= mExitGateUnLockStageRatioArray.Length)
                    return 1;
                else
                    return mExitGateUnLockStageRatioArray[mExitGateUnLockStage];
            }
        }
        /// <summary>
        /// 带钥匙是否可以开门的限制比例
        /// </summary>
        public double ExitGateLimitRatio
        {
            get
            {
                // The first OpenGateRatio entry, or 1 when that config is missing or empty.
                if (mExitGateUnLockStageRatioArray != null && mExitGateUnLockStageRatioArray.Length > 0)
                {
                    return mExitGateUnLockStageRatioArray[0];
                }else
                    return 1;
            }
        }

        /// <summary>
        /// -1 means no unlock stage has been reached; UpdateUnLockExitGateStage raises it by at
        /// most one per call.
        /// </summary>
        private int mExitGateUnLockStage = -1;
        private int mFixedFireworkMachineCnt=0; // 初始没有修好烟花机
        public int FixedFireworkMachineCnt     // 已修理的烟花机数量
        {
            get { return mFixedFireworkMachineCnt; }
        }

        /// <summary>
        /// Set in InitGame to the last OpenGatePrecondition entry, or to int.MaxValue when the rule
        /// has none, so that IsExitGatesActived and the gate unlock in UpdateEscapeAvailable cannot
        /// trigger.
        /// </summary>
        private int mTotalFireworkMachineCnt;
        public int TotalFireworkMachineCnt
        {
            get { return mTotalFireworkMachineCnt; }
        }

        /// <summary>
        /// This public field and the statistic fields below it are not written in this class; the
        /// properties only expose them.
        /// </summary>
        public int fourSurvivorLockerOnCellarChair = 0;
        public int FourSurvivorLockerOnCellarChair
        {
            get { return fourSurvivorLockerOnCellarChair; }
        }

        public List<int> fireMachineRepairedFrame = new List<int>();    // 每台烟花机被修好的帧数
        public List<int> FireMachineRepairedFrame
        {
            get { return fireMachineRepairedFrame; }
        }

        public List<int> survivorDeadFrame = new List<int>();           // 所有求生者死亡的帧数
        public List<int> SurvivorDeadFrame
        {
            get { return survivorDeadFrame; }
        }

        public int firstFindFireworksMachine = 0;                       // 第一次发现烟花机的时间   三局两胜专用
        public int FirstFindFireworksMachine
        {
            get { return firstFindFireworksMachine; }
        }

        public int firstFindEnemy = 0;                                  // 第一次发现敌人时间1  三局两胜专用
        public int FirstFindEnemy
        {
            get { return firstFindEnemy; }
        }

        public int exitHoleOpenNum = 0;                                 // 已打开矿洞个数
        public int ExitHoleOpenNum
        {
            get { return exitHoleOpenNum; }
        }

        /// <summary>
        /// Entry i is the repaired-machine count needed to reach unlock stage i, and InitGame takes
        /// the last entry as the total; mExitGateUnLockStageRatioArray holds the matching ratio for
        /// each stage.
        /// </summary>
        private double[] mExitGateUnLockStageArray;
        private double[] mExitGateUnLockStageRatioArray;
        private int mShowExitHoleNeedFixFireworkMachineCnt;
        public bool IsExitGatesActived
        {
            get
            {
                return mFixedFireworkMachineCnt >= mTotalFireworkMachineCnt;
            }
        }
        public double GameTime
        {
            get
            {
                // Converts elapsed frames to seconds by dividing by LogicConst.FPS;
                // UpdateBuffAutoCast throttles itself on this value.
                return mFrameCount/LogicConst.FPS;
            }
        }
        public double RemainTime
        {
            get
            {
                // Seconds left until mEndFrame; before InitGame this is measured against
                // int.MaxValue.
                return (mEndFrame-mFrameCount)/LogicConst.FPS;
            }
        }
        // 投降倒计时
        public double RemainCDTime
        {
            get
            {
                // Seconds until the surrender line's stored CD frame passes, 0 once it has.
                return SkillRemainCDTime(mSurrenderCfgLine);
            }
        }
        // 投票时间限制
        public double RemainValidTime
        {
            get
            {
                return SkillRemainViewValidTime(mSurrenderCfgLine);
            }
        }
        // 投票时长
        public int SurrenderValidTime
        {
            get
            {
                // Param2 of the surrender config line is truncated to whole seconds.
                return (int)mSurrenderCfgLine.Param2;
            }
        }

        private EventCallBack mEventCallBack;
        public EventCallBack CallBack
        {
            get { return mEventCallBack; }
            // CastEvent calls this delegate for every event, before the object's own callback.
            set
            {
                mEventCallBack = value;
            }
        }
        public bool IsRunning
        {
            get { return mRunning; }
        }
        public int NextID
        {
            // Pre-increments, so the first id is 1 and each read uses up an id: reading the
            // property twice gives two different ids.
            get { return ++mMaxId; }
        }

        public static ILogicGame CreateGame()
        {
            return new LogicGame();
        }
        private LogicGame()
        {
            // CanLaunch starts true and is recomputed on every running Update; the three frame
            // dictionaries start empty, so every lookup begins at frame 0 and no skill is in CD.
            mSurrenderParam = new SurrenderParam()
            {
                CanLaunch = true,
                IsVoting = false,
                mSkillsCDFrame = new Dictionary<int, int>(),
                mSkillsLogicValidFrame = new Dictionary<int, int>(),
                mSkillsViewValidFrame = new Dictionary<int, int>(),
                mDicVote = new Dictionary<long, EnumVoteType>()
            };
            // Row 1001 of ConfigSkillCast becomes the line that every surrender CD and vote-window
            // query below passes in.
            ConfigMgr.GetTextCfg<ConfigSkillCast>().TryGet(1001, out mSurrenderCfgLine);
        }

        /// <summary>
        /// A null stream turns recording off; the writer wraps the caller's stream and this class
        /// never disposes it.
        /// </summary>
        public void SetRecord(Stream stream = null)
        {
            if (stream != null)
            {
                mRecordWriter = new BinaryWriter(stream);
            }
            else
            {
                mRecordWriter = null;
            }
        }

        /// <summary>
        /// The global callback fires before the object's callback, and obj may be null for
        /// game-wide events such as GameInited.
        /// </summary>
        public void CastEvent(EventType typ, MapObj obj = null, UnionParam other=null)
        {
            if (mEventCallBack != null)
            {
                mEventCallBack(this, typ, obj, other);
            }
            if (obj != null && obj.CallBack != null)
            {
                obj.CallBack(typ,other);
            }
        }

        public void AddObject(MapObj obj)
        {
            // The object stays out of every list until the merge step of the next Update, so it is
            // not ticked or found by list scans before then.
            mCreateList.Add(obj);
        }
        public void RemoveObject(MapObj obj)
        {
            // Removing the same object twice fails this assertion. OnRemoved runs at once, but the
            // lists drop the object only in Update's removal step, and until then the tick loop
            // skips it through Removed.
            LogicUtil.Assert(!obj.Removed);
            mRemoveList.Add(obj);
            obj.OnRemoved();
        }

        public void DoCmd(CtrlCmd c)
        {
            // Each record is the frame as Int32, a UInt16 length and the command payload. The
            // length is written first as 0 and patched after Save. It counts its own two bytes: a
            // 10-byte payload starting at pos gives pos2 = pos + 12, so 12 is stored.
            if (mRecordWriter != null)
            {
                mRecordWriter.Write(mFrameCount);
                var stream = mRecordWriter.BaseStream;
                var pos = stream.Position;
                mRecordWriter.Write((UInt16)0);
                c.Save(mRecordWriter);
                var pos2 = stream.Position;
                stream.Position = pos;
                mRecordWriter.Write((UInt16)(pos2 - pos));
                // Puts the stream back at the end so that the next record follows this one.
                stream.Position = pos2;
            }
            var cmd = c as CtrlCmdPlayer;
            if (cmd != null)
            {// 客户端控制命令
                Actor.PlayerCtrl player = null;
                // PlayerCtrlId is 1-based; ids outside 1..Count, or slots still null, are logged
                // and the command is dropped.
                if (cmd.PlayerCtrlId >= 1 && cmd.PlayerCtrlId <= mPlayerCtrlList.Count)
                {
                    player = mPlayerCtrlList[cmd.PlayerCtrlId-1];
                }
                if (player == null)
                {
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogWarning("player[{0}] not found", cmd.PlayerCtrlId);
                    }
                    return;
                }
                player.DoCmd(cmd);
            }
            else
            {// 系统命令
                // Any command that is not a CtrlCmdPlayer is handled as a CtrlCmdSys. PlayerLeave
                // is accepted but does nothing, and an unknown cmd throws.
                var syscmd = c as CtrlCmdSys;
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("{1}:[{0}]CMD.{2}", FrameCount, syscmd.PlayerCtrlId, syscmd.cmd);
                }
                switch (syscmd.cmd)
                {
                    case CtrlCmdSys.CMD.InitGame:
                        InitGame(syscmd);
                        break;
                    case CtrlCmdSys.CMD.StopGame:
                        StopGame();
                        break;
                    case CtrlCmdSys.CMD.PlayerJoin:
                        JoinPlayer(syscmd);
                        break;
                    case CtrlCmdSys.CMD.SkillCast:
                        ActorCastSkill(syscmd);
                        break;
                    case CtrlCmdSys.CMD.PlayerLeave:
                        break;
                    default:
                        throw new Exception("unknown system cmd: " + syscmd.cmd);
                }
            }
        }

        private void InitGame(CtrlCmdSys cmd)
        {
            string mapId;
            using (var reader = cmd.Reader())
            {
                // The payload order is map id, rule id, then random seed; the seed must be set
                // before InitSceneItems, because spawning draws random numbers.
                mapId = reader.ReadString();
                mGameRule = reader.ReadString();
                mRand = reader.ReadUInt32();
            }

            // The game mode is created before the map configs, but its Init runs only at the end,
            // after scene items, end frame and unlock stages are set.
            mGameRuleLine = ConfigMgr.GetTextCfg<ConfigGameRule>()[mGameRule];
            mCurrentGameMode = CreateGameModeObj(mGameRuleLine.GameType);
            mMapListCfg = ConfigMgr.GetTextCfg<ConfigMapList>()[mapId];
            mMapCfg = ConfigMgr.GetMapCfg(mMapListCfg.Model);
            mTiledMapCfg = ConfigMgr.GetTiledMapCfg(mMapListCfg.Model);
            // Physics receives the live scene-item and actor lists, which are still empty here;
            // items spawned below enter them at the next Update's merge.
            mPhysics = new Physics(mMapCfg.Colliders, mSceneItemList, mActorList);
            mPathFinder = new PathFinder(mTiledMapCfg.Tiles,
                mTiledMapCfg.TileCountX, mTiledMapCfg.TileCountZ,
                mTiledMapCfg.MinPoint, mTiledMapCfg.TileSize);

            InitSceneItems();
            // MatchTime in seconds times FPS, truncated to whole frames.
            mEndFrame = (int)(ConfigMgr.FightMisc["MatchTime"].ValueInt * LogicConst.FPS);
            mExitGateUnLockStageArray = mGameRuleLine.OpenGatePrecondition;
            if (mExitGateUnLockStageArray != null)
            {
                // The last threshold is the number of machines that must be repaired to power the
                // gates.
                mTotalFireworkMachineCnt = (int)mExitGateUnLockStageArray[mExitGateUnLockStageArray.Length - 1];
                mExitGateUnLockStageRatioArray = ConfigMgr.FightMisc["OpenGateRatio"].ValueArray;
                // Runs with a repaired count of 0, so if the first threshold is 0 the match starts
                // at stage 0 and GateHalfOpen triggers on actors at once; none have joined yet at
                // this point.
                UpdateUnLockExitGateStage();
            }
            else
            {
                mTotalFireworkMachineCnt = int.MaxValue;
            }
            // Repaired-machine count at which UpdateEscapeAvailable sets ShowExitHoleAvailable.
            mShowExitHoleNeedFixFireworkMachineCnt = ConfigMgr.FightMisc["ExitHoleShow"].ValueInt;
            // GameInited is cast last, so listeners see a fully built map and mode.
            mCurrentGameMode.Init();
            CastEvent(EventType.GameInited);
        }

        /// <summary>
        /// 创建对局模式
        /// </summary>
        BaseGameMode CreateGameModeObj(string gameMode)
        {
            // Only "GameHide" picks GameHide; any other string, including null, falls through to
            // GameClassic.
            switch (gameMode)
            {
                case "GameHide":
                    return new GameHide(this);
                default:
                    break;
            }
            return new GameClassic(this);
        }
        //结束游戏
        public void StopGame()
        {
            // Only clears the running flag; an Update that triggers this still finishes its own
            // frame and then computes the result.
            mRunning = false;
        }
        //重新开始游戏
        public void ResumeGame()
        {
            mRunning = true;
        }
        public void SetMyCtrlId(int ctrlId)
        {
            mMyCtrlId = ctrlId;
        }

        void InitSceneItems()
        {
            var type = typeof (ConfigMapListLine);
            // Walks SceneItemType values 1 through 13 in order, and this order fixes the order in
            // which random numbers are used for spawning; Killer and Survivor are skipped because
            // their born points come from the Pop methods.
            for (int i = 1; i < 14; ++i)
            {
                var itemType = (SceneItemType) i;
                if (itemType == SceneItemType.Killer ||
                    itemType == SceneItemType.Survivor)
                {
                    continue;
                }
                // Reflection finds the ConfigMapListLine field named after the enum value; a
                // missing field is logged and that type is skipped.
                var field = type.GetField(itemType.ToString());
                if (( null == field ) )
                {
                    LogicUtil.LogError("【找程序】ConfigMapListLine类中未找到[{0}]字段", itemType);
                    continue;
                }
                CreateSceneItem((CfgBornPointGroup[])field.GetValue(mMapListCfg), itemType);
            }
        }
        void CreateSceneItem(CfgBornPointGroup[] groups, SceneItemType itemType)
        {
            // A type with no configured groups spawns nothing and uses no random numbers.
            if (groups == null || groups.Length == 0)
            {
                return;
            }
            Assembly assembly = Assembly.GetExecutingAssembly();
            for (int i = 0; i < groups.Length; ++i)
            {
                var group = groups[i];
                // Shuffles the born-point groups matching the configured group name; each of the
                // first num groups then gets one item, so two items never share a group.
                var bornPointGroups = RandomSort<BornPointGroup>(mMapCfg.GenerateBornPointGroupsByName(itemType, group.groupName));
                // A group asking for more items than the map has born-point groups is logged and
                // skipped entirely, with no partial spawn.
                if (group.num > bornPointGroups.Count)
                {
                    LogicUtil.LogError("【找策划】MapList配置的[{0}]出生数量[{1}]大于地图中的出生点组数量[{2}]",
                        itemType, group.num, bornPointGroups.Count);
                    continue;
                }
                for (int n = 0; n < group.num; n++)
                {
                    // Creates the class named "Logic." plus the enum name, through a constructor
                    // that takes this game.
                    var item = (SceneItem)assembly.CreateInstance("Logic." + itemType, false,
                                                            BindingFlags.CreateInstance, null, new Object[] { this }, System.Globalization.CultureInfo.CurrentCulture, null);
                    if (item == null)
                    {
                        LogicUtil.LogError("【找程序】没有定义{0}物品类", itemType);
                        // A missing item class ends this call, so later groups of the same type
                        // are skipped as well.
                        return;
                    }
                    item.LoadCfg(group.itemId);
                    // Inside its assigned group the item takes a random born point, and the group
                    // name is passed along.
                    item.Born(Rand(bornPointGroups[n].BornPoints),
                            bornPointGroups[n].GroupName);
                    AddObject(item);
                }
            }
        }

        private List<BornPointGroup> mKillerBpList;
        public BornPointGroup PopKillerBpGroup()
        {
            // The actor born-group name is drawn once and shared by killers and survivors, so both
            // sides spawn within the same named layout.
            if (mActorRandomGroupName == null)
            {
                mActorRandomGroupName = Rand(mMapCfg.ActorBornPointGroupNameList);
            }
            // When the list is first needed or used up it is refilled with a freshly shuffled
            // copy, so once every group has been handed out they repeat in a new order.
            if (mKillerBpList == null || mKillerBpList.Count == 0)
            {
                mKillerBpList = RandomSort<BornPointGroup>(
                    mMapCfg.GenerateBornPointGroupsByName(SceneItemType.Killer, mActorRandomGroupName));
            }
            // Returns null when the map has no killer groups under the chosen name.
            if (mKillerBpList.Count == 0)
            {
                LogicUtil.LogError("没有找到Killer出生点");
                return null;
            }
            var result = mKillerBpList[0];
            mKillerBpList.RemoveAt(0);
            return result;
        }

        private List<BornPointGroup> mSurvivorBpList;
        public BornPointGroup PopSurvivorBpGroup()
        {
            // Uses the same shared group name as PopKillerBpGroup; whichever Pop runs first draws
            // it.
            if (mActorRandomGroupName == null)
            {
                mActorRandomGroupName = Rand(mMapCfg.ActorBornPointGroupNameList);
            }
            // Refills on exhaustion exactly as the killer list does.
            if (mSurvivorBpList == null || mSurvivorBpList.Count == 0)
            {
                mSurvivorBpList = RandomSort<BornPointGroup>(
                    mMapCfg.GenerateBornPointGroupsByName(SceneItemType.Survivor, mActorRandomGroupName));
            }
            if (mSurvivorBpList.Count == 0)
            {
                LogicUtil.LogError("没有找到Survivor出生点");
                return null;
            }
            var result = mSurvivorBpList[0];
            mSurvivorBpList.RemoveAt(0);
            return result;
        }

        public void UpdateEscapeAvailable()
        {
            // Recounts from zero on every call instead of adding one, so repeated calls for the
            // same repair do not count it twice; removed machines are ignored.
            mFixedFireworkMachineCnt = 0;
            for (int i = 0; i < mFireworksList.Count; ++i)
            {
                var item = mFireworksList[i];
                if (!item.Removed )
                {
                    mFixedFireworkMachineCnt += (item.Status == FireworksMachineStatus.Repaired ? 1 : 0);
                }
            }
            UpdateUnLockExitGateStage();
            // ShowExitHoleAvailable is never reset here, so it stays true once reached.
            if(mFixedFireworkMachineCnt >= mShowExitHoleNeedFixFireworkMachineCnt)
            {
                mShowExitHoleAvailable = true;
            }
            // This block is not guarded by mUnlockGateAvailable, so each call made while the count
            // is at or above the total repeats the GateHasPower trigger, the gate notifications
            // and the forced repairs.
            if (mFixedFireworkMachineCnt >= mTotalFireworkMachineCnt)
            {
                mUnlockGateAvailable = true;
                BuffTriggerAllActors(Actor.AutoCastType.GateHasPower);
                for (int i = 0; i < mExitGateList.Count; ++i)
                {
                    var item = mExitGateList[i];
                    if (!item.Removed)
                    {
                        item.CastEventToNotifyToSurvivors(1, null);
                        item.CastEventToNotifyToKiller(4);
                    }
                }
                for (int i = 0; i < mFireworksList.Count; ++i)
                {
                    var item = mFireworksList[i];
                    // Unrepaired machines still on the map are marked repaired once the gates have
                    // power.
                    if (!item.Removed && item.Status != FireworksMachineStatus.Repaired)
                    {
                        item.SetRepaired();
                    }
                }
            }
            CastEvent(EventType.UpdateMatchInfo);
        }

        private void UpdateUnLockExitGateStage()
        {
            // Advances at most one stage per call. With thresholds {2, 4}, a count that jumps from
            // 0 to 4 reaches only stage 0 now, and stage 1 on the next call. Stage 0 triggers
            // GateHalfOpen on every actor.
            if(mExitGateUnLockStageArray != null && mExitGateUnLockStage!=mExitGateUnLockStageArray.Length-1 && mFixedFireworkMachineCnt>=mExitGateUnLockStageArray[mExitGateUnLockStage+1])
            {
                ++mExitGateUnLockStage;
                if (mExitGateUnLockStage == 0)
                {
                    BuffTriggerAllActors(Actor.AutoCastType.GateHalfOpen);
                }
            }
        }

        void JoinPlayer(CtrlCmdSys cmd)
        {
            using (var reader = cmd.Reader())
            {
                // playerCtrlId是从1开始的，索引需要-1
                int playerId = reader.ReadByte() - 1;
                if (playerId < 0)
                {
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogWarning("player[{0}] not found", playerId + 1);
                    }
                    return;
                }
                // Grows the list with nulls up to the id, so players may join out of order.
                while (mPlayerCtrlList.Count <= playerId)
                {
                    mPlayerCtrlList.Add(null);
                }
                // Joining twice with the same id fails this assertion.
                LogicUtil.Assert(mPlayerCtrlList[playerId] == null);
                var player = new Actor.PlayerCtrl();
                mPlayerCtrlList[playerId] = player;
                // Rewinds the reader to the start, so LoadData reads the whole payload, including
                // the id byte read above.
                reader.BaseStream.Position = 0;
                player.LoadData(reader, this);
                // The actor enters mActorList and the typed lists only at the next Update's merge
                // step; OnPlayerJoin runs before that.
                AddObject(player.GetActor());
                mCurrentGameMode.OnPlayerJoin(player);
            }
        }

        void ActorCastSkill(CtrlCmdSys cmd)
        {
            int playerId, skillId;
            using (var reader = cmd.Reader())
            {
                // The payload is a 1-based controller id byte followed by an Int32 skill id.
                playerId = reader.ReadByte() - 1;
                skillId = reader.ReadInt32();
            }

            if (playerId < 0 || playerId >= mPlayerCtrlList.Count)
            {
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogWarning("player[{0}] not found", playerId + 1);
                }
                return;
            }
            var player = mPlayerCtrlList[playerId];
            // Ids past the list are warned and dropped; an id inside the list whose slot is still
            // null reaches these assertions instead.
            LogicUtil.AssertObj(player);
            LogicUtil.AssertObj(player.GetActor());
            // The skill is clicked on the player's actor; the last three arguments are the fixed
            // values 1, false, false.
            player.GetActor().SkillClick(skillId, 1, false, false);
        }

        public void AddParamBuffToAllSurvivors(Actor caster, double param1, double param2)
        {
            // Goes over every Survivor in mActorList, with no Removed or Ignore check.
            for (int i = 0; i < mActorList.Count; ++i)
            {
                var item = mActorList[i] as Survivor;
                if (item != null)
                {
                    item.AddParamBuff(caster, param1, param2);
                }
            }
        }

        public void BuffTriggerAllActors(Actor.AutoCastType autoCast)
        {
            for (int i = 0; i < mActorList.Count; ++i)
            {
                var item = mActorList[i];
                if (!item.Removed)
                {
                    // Removed actors that are still waiting in the list are skipped.
                    item.TriggerAutoCast(autoCast, null);
                }
            }
        }
        public void BuffEnableAllActors(Actor.AutoEnabledType autoEnable, bool value)
        {
            for (int i = 0; i < mActorList.Count; ++i)
            {
                var item = mActorList[i];
                if (!item.Removed)
                {
                    item.CheckAutoEnabled(autoEnable, value);
                }
            }
        }

        public void Update()
        {
            if (!mRunning)
            {
                return;
            }
            // The counter advances before objects tick, so during their Update they see the new
            // frame number.
            ++mFrameCount;
            for (int i = 0; i < mObjectList.Count; ++i)
            {
                var item = mObjectList[i];
                if (!item.Removed)
                {
                    // Objects in mRemoveList are still in mObjectList here; the Removed check
                    // keeps them from ticking.
                    item.Update();
                }
            }
            // Objects queued during this frame or by earlier commands join the lists now; they are
            // ticked for the first time on the next Update.
            for (int i=0; i<mCreateList.Count; ++i)
            {
                var item = mCreateList[i];
                mObjectList.Add(item);
                if (item.IsActor)
                {
                    mActorList.Add(item as Actor);
                    if (item is Survivor)
                    {
                        mSurvivorList.Add(item as Survivor);
                        // Each time a survivor is merged, every actor already in mActorList,
                        // including the new survivor and any removed actor not yet purged, gets an
                        // AnySurvivorBorn trigger.
                        for (int j = 0; j < mActorList.Count; ++j)
                        {
                            mActorList[j].TriggerAutoCast(Actor.AutoCastType.AnySurvivorBorn, null);
                        }
                    }
                    else
                    {
                        mKillerList.Add(item as Killer);
                    }
                }
                else if (item.IsSceneItem)
                {
                    // Scene items also go into the matching typed lists and the physics quadtree;
                    // one item can match more than one type check.
                    mSceneItemList.Add(item as SceneItem);
                    if (item is FireworksMachine)
                    {
                        mFireworksList.Add(item as FireworksMachine);
                    }
                    if (item is Launcher)
                    {
                        mLauncherList.Add(item as Launcher);
                    }
                    if (item is ExitGate)
                    {
                        mExitGateList.Add(item as ExitGate);
                    }
                    // 只处理场景物品，因为角色是动态的（实时更新四叉树节点比较耗时）
                    mPhysics.AddQuadTreeNode(item as SceneItem);
                }
                CastEvent(EventType.CreateObject, item);
            }
            mCreateList.Clear();
            for (int i = 0; i < mRemoveList.Count; ++i)
            {
                var item = mRemoveList[i];
                // For objects of another type the casts give null, and List.Remove of a value not
                // present does nothing, so every list can be tried. Scene items leave only
                // mObjectList here.
                mObjectList.Remove(item);
                mActorList.Remove(item as Actor);
                mKillerList.Remove(item as Killer);
                mSurvivorList.Remove(item as Survivor);
                CastEvent(EventType.RemoveObject, item);
            }
            mRemoveList.Clear();

            // Buff conditions, the throttled auto-casts and the surrender vote are re-evaluated
            // after the merge, so they already see this frame's newcomers.
            UpdateBuffAutoEnable();
            UpdateBuffAutoCast();
            UpateSurrenderParam();
            if (mCurrentGameMode != null)
            {
                mCurrentGameMode.Update();
            }
            // Running out of time flags the result and stops the game; the check below then
            // computes the result in this same frame.
            if (mFrameCount >= mEndFrame)
            {
                NotifyCheckGameResult = true;
                StopGame();
            }
            if(NotifyCheckGameResult)
            {
                mCurrentGameMode.CalcGameResult();
                NotifyCheckGameResult = false;
            }
        }
        /// <summary>
        /// 检测逻辑事件
        /// 检测所有Buff的AutoEnable效果
        /// </summary>
        void UpdateBuffAutoEnable()
        {
            // For each non-ignored actor, counts non-ignored other survivors by squared distance:
            // 64, 100, 144 and 225 match radii 8, 10, 12 and 15. Only hung-up survivors count for
            // the three larger radii. A hung-up survivor 9 away adds to the radius-10 count (81 <=
            // 100) but not to radius 8.
            for (var i = 0; i < mActorList.Count; ++i )
            {
                var actor = mActorList[i];
                if (actor.Ignore)
                {
                    continue;
                }
                var result1 = 0;
                var result2 = 0;
                var result3 = 0;
                var result4 = 0;
                for (int j = 0; j < mActorList.Count; ++j )
                {
                    if (i == j)
                    {
                        continue;
                    }
                    var survivor = mActorList[j] as Survivor;
                    if (null != survivor)
                    {
                        if (survivor.Ignore)
                        {
                            continue;
                        }
                        if (actor.Pos.DistanceSquare(survivor.Pos) <= 64)
                        {
                            ++result1;
                        }
                        if (survivor.Status == SurvivorStatus.HangUp)
                        {
                            if (actor.Pos.DistanceSquare(survivor.Pos) <= 100)
                            {
                                ++result2;
                            }
                            if (actor.Pos.DistanceSquare(survivor.Pos) <= 144)
                            {
                                ++result3;
                            }
                            if (actor.Pos.DistanceSquare(survivor.Pos) <= 225)
                            {
                                ++result4;
                            }
                        }
                    }
                }
                // The exact-count flags and the at-least flags are set together; two survivors
                // within 8 turn on Survivor2InMyRange8, Survivor1InMyRange8More and
                // Survivor2InMyRange8More.
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor1InMyRange8, result1 == 1);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor2InMyRange8, result1 == 2);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor3InMyRange8, result1 == 3);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor1InMyRange8More, result1 >= 1);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor2InMyRange8More, result1 >= 2);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.Survivor3InMyRange8More, result1 >= 3);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.LockedSurvivor1InMyRange10More, result2 >= 1);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.LockedSurvivor1InMyRange12More, result3 >= 1);
                actor.CheckAutoEnabled(Actor.AutoEnabledType.LockedSurvivor1InMyRange15More, result4 >= 1);
            }

            // Second pass: the same idea for non-ignored killers within radius 8, but only the
            // at-least-one flag is set.
            for (var i = 0; i < mActorList.Count; ++i)
            {
                var actor = mActorList[i];
                if (actor.Ignore)
                {
                    continue;
                }
                var result = 0;
                for ( var j = 0; j < mActorList.Count; ++j)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    var killer = mActorList[j] as Killer;
                    if (null != killer)
                    {
                        if (killer.Ignore)
                        {
                            continue;
                        }
                        if (actor.Pos.DistanceSquare(killer.Pos) <= 64)
                        {
                            ++result;
                        }
                    }
                }
                actor.CheckAutoEnabled(Actor.AutoEnabledType.KillerInMyRange8, result >= 1);
            }

            // 剩余求生者数量
            var remainCount = 0;
            // Non-ignored survivors only; the count is shared by every survivor.
            for (int i = 0; i < mActorList.Count; ++i )
            {
                var survivor = mActorList[i] as Survivor;
                if (null != survivor)
                {
                    if (survivor.Ignore) //寻路那边会根据是否死亡，进行假死操作，这里面也会 ignore
                    {
                        continue;
                    }
                    ++remainCount;
                }
            }

            for(int i =0; i<mActorList.Count; ++i)
            {
                var survivor = mActorList[i] as Survivor;
                if (survivor==null || survivor.Ignore )
                {
                    continue;
                }
                // Only non-ignored survivors receive the remaining-count flags; with 2 left,
                // SurvivorRemain2, SurvivorRemain2Less and SurvivorRemain3Less are true.
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorRemain1, remainCount == 1);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorRemain2, remainCount == 2);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorRemain3, remainCount == 3);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorRemain2Less, remainCount <= 2);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorRemain3Less, remainCount <= 3);
            }

            var deadCount = 0;
            for (int i = 0; i < mActorList.Count; ++i)
            {
                var survivor = mActorList[i] as Survivor;
                if (null != survivor)
                {
                    // A survivor counts as dead when its Status is Dead, whether or not it is
                    // ignored.
                    if (survivor.Status == SurvivorStatus.Dead || survivor.Ignore)
                    {
                        if (survivor.Status == SurvivorStatus.Dead)
                        {
                            ++deadCount;
                        }
                    }
                }
            }
            for(int i=0; i<mActorList.Count; ++i)
            {
                var survivor = mActorList[i] as Survivor;
                if (survivor==null || survivor.Ignore)
                {
                    continue;
                }
                // With 2 dead, SurvivorDead2, SurvivorDead1More and SurvivorDead2More are true and
                // the others are false.
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead1, deadCount==1);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead2, deadCount==2);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead3, deadCount==3);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead4, deadCount==4);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead5, deadCount==5);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead1More, deadCount >= 1);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead2More, deadCount >= 2);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead3More, deadCount >= 3);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead4More, deadCount >= 4);
                survivor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorDead5More, deadCount >= 5);
            }

            var result_InjuredFallHangUp = 0;
            // Counts non-ignored survivors whose status includes any of Injured, Fall or HangUp,
            // passed as one combined mask.
            for(int i=0; i<mSurvivorList.Count; ++i)
            {
                var survivor = mSurvivorList[i];
                if (survivor.Ignore)
                {
                    continue;
                }
                if (survivor.InStatus(SurvivorStatus.Injured
                                     | SurvivorStatus.Fall
                                     | SurvivorStatus.HangUp))
                {
                    ++result_InjuredFallHangUp;
                }
            }
            for (int i = 0; i < mActorList.Count; ++i )
            {
                var actor = mActorList[i];
                if (null != actor && !actor.Ignore)
                {
                    // Unlike the survivor-only flags above, these go to every non-ignored actor,
                    // killers included.
                    actor.CheckAutoEnabled(Actor.AutoEnabledType.AnySurvivorInjuredFallHangUp, result_InjuredFallHangUp > 0);
                    actor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorInjuredFallHangUp2, result_InjuredFallHangUp == 2);
                    actor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorInjuredFallHangUp3, result_InjuredFallHangUp == 3);
                    actor.CheckAutoEnabled(Actor.AutoEnabledType.SurvivorInjuredFallHangUp4More, result_InjuredFallHangUp >= 4);
                }
            }
            //气态
            for (var i = 0; i < mActorList.Count; ++i)
            {
                var survivor = mActorList[i] as Survivor;
                if (survivor != null && !survivor.Ignore)
                {
                    // Recomputed every frame from UnlockGateAvailable, so exactly one of the two
                    // power flags is on.
                    survivor.CheckAutoEnabled(Actor.AutoEnabledType.GateHadPower, UnlockGateAvailable);
                    survivor.CheckAutoEnabled(Actor.AutoEnabledType.GateNoPower, !UnlockGateAvailable);
                }
            }
        }

        private double mAutoCastCheckTime;
        void UpdateBuffAutoCast()
        {
            // Runs at most once per 0.5 s of game time; the check time starts at 0, so the first
            // run happens once GameTime reaches 0.5.
            if (GameTime - mAutoCastCheckTime < 0.5)
            {
                return;
            }
            mAutoCastCheckTime = GameTime;
            // KillerLookAtSurvivorDir
            for(int i = 0; i < mKillerList.Count; ++i)
            {
                var killer = mKillerList[i];
                for (int j = 0; j < mSurvivorList.Count; ++j)
                {
                    var survivor = mSurvivorList[j];
                    if (survivor.Ignore)
                    {
                        continue;
                    }
                    // 求生者太远了看不到杀手，跳过
                    if (survivor.Prop.FindKillerLookAtRadius <= 0)
                    {
                        continue;
                    }
                    // Squared distances are compared, so a radius of 5 accepts survivors up to 25
                    // squared units away.
                    if (killer.Pos.DistanceSquare(survivor.Pos) > survivor.Prop.FindKillerLookAtRadius * survivor.Prop.FindKillerLookAtRadius)
                    {
                        continue;
                    }
                    // 求生者不是在面向杀手的昂头
                    if (!V3.IsFront(killer.CurDir, survivor.Pos - killer.Pos))
                    {
                        continue;
                    }
                    survivor.TriggerAutoCast(Actor.AutoCastType.KillerLookAtSurvivorDir, killer);
                }
            }
        }

        void UpateSurrenderParam()
        {
            // CanLaunch stays true only if every survivor is dead, escaped, fallen, lifted or hung
            // up; an empty survivor list leaves it true.
            mSurrenderParam.CanLaunch = true;
            for (int i = 0; i < mSurvivorList.Count; ++i)
            {
                var survivor = mSurvivorList[i];
                if (!survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped)
                    && !survivor.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp))
                {
                    mSurrenderParam.CanLaunch = false;
                    break;
                }
            }
            // Runs on every voting frame. When the remaining logic-valid time reaches 0, IsVoting
            // is cleared first, but the tally below still runs in that frame.
            if (mSurrenderParam.IsVoting && SkillRemainLogicValidTime(mSurrenderCfgLine) >= 0)
            {
                if (SkillRemainLogicValidTime(mSurrenderCfgLine) == 0)
                    mSurrenderParam.IsVoting = false;
                // The vote passes only if there is at least one entry and every entry is Agree; a
                // single None or other value blocks it.
                values = new List<EnumVoteType>(mSurrenderParam.mDicVote.Values);
                var flag = values.Count != 0;
                for (int i = 0; i < values.Count; i++)
                {
                    if (values[i] != EnumVoteType.Agree)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    // A passed vote ends voting, shows the Surrender tip to every actor, and ends
                    // the match through the result flag and StopGame.
                    mSurrenderParam.IsVoting = false;
                    for (int i = 0; i < mActorList.Count; ++i)
                    {
                        mActorList[i].TriggerBattleTip("Surrender");
                    }
                    NotifyCheckGameResult = true;
                    StopGame();
                }
            }
        }
        void CheckGameResult()
        {
        }

        public bool FindPath(V3 start, V3 target, ref List<V3> path,
            PathBlockTag blockTags = PathBlockTag.None)
        {
            // World positions become tile indices: subtract the map's MinPoint, divide by the tile
            // size, and truncate toward zero. With MinPoint.x = -50 and a tile size of 0.5, x =
            // -48.3 gives local 1.7 and tile column 3.
            var localStart = start - mTiledMapCfg.MinPoint;
            int sx = (int)(localStart.x / mTiledMapCfg.TileSize);
            int sz = (int)(localStart.z / mTiledMapCfg.TileSize);
            var localTarget = target - mTiledMapCfg.MinPoint;
            int tx = (int)(localTarget.x / mTiledMapCfg.TileSize);
            int tz = (int)(localTarget.z / mTiledMapCfg.TileSize);
            return mPathFinder.FindPathAStar(sx, sz, tx, tz, ref path, blockTags);
        }

        /// <summary>
        /// 根据碰撞体信息，计算影响的格子索引，并设置阻挡类型
        /// </summary>
        /// <returns>x1, z1, x2, z2</returns>
        public int[] AddPathBlock(ColliderInfo collider, PathBlockTag blockTags)
        {
            // The tiled map is flat, so a collider whose bottom is more than 2 above or below the
            // map height adds no block and returns an empty array.
            if (collider.min.y - mTiledMapCfg.Height > 2
                || collider.min.y - mTiledMapCfg.Height < -2)
            {// 栅格地图是平坦的，当碰撞体在地形上面2米或者下面2米的时候不添加shuju
                return new int[0];
            }
            var localMin = collider.min - mTiledMapCfg.MinPoint;
            int sx = (int)(localMin.x / mTiledMapCfg.TileSize);
            int sz = (int)(localMin.z / mTiledMapCfg.TileSize);
            var localMax = collider.max - mTiledMapCfg.MinPoint;
            int tx = (int)(localMax.x / mTiledMapCfg.TileSize);
            int tz = (int)(localMax.z / mTiledMapCfg.TileSize);
            // The inclusive tile bounds are returned so that RemovePathBlock can clear exactly the
            // same rectangle later.
            int[] ret = new int[] { sx, sz, tx, tz };
            for (int i = sx; i <= tx; ++i)
            {
                for (int j = sz; j <= tz; ++j)
                {
                    mPathFinder.AddBlockTags(i, j, blockTags);
                }
            }
            return ret;
        }
        public void RemovePathBlock(int[] blocks, PathBlockTag blockTags)
        {
            // An empty or short array, such as the one returned for an out-of-height collider,
            // removes nothing.
            if (null == blocks || blocks.Length < 4)
            {
                return;
            }
            int sx = blocks[0];
            int sz = blocks[1];
            int tx = blocks[2];
            int tz = blocks[3];
            for (int i = sx; i <= tx; ++i)
            {
                for (int j = sz; j <= tz; ++j)
                {
                    mPathFinder.RemoveBlockTags(i, j, blockTags);
                }
            }
        }

        public uint Rand()
        {
            // A linear congruential generator on a uint that wraps modulo 2^32 in the default
            // unchecked context. The same seed and the same sequence of calls give the same
            // numbers, so every call that draws a number must happen in the same order on every
            // run of a match.
            return mRand = mRand * 1103515245 + 12345;
        }
        public int Rand(int max)
        {
            return Rand(0, max);
        }
        public double Rand(double max)
        {
            return Rand(0.0, max);
        }
        // 返回的随机数字的范围是：[min, max)
        public int Rand(int min, int max)
        {
            // Scales the 32-bit draw to [min, max) with a 64-bit multiply and a 32-bit shift. For
            // a draw of 2^31 with min 0 and max 10, (2^31 * 10) >> 32 = 5. Because the draw is
            // below 2^32, max itself is never returned, and min == max gives min.
            return (int)(((long)Rand()*((long)max-(long)min))>>32)+min;
        }
        public double Rand(double min, double max)
        {
            // Dividing by 2^32 maps the draw into [0, 1) before it is scaled to the range.
            return Rand()*(max-min)/4294967296.0 + min;
        }
        public T Rand<T>(T[] array)
        {
            // A null or empty collection gives default(T) without drawing a number, which leaves
            // the random sequence unchanged.
            if (array == null || array.Length == 0)
            {
                return default(T);
            }
            return array[Rand(array.Length)];
        }
        public T Rand<T>(List<T> array)
        {
            if (array == null || array.Count == 0)
            {
                return default(T);
            }
            return array[Rand(array.Count)];
        }


        /// <summary>
        /// 概率，0，1
        /// </summary>
        public bool Probability0_1(double probability)
        {
            // Probabilities at or beyond either end return without drawing, so only values
            // strictly between 0 and 1 advance the generator.
            if (probability >= 1.0)
            {
                return true;
            }
            else if (probability <= 0.0)
            {
                return false;
            }
            else
            {
                return Rand(1.0) < probability;
            }
        }
        /// <summary>
        /// 概率，0-100
        /// </summary>
        public bool Probability0_100(double probability)
        {
            if (probability >= 100.0)
            {
                return true;
            }
            else if (probability <= 0.0)
            {
                return false;
            }
            else
            {
                // Rand(100) gives an integer 0..99, so a probability of 30 is true for draws
                // 0..29, i.e. 30 of 100 outcomes.
                return Rand(100) < probability;
            }
        }

        public List<T> RandomSort<T>(List<T> list)
        {
            // An in-place Fisher-Yates shuffle that returns the same list. It draws one number per
            // element, including a Rand(1) for index 0, so a list of 3 uses 3 draws.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                var randomIndex = Rand(i + 1);
                var temp = list[i];
                list[i] = list[randomIndex];
                list[randomIndex] = temp;
            }
            return list;
        }
        public T[] RandomSort<T>(T[] arr)
        {
            // The same shuffle for arrays; it also draws one number per element.
            for (int i = arr.Length - 1; i >= 0; --i)
            {
                var randomIndex = Rand(i + 1);
                var temp = arr[i];
                arr[i] = arr[randomIndex];
                arr[randomIndex] = temp;
            }
            return arr;
        }

        #endregion
        #region 辅助接口

        //检查坐标点是否会惊吓到求生
        public bool IsFrightenedByKiller(V3 pos, int count)
        {
            int nearKillerCnt = 0;
            for (int i = 0; i < mKillerList.Count; ++i)
            {
                var killer = mKillerList[i];
                // Counts non-removed killers whose FrightRadius reaches pos and returns as soon as
                // count is reached; a count of 0 or less is true even with no killers.
                if (!killer.Removed && mPhysics.InRange(pos, killer.Pos, killer.Prop.FrightRadius, false))
                {
                    ++nearKillerCnt;
                    if (nearKillerCnt >= count)
                    {
                        return true;
                    }
                }
            }
            return nearKillerCnt >= count;
        }

        public ExitGate FindNearbyExitGate(Actor actor)
        {
            ExitGate exitGate = null;
            var minDistanceSqr = double.MaxValue;
            // Reads the gate list through the actor's Game, not through this instance. Removed
            // gates are included, ties go to the later gate because of <=, and the result is null
            // when there are no gates.
            var exitGates = actor.Game.ExitGates;
            for (var i = 0; i < exitGates.Count; ++ i)
            {
                var eg = exitGates[i];
                var dSqr = actor.Pos.DistanceSquare(eg.Pos);
                if (dSqr <= minDistanceSqr)
                {
                    minDistanceSqr = dSqr;
                    exitGate = eg;
                }
            }
            return exitGate;
        }

        /// <summary>
        /// 判断求生者是否会被杀手发现
        /// </summary>
        public bool IsSurvivorBeFound(Survivor survivor)
        {
            // 求生者的恐惧值超过6是奔跑状态
            if (survivor.FearLvl < 6)
                return false;
            // 判断求生者与杀手的连接性
            for(var i = 0; i < Killers.Count; ++ i)
            {
                // Only survivors at fear level 6 or above are checked; being connected in Physics
                // to any killer counts as found.
                if(Physics.IsConnected(survivor.Pos, Killers[i].Pos))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region 投票相关

        public int GetSkillCDFrame(ConfigSkillCastLine cfg)
        {
            int skillId = cfg.Id;
            // A positive ShareId replaces the skill id as the key, so skills with the same ShareId
            // share one CD entry.
            if(0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            int cdFrame;
            // A missing key leaves 0, which is never ahead of FrameCount, so an unused skill
            // counts as out of CD.
            mSurrenderParam.mSkillsCDFrame.TryGetValue(skillId, out cdFrame);
            return cdFrame;
        }

        public void SetSkillCDFrame(ConfigSkillCastLine cfg, int cdframe)
        {
            int skillId = cfg.Id;
            if (0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            // Stores the absolute frame at which the CD ends, not a duration.
            mSurrenderParam.mSkillsCDFrame[skillId] = cdframe;
        }

        public bool IsSkillInCD(ConfigSkillCastLine cfg)
        {
            return GetSkillCDFrame(cfg) > FrameCount;
        }

        public double SkillRemainCDTime(ConfigSkillCastLine cfg)
        {
            var rfc = GetSkillCDFrame(cfg);
            if(rfc <= FrameCount)
            {
                return 0.0;
            }
            // Example: a stored CD frame of 100 at frame 70 leaves 30 frames, returned as 30 / FPS
            // seconds.
            return (rfc - FrameCount) / LogicConst.FPS;
        }

        public int GetSkillLogicValidFrame(ConfigSkillCastLine cfg)
        {
            int skillId = cfg.Id;
            if (0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            int validFrame;
            // Keyed by the same ShareId rule as the CD; this is the window during which
            // UpateSurrenderParam counts votes.
            mSurrenderParam.mSkillsLogicValidFrame.TryGetValue(skillId, out validFrame);
            return validFrame;
        }

        public void SetSkillLogicValidFrame(ConfigSkillCastLine cfg, int validFrame)
        {
            int skillId = cfg.Id;
            if (0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            // An absolute end frame; UpateSurrenderParam ends voting when the remaining time
            // computed from it reaches 0.
            mSurrenderParam.mSkillsLogicValidFrame[skillId] = validFrame;
        }

        public bool IsSkillInLogicValid(ConfigSkillCastLine cfg)
        {
            return GetSkillLogicValidFrame(cfg) > FrameCount;
        }

        public double SkillRemainLogicValidTime(ConfigSkillCastLine cfg)
        {
            var rfc = GetSkillLogicValidFrame(cfg);
            if (rfc <= FrameCount)
            {
                return 0.0;
            }
            return (rfc - FrameCount) / LogicConst.FPS;
        }

        public int GetSkillViewValidFrame(ConfigSkillCastLine cfg)
        {
            int skillId = cfg.Id;
            if (0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            int validFrame;
            // The view window is stored separately from the logic window, so what is shown can end
            // on a different frame than the vote count.
            mSurrenderParam.mSkillsViewValidFrame.TryGetValue(skillId, out validFrame);
            return validFrame;
        }

        public void SetSkillViewValidFrame(ConfigSkillCastLine cfg, int validFrame)
        {
            int skillId = cfg.Id;
            if (0 < cfg.ShareId)
            {
                skillId = cfg.ShareId;
            }
            mSurrenderParam.mSkillsViewValidFrame[skillId] = validFrame;
        }

        public bool IsSkillInViewValid(ConfigSkillCastLine cfg)
        {
            return GetSkillViewValidFrame(cfg) > FrameCount;
        }

        public double SkillRemainViewValidTime(ConfigSkillCastLine cfg)
        {
            var rfc = GetSkillViewValidFrame(cfg);
            if (rfc <= FrameCount)
            {
                return 0.0;
            }
            return (rfc - FrameCount) / LogicConst.FPS;
        }

        public void InitDicVote(long sponsorId)
        {
            // Starts a vote and leaves every CD and valid frame unchanged. The sponsor is entered
            // as Agree. Every other survivor not dead or escaped, including downed ones, is
            // entered as None. Dictionary.Add throws if two of them share a PlayerId.
            mSurrenderParam.IsVoting = true;
            mSurrenderParam.mDicVote.Clear();
            mSurrenderParam.mDicVote.Add(sponsorId, EnumVoteType.Agree);
            for (int i = 0; i < mSurvivorList.Count; ++i)
            {
                var survivor = mSurvivorList[i];
                if (!survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
                {
                    var playerId = survivor.Player.PlayerId;
                    if (playerId != sponsorId)
                    {
                        mSurrenderParam.mDicVote.Add(playerId, EnumVoteType.None);
                    }
                }
            }
        }

        public void AddDicVote(long playerId, EnumVoteType voteType)
        {
            // The first non-None vote of a player is final and later calls are ignored; a player
            // not in the table is logged as an error.
            if (mSurrenderParam.mDicVote.ContainsKey(playerId) && mSurrenderParam.mDicVote[playerId] != EnumVoteType.None)
                return;
            if (mSurrenderParam.mDicVote.ContainsKey(playerId))
                mSurrenderParam.mDicVote[playerId] = voteType;
            else
                LogicUtil.LogError("PlayerId: {0}不在投降统计列表中", playerId);
        }

        #endregion
        public KillerScore GetKillerScore(int ctrlId)
        {
            KillerScore killerScore;
            // Creates and stores an empty score on first request, so callers always get a usable
            // object for any ctrlId.
            if (!mKillerScoreDic.TryGetValue(ctrlId, out killerScore))
            {
                killerScore = new KillerScore();
                mKillerScoreDic[ctrlId] = killerScore;
            }
            return killerScore;
        }

        public ActorBehaviourScore GetActorBehaviorScore(int ctrlId)
        {
            ActorBehaviourScore actorBehaviorScore;
            // Created lazily per ctrlId, the same way as GetKillerScore.
            if (!mBehaviourScoreDic.TryGetValue(ctrlId, out actorBehaviorScore))
            {
                actorBehaviorScore = new ActorBehaviourScore();
                mBehaviourScoreDic[ctrlId] = actorBehaviorScore;
            }
            return actorBehaviorScore;
        }


        /// <summary>
        /// Members have implicit sequential values from 0, so inserting one in the middle shifts
        /// the numbers of every later member.
        /// </summary>
        public enum EventType
        {
            GameInited,             // 游戏初始化完毕  
            CreateObject,           // 游戏内创建物体  
            RemoveObject,           // 游戏内移除物体
            GameResult,             // 游戏胜负  
            ActorBuffChanged,       // 角色身上的有效的Buff（已经按照顶替关系排序） 
            ActorBuffEffectAdd,     // 角色身上有新的buff添加，用于客户端添加特效
            ActorBuffEffectRemove,  // 角色身上有buff移除，用于客户端删除特效
            ActorBuffUIEffectAdd,     // 同上，界面上的特效
            ActorBuffUIEffectRemove,  
            ActorBuffUIAdd,           
            ActorBuffUIRemove,
            ActorEscape,            // 求生者逃脱成功(开了门以后逃脱)
            ActorAttack,            // 角色发起一次攻击招式
            ActorLeave,             // 角色离开
            ActorAttackSuccess,     // 攻击预判成功
            ActorAttackFail,        // 攻击预判失败
            ActorAttackComplete,    // 招式播放完毕
            ActorBeHit,             // 角色被击中
            ActorCatch,             // 杀手抓到了求生者
            ActorCatchFinish,       // 吊人动作结束（开始吊人）
            ActorClosetCatch,       // 杀手搜柜子
            ActorPutDownWood,       // 放下护板
            ActorCrossWood,         // 翻越护板
            ActorMove,              // 角色移动
            ActorStartMove,         // 角色开始移动，用于客户端脚步通信
            ActorEndMove,           // 角色停止移动，用于客户端脚步通信
            ActorCrossWindow,       // 翻越窗口
            ActorBeHook,            // 求生者被挂
            KeepHooking,            // 持续挂人，1s抛一次事件 
            ActorBeSave,            // 求生者被救
            ActorSave,              // 救人
            ActorBeDropDown,        // 被弹飞
            ActorBreakFireworksMachine, // 破坏烟花机
            ActorBreakWood,         // 求生者破坏护板
            ActorFearChange,        // 有求生者的恐惧值发生了变化
            ActorDie,               // 角色死亡
            ActorFallDownStun,      // 求生者摔倒
            OpenCloset,             // 打开衣柜
            LeaveCloset,            // 离开衣柜
            ClosetOccupied,         // 衣柜里有人了
            ExitGateOpen,           // 出口的状态发生了改变
            ExitGateInUnlock,       // 当前大门处于解锁进度时
            ExitGateOutUnlock,      // 大门脱离解锁进度
            ExitGateOpenFinish,
            QTETrigger,
            QTEResult,
            QTECanceled,
            WoodGroundDown,
            WoodBreak,
            CreditAdd,
            EventNotifySurvivor,    // 参数：EGameESCapeEventId
            EventNotifyKiller,      // 参数：EGameKillerEventId
            EventNotifySpecifiedSurvivor,   // 参数：actor、EGameESCapeEventId
            WoodStun,
            ExitHoleStatusChange,
            LauncherRenew,
            LauncherBroken,
            BulletHit,              // 子弹碰到墙面爆炸
            BulletExplore,          // 子弹碰撞爆炸
            BulletThrow,            // 子弹投出
            ActorBeforeSkill,       // 清除延迟释放的技能
            ActorThrowFireBottle,   // 扔火瓶
            KillerLockSurvivor,     // 杀手锁定求生者一定距离
            FireworkMachineInRepair,// 求生者修理烟花机开始
            FireworkMachineOutRepair,// 求生者修理烟花机停止
            FireworkMachineRepaired,// 求生者修理烟花机成功
            FireworkMachineExplode,// 求生者修理烟花机爆炸
            UpdateMatchInfo,        // 更新对局信息
            PlayAnim,               // 播放动画
            RePlayAnim,             // 循环播放动画
            SetAnimBool,            // 设置某个bool值为XXX时播放某个动画
            InRocket,               // 进入火箭准备
            UseRocket,
            DestroyRocket,
            InPursuitStage,         // 进入追击阶段
            OutPursuitStage,        // 退出追击阶段
            PlayEffectOnce,         // 播放一次性特效
            BeginStealth,           // 隐身
            ShakeOff,               // 摆脱追踪
            TriggerBattleTip,       // 触发对战提示类型，用于客户端同步
            ClearMoveOffset,        // 清除连播动画中对角色本身的位移
            LaunchSurrender,        // 发起投降动作
            UpdateSurrender,        // 更新投降状态
            GameModeRoundChange,    // 三局两胜换场通知
            EndLockView,            // 杀手取消看向自己的求生者
            ShowEnterGameEffect,    // 进入游戏特效表现
            DamageOnGameHide,       // 躲猫猫伤害
        }

        /// <summary>
        /// 对局事件回调接口
        /// </summary>
        public delegate void EventCallBack(ILogicGame map, EventType typ, IMapObj obj, UnionParam other);
        public delegate void MapObjEventCallBack(EventType typ, UnionParam other);
        public struct EventNotifyParam
        {
            public int NotifyCfgId;
            public List<IActor> ExcludeList;
        }
        /// <summary>
        /// SurrenderParam is a struct. Update changes the private field in place, but the
        /// surrenderParam property returns a copy: changing its bools has no effect on the game,
        /// while its dictionaries are shared references.
        /// </summary>
        public struct SurrenderParam
        {
            public bool CanLaunch;
            public bool IsVoting;
            public Dictionary<int, int> mSkillsCDFrame;
            public Dictionary<int, int> mSkillsLogicValidFrame;
            public Dictionary<int, int> mSkillsViewValidFrame;
            public Dictionary<long, EnumVoteType> mDicVote;
        }
        public EventNotifyParam eventNotifyParam
        {
            get { return mNotifyParam; }
        }
        public SurrenderParam surrenderParam
        {
            get { return mSurrenderParam; }
        }

        #region 私有数据

        private int mMaxId;                                     // id生成器
        private BaseGameMode mCurrentGameMode;                  // 对局模式对象
        private ConfigGameRuleLine mGameRuleLine;               // 规则配表
        private ConfigMap mMapCfg;                              // 地图资源配表
        private ConfigTiledMap mTiledMapCfg;                    // 地图格子信息
        private ConfigMapListLine mMapListCfg;                  // 对局使用的地图中的某个布局的配表
        private PathFinder mPathFinder;                         // 寻路
        private Physics mPhysics;                               // 物理引擎

        #region 相机控制

        private int mMyCtrlId;                                  // 我当前操控角色的id
       
        #endregion

        private uint mRand;                                     // 随机数种子
        /// <summary>
        /// Not read or written by the code in this class.
        /// </summary>
        private int mGameResult;                                // 对局结果
        private int mFrameCount;                                // 已经经过的逻辑帧数

        #region 回放
        private BinaryWriter mRecordWriter;                     // 记录对战文件

        #endregion

        #region 辅助逻辑

        private string mActorRandomGroupName;                   // 角色随机到的出生组的名字
        /// <summary>
        /// A public mutable field; the eventNotifyParam property returns a copy of this struct.
        /// </summary>
        public EventNotifyParam mNotifyParam;                   // 多条Buff通知的参数保存
        private Dictionary<int, KillerScore> mKillerScoreDic = new Dictionary<int, KillerScore>();
        /// <summary>
        /// Filled lazily by GetActorBehaviorScore; being public, it can also be changed directly.
        /// </summary>
        public Dictionary<int, ActorBehaviourScore> mBehaviourScoreDic = new Dictionary<int, ActorBehaviourScore>();
        #endregion
        #region 投票逻辑
        SurrenderParam mSurrenderParam;
        ConfigSkillCastLine mSurrenderCfgLine;
        /// <summary>
        /// Replaced with a new snapshot of the vote values on every voting frame in
        /// UpateSurrenderParam.
        /// </summary>
        private List<EnumVoteType> values;
        #endregion
        #endregion
    }
}
