/*
 * Represents a character on the map and advances it one logic frame at a time. Update runs the
 * controller, removes expired buffs, fires buff auto-casts, updates halos and the current QTE,
 * ends a finished action, moves the actor, refills skill energy and then raises the move-state and
 * buff-changed events. Skill input goes through SkillClick or SkillPress: cooldown, count, energy
 * and CanCast are checked before the static dispatch tables run the skill. Cooldown, energy and
 * count are stored per skill id, or per ShareId when one is set, so skills that share an id share
 * one record. Movement comes from manual input, a skill-forced direction or a waypoint path from
 * FindPath, and gravity is applied afterwards.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// 角色对象
    /// </summary>
    partial class Actor : MapObj, IActor
    {
        /// <summary>
        /// Fixed vertical offset; ACTOR_HEIGHT_V3 wraps it as the vector (0, 2, 0).
        /// </summary>
        public const double ACTOR_HEIGHT = 2.0;

        /// <summary>
        /// QTE type names; QTE_SHAKEOFF is compared with the current QTE's configured Type in
        /// CanCast.
        /// </summary>
        public const string QTE_SHAKEOFF = "ShakeOff";
        public const string QTE_REPAIR = "Repair";
        public const string QTE_CURE = "Cure";
        public const string QTE_SAVE = "Save";
        public const string QTE_BREAKLAUNCHER = "BreakLauncher";
        public static V3 ACTOR_HEIGHT_V3 = new V3(0, ACTOR_HEIGHT, 0);
        /// <summary>
        /// Filled by InitCfgConst from config and 0 until then; UpdateMove and Born use it as the
        /// step tolerance when snapping to the ground.
        /// </summary>
        public static double STEP_HEIGHT;

        /// <summary>
        /// Static tables shared by every actor; msSkillClick and msSkillPress are the dispatch
        /// tables handed to _SkillCast.
        /// </summary>
        private static Dictionary<string, PropAddFunc> msPropAddFunc = new Dictionary<string, PropAddFunc>();
        private static Dictionary<string, PropSetFunc> msPropSetFunc = new Dictionary<string, PropSetFunc>();
        /// <summary>
        /// Shared defaults; each actor's mProp starts as a Clone of this in the constructor.
        /// </summary>
        private static ActorProp msDefaultProp = new ActorProp();
        private static Dictionary<string, CheckFunc> msBuffCheck = new Dictionary<string, CheckFunc>();
        private static Dictionary<string, CastFunc<int>> msSkillClick = new Dictionary<string, CastFunc<int>>();
        private static Dictionary<string, CastFunc<bool>> msSkillPress = new Dictionary<string, CastFunc<bool>>();

        //角色配置信息
        protected ConfigActorLine mCfg;
        public ConfigActorLine Cfg { get { return mCfg; } }

        //角色皮肤配置
        protected ConfigItemHeroSkinLine mCfgSkin;
        public ConfigItemHeroSkinLine CfgSkin { get { return mCfgSkin; } }

        //角色技能配置
        protected ConfigSkillCast mCfgTableSkillCast;
        protected ConfigSkillCastLine mCfgInHand;
        public ConfigSkillCastLine CfgInHand { get { return mCfgInHand; } }

        /// <summary>
        /// Pairs a passive skill's config with the buff attached for it.
        /// </summary>
        protected List<KeyValuePair<ConfigSkillCastLine, IBuff>> mPassiveBuffPairList = new List<KeyValuePair<ConfigSkillCastLine, IBuff>>();
        public List<KeyValuePair<ConfigSkillCastLine, IBuff>> PassiveBuffPairList { get { return mPassiveBuffPairList; } }

        //角色技能列表
        protected List<int> mSkillList;
        public List<int> SkillList { get { return mSkillList; } }

        /// <summary>
        /// 角色属性
        /// </summary>
        protected ActorProp mProp;
        /// <summary>
        /// 角色移动方向
        /// </summary>
        protected V3 mMoveDir = V3.Zero;
        /// <summary>
        /// 上一次移动方向
        /// </summary>
        protected V3 mLastMoveDir = V3.Zero;
        /// <summary>
        /// 自动移动的寻路点
        /// </summary>
        private int mAutoMoveIndex = 0;
        /// <summary>
        /// 是否自动寻路成功
        /// </summary>
        public bool IsAutoPathSuccess = false;

        /// <summary>
        /// Arrival radius for the current path; AutoPath sets it per call, and CalcMoveDelta uses
        /// it to finish at the last waypoint.
        /// </summary>
        private double mAutoMoveCheckRadiu = 1.2;
        /// <summary>
        /// Waypoints filled by mGame.FindPath; a non-empty list is what IsAutoPathing reports, and
        /// both StopAutoPath and CompleteAutoPath clear it.
        /// </summary>
        protected List<V3> mAutoMovePath = new List<V3>(100);
        /// <summary>
        /// Counts consecutive frames without movement while pathing; UpdateMove resets it after
        /// more than 20 and picks a new target.
        /// </summary>
        private int mStopInAutoPathingFrame;

        /// <summary>
        /// 是否正在自动寻路
        /// </summary>
        public bool IsAutoPathing { get { return mAutoMovePath.Count > 0; } }

        //当前移动速度
        private double mCurSpeed = 0;

        /// <summary>
        /// 技能控制的方向
        /// </summary>
        private V3 mSkillControlMoveDir = V3.Zero;
        /// <summary>
        /// The setter drops y so the forced direction stays horizontal; while it is non-zero,
        /// CalcMoveDelta uses it in place of player input.
        /// </summary>
        public V3 SkillControlMoveDir
        {
            get { return mSkillControlMoveDir; }
            set
            {
                mSkillControlMoveDir.x = value.x;
                mSkillControlMoveDir.y = 0;
                mSkillControlMoveDir.z = value.z;
            }
        }
        /// <summary>
        /// 出生帧
        /// </summary>
        private int mBornFrame = 0;
        //下次能给出操作对象的帧
        private int mLastGetOAsFrame = 0;
        /// <summary>
        /// Number of valid entries in mCacheAreas after the last GetOAsNonAlloc call; entries past
        /// it are not read.
        /// </summary>
        private int mCacheAreasLength;
        //技能冷却帧
        protected Dictionary<int, int> mSkillsCDFrame = new Dictionary<int, int>();
        //技能能量
        protected Dictionary<int, KeyValuePair<double, double>> mSkillsEnergy = new Dictionary<int, KeyValuePair<double, double>>();
        //技能次数
        protected Dictionary<int, int> mSkillsCount = new Dictionary<int, int>();
        protected bool mCanShowEnterGame = true;
        /// <summary>
        /// 是否可显示进入游戏时动画
        /// </summary>
        public bool CanShowEnterGame { get { return mCanShowEnterGame; } set { mCanShowEnterGame = value; } }
        //内存优化
        private readonly OperatingArea[] mCacheAreas = new OperatingArea[20];
        //是否锁住当前朝向，主要使角色不能通过循环控制角色拍打改变朝向
        protected bool mIsLockCurDir;
        //角色锁定当前朝向
        public bool IsLockCurDir { get { return mIsLockCurDir || Prop.LimitMove > 0 || Prop.SubLimitRot > 0; } }
        //在该帧before不接受viewPos的同步
        protected internal int mStopViewPosSyncEndFrame;
        //是否不再接受viewPos的同步
        public bool StopViewPosSync
        {
            // True until the current frame reaches mStopViewPosSyncEndFrame.
            get { return mStopViewPosSyncEndFrame > mGame.FrameCount; }
        }
        /// <summary>
        /// 视野方向
        /// </summary>
        protected V3 mSightDir = new V3(0.0, 0.0, 1.0);
        protected int mCamp;

        //控制类
        protected CtrlBase mCtrl;

        /// <summary>
        /// buff链表
        /// </summary>
        private LinkedList<ActorBuff> mBufferList = new LinkedList<ActorBuff>();
        /// <summary>
        /// 状态链表
        /// </summary>
        public LinkedList<ActorBuff> BuffLinkedList { get { return mBufferList; } }
        /// <summary>
        /// Halos are updated once per frame in list order by Update.
        /// </summary>
        private List<ActorHalo> mHaloList = new List<ActorHalo>();

        //当前行为
        protected ActionBase mCurAction;
        //当前QTE
        protected QuickTimeEvent mCurQTE;

        /// <summary>
        /// Cached config value; 0 means it has not been loaded yet.
        /// </summary>
        private double mSightRange;

        public bool ShapeShifting { get { return !string.IsNullOrEmpty(mShapeShiftingName); } }
        public double SightRange
        {
            get
            {
                // Zero marks the value as not loaded, so a configured range of 0 is looked up
                // again on every read.
                if (mSightRange != 0)
                    return mSightRange;
                mSightRange = ConfigMgr.FightMisc["SightRange"].ValueDouble;
                return mSightRange;
            }
        }
        public string ShapeShiftingName { get { return mShapeShiftingName; } }
        /// <summary>
        /// Both score properties read the game's record for this actor's player controller id.
        /// </summary>
        public int TotalScore { get { return mGame.GetActorBehaviorScore(Player.CtrlId).mBehaviorTotalScore; } }
        public int[] TypeScore { get { return mGame.GetActorBehaviorScore(Player.CtrlId).mBehaviorTypeScore; } }
        public string Name { get { return mCfg.Name; } }
        public int Camp { get { return mCamp; } }
        public V3 SightDir { get { return mSightDir; } }
        public ActorProp Prop { get { return mProp; } }
        public V3 MoveDir { get { return mMoveDir; } }
        public bool IsGrounded { get { return mIsGrounded; } }
        /// <summary>
        /// IsPlayer tests the controller, while IsKiller and IsSurvivor test this object's own
        /// interfaces; Player, Killer and Survivor return null when the matching test fails.
        /// </summary>
        public bool IsPlayer { get { return mCtrl is PlayerCtrl; } }
        public IPlayerData Player { get { return mCtrl as PlayerCtrl; } }
        public bool IsKiller { get { return this is IKiller; } }
        public IKiller Killer { get { return this as IKiller; } }
        public bool IsSurvivor { get { return this is ISurvivor; } }
        public ISurvivor Survivor { get { return this as ISurvivor; } }

        public IAction CurAction { get { return mCurAction; } }
        //当前角色是否能移动
        public bool CanMove
        {
            get
            {
                // The limit properties are treated as counters, so any value above 0 blocks
                // movement, as does an action that forbids it.
                if (mCurAction != null && !mCurAction.CanMove)
                    return false;
                if (Prop.LimitMove > 0)
                    return false;
                if (Prop.SubLimitMove > 0)
                    return false;
                return true;
            }
        }

        //是否能输入技能
        public bool CanCast(ConfigSkillCastLine cfg, bool isTry = false)
        {
            // Checks run in order: try mode rejects input type 0 and GM, a real GM input passes at
            // once, skill inputs need the id in mSkillList, and then come the QTE rules, the
            // action and limit checks, the stealth and shape-shift rules and the game's surrender
            // and vote flags.
            int skillId = cfg.Id;
            if (isTry)
            {
                if (cfg.InputType == 0 || cfg.InputType == InputType.GM)
                    return false;
            }
            else if (cfg.InputType == InputType.GM)
                return true;
            //GM技能无法自己给自己技能桌面添加，所以手动将GM输入类型跳过
            if ((cfg.InputType == InputType.Skill || cfg.InputType == InputType.Skill2) && !mSkillList.Contains(skillId))
                return false;
            // During a QTE only the QTE result, the shake switch in a ShakeOff QTE, skills 2 and 3
            // while repairing, or parallel skills are allowed, and none of the limit checks below
            // apply.
            if (mCurQTE != null)
            {
                if (cfg.Action == "CastQTEResult")
                    return true;
                if (cfg.Action == "CastShakeSwitch" && mCurQTE.Cfg.Type == QTE_SHAKEOFF)
                    return true;
                if (mCurAction != null && mCurAction.ActionMethodName == "ActionRepair" && (skillId == 2 || skillId == 3))
                    return true;
                return cfg.Parallel;
            }
            // Base permission: no current action, an action that allows casting, or a parallel
            // skill.
            var can = mCurAction == null || mCurAction.CanCast || cfg.Parallel;
            // Skills 2 and 3 are gated by LimitMove and SubLimitSwitch instead of the skill and
            // attack limits.
            if (skillId == 2 || skillId == 3)
            {
                if (Prop.LimitMove > 0 || Prop.SubLimitSwitch > 0)
                    can = false;
            }
            else
            {
                if (cfg.InputType == InputType.Attack && (Prop.LimitSkill > 0 || Prop.SubLimitAttack > 0))
                    can = false;
                if ((cfg.InputType == InputType.Skill || cfg.InputType == InputType.Skill2) && (Prop.LimitSkill > 0 || Prop.SubLimitSkill > 0))
                    can = false;
                if ((cfg.InputType == InputType.OperateItem || cfg.InputType == InputType.OperateActor) && Prop.LimitSkill > 0)
                    can = false;
            }
            // A stealthing killer may only use operate-item input and the stealth and unstealth
            // actions.
            if (can && IsKiller && Killer.Stealthing && cfg.InputType != InputType.OperateItem &&
                cfg.Action != "CastStealth" && cfg.Action != "CastUnStealth")
                can = false;
            // A stealthing survivor overrides any refusal. On a real cast other than skills 2 and
            // 3, the current action is broken and stopped first, while try mode leaves it running.
            // Example: a stealthed survivor in a non-castable action clicks skill 5, so can
            // becomes true and the action ends.
            if (!can && IsSurvivor && Survivor.Stealthing)
            {
                can = true;
                if (!isTry && mCurAction != null && skillId != 2 && skillId != 3)
                {
                    mCurAction.Broken();
                    mCurAction.Stop();
                }
            }
            // A shape-shifted survivor cannot use OperateActor or Skill input; Skill2 input is not
            // blocked here.
            if (can && IsSurvivor && Survivor.ShapeShifting && (cfg.InputType == InputType.OperateActor ||
                cfg.InputType == InputType.Skill))
                can = false;
            if (can && cfg.Action == "CastSurrender" && !mGame.CanSurrender)
                can = false;
            if (can && (cfg.Action == "CastAgreement" || cfg.Action == "CastRejection") && !mGame.CanLogicVote)
                can = false;
            return can;
        }

        public bool IsMoving { get { return mIsMoving; } }
        public virtual bool Ignore { get { return mRemoved; } }
        public double BornLogicTime { get { return mBornFrame / LogicConst.FPS; } }
        public QuickTimeEvent CurQTE { get { return mCurQTE; } }
        public bool IsAICanOperateQTE { get { return mCurQTE != null && mCurQTE.IsAICanOperate; } }
        /// <summary>
        /// A negative progress ratio from the action means no progress bar is shown.
        /// </summary>
        public virtual ProgressInfo CurOpProgress
        {
            get
            {
                if (mCurAction == null)
                    return ProgressInfo.NoneProgress;
                double ratio = mCurAction.ProgressRatio;
                if (ratio < 0)
                    return ProgressInfo.NoneProgress;
                return new ProgressInfo(mCurAction.SkillName, ratio, false, true, mCurAction.ProgressRatioLimit, mCurAction.CfgSkill.BoostType);
            }
        }

        public void SetMoveDir(double x, double z)
        {
            mMoveDir.x = x;
            mMoveDir.y = 0;
            mMoveDir.z = z;
        }
        public virtual void SetRotate(double x, double y, double z)
        {
            mSightDir.x = x;
            mSightDir.y = y;
            mSightDir.z = z;
        }

        /// <summary>
        /// Empty in the base class; CalcMoveDelta calls it to face the next waypoint while pathing.
        /// </summary>
        public virtual void SetSightDir(V3 vector)
        {
        }
        /// <summary>
        /// Resets the waypoint index and success flag, then flattens the target to the actor's
        /// height. If the target is already inside the radius, the path completes at once and
        /// returns true without searching. Example: radius 1.2 and a target 1.0 away give 1.0 &lt;=
        /// 1.44, so it completes.
        /// </summary>
        public bool AutoPath(V3 target, double autoMoveCheckRadiu = 1.2)
        {
            mAutoMoveIndex = 0;
            IsAutoPathSuccess = false;
            mAutoMoveCheckRadiu = autoMoveCheckRadiu;

            target.y = mPos.y;
            if (mPos.DistanceSquare(target) <= autoMoveCheckRadiu * autoMoveCheckRadiu)
            {
                CompleteAutoPath();
                return true;
            }
            var bt = PathBlockTag.StatusNormal;
            // A catching killer searches with the catching block tag instead of the normal one.
            if (IsKiller && Killer.Catching)
                bt = PathBlockTag.StatusCatching;

            return mGame.FindPath(mPos, target, ref mAutoMovePath, bt);
        }
        /// <summary>
        /// Stop and Complete differ only in the success flag; manual input in CalcMoveDelta calls
        /// StopAutoPath.
        /// </summary>
        public void StopAutoPath()
        {
            IsAutoPathSuccess = false;
            mAutoMovePath.Clear();
        }
        // 完成自动寻路
        public void CompleteAutoPath()
        {
            IsAutoPathSuccess = true;
            mAutoMovePath.Clear();
        }

        /// <summary>
        /// Used for teleports: grounded state is refreshed first, the collider and operating areas
        /// follow the new position, and then the view is told to clear its move offset.
        /// </summary>
        public override void SetPos(V3 pos)
        {
            mPos = pos;
            RefreshIsGroundStatus();
            UpdatePosRelated();
            CastEvent(LogicGame.EventType.ClearMoveOffset);
        }

        public override void OnRemoved()
        {
            base.OnRemoved();
        }

        public override void Update()
        {
            // Runs before buffs and actions so input read this frame is seen by them.
            mCtrl?.Update();

            // Only buffs at the head of the list are removed, and the sweep stops at the first
            // unexpired one, so a later buff with an earlier end frame waits until those ahead of
            // it expire.
            while (mBufferList.First != null)
            {
                ActorBuff buff = mBufferList.First.Value;
                if (mGame.FrameCount < buff.EndFrame)
                    break;

                RemoveBuff(buff);
            }

            // Reports the cooldown state of BuffNotCD buffs and fires auto-trigger buffs whose
            // auto-cast cooldown has finished.
            for (var eachBuff = mBufferList.First; eachBuff != null; eachBuff = eachBuff.Next)
            {
                var buff = eachBuff.Value;
                if (buff.Cfg.AutoEnabled == AutoEnabledType.BuffNotCD)
                    CheckAutoEnabled(AutoEnabledType.BuffNotCD, buff.RestAutoCastTime == 0);
                if (buff.Cfg.AutoTrigger && buff.AutoCastCDFinish)
                    buff.Trigger();
            }

            CheckProgressAutoCast();
            for (int i = 0; i < mHaloList.Count; ++i)
                mHaloList[i].Update();

            // QTE 更新
            if (mCurQTE != null)
                mCurQTE.Update();

            ActionBase curAction = mCurAction;
            // A false result from Update ends the action: it is stopped and, unless it is itself
            // an after-cast action, an ActionAfterSkillCast starts when the skill's AfterFrame is
            // positive.
            if (curAction != null && !curAction.Update())
            {
                curAction.Stop();
                if (!(curAction is ActionAfterSkillCast) && curAction.CfgSkill.AfterFrame > 0)
                    new ActionAfterSkillCast(this, curAction.CfgSkill);
            }

            //计算角色的移动
            var prevMoveState = mIsMoving;
            // CanMove short-circuits, so when movement is blocked UpdateMove does not run and
            // neither horizontal movement nor gravity advances this frame.
            bool canMove = CanMove && UpdateMove();
            mIsMoving = canMove;

            // Energy regen: Key is the maximum and Value the current amount. addRate is added per
            // frame and capped at the maximum, so max 100, current 98.5 and rate 2 give 100.
            // Skills with a non-zero ShareId are skipped here.
            for (int i = 0; i < mSkillList.Count; ++i)
            {
                var skillId = mSkillList[i];
                ConfigSkillCastLine cfg;
                if (!mCfgTableSkillCast.TryGet(skillId, out cfg) || cfg.Energy == null || cfg.Energy.addRate <= 0 || cfg.ShareId != 0)
                    continue;
                var energy = GetSkillEnergy(cfg);
                if (energy.Value < energy.Key)
                    SetSkillEnergy(cfg, new KeyValuePair<double, double>(energy.Key, Math.Min(energy.Key, energy.Value + cfg.Energy.addRate)));
            }

            // Fires the StartMove auto-cast only on a transition from still to moving.
            OnMoveStateChange(prevMoveState, mIsMoving);
            base.Update();
            // The buff-changed event is raised at most once per frame, however many buff changes
            // were flagged.
            if (mBuffChanged)
            {
                mBuffChanged = false;
                CastEvent(LogicGame.EventType.ActorBuffChanged);
            }
        }
        //技能冷却帧

        private int GetSkillCDFrame(ConfigSkillCastLine cfg)
        {
            // Cooldown, energy and count helpers all key by ShareId when it is positive, so skills
            // that share an id share one record; a missing entry reads as 0 or an empty pair.
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            int value;
            mSkillsCDFrame.TryGetValue(skillId, out value);
            return value;
        }
        /// <summary>
        /// Stores an absolute end frame. Example: frame 1000 and CDFrame 90 store 1090, and
        /// IsSkillInCD stays true while the frame is below 1090. With useSharedSkillCd the CDFrame
        /// of the skill whose id equals the ShareId is used.
        /// </summary>
        public void SetSkillCDFrame(ConfigSkillCastLine cfg, bool useSharedSkillCd = false)
        {
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            var cdFrame = cfg.CDFrame;
            if (useSharedSkillCd)
            {
                cdFrame = mCfgTableSkillCast[skillId].CDFrame;
            }
            mSkillsCDFrame[skillId] = mGame.FrameCount + cdFrame;
        }
        /// <summary>
        /// Sets the absolute end frame directly, without adding the current frame.
        /// </summary>
        private void SetSkillCDFrame(ConfigSkillCastLine cfg, int cdframe)
        {
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            mSkillsCDFrame[skillId] = cdframe;
        }

        //技能能量
        private KeyValuePair<double, double> GetSkillEnergy(ConfigSkillCastLine cfg)
        {
            // The pair holds the maximum as Key and the current amount as Value, matching the
            // regen loop in Update.
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            KeyValuePair<double, double> value;
            mSkillsEnergy.TryGetValue(skillId, out value);
            return value;
        }
        private void SetSkillEnergy(ConfigSkillCastLine cfg, KeyValuePair<double, double> energy)
        {
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            mSkillsEnergy[skillId] = energy;
        }


        /// <summary>
        /// Returns 0 when no count was ever set; IsSkillHasCount treats a configured Count of 0 as
        /// unlimited.
        /// </summary>
        public int GetSkillCount(ConfigSkillCastLine cfg)
        {
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            int value;
            mSkillsCount.TryGetValue(skillId, out value);
            return value;
        }
        public void SetSkillCount(ConfigSkillCastLine cfg, int count)
        {
            int skillId = cfg.Id;
            if (cfg.ShareId > 0)
                skillId = cfg.ShareId;
            mSkillsCount[skillId] = count;
        }
        protected void SetLockCurDir(bool isLock)
        {
            mIsLockCurDir = isLock;
        }

        //isLockCurDir强制朝向移动，不用移动方向作为朝向
        //计算当前移动的方向和速度
        protected virtual V3 CalcMoveDelta()
        {
            // Direction priority: a skill-forced direction, then manual input, then the auto path;
            // manual or forced movement cancels any path.
            V3 move = V3.Zero;
            // In the air the actor keeps its last direction as momentum, but with no input that
            // last direction is reset to zero, so nothing moves sideways.
            var moveDir = mIsGrounded ? mMoveDir : (mMoveDir == V3.Zero ? mLastMoveDir = V3.Zero : mLastMoveDir);
            //变形技强制方向
            var dir = mSkillControlMoveDir != V3.Zero ? mSkillControlMoveDir : moveDir;

            if (dir != V3.Zero)
            {
                //基本方法
                dir.y = 0;
                dir.Normalize();
                // A negative 2D dot product means the direction turned more than 90 degrees, so
                // speed restarts from 0.
                if (V3.Dot2d(mLastMoveDir, dir) < 0)//方向转变的时候，速度归0
                    mCurSpeed = 0;
                // Speed moves toward GetSpeed by SpeedAcc/10 per frame. Example: target 0.5 and
                // SpeedAcc 2 go 0.2, 0.4, 0.5.
                mCurSpeed = LogicUtil.MoveTowards(mCurSpeed, GetSpeed(), mProp.SpeedAcc / 10.0);
                move = dir * mCurSpeed;
                mLastMoveDir = dir;

                // Only survivors turn to face the movement direction, and not while the direction
                // is locked.
                if (move != V3.Zero && IsSurvivor && !mIsLockCurDir)
                    mCurDir = dir;

                StopAutoPath();
            }
            else if (mAutoMovePath.Count > 0)
            {
                // Path following ignores height and always moves at full speed without
                // acceleration.
                var pos = new V3(mPos.x, 0, mPos.z);

                var checkPos = mAutoMovePath[mAutoMoveIndex];
                var gap = checkPos - pos;

                dir = gap.Normalized;
                move = dir * GetSpeed();

                if (move != V3.Zero && !mIsLockCurDir)
                    SetSightDir(dir);

                //接近到最后一个点时，情况下直接取消一次寻路以免出现抖动
                if (mAutoMoveIndex == mAutoMovePath.Count - 1 && move.Magnitude() + mAutoMoveCheckRadiu >= gap.Magnitude())
                {
                    // Example: radius 1.2, speed 0.5 and gap 1.6 at the last waypoint give 1.7 >=
                    // 1.6, so the path completes and no move is made this frame.
                    CompleteAutoPath();
                    return V3.Zero;
                }

                // The step is clamped so a waypoint is not overshot: speed 0.5 and gap 0.3 make
                // the move 0.3 and advance to the next waypoint.
                if (move.MagnitudeSqr() >= gap.MagnitudeSqr())
                {
                    move = gap;
                    ++mAutoMoveIndex;
                }
            }
            return move;
        }

        protected virtual bool UpdateMove()
        {
            V3 prevPos = mPos;
            V3 delta = CalcMoveDelta();
            // After a successful physics move, a ground within STEP_HEIGHT at or above the
            // position snaps the actor onto it; otherwise the actor becomes airborne.
            if (Game.Physics.Move(ref mPos, delta, this))
            {
                double groundHeight = Game.Physics.GetGroundHeight(mPos, STEP_HEIGHT, Prop.ColliderRadius);
                if (groundHeight >= mPos.y)
                {
                    mPos.y = groundHeight;
                    mIsGrounded = true;
                }
                else
                    mIsGrounded = false;
            }

            //自动寻路卡住时随机换一个点重新寻路
            if (IsAutoPathing && mPos.DistanceSquare(prevPos) < 1e-05)
            {
                // After more than 20 stuck frames, a new path is requested to a random point
                // within 4 units on x and z, with a 0.2 arrival radius.
                mStopInAutoPathingFrame++;
                if (mStopInAutoPathingFrame > 20)
                {
                    mStopInAutoPathingFrame = 0;
                    V3 randomPos = mPos;
                    randomPos.x += mGame.Rand(-4.0, 4.0);
                    randomPos.z += mGame.Rand(-4.0, 4.0);
                    AutoPath(randomPos, 0.2);
                }
            }

            // Vertical motion: mGravity (-0.3) is added each frame. After Jump the speed goes 1.7,
            // 1.4, 1.1, 0.8, 0.5 and 0.2, a rise of 5.7 over six frames, and then the actor falls
            // until it reaches ground height.
            if (!mIsGrounded || mBeginJump)
            {
                mBeginJump = false;
                mYSpeed += mGravity;
                double groundHeight = Game.Physics.GetGroundHeight(mPos, 0, Prop.ColliderRadius);
                mPos.y += mYSpeed;
                if (mPos.y <= groundHeight)
                {
                    mPos.y = groundHeight;
                    mYSpeed = 0;
                    mIsGrounded = true;
                }
            }
            UpdatePosRelated();
            // Returns true for any change of position, including a fall with no horizontal input.
            return mPos != prevPos;
        }

        protected virtual void OnMoveStateChange(bool prevMoveState, bool nowMoveState)
        {
            if (nowMoveState != prevMoveState && nowMoveState)
                TriggerAutoCast(AutoCastType.StartMove, null);
        }

        private void UpdatePosRelated()
        {
            // Keeps the collider cylinder and every operating area aligned with the current
            // position and facing.
            mCollider.UpdateCylinderPos(mPos, Prop.ColliderRadius, GetHeight());
            for (int i = 0; mAreas != null && i < mAreas.Length; ++i)
                mAreas[i].UpdateOperatingPoint(mPos, mCurDir);
        }

        /// <summary>
        /// Each factor reads Prop when called, so later property changes are reflected; values are
        /// divided by 100.
        /// </summary>
        protected Func<double>[] mBehaviorTypeScoreFactor = new Func<double>[10];
        private List<KeyValuePair<int, int>> mLastActionFrameList = new List<KeyValuePair<int, int>>();

        public Actor(LogicGame game, CtrlBase ctrl) : base(game)
        {
            mCtrl = ctrl;
            mProp = msDefaultProp.Clone();

            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Order] = () => { return Prop.TargetScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Exploration] = () => { return Prop.ExplorationScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Assistance] = () => { return Prop.AssistanceScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Courage] = () => { return Prop.CourageScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Brutaity] = () => { return Prop.BrutaityScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Break] = () => { return Prop.BreakScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Hunter] = () => { return Prop.HunterScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Sacrifice] = () => { return Prop.SacrificeScore / 100.0; };
            mBehaviorTypeScoreFactor[(int)BehaviourScoreType.Hide] = () => { return Prop.HideScore / 100.0; };

            var tableFightMisc = ConfigMgr.FightMisc;
            // Fills the maximum for type indexes 1 to 9 from config keys built from the enum
            // member name, so the member Hide reads ScoreHideMax.
            for (int i = 1; i < 10; ++i)
                mGame.GetActorBehaviorScore(Player.CtrlId).mBehaviorTypeScoreMax[i] = tableFightMisc["Score" + (BehaviourScoreType)i + "Max"].ValueInt;
        }

        public static void InitCfgConst()
        {
            STEP_HEIGHT = ConfigMgr.FightMisc["ActorStepHeight"].ValueDouble;
        }
        private double mGravity = -0.3;

        List<ActorBuff>[] mAutoEnabled = new List<ActorBuff>[61];
        List<ActorBuff>[] mAutoCast = new List<ActorBuff>[42];

        /// <summary>
        /// 生成跳跃动作
        /// </summary>
        void Jump()
        {
            // mBeginJump forces the vertical step on the next UpdateMove, which clears it.
            mBeginJump = true;
            mIsGrounded = false;
            mYSpeed = 2;
        }

        private void RefreshIsGroundStatus()
        {
            // The actor is grounded when the ground height equals its y within float tolerance.
            mIsGrounded = LogicUtil.IsFloatEqual(Game.Physics.GetGroundHeight(Pos, 0, Prop.ColliderRadius), Pos.y);
        }

        public virtual double GetSpeed()
        {
            // WalkSpeed is clamped to the configured range and then divided by 10, the same scale
            // CalcMoveDelta uses for SpeedAcc.
            return LogicUtil.Clamp(mProp.WalkSpeed, ConfigMgr.FightMisc["ClampSurvivorWalkSpeed"].ValueArray) / 10.0;
        }

        public T GetCanOperateObject<T>(string operationType, out OperatingArea oa, string oaType = "") where T : MapObj
        {
            // Returns the first cached area whose owner is a T and accepts the operation. For a
            // killer, scene items other than launchers are skipped when the 2D dot product of the
            // area direction and the facing is below OperateAngle.
            UpdateCacheAreas();
            for (int i = 0; i < mCacheAreasLength; ++i)
            {
                oa = mCacheAreas[i];
                if (!IsKiller || !oa.owner.IsSceneItem || oa.Owner is ILauncher || !(V3.Dot2d(oa.operatingPoint.dir, CurDir) < mProp.OperateAngle))
                {
                    if (oa.owner is T && oa.owner.CanOperated(this, oa, operationType, oaType))
                        return oa.owner as T;
                }
            }
            oa = null;
            return null;
        }

        public T GetOAObject<T>(string operationType, out OperatingArea oa) where T : MapObj
        {
            // Uses the same facing filter, without the launcher exemption or CanOperated. It
            // returns on the first area that passes, so the result is null if that owner is not a
            // T, even when a later area holds one.
            UpdateCacheAreas();
            for (int i = 0; i < mCacheAreasLength; ++i)
            {
                oa = mCacheAreas[i];
                if (!IsKiller || !oa.owner.IsSceneItem || !(V3.Dot2d(oa.operatingPoint.dir, CurDir) < mProp.OperateAngle))
                    return oa.owner as T;
            }
            oa = null;
            return null;
        }

        private void UpdateCacheAreas()
        {
            // Areas are queried at most once per frame; later calls in the same frame reuse the
            // cached array.
            if (mLastGetOAsFrame == mGame.FrameCount)
                return;
            mLastGetOAsFrame = mGame.FrameCount;
            mCacheAreasLength = mGame.Physics.GetOAsNonAlloc(mPos, mCacheAreas);
        }

        public virtual int FillCastableSkills(ref ConfigSkillCastLine[] skills)
        {
            // Runs each input skill in try mode with fillCastable, which skips cooldown, count and
            // energy checks, and stops once the buffer is full.
            var all = mCfgTableSkillCast.All;
            int count = 0;
            for (int i = 0; i < all.Length && count < skills.Length; ++i)
            {
                var cfg = all[i];
                if (cfg.InputType == 0 || cfg.InputType == InputType.GM)
                    continue;
                bool castable;
                if (cfg.NeedHold)
                    castable = SkillPress(cfg.Id, true, true, true);
                else
                    castable = SkillClick(cfg.Id, 1, true, true);
                if (castable)
                    skills[count++] = cfg;
            }
            return count;
        }

        public double SkillRemainCDTime(int skillId)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(skillId, out cfg))
                return 0;
            int cdFrame = GetSkillCDFrame(cfg);
            // A stored end frame at or before now means no cooldown is left; otherwise the
            // remaining frames are divided by FPS.
            if (cdFrame <= mGame.FrameCount)
                return 0;
            return (cdFrame - mGame.FrameCount) / LogicConst.FPS;
        }

        public double SkillRemainEnergy(int skillId)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(skillId, out cfg))
                return 0;
            return GetSkillEnergy(cfg).Value;
        }

        public int SkillRemainCount(int skillId)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(skillId, out cfg))
                return 0;
            return GetSkillCount(cfg);
        }

        private bool IsSkillInCD(ConfigSkillCastLine cfg, bool fillCastable = false)
        {
            // fillCastable bypasses this check and the count and energy checks, so listings show
            // skills regardless of cooldown.
            if (fillCastable)
                return false;
            return GetSkillCDFrame(cfg) > mGame.FrameCount;
        }

        private bool IsSkillHadEnergy(ConfigSkillCastLine cfg, bool fillCastable = false)
        {
            if (fillCastable || cfg.Energy == null)
                return true;
            var energy = GetSkillEnergy(cfg);
            // Both the flat cost and costRate must be no greater than the current energy.
            return cfg.Energy.cost <= energy.Value && cfg.Energy.costRate <= energy.Value;
        }

        private bool IsSkillHasCount(ConfigSkillCastLine cfg, bool fillCastable = false)
        {
            if (fillCastable || cfg.Count == 0)
                return true;
            return GetSkillCount(cfg) > 0;
        }

        public bool SkillPress(int skillId, bool open, bool isTry = false, bool fillCastable = false)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(skillId, out cfg))
                return false;
            // Releasing a press (open false) skips every check and goes straight to dispatch.
            if (open && !(!IsSkillInCD(cfg, fillCastable) && IsSkillHasCount(cfg, fillCastable) && IsSkillHadEnergy(cfg, fillCastable) && CanCast(cfg, isTry)))
                return false;
            return _SkillCast<bool>(msSkillPress, "Press", this, skillId, open, isTry);
        }

        public bool SkillClick(int skillId, int count = 1, bool isTry = false, bool fillCastable = false)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(skillId, out cfg))
                return false;
            // The checks short-circuit in order, so CanCast, which can break the current action,
            // is only reached when the skill is off cooldown and has count and energy.
            return !IsSkillInCD(cfg, fillCastable) && IsSkillHasCount(cfg, fillCastable) && IsSkillHadEnergy(cfg, fillCastable) && CanCast(cfg, isTry)
                && _SkillCast<int>(msSkillClick, "Click", this, skillId, count, isTry);
        }

        public virtual void Born(PosAndRot bornPoint)
        {
            // Spawn is snapped to the ground within STEP_HEIGHT, a fresh collider is built, and
            // the born fix buff is added; RemoveBornFixBuff deletes it by the same config id.
            mPos = bornPoint.pos;
            mPos.y = mGame.Physics.GetGroundHeight(mPos, STEP_HEIGHT, 0);
            mSightDir = bornPoint.dir;
            mCurDir = bornPoint.dir;
            mCollider = new ColliderInfo();
            mCollider.UpdateCylinderPos(mPos, Prop.ColliderRadius, GetHeight());
            mBornFrame = mGame.FrameCount;
            AddBuff(this, ConfigMgr.FightMisc["BornFixBuffID"].ValueInt, 100, null);
        }

        public void ChangeActor(int newActorId)
        {
            ChangeActor(newActorId, new PosAndRot { pos = Pos, dir = CurDir }, null);
        }

        public void ChangeActor(int newActorId, PosAndRot pos, List<int> skillList)
        {
            // The player controller loads the replacement actor between removing this one from the
            // game and adding the new one; the single-argument overload keeps the current position
            // and facing and passes no skill list.
            var playerCtrl = mCtrl as PlayerCtrl;
            mGame.RemoveObject(this);
            playerCtrl.LoadActor(newActorId, pos, skillList, mGame);
            mGame.AddObject(playerCtrl.GetActor());
        }

        public void RemoveBornFixBuff()
        {
            DelBuff(ConfigMgr.FightMisc["BornFixBuffID"].ValueInt);
        }

        public double GetHeight()
        {
            // Killers always use stand height, while survivors use crouch height only in the
            // Crouch move state.
            if (IsKiller)
                return mProp.KillerStandHeight;
            if (Survivor.MoveState != SurvivorMoveState.Crouch)
                return mProp.SurvivorStandHeight;
            return mProp.SurvivorCrouchHeight;
        }

        bool mBeginJump = false;

        double mYSpeed = 0;
        bool mIsGrounded = false;
        bool mIsMoving = false;
        bool mBuffChanged;

        protected string mShapeShiftingName;
        List<IBuff> mBuffList = new List<IBuff>();
        private List<int> mTmpRemoveBuffIdList = new List<int>();
    }
}
