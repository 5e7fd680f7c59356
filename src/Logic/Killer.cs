/*
 * Drives the pursuing player character of a frame-stepped match: per-frame detection, pursuit
 * staging, stealth and dead-eye bookkeeping, plus nested action classes that carry out its skills.
 * Update runs CheckPursuitStatus before the base update and refreshes the per-survivor found
 * meters last, so each frame's pursuit decisions read the meters left by the previous frame. A
 * survivor whose meter is full drives pursuit progress, and sustained pursuit climbs through
 * configured stage buffs that fall back when sight is lost. The static constructor registers Cast
 * functions; each checks the killer's state and, when allowed, constructs an action that then
 * changes shared fields such as mStatus, mCatching, the facing lock and the stealth fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logic
{
    
    /// <summary>
    /// The action classes are nested inside this class, so they can write its private fields
    /// directly; mStatus, mCatching, mStealthing, mDeadEyeBuffId and the score record are changed
    /// from those actions as well as from the killer's own methods.
    /// </summary>
    internal class Killer : Actor, IKiller
    {
        #region 状态
        
        public KillerStatus Status
        {
            get { return this.mStatus; }
        }

        // 是否正在抓人
        public bool Catching
        {
            // True while a survivor is held. The hold is set by ActionCatchSurvivor and cleared by
            // a shake-off, by a damage break in CheckBreakCurAction, by a successful
            // ActionLockSurvivor or by a successful ActionFallDown.
            get { return this.mCatching != null; }
        }

        // 正在抓的对象
        public ISurvivor CatchingSurvivor
        {
            get { return this.mCatching; }
        }

        #endregion

        #region 数据

        // 状态
        private KillerStatus mStatus = KillerStatus.Normal;

        // 正在抓的对象
        private Survivor mCatching;

        // AI锁定的求生者
        public Survivor AILockOnSurvivor;

        // AI锁定开始时机
        public int AILockOnSurvivorStartFrame;

        #endregion

        #region 抖动

        // 抖动开始
        private int mLastStartShakeFrame;

        // 抖动结束时机
        private int mShakeFinishFrame;

        // 是否抖动位移
        private bool mShakeMove;

        // 抖动偏移量
        private V3 mShakeMoveStep = V3.Zero;

        #endregion

        #region 视角控制

        /// <summary>
        /// A zero vector is ignored, so a frame without look input does not wipe the facing. While
        /// mIsLockCurDir is set, rotation requests are dropped entirely, so both the base rotation
        /// and mCurDir keep whatever SetSightDir last wrote.
        /// </summary>
        public override void SetRotate(double x, double y, double z)
        {
            if (x == 0 && y == 0 && z == 0)
            {
                return;
            }
            if (!mIsLockCurDir)
            {
                base.SetRotate(x, y, z);
                SetCurDir(x, y, z);
            }
        }

        /// <summary>
        /// Unlike SetRotate this skips both the zero check and the lock check; TrackSurvivor relies
        /// on this to turn the killer toward its target after locking the facing.
        /// </summary>
        public override void SetSightDir(V3 vector)
        {
            base.SetRotate(vector.x, vector.y, vector.z);
            SetCurDir(vector.x, vector.y, vector.z);
        }
        
        #endregion
        
        #region 行为

        /// <summary>
        /// Bit test against the flags: true when any bit of the given status is set, so passing
        /// combined flags asks whether the killer is in any of them.
        /// </summary>
        public bool InStatus(KillerStatus status)
        {
            return (this.mStatus & status) != 0;
        }
                
        #endregion

        #region

        /// <summary>
        /// Pursuit configuration is loaded after the base constructor, so the stage table and the
        /// lost delay are in place before the first Update.
        /// </summary>
        public Killer(LogicGame game, CtrlBase ctrl) : base(game, ctrl)
        {
            KillerPursuit(game, ctrl);
        }

        /// <summary>
        /// Speed follows the current state: Tracking uses AttackSpeed, Attack uses
        /// BackSwingTimeSpeed, and every other state uses WalkSpeed1 clamped to the FightMisc
        /// range. Every branch divides by 10, so a WalkSpeed1 of 45 inside the clamp range moves at
        /// 4.5.
        /// </summary>
        public override double GetSpeed()
        {
            switch (this.mStatus)
            {
                case KillerStatus.Tracking:
                    return this.mProp.AttackSpeed/10;
                case KillerStatus.Attack:
                    return this.mProp.BackSwingTimeSpeed / 10;
                default:
                    return LogicUtil.Clamp(this.mProp.WalkSpeed1,ConfigMgr.FightMisc["ClampKillerWalkSpeed"].ValueArray)/10;
            }
        }

        /// <summary>
        /// The sideways shake is added only while a survivor is held, no action is running and
        /// shaking was switched on by SetShakeMove; in every other case the base delta passes
        /// through unchanged.
        /// </summary>
        protected override V3 CalcMoveDelta()
        {
            var delta = base.CalcMoveDelta();
            
            if (this.mCatching == null || mCurAction != null || !mShakeMove)
            {
                return delta;
            }
            
            // Within CatchingShakeTriggerCD seconds of the last shake start, the stored step keeps
            // being added through mShakeFinishFrame inclusive and then stops, so the killer drifts
            // for one shake and then waits out the rest of the cooldown.
            if (mGame.FrameCount - this.mLastStartShakeFrame < (int) (this.mProp.CatchingShakeTriggerCD*LogicConst.FPS))
            {
                if (this.mGame.FrameCount <= this.mShakeFinishFrame)
                {
                    return delta + this.mShakeMoveStep;
                }
                return delta;
            }
            // A new shake rolls a distance and a duration in seconds, then converts the duration
            // to frames. Dividing the distance by that frame count gives a per-frame step: a roll
            // of 1.2 and 0.4 s with FPS 30 gives 12 frames at 0.1 per frame.
            var dis = this.mGame.Rand(this.mProp.CatchingShakeMoveDisMin, this.mProp.CatchingShakeMoveDisMax);
            var time = (int)(this.mGame.Rand(this.mProp.CatchingShakeMoveTimeMin, this.mProp.CatchingShakeMoveTimeMax)* LogicConst.FPS);
            // Crossing the facing with up, in one order or the other, yields a horizontal vector
            // perpendicular to the facing, so the coin flip picks a shove to the left or to the
            // right.
            var shakeDir = (mGame.Rand(2) == 0) ? V3.Cross(mCurDir, V3.Up) : V3.Cross(V3.Up, mCurDir);

            TriggerBattleTip("Shaking");
            this.mShakeMoveStep = shakeDir.Normalized*dis/time;
            // The start frame is stored before the finish frame is derived from it; both feed the
            // cooldown and duration checks above on later frames.
            this.mLastStartShakeFrame = this.mGame.FrameCount;
            this.mShakeFinishFrame = this.mLastStartShakeFrame + time;
            
            return delta + this.mShakeMoveStep;
        }

        #endregion
        
        #region 挣脱成功

        /// <summary>
        /// Called when the held survivor breaks free. The survivor is captured before mCatching is
        /// cleared because its ShakeOffStunTimeFactor is read afterwards. The stun length is
        /// ShakeOffStunTime scaled by that factor as a percentage, then turned into frames: 3 s
        /// with a factor of 50 gives 1.5 s, which is 45 frames with FPS 30.
        /// </summary>
        public void OnCatchingSurvivorShakeOff()
        {
            var catching = this.mCatching;
            this.mCatching = null;
            this.mStatus = KillerStatus.Normal;
            // Shaking is switched off, so the next hold does not shake until SetShakeMove(true) is
            // called again.
            this.SetShakeMove(false);
            
            TriggerBattleTip("StunByShakeOff");
            Int32 shakeOffStunBuffID = ConfigMgr.FightMisc["ShakeOffStunBuffID"].ValueInt;
            
            this.AddBuff(this, shakeOffStunBuffID, (int)(this.mProp.ShakeOffStunTime * catching.Prop.ShakeOffStunTimeFactor / 100 * LogicConst.FPS));

            this.CastEvent(LogicGame.EventType.ActorFallDownStun);
        }

        /// <summary>
        /// Turning shaking on is refused, returning false, when nothing is held; turning it off
        /// always succeeds. The flag alone moves nothing once the hold ends, because CalcMoveDelta
        /// also checks mCatching.
        /// </summary>
        public bool SetShakeMove(bool on)
        {
            if (on && !this.Catching)
            {
                return false;
            }
            
            this.mShakeMove = on;
            
            return true;
        }

        #endregion

        #region 扇形区域

        /// <summary>
        /// Returns the survivors inside the sight sector (AimAidRange, out to SightDis) whose state
        /// matches statusBit, minus any without a clear connection from eye height. The list is
        /// walked backwards so that RemoveAt does not shift entries that are still unvisited.
        /// </summary>
        public List<Survivor> GetInSightSurvivors(SurvivorStatus statusBit = SurvivorStatus.None)
        {
            var result = this.mGame.Physics.GetSectorSurvivors(this.mPos, this.mCurDir, mProp.AimAidRange, this.mProp.SightDis, statusBit);
            
            for (int i = result.Count - 1; i >= 0; --i)
            {
                if (!this.mGame.Physics.IsActorConnected(this.mPos + ACTOR_HEIGHT_V3, (Actor) result[i]))
                {
                    result.RemoveAt(i);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Uses the same sector query but with SurvivorStatus.None instead of a state filter. The
        /// connection ray is cast only for the entry that matches the given survivor.
        /// </summary>
        public bool IsSurvivorInSight(Survivor survivor)
        {
            var result = this.mGame.Physics.GetSectorSurvivors(this.mPos, this.mCurDir, mProp.AimAidRange, this.mProp.SightDis, SurvivorStatus.None);

            for (int i = 0; i < result.Count; ++i)
            {
                if (result[i] == survivor && mGame.Physics.IsActorConnected(this.mPos + ACTOR_HEIGHT_V3, (Actor)survivor))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Finds the closest connected survivor in a sector. The status argument adds exclusions:
        /// Tracking skips survivors with NoTrace, Attack skips those with NoAutoAttack, and any
        /// other value skips none. Null comes back when the sector is empty or nobody qualifies.
        /// </summary>
        private Survivor GetSectorNearestSurvivor(V3 pos, V3 face, double cosHalfRadSqr, double radius, SurvivorStatus statusBit = SurvivorStatus.None, KillerStatus status = KillerStatus.None)
        {
            var survivors = this.mGame.Physics.GetSectorSurvivors(pos, face, cosHalfRadSqr, radius, statusBit);
            if (survivors.Count == 0)
            { 
                return null;
            }
            
            Survivor survivor = null;
            double minDisSqr = Double.MaxValue;
            
            for (int i = 0; i < survivors.Count; i++)
            {
                Survivor s = survivors[i];

                if (status == KillerStatus.Tracking && s.Prop.NoTrace > 0)
                {
                    continue;
                }
                
                if (status == KillerStatus.Attack && s.Prop.NoAutoAttack > 0)
                {
                    continue;
                }
                
                // Squared distances are compared, so candidates are ranked without a square root;
                // the connection ray is cast only for a candidate closer than the current best,
                // which keeps raycasts down.
                var disSqr = (s.Pos - pos).MagnitudeSqr();
                if (disSqr < minDisSqr)
                {
                    if (this.mGame.Physics.IsActorConnected(pos + ACTOR_HEIGHT_V3, (Actor)s))
                    {
                        minDisSqr = disSqr;
                        survivor = s;
                    }
                }
            }
            
            return survivor;
        }

        /// <summary>
        /// Chooses the survivor nearest the facing axis rather than the nearest by distance,
        /// scoring each by the cosine of the angle between face and the offset. A target straight
        /// ahead (1.0) beats one 30 degrees off (about 0.866) even when it is farther away. Because
        /// the best score starts at 0, only survivors strictly in front can win; a survivor at the
        /// killer's own position gives 0/0, which is NaN and fails the comparison.
        /// </summary>
        private Survivor GetCenterNearestSurvivor(V3 pos, V3 face, double cosHalfRadSqr, double radius, SurvivorStatus statusBit = SurvivorStatus.None, int excludeBuffId = 0)
        {
            var survivors = this.mGame.Physics.GetSectorSurvivors(pos, face, cosHalfRadSqr, radius, statusBit);
            if (survivors.Count == 0)
            { 
                return null;
            }

            double maxDotDisSqr = 0.0;
            Survivor survivor = null;

            for (int i = 0; i < survivors.Count; i++)
            {
                Survivor s = survivors[i];

                // NoTrace survivors are never picked here, whatever statusBit says.
                if (s.Prop.NoTrace > 0)
                {
                    continue;
                }
                
                V3 v = s.Pos - pos;
                double dot = V3.Dot(face, v);
                double dis = dot/(face.Magnitude()*v.Magnitude());
                if (dis > maxDotDisSqr)
                {
                    if (this.mGame.Physics.IsActorConnected(pos + ACTOR_HEIGHT_V3, (Actor)s))
                    {
                        // 玩家放过技能，给玩家追击时间，不再查找到
                        if (excludeBuffId != 0 && s.FindBuff(excludeBuffId) != null)
                        {
                            continue;
                        }
                        
                        maxDotDisSqr = dis;
                        survivor = s;
                    }
                }
            }
            
            return survivor;
        }

        #endregion
        
        /// <summary>
        /// Order matters: CheckPursuitStatus runs first and reads the found meters that
        /// UpdateSurvivorFound wrote at the end of the previous Update. The base update sits
        /// between them, and buff flags, stealth expiry and dead-eye progress are then refreshed
        /// against the state the base step left.
        /// </summary>
        public override void Update()
        {
            CheckPursuitStatus();
            base.Update();

            UpdateBuffCondition();
            UpdateStealth();
            UpdateBattleTip();
            UpdateDeadEyeProgress();
            UpdateSurvivorFound();
        }

        /// <summary>
        /// Requests the FindSurvivor tip on every frame.
        /// </summary>
        private void UpdateBattleTip()
        {
            TriggerBattleTip("FindSurvivor");
        }

        /// <summary>
        /// Keeps the Catching and Pursuing auto-enabled conditions in step with the current hold
        /// and pursuit state each frame; nothing is refreshed while Ignore is set.
        /// </summary>
        private void UpdateBuffCondition()
        {
            if (this.Ignore)
            {
                return;
            }
            this.CheckAutoEnabled(AutoEnabledType.Catching, this.Catching);
            this.CheckAutoEnabled(AutoEnabledType.Pursuing, this.IsPursuiting);
        }

        /// <summary>
        /// True when at least one Normal or Injured survivor is both in the sight sector and
        /// connected.
        /// </summary>
        public bool FindInSightCanAttackSurvivors()
        {
            var survivors = this.GetInSightSurvivors(SurvivorStatus.Normal | SurvivorStatus.Injured);
            return survivors.Count > 0;
        }
        
        /// <summary>
        /// Only sight-visible Normal or Injured survivors are checked. Squared distance is compared
        /// with the squared radius, so a radius of 3 accepts survivors up to 9 squared units away
        /// without taking a root.
        /// </summary>
        public bool FindInRangeCanAttackSurvivors(double radius)
        {
            var survivors = this.GetInSightSurvivors(SurvivorStatus.Normal | SurvivorStatus.Injured);

            for (int i = 0; i < survivors.Count; ++i)
            {
                var item = survivors[i];
                var distance = this.Pos.DistanceSquare(item.Pos);
                if (distance <= radius * radius)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Buff id recorded by ActionDeadEyeReady when the dead-eye buffs go on; ActionDeadEye
        /// removes that buff by this id when it fires.
        /// </summary>
        protected int mDeadEyeBuffId;

        /// <summary>
        /// While this is true most Cast functions refuse, and CheckPursuitStatus drains pursuit
        /// instead of building it.
        /// </summary>
        public bool DeadEyeWorking
        {
            get
            {
                return this.mProp.DeadEyeWorking == 1;
            }
        }
        
        /// <summary>
        /// While dead-eye works, every survivor either gains or loses progress against this killer
        /// each frame, depending on InDeadEyeRange; nothing changes while it is off.
        /// </summary>
        public void UpdateDeadEyeProgress()
        {
            if ((int)this.mProp.DeadEyeWorking == 1)
            {
                var survivors = this.mGame.Survivors;
                
                for (int i = 0; i < survivors.Count; i++)
                {
                    if (this.InDeadEyeRange(survivors[i]))
                    {
                        survivors[i].IncDeadEyeProgress(this);
                    }
                    else
                    {
                        survivors[i].DecDeadEyeProgress(this);
                    }
                }
            }
        }

        /// <summary>
        /// A survivor counts when it is traceable (NoTrace 0) or shape-shifting, lies in front of
        /// the facing by IsFront, is within SightDis by straight distance, is connected to the
        /// killer, and is Normal or Injured. Failing any of these tests gives false.
        /// </summary>
        private bool InDeadEyeRange(Survivor survivor)
        {
            if (survivor.Prop.NoTrace == 0 || survivor.ShapeShifting)
                if (V3.IsFront(this.mCurDir, survivor.Pos - this.mPos))
                {
                    if (survivor.Pos.Distance(this.mPos) <= this.mProp.SightDis && this.mGame.Physics.IsActorConnected(this, survivor))
                    {
                        return survivor.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured);
                    }
                }
            return false;
        }

        /// <summary>
        /// Resets every survivor's progress against this killer. It is used in the dead-eye buff
        /// callback and after ActionDeadEye resolves its hits.
        /// </summary>
        public void ClearDeadEyeProgress()
        {
            var survivors = this.mGame.Survivors;
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].ClearDeadEyeProgress(this);
            }
        }

        /// <summary>
        /// Exact equality with MaxFoundValue works because UpdateSurvivorFound clamps any overshoot
        /// to exactly that value; a meter just below the maximum does not count as found.
        /// </summary>
        private bool IsFound(Survivor survivor)
        {
            if (mFoundValueDic.ContainsKey(survivor) && mFoundValueDic[survivor] == MaxFoundValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports 0 for survivors the meter table has not seen yet, so callers never need to check
        /// membership.
        /// </summary>
        public double GetFoundValue(ISurvivor survivor)
        {
            if (mFoundValueDic.ContainsKey((Survivor) survivor))
            {
                return mFoundValueDic[(Survivor) survivor];
            }
            return 0;
        }

        /// <summary>
        /// Found meter per survivor, ranging from 0 to MaxFoundValue. An entry is added the first
        /// time UpdateSurvivorFound visits that survivor.
        /// </summary>
        private Dictionary<Survivor, double> mFoundValueDic = new Dictionary<Survivor, double>();
        /// <summary>
        /// The drain per frame-equivalent while unseen is UnFoundSubSpeed / 10, which is 0.2.
        /// </summary>
        private double UnFoundSubSpeed = 2;
        /// <summary>
        /// Ceiling of the found meter; IsFound requires exactly this value.
        /// </summary>
        private double MaxFoundValue = 10;
        /// <summary>
        /// Runs only on every fifth frame and multiplies each change by five, so the meter moves at
        /// the same per-frame rate as it would if it ran every frame.
        /// </summary>
        private void UpdateSurvivorFound()
        {
            int find_error = 5;
            if (mGame.FrameCount % find_error != 0)
            {
                return;
            }
            var survivors = mGame.Survivors;
            for (int i = 0; i < survivors.Count; i++)
            {
                var survivor = survivors[i];
                if (!mFoundValueDic.ContainsKey(survivor))
                {
                    mFoundValueDic.Add(survivor, 0);
                }

                // Survivors that are not Normal or Injured have their meter set to 0 rather than
                // decayed, so they must be found again from scratch later.
                if (!survivor.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                {
                    mFoundValueDic[survivor] = 0;
                    continue;
                }

                double value = mFoundValueDic[survivor];
                double dis = mPos.Distance(survivor.Pos);
                // A survivor is unseen when it is shape-shifting or stealthing, beyond SightDis,
                // outside the AimAidRange sector, or without a connection from eye height.
                if ((survivor.ShapeShifting || survivor.Stealthing) ||
                    dis > mProp.SightDis || !mGame.Physics.InSector(this, survivor, mProp.AimAidRange) ||
                    !mGame.Physics.IsActorConnected(mPos + ACTOR_HEIGHT_V3, survivor))
                {
                    // Decay per update while unseen is 2 / 10 * 5 = 1, so a full meter of 10
                    // empties after ten updates (fifty frames) and never goes below 0.
                    value -= UnFoundSubSpeed / 10 * find_error;
                    if (value < 0)
                    {
                        value = 0;
                    }
                }
                else
                {

                    // Gain falls off with distance as (5 - 0.2 * dis) / 10 * 5 per update. At 5
                    // units this is 2.0, so an empty meter fills in five updates (25 frames); at
                    // 20 units it is 0.5, and from 25 units on it is 0. The result is capped at
                    // MaxFoundValue.
                    value += Math.Max(0, -0.2 * dis + 5) / 10 * find_error;
                    if (value > MaxFoundValue)
                    {
                        value = MaxFoundValue;
                    }
                }
                mFoundValueDic[survivor] = value;
            }
        }

        #region 追逐

        /// <summary>
        /// Target of the current ActionTrack; StartTracking sets it, and StopTracking clears it, as
        /// does TrackSurvivor when the connection is lost. In the fields below, progress rises
        /// toward mPursuitProgressMax while a survivor is found, and mCurPursuitStage counts the
        /// applied stages, where stage n wears the buff of mCfgPursuitBuff[n - 1].
        /// </summary>
        private Survivor mTrackingSurvivor;

        // 追逐状态
        private double mPursuitProgress;

        // 上次看到求生者时机
        private int mLastSawSurvivorFrame;
        
        // 丢失求生者判断时间
        private int mPursuitLostDelay;

        // 当前追击阶段
        private int mCurPursuitStage;
        
        // 追逐阶段开始时机
        private int mPursuitStageFrame;
        
        // 追逐阶段
        private ConfigKillerPursuitBuffLine[] mCfgPursuitBuff;
        
        // 追逐进度
        private double mPursuitProgressMax = 5;

        /// <summary>
        /// Pursuit begins once accumulated progress reaches the maximum. CheckPursuitStatus stops
        /// adding progress at that point, so this stays true until progress is reset to 0.
        /// </summary>
        private bool IsPursuiting
        {
            get { return this.mPursuitProgress >= this.mPursuitProgressMax; }
        }

        /// <summary>
        /// The FightMisc entry must exist, as the assert demands; its seconds are converted to
        /// frames, so 2.5 s with FPS 30 gives a lost delay of 75 frames.
        /// </summary>
        private void KillerPursuit(LogicGame game, CtrlBase ctrl)
        {
            this.mCfgPursuitBuff = ConfigMgr.GetTextCfg<ConfigKillerPursuitBuff>().All;

            ConfigFightMiscLine cfgPursuitDelayLine;
            LogicUtil.Assert(ConfigMgr.FightMisc.TryGet("KillerPursuitLostDelay", out cfgPursuitDelayLine));
            this.mPursuitLostDelay = (int) (cfgPursuitDelayLine.ValueDouble * LogicConst.FPS);
        }

        /// <summary>
        /// Frames needed to advance from the current stage: the next row's PursuitFrame minus the
        /// reduction property for the stage being entered. At stage 0 the first-stage reduction
        /// applies, so a row of 300 frames with a 2 s reduction and FPS 30 needs 240 frames.
        /// </summary>
        private int GetPursuitFrame(ConfigKillerPursuitBuffLine cfg)
        {
            if (this.mCurPursuitStage == 2)
            {
                return cfg.PursuitFrame - (int)(this.mProp.PursuitStage3ReduceTime * LogicConst.FPS);
            }
            
            if (this.mCurPursuitStage == 1)
            {
                return cfg.PursuitFrame - (int)(this.mProp.PursuitStage2ReduceTime * LogicConst.FPS);
            }
            
            return cfg.PursuitFrame - (int)(this.mProp.PursuitStage1ReduceTime * LogicConst.FPS);
        }
        
        /// <summary>
        /// Drops exactly one stage. It removes the current stage's buff, restarts the stage timer
        /// and, if a stage remains, puts the lower stage's buff back with its full BuffFrame; at
        /// stage 0 it does nothing. It is called when pursuit is lost, while dead-eye works and
        /// after a wood is destroyed.
        /// </summary>
        private void DecPursuitStage()
        {
            if (this.mCurPursuitStage <= 0)
            {
                return;
            }
            
            var cfg = this.mCfgPursuitBuff[this.mCurPursuitStage - 1];
            this.DelBuff(cfg.BuffID);
            
            this.mPursuitStageFrame = this.mGame.FrameCount;
            // The decrement happens inside the condition, so mCurPursuitStage is already lowered
            // whether or not the branch runs.
            if ((this.mCurPursuitStage = (this.mCurPursuitStage - 1)) > 0)
            {
                cfg = this.mCfgPursuitBuff[this.mCurPursuitStage - 1];
                
                this.AddBuff(this, cfg.BuffID, cfg.BuffFrame);
            }
            
            // The six stage flags are refreshed here, as in the step-up path.
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage1, this.mCurPursuitStage == 1);
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage2, this.mCurPursuitStage == 2);
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage3, this.mCurPursuitStage == 3);
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage1More, this.mCurPursuitStage >= 1);
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage2More, this.mCurPursuitStage >= 2);
            this.CheckAutoEnabled(AutoEnabledType.PursuitStage3More, this.mCurPursuitStage >= 3);
            
            if (LogicUtil.IsShowLog)
            {
                LogicUtil.LogDebug("[{0}] 进入阶段 {1}, 删除Buff：{2}, {3}",
                    this.mGame.FrameCount, this.mCurPursuitStage, cfg.BuffID, cfg.BuffFrame);
            }
        }

        /// <summary>
        /// Ends pursuit boosts in one step. It zeroes progress even when no stage was reached, then
        /// removes only the current stage's buff, jumps straight to stage 0 and restarts the stage
        /// timer.
        /// </summary>
        private void CancelPursuitSpeedUp()
        {
            this.mPursuitProgress = 0;
            
            if (this.mCurPursuitStage <= 0)
            {
                return;
            }
            
            var cfg = this.mCfgPursuitBuff[this.mCurPursuitStage - 1];
            this.DelBuff(cfg.BuffID);
            
            this.mPursuitStageFrame = this.mGame.FrameCount;
            this.mCurPursuitStage = 0;

            if (LogicUtil.IsShowLog)
            {
                LogicUtil.LogDebug("[{0}] 进入阶段 {1}, 清空Buff：{2}, {3}",
                    this.mGame.FrameCount, this.mCurPursuitStage, cfg.BuffID, cfg.BuffFrame);
            }
        }

        /// <summary>
        /// Pursuit bookkeeping, run once per frame before the base update. While stealthing nothing
        /// here changes, so progress, stage and timers freeze until stealth ends.
        /// </summary>
        protected void CheckPursuitStatus()
        {
            if (this.Stealthing)
            {
                return;
            }

            // While dead-eye works the killer is forced out of pursuit on every frame: the leave
            // event fires, progress is zeroed and one stage is dropped, so several stages unwind
            // over consecutive frames. The stage-advance code below is skipped.
            if ((int)this.mProp.DeadEyeWorking == 1)
            {
                this.CastEvent(LogicGame.EventType.OutPursuitStage);
                this.mPursuitProgress = 0;
                DecPursuitStage();
                return;
            }
            else
            {
                var survivors = this.mGame.Survivors;
                Survivor minDisSurvivor = null;
                double minDisSqr = Double.MaxValue;
                // Every found survivor is told about the killer through OnKillerFound, not just
                // the nearest; only the nearest found survivor sets the progress gain.
                for (int i = 0; i < survivors.Count; i++)
                {
                    if (IsFound(survivors[i]))
                    {
                        double disSqr = (survivors[i].Pos - this.mPos).MagnitudeSqr();
                        if (disSqr < minDisSqr)
                        {
                            minDisSqr = disSqr;
                            minDisSurvivor = survivors[i];
                        }
                        
                        survivors[i].OnKillerFound(this, mPursuitProgressMax, mPursuitLostDelay);
                    }
                }

                if (minDisSurvivor != null)
                {
                    // Any found survivor refreshes the last-seen frame, which postpones the loss
                    // check in the else branch.
                    this.mLastSawSurvivorFrame = this.mGame.FrameCount;
                    // Progress is added only while below the maximum, so the entry events below
                    // fire once per pursuit. With the nearest survivor at 9 units each frame adds
                    // 20 / 10 = 2, reaching 5 on the third frame; at 3 units the capped gain of 5
                    // starts pursuit at once.
                    if (this.mPursuitProgress < this.mPursuitProgressMax)
                    {
                        this.mPursuitProgress += CalcPursuitProgress(this.mPos, minDisSurvivor.Pos);
                        if (this.IsPursuiting)
                        {
                            // The stage timer starts when pursuit begins, so the first stage buff
                            // arrives GetPursuitFrame frames later.
                            this.mPursuitStageFrame = this.mGame.FrameCount;
                            if (LogicUtil.IsShowLog)
                            {
                                LogicUtil.LogDebug("[{0}] 进入追逐状态", this.mGame.FrameCount);
                            }
                            this.CastEvent(LogicGame.EventType.InPursuitStage);
                            this.OnBehaviorDone(BehaviourScore.FindEnemy);
                            // Only the first pursuit start in the match is stored on the game,
                            // because the field is written only while it is still 0.
                            if (mGame.firstFindEnemy == 0)
                            {
                                mGame.firstFindEnemy = mGame.FrameCount;
                            }
                            TriggerBattleTip("TrackSurvivor");
                        }
                    }
                }
                else
                {
                    // After mPursuitLostDelay frames with no found survivor, an active or partial
                    // pursuit is abandoned. The leave event fires once, because progress is zeroed
                    // here, and a single stage is dropped; any remaining stages go later through
                    // the branch at the bottom.
                    if (this.mGame.FrameCount - this.mLastSawSurvivorFrame >= this.mPursuitLostDelay)
                    {
                        if (this.mPursuitProgress > 0)
                        {
                            if (LogicUtil.IsShowLog)
                            {
                                LogicUtil.LogDebug("[{0}] 取消追逐状态", this.mGame.FrameCount);
                            }
                            this.CastEvent(LogicGame.EventType.OutPursuitStage);
                            this.mPursuitProgress = 0;
                            DecPursuitStage();
                        }
                    }
                }
            }

            // Stage climb: once every configured stage is applied, the killer stays at the top.
            // Otherwise, when the current stage has lasted GetPursuitFrame frames, the previous
            // buff is swapped for the next row's buff and the six stage flags are refreshed.
            if (this.IsPursuiting)
            {
                if (this.mCurPursuitStage >= this.mCfgPursuitBuff.Length)
                {
                    return;
                }
                
                var cfg = this.mCfgPursuitBuff[this.mCurPursuitStage];
                
                if (this.mGame.FrameCount - this.mPursuitStageFrame >= GetPursuitFrame(cfg))
                {
                    this.mPursuitStageFrame = this.mGame.FrameCount;
                    if (this.mCurPursuitStage > 0)
                    {
                        // Only one stage buff is worn at a time, so the lower one is removed
                        // before the next is added.
                        this.DelBuff(this.mCfgPursuitBuff[this.mCurPursuitStage - 1].BuffID);
                    }
                    this.mCurPursuitStage++;
                    this.AddBuff(this, cfg.BuffID, cfg.BuffFrame);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage1, this.mCurPursuitStage == 1);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage2, this.mCurPursuitStage == 2);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage3, this.mCurPursuitStage == 3);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage1More, this.mCurPursuitStage >= 1);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage2More, this.mCurPursuitStage >= 2);
                    this.CheckAutoEnabled(AutoEnabledType.PursuitStage3More, this.mCurPursuitStage >= 3);
                    this.OnBehaviorDone(BehaviourScore.StartTrack);
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogDebug("[{0}] 进入阶段 {1}, 加Buff：{2}, {3}",
                            this.mGame.FrameCount, this.mCurPursuitStage, cfg.BuffID, cfg.BuffFrame);
                    }
                }
            }
            else
            {
                // Out of pursuit with stages still applied, one full lost delay since the last
                // stage change wipes what remains. A stage-3 killer that loses sight drops to
                // stage 2 at once, then to 0 after another mPursuitLostDelay frames, because
                // DecPursuitStage restarted the stage timer.
                if (this.mCurPursuitStage > 0 && this.mGame.FrameCount - this.mPursuitStageFrame >= this.mPursuitLostDelay)
                {
                    this.CancelPursuitSpeedUp();
                }
            }
        }

        /// <summary>
        /// The progress added per frame shrinks with distance as 20 / (d + 1), capped at 5: 3 units
        /// gives 5, 9 units gives 2 and 19 units gives 1.
        /// </summary>
        public double CalcPursuitProgress(V3 killerPos, V3 survivorPos)
        {
            return Math.Min(5, 20/(Physics.GetDistance(killerPos, survivorPos) + 1));
        }
        
        #endregion

        #region 行为观察

        #region 成绩统计

        /// <summary>
        /// Looked up from the game by the controlling player's id on every access, so each counter
        /// below reads and writes the game's score record for this player.
        /// </summary>
        public KillerScore mKillerScore
        {
            get { return this.mGame.GetKillerScore(this.Player.CtrlId); }
        }

        public void IncKillNum()
        {
            this.mKillerScore.mKillNum++;
        }
        
        public void IncKonckDownNum()
        {
            this.mKillerScore.m_konckDownNum++;
        }
        
        public void IncBreakMachineNum()
        {
            this.mKillerScore.m_breakMachineNum++;
        }
        
        public void IncKillNumAfterAllFireMachinne()
        {
            this.mKillerScore.m_KillNumAfterAllFireMachinne++;
        }

        public void IncLockOnChairNum()
        {
            this.mKillerScore.m_lockOnChair++;
        }
        
        public void IncLockOnCellarChairNum()
        {
            this.mKillerScore.m_lockOnCellarChair++;
        }
        
        /// <summary>
        /// The getters from here on only read that record; the counters are raised by the Inc
        /// methods and by the nested actions.
        /// </summary>
        public int KillNumAfterAllFireMachinne
        {
            get { return this.mKillerScore.m_KillNumAfterAllFireMachinne; }
        }
        
        public int StealthFrameCount
        {
            get { return this.mKillerScore.stealthFrameCount; }
        }
        
        public int DeadEyeHitSurvivorNum
        {
            get { return this.mKillerScore.deadEyeHitSurvivorNum; }
        }
        
        #endregion

        public int KillNum
        {
            get { return this.mKillerScore.mKillNum; }
        }

        public int KonckDownNum
        {
            get { return this.mKillerScore.m_konckDownNum; }
        }

        public int BreakMachineNum
        {
            get { return this.mKillerScore.m_breakMachineNum; }
        }

        public int LockOnChair
        {
            get { return this.mKillerScore.m_lockOnChair; }
        }
        
        public int LockOnCellarChair
        {
            get { return this.mKillerScore.m_lockOnCellarChair; }
        }

        public int DestoryWoodNum
        {
            get { return this.mKillerScore.destoryWoodNum; }
        }
        
        public int CatchInClosetNum
        {
            get { return this.mKillerScore.catchInClosetNum; }
        }

        public int AlmostDamageNum
        {
            get { return this.mKillerScore.almostDamageNum; }
        }

        public int HitSurvivorOnRocket
        {
            get { return this.mKillerScore.hitSurvivorOnRocket; }
        }

        public int FireBottleHitSurvivorNum
        {
            get { return this.mKillerScore.fireBottleHitSurvivorNum; }
        }

        public int AxeLightHitSurvivorNum
        {
            get { return this.mKillerScore.axeLightHitSurvivorNum; }
        }
        
        #endregion

        #region 隐身

        /// <summary>
        /// True from the start of an entering ActionStealth until UpdateStealth sees
        /// mStealthEndTime pass or an exiting ActionStealth stops.
        /// </summary>
        private bool mStealthing;

        // 一次隐身tween的最后一帧
        private double mStealthTweenEndTweenEndTime;
        
        /// <summary>
        /// Target value of the stealth fade: 0.1 while entering and 1 while leaving or breaking.
        /// </summary>
        private double mStealthValue;
        
        /// <summary>
        /// Game time at which stealth expires; -1 means no expiry is pending, so UpdateStealth
        /// ignores it.
        /// </summary>
        private double mStealthEndTime = -1;

        public bool Stealthing
        {
            get { return mStealthing; }
        }

        public double StealthTweenEndTime
        {
            get { return mStealthTweenEndTweenEndTime; }
        }

        public double StealthValue
        {
            get { return mStealthValue; }
        }

        /// <summary>
        /// Starts an exit 0.3 s of game time from now. Stealthing stays true until UpdateStealth
        /// passes that time, but the Stealthing auto-enabled flag is dropped at once.
        /// </summary>
        public void BreakStealth()
        {
            this.mStealthTweenEndTweenEndTime = Game.GameTime + 0.3;
            mStealthEndTime = mStealthTweenEndTweenEndTime;
            mStealthValue = 1;
            this.CheckAutoEnabled(AutoEnabledType.Stealthing, false);
        }
        
        /// <summary>
        /// Clears stealth once game time passes a pending end time, then resets the end time to -1
        /// so this happens only once.
        /// </summary>
        private void UpdateStealth()
        {
            if (mStealthEndTime > 0 && Game.GameTime > mStealthEndTime) 
            {
                mStealthEndTime = -1;
                mStealthing = false;
            }
        }
        
        #endregion
        
        #region 挣脱

        /// <summary>
        /// After the base handles the break, damage while holding makes the survivor shake off and
        /// releases the hold; other break events leave the hold alone.
        /// </summary>
        public override void CheckBreakCurAction(ActionBreakEvent ev)
        {
            base.CheckBreakCurAction(ev);
            
            if ((ev & ActionBreakEvent.OnDamage) != 0 && this.Catching)
            {
                this.mCatching.OnShakeOff();
                this.mCatching = null;
            }
        }
        #endregion

        #region 追踪
        
        // 找一个求生者追击
        public void TryToTrackSurvivor()
        {
            // Enters Tracking even when no target is found, so ActionTrack keeps running and
            // TrackSurvivor keeps searching on each frame.
            var survivor = this.GetTrackSurvivor() as Survivor;
            this.StartTracking(survivor);
        }

        /// <summary>
        /// Target choice for tracking: the Normal or Injured survivor nearest the facing axis
        /// within AimAidRange and AimAidDis, skipping NoTrace survivors.
        /// </summary>
        public ISurvivor GetTrackSurvivor()
        {
            Survivor survivor = GetCenterNearestSurvivor(this.mPos, this.mCurDir, this.mProp.AimAidRange, this.mProp.AimAidDis, SurvivorStatus.Normal | SurvivorStatus.Injured);
            
            return survivor;
        }
        
        /// <summary>
        /// Clears the ref target when it is null, not exactly Normal or Injured, or at least
        /// DamageDis away; the comparison is squared, so a DamageDis of 2 rejects a squared
        /// distance of 4 and beyond. In that case a killer holding a survivor still gets true, so
        /// it swings at once instead of tracking.
        /// </summary>
        private bool IsAttackAvailable(ref Survivor survivor)
        {
            if (survivor == null || (survivor.Status != SurvivorStatus.Normal && survivor.Status != SurvivorStatus.Injured) ||
                (this.mPos - survivor.Pos).MagnitudeSqr() >= this.mProp.DamageDis * this.mProp.DamageDis)
            {
                survivor = null;
                return this.Catching;
            }
            
            return true;
        }
        
        /// <summary>
        /// The Tracking status is set in both cases; the TrackBegin auto cast fires only when a
        /// target exists.
        /// </summary>
        private void StartTracking(Survivor survivor)
        {
            this.mStatus = KillerStatus.Tracking;
            if (survivor != null)
            {
                this.mTrackingSurvivor = survivor;
                this.TriggerAutoCast(AutoCastType.TrackBegin);
            }
            else
            {
                this.mTrackingSurvivor = null;
            }
        }

        /// <summary>
        /// Run every frame by ActionTrack. A Normal or Injured survivor inside the damage sector,
        /// skipping NoTrace, ends tracking and is returned for the swing. Otherwise the killer
        /// steers toward a connected target with a locked facing, or drops the target and searches
        /// again; a null result means keep tracking.
        /// </summary>
        public Survivor TrackSurvivor()
        {
            Survivor s = GetSectorNearestSurvivor(this.mPos, this.mCurDir, this.mProp.DamageAngle, this.mProp.DamageDis, SurvivorStatus.Normal | SurvivorStatus.Injured, KillerStatus.Tracking);
            if (s != null)
            {
                this.StopTracking();
                return s;
            }
            
            if (this.mTrackingSurvivor != null && this.mGame.Physics.IsActorConnected(this.mTrackingSurvivor, (Actor)this))
            {
                // The offset is flattened to the ground plane, so the move direction has no
                // vertical part.
                var xDis = this.mTrackingSurvivor.Pos.x - this.mPos.x;
                var zDis = this.mTrackingSurvivor.Pos.z - this.mPos.z;
                var rDir = new V3(xDis, 0, zDis).Normalized;

                this.SkillControlMoveDir = rDir;
                rDir.y = -0.176327; // 设置下pitch角为-10度，使UI离人物近（因为是长方体碰撞体，正面面积大）
                this.SetLockCurDir(true);
                this.SetSightDir(rDir);
            }
            else
            {
                this.mTrackingSurvivor = null;
                // Movement falls back to the current facing and the lock is released before the
                // new search, so the new target is picked from an unlocked view.
                this.SkillControlMoveDir = this.mCurDir;
                this.SetLockCurDir(false);
                this.TryToTrackSurvivor();
            }
            
            return null;
        }

        /// <summary>
        /// Returns to Normal and clears every tracking effect. ActionTrack.Stop calls this, so a
        /// following ActionAttack has to set its own status afterwards.
        /// </summary>
        public void StopTracking()
        {
            this.mStatus = KillerStatus.Normal;
            this.mTrackingSurvivor = null;
            this.SkillControlMoveDir = V3.Zero;
            this.SetLockCurDir(false);
        }
        
        #endregion

        #region 技能

        // 杀手技能施法相关
        protected class ActionTrack : ActionBase
        {
            /// <summary>
            /// ActionTrack is a hold-to-aim swing. mEndFrame caps tracking at AttackTime seconds,
            /// mMinEndFrame (cfg.Frame) is the earliest frame at which a released button can swing,
            /// and mIsStop records that release.
            /// </summary>
            private ConfigSkillCastLine mCfg;
            private bool mIsStop;
            private int mMinEndFrame;

            public override bool CanMove
            {
                get { return true; }
            }

            public ActionTrack(Actor owner, ConfigSkillCastLine cfg) : base(owner, cfg, cfg.Frame)
            {
                // The end frame from the base constructor is replaced by AttackTime converted to
                // frames; tracking can last that long before the swing is forced.
                mEndFrame = mStartFrame + (int) (owner.Prop.AttackTime * LogicConst.FPS);
                mMinEndFrame = mStartFrame + cfg.Frame;
                mCfg = cfg;
                // Picking a target here also sets the Tracking status, which Update needs in order
                // to keep running.
                this.mKiller.TryToTrackSurvivor();
            }

            public override bool Update()
            {
                // Once the status leaves Tracking, for example after StopTracking is called
                // elsewhere, the action reports done without swinging.
                if (this.mKiller.Status == KillerStatus.Tracking)
                {
                    // A release recorded before the minimum frame is honoured here: with cfg.Frame
                    // 6 and a release on the third frame, the swing starts on the sixth.
                    if (this.mIsStop && mMinEndFrame <= this.mKiller.Game.FrameCount)
                    {
                        this.Stop();
                        new ActionAttack(this.mOwner, this.mCfg, null);
                        return true;
                    }
                    
                    // While the tracking window is open, a target in the damage sector ends
                    // tracking with an aimed swing; when the window closes, the swing happens
                    // anyway with no target.
                    if (base.Update())
                    {
                        var survivor = this.mKiller.TrackSurvivor();
                        if (survivor != null)
                        {
                            this.Stop();
                            new ActionAttack(this.mOwner, this.mCfg, survivor);
                        }
                    }
                    else
                    {
                        this.Stop();
                        new ActionAttack(this.mOwner, this.mCfg, null);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Called on button release. Before mMinEndFrame it only sets mIsStop and leaves the
            /// swing to Update; after that frame the swing starts immediately.
            /// </summary>
            public void TryStop()
            {
                this.mIsStop = true;
                
                if (mMinEndFrame <= this.mKiller.Game.FrameCount)
                {
                    this.Stop();
                    new ActionAttack(this.mOwner, this.mCfg, null);
                }
            }
            
            /// <summary>
            /// Stop has to run before the ActionAttack is created: StopTracking resets the status
            /// to Normal, and the attack constructor then sets Attack.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                this.mKiller.StopTracking();
            }
        }

        /// <summary>
        /// Outcome of a swing: None until resolved, then HitEnemy, HitWall or HitAir; the outcome
        /// decides the back-swing length.
        /// </summary>
        public enum HitType
        {
            None,
            HitEnemy,
            HitWall,
            HitAir
        }

        /// <summary>
        /// ActionAttack resolves a swing. The hit is tested on each early frame until something
        /// connects, and the back-swing length is then set from the outcome.
        /// </summary>
        protected class ActionAttack : ActionBase
        {
            private HitType mHitType;
                
            public override bool CanMove
            {
                get { return true; }
            }

            public ActionAttack(Actor owner, ConfigSkillCastLine cfg, Survivor beTrackSurvivor) : base(owner, cfg, -1)
            {
                // The Attack status makes GetSpeed use BackSwingTimeSpeed for the whole swing.
                mKiller.mStatus = KillerStatus.Attack;

                mKiller.CastEvent(LogicGame.EventType.ActorAttack);

                mKiller.TriggerAutoCast(AutoCastType.AttackBegin);

                // The default length is the miss back-swing; a hit or a wall contact replaces it.
                mEndFrame = mStartFrame + (int)(mOwner.Prop.AttackMissBackSwingTime * LogicConst.FPS);
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    // Hit tests run while at most 3 frames have passed since the start, which is
                    // four frames in all, and stop once an outcome is set.
                    if (mKiller.Game.FrameCount - mStartFrame <= 3)
                    {
                        if (mHitType == HitType.None)
                        {
                            var survivor = mKiller.GetSectorNearestSurvivor(this.mKiller.Pos, this.mKiller.CurDir,
                                this.mKiller.Prop.DamageAngle,
                                this.mKiller.Prop.DamageDis, SurvivorStatus.Normal | SurvivorStatus.Injured,
                                KillerStatus.Attack);

                            // The hit counts only when the survivor's OnDamage accepts it; a
                            // rejected hit falls through to the wall test.
                            bool result = survivor != null && survivor.OnDamage(this.mKiller, DamageType.DirectAttack);

                            if (result)
                            {
                                // 命中求生者
                                mKiller.OnBehaviorDone(BehaviourScore.Damage);

                                // A survivor left in Fall state by this hit triggers the
                                // CatchSurvivor tip.
                                if (survivor.Status == SurvivorStatus.Fall)
                                {
                                    mKiller.TriggerBattleTip("CatchSurvivor");
                                }

                                mKiller.CastEvent(LogicGame.EventType.ActorAttackSuccess);

                                mKiller.TriggerAutoCast(AutoCastType.AttackSuccess, survivor);

                                // Hitting while already holding someone also counts as a separate
                                // catching-damage behaviour and auto cast.
                                if (mKiller.mCatching != null)
                                {
                                    mKiller.OnBehaviorDone(BehaviourScore.CatchingDamage);
                                    mKiller.TriggerAutoCast(AutoCastType.CatchingAttackSuccess, survivor);
                                }

                                // The back-swing time is scaled to frames before the cast.
                                mEndFrame = mStartFrame + (int) (mOwner.Prop.AttackBackSwingTime * LogicConst.FPS);
                                mHitType = HitType.HitEnemy;
                            }
                            else
                            {
                                // A ray from eye height along the facing, DamageDis long, that is
                                // not connected means a wall blocked the swing. An open ray leaves
                                // the outcome at None, so later frames in the window can still
                                // hit.
                                V3 start = mKiller.mPos + new V3(0, mKiller.GetHeight(), 0);
                                // 命中墙壁上第一个点
                                bool hitWall = !mKiller.mGame.Physics.IsConnected(start,
                                    start + mKiller.CurDir.Normalized*mKiller.mProp.DamageDis);
                                if (hitWall)
                                {
                                    mKiller.CastEvent(LogicGame.EventType.ActorAttackFail);
                                    mEndFrame = mStartFrame + (int) (mOwner.Prop.AttackWallBackSwingTime * LogicConst.FPS);
                                    mHitType = HitType.HitWall;
                                }
                            }
                        }
                    }
                    else
                    {
                        // After the hit window an unresolved swing becomes HitAir, once. A
                        // survivor within the range stretched by Param[0] of behaviour-score row
                        // 37 counts as a near miss for behaviour and for the survivor's auto cast.
                        if (mHitType == HitType.None)
                        {
                            mHitType = HitType.HitAir;
                            var cfg = ConfigMgr.GetTextCfg<ConfigBehaviorScore>()[37];
                            var survivor = mKiller.GetSectorNearestSurvivor(this.mKiller.mPos, this.mKiller.mCurDir, this.mKiller.mProp.DamageAngle,
                                this.mKiller.mProp.DamageDis + cfg.Param[0], SurvivorStatus.Normal | SurvivorStatus.Injured,
                                KillerStatus.Attack);

                            // almostDamageNum rises for every air swing, whether or not anyone was
                            // within the stretched range.
                            mKiller.mKillerScore.almostDamageNum++;
                            if (survivor != null)
                            {
                                mKiller.OnBehaviorDone(cfg.Id);
                                survivor.TriggerAutoCast(AutoCastType.AlmostBeHit, mKiller);
                            }
                        }
                    }

                    // A swing that hit nothing keeps the miss back-swing time; the hit and wall
                    // back-swing times set above are kept.
                    if (mHitType == HitType.None || mHitType == HitType.HitAir)
                    {
                        mEndFrame = mStartFrame + (int) (mOwner.Prop.AttackMissBackSwingTime*LogicConst.FPS);
                    }
                    return true;
                }
                // When the back-swing ends, the AttackEnd auto cast fires and the action reports
                // done.
                mKiller.TriggerAutoCast(AutoCastType.AttackEnd);
                return false;
            }

            public override void Stop()
            {
                base.Stop();
                // The status returns to Normal after the base stop.
                mKiller.mStatus = KillerStatus.Normal;
                mKiller.CastEvent(LogicGame.EventType.ActorAttackComplete);
            }
        }

        /// <summary>
        /// ActionCatchSurvivor picks a survivor up, either from open ground or from a closet, and
        /// at the end of its time starts the survivor's ShakeOff QTE.
        /// </summary>
        protected class ActionCatchSurvivor : ActionBase
        {
            private Closet mCloset = null;

            public ActionCatchSurvivor(Killer owner, ConfigSkillCastLine cfg, Survivor survivor, Closet closet) : base(
                owner, cfg, -1)
            {
                LogicUtil.Assert(owner != null);

                // If the survivor refuses the catch, the action stops and nothing else changes, so
                // mCatching stays unset.
                if (!survivor.OnCatched(owner))
                {
                    Stop();
                    return;
                }
                
                mCloset = closet;
                mKiller = owner;

                // Setting mCatching is what makes Catching true and opens up shaking, locking and
                // the fall-down cast.
                owner.mCatching = survivor;
                owner.SetLockCurDir(true);

                owner.OnBehaviorDone(BehaviourScore.Catch);

                owner.TriggerAutoCast(AutoCastType.Catch);
                
                owner.TriggerBattleTip("LockSurvivor");

                // A closet catch sends ActorClosetCatch to the killer, the survivor and the
                // closet; an open-ground catch sends ActorCatch to the killer and the survivor
                // only.
                if (mCloset != null)
                {
                    mKiller.CastEvent(LogicGame.EventType.ActorClosetCatch);

                    mKiller.mCatching.CastEvent(LogicGame.EventType.ActorClosetCatch);
                    
                    mCloset.CastEvent(LogicGame.EventType.ActorClosetCatch);
                }
                else
                {
                    mKiller.CastEvent(LogicGame.EventType.ActorCatch);

                    mKiller.mCatching.CastEvent(LogicGame.EventType.ActorCatch);
                }
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                // At the end of the catch the held survivor gets a ShakeOff QTE; on success its
                // shake-off switch is turned off, and other results do nothing here.
                new QuickTimeEvent(((Killer) mOwner).mCatching, "ShakeOff", null,
                (actor, result, cfgQTE) =>
                {
                    if (LogicUtil.IsShowLog)
                    {
                        LogicUtil.LogDebug("Shank off QTE result:" + result);
                    }
                    switch (result)
                    {
                        case QTEResult.Success:
                            ((Survivor)actor).SetShakeOffSwitch(false);
                            break;

                        default:
                            break;
                    }
                }
                );
                
                return false;
            }

            /// <summary>
            /// Releases the facing lock that the constructor set.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                (this.mOwner as Killer).SetLockCurDir(false);
            }
        }

        /// <summary>
        /// ActionLockSurvivor hands the held survivor to a launcher. Any failed guard returns early
        /// and leaves the hold, the status and the facing untouched.
        /// </summary>
        protected class ActionLockSurvivor : ActionBase
        {
            public ActionLockSurvivor(Killer owner, ConfigSkillCastLine cfg, Launcher launcher, OperatingArea oa) : base(
                owner, cfg, -1)
            {
                LogicUtil.Assert(owner != null);
                
                if (launcher == null || launcher.Removed)
                {
                    return;
                }

                if (owner.mCatching == null || owner.mCatching.Removed)
                {
                    return;
                }

                // The launcher receives mEndFrame, so the lock is tied to this action's end frame.
                if (!launcher.LockSurvivor(owner, owner.mCatching, mEndFrame))
                {
                    return;
                }

                owner.SetLockCurDir(true);
                this.OwnerAttachToOa(oa, true);
                this.ActorAttachToOa(owner.mCatching, oa, true);

                // After the launcher accepts, the hold ends and the status returns to Normal; the
                // killer and the survivor are both attached to the operating area.
                owner.mCatching = null;
                owner.mStatus = KillerStatus.Normal;
                owner.OnBehaviorDone(BehaviourScore.LockEnemy);
                owner.TriggerAutoCast(AutoCastType.LockSurvivor);
                
                owner.CastEvent(LogicGame.EventType.KillerLockSurvivor, UnionParam.Ctor(true));
            }

            /// <summary>
            /// Unlocks the facing and sends the lock event with false, pairing the true sent on
            /// success.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                (this.mOwner as Killer).SetLockCurDir(false);
                mOwner.CastEvent(LogicGame.EventType.KillerLockSurvivor, UnionParam.Ctor(false));
            }
        }

        /// <summary>
        /// ActionBreakFireworksMachine breaks a machine over the action's duration; the machine has
        /// to be Normal at the start.
        /// </summary>
        protected class ActionBreakFireworksMachine : ActionBase
        {
            private FireworksMachine mMachine;

            public ActionBreakFireworksMachine(Killer owner, ConfigSkillCastLine cfg, FireworksMachine machine,
                OperatingArea oa) : base(owner, cfg, -1)
            {
                if (machine == null || machine.Removed || machine.Status != FireworksMachineStatus.Normal)
                {
                    return;
                }

                owner.SetLockCurDir(true);
                this.OwnerAttachToOa(oa, true);
                machine.StartBreak();
                owner.CastEvent(LogicGame.EventType.ActorBreakFireworksMachine);
                this.mMachine = machine;
                mOwner.TriggerAutoCast(AutoCastType.BreakFireworksMachineBegin);
            }

            public override bool Update()
            {
                // The action ends early without breaking if the machine is removed or its status
                // moves away from both Normal and Breaking.
                if (this.mMachine == null || this.mMachine.Removed)
                {
                    return false;
                }

                if (this.mMachine.Status != FireworksMachineStatus.Normal &&
                    this.mMachine.Status != FireworksMachineStatus.Breaking)
                {
                    return false;
                }

                if (base.Update())
                {
                    return true;
                }

                // Only a full run reaches this point: the machine is set broken, the killer's
                // break counter rises and the success behaviour fires.
                this.mKiller.SetLockCurDir(false);
                this.mKiller.IncBreakMachineNum();
                this.mMachine.SetBroken();
                mOwner.OnBehaviorDone(BehaviourScore.BreakFireworksMachine);
                mOwner.TriggerAutoCast(AutoCastType.BreakFireworksMachineSuccess);
                return false;
            }

            public override void Stop()
            {
                base.Stop();

                this.mKiller.SetLockCurDir(false);

                // StopBreak is called whenever the machine still exists.
                if (this.mMachine != null && !this.mMachine.Removed)
                {
                    this.mMachine.StopBreak();
                }
                mOwner.TriggerAutoCast(AutoCastType.BreakFireworksMachineEnd);
            }
        }

        /// <summary>
        /// ActionDestoryWood destroys a grounded board. The board's Locked flag stays set during
        /// the action and is cleared on completion or on Stop.
        /// </summary>
        protected class ActionDestoryWood : ActionBase
        {
            private Wood mWood;

            public ActionDestoryWood(Killer owner, ConfigSkillCastLine cfg, Wood wood, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner != null);
                
                // Only a board that is GroundDown and not already locked qualifies; otherwise
                // nothing is set up.
                if (wood == null || wood.Status != BoardStatus.GroundDown || wood.Locked)
                {
                    return;
                }

                mWood = wood;

                owner.SetLockCurDir(true);

                // destoryWoodNum counts starts, not completed destructions.
                owner.mKillerScore.destoryWoodNum++;

                OwnerAttachToOa(oa, true);

                this.mWood.Locked = true;
                
                owner.CastEvent(LogicGame.EventType.ActorBreakWood);
                
                owner.TriggerAutoCast(AutoCastType.BreakWoodBegin);
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                ((Killer) mOwner).SetLockCurDir(false);

                // On completion the board is unlocked and destroyed, and destroying it drops the
                // killer one pursuit stage.
                if (this.mWood != null && !this.mWood.Removed)
                {
                    this.mWood.Locked = false;
                    // 摧毁
                    this.mWood.Destory();
                    mOwner.OnBehaviorDone(BehaviourScore.DestroyWood);
                    mOwner.TriggerAutoCast(AutoCastType.BreakWoodSuccess);
                    ((Killer)this.mOwner).DecPursuitStage();
                }
                
                // Buff 20 is added for BreakWoodAfterTime whenever the action completes, even when
                // the board was already removed.
                this.mOwner.AddBuff(this.mOwner, 20, (int)(this.mOwner.Prop.BreakWoodAfterTime * LogicConst.FPS));

                return false;
            }

            public override void Stop()
            {
                base.Stop();
                ((Killer) mOwner).SetLockCurDir(false);

                if (this.mWood != null && !this.mWood.Removed)
                {
                    this.mWood.Locked = false;
                }
                
                mOwner.TriggerAutoCast(AutoCastType.BreakWoodEnd);
            }
        }

        /// <summary>
        /// ActionOpenCloset searches a closet, or pulls out at once a survivor who is inside.
        /// </summary>
        protected class ActionOpenCloset : ActionBase
        {
            private Closet mCloset;

            public ActionOpenCloset(Killer owner, ConfigSkillCastLine cfg, Closet closet, OperatingArea oa) : base(owner,
                cfg, -1)
            {
                LogicUtil.Assert(owner != null);

                if (closet == null || closet.Removed)
                {
                    Stop();
                    return;
                }
                else
                {
                    this.mCloset = closet;
                }
                
                owner.SetLockCurDir(true);
                OwnerAttachToOa(oa, true);

                // The search time depends on whether the closet can be entered: SearchClosetTime1
                // with the open events, SearchClosetTime2 without them.
                if (this.mCloset.CanEnter)
                {
                    owner.CastEvent(LogicGame.EventType.OpenCloset);
                    this.mCloset.CastEvent(LogicGame.EventType.OpenCloset, UnionParam.Ctor(owner));
                    this.mEndFrame = this.mStartFrame + (int)(owner.mProp.SearchClosetTime1 * LogicConst.FPS);
                }
                else
                {
                    // 未启动能量机驱赶
                    this.mEndFrame = this.mStartFrame + (int)(owner.mProp.SearchClosetTime2 * LogicConst.FPS);

                }
                // 直接打开
                var survivor = this.mCloset.Locker;
                // An empty closet leaves the action running for the search time.
                if (survivor == null)
                    return;
                    
                // With someone inside, the survivor is pushed out, this action stops, and a catch
                // action using skill-cast row 5 starts with the closet passed in, so the closet
                // catch events fire; stealth is broken as well.
                survivor.ExitCloset();
                
                // 技能施放
                var cfgSkill = ConfigMgr.GetTextCfg<ConfigSkillCast>()[5];
                this.Stop();
                owner.mKillerScore.catchInClosetNum++;
                new ActionCatchSurvivor(this.mOwner as Killer, cfgSkill, survivor, this.mCloset);

                if (owner.Stealthing)
                {
                    owner.BreakStealth();
                }
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                ((Killer) mOwner).SetLockCurDir(false);

                return false;
            }

            public override void Stop()
            {
                base.Stop();

                ((Killer) mOwner).SetLockCurDir(false);
            }
        }

        /// <summary>
        /// ActionFallDown drops the held survivor at the end of the action; the survivor's QTE is
        /// destroyed at the start.
        /// </summary>
        protected class ActionFallDown : ActionBase
        {
            public ActionFallDown(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                if (owner.mCatching == null)
                {
                    Stop();
                    return;
                }

                owner.mCatching.DestroyQTE();
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                Killer killer = mOwner as Killer;
                // The hold ends only when the survivor accepts OnFallDown; otherwise the killer
                // keeps holding.
                if (killer.mCatching.OnFallDown())
                {
                    killer.mCatching = null;
                    killer.mStatus = KillerStatus.Normal;
                    killer.SetShakeMove(false);
                }

                return false;
            }
        }

        /// <summary>
        /// ActionThrowFireBottle prepares the bottle from cfg.ParamStr at the start and launches it
        /// along the sight direction, from a fixed height above Pos, when the action ends.
        /// </summary>
        protected class ActionThrowFireBottle : ActionBase
        {
            private FireBottle mFb;

            public override bool CanMove
            {
                get { return true; }
            }

            public ActionThrowFireBottle(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                mFb = new FireBottle(owner.mGame, owner);

                mFb.LoadCfg(cfg.ParamStr);
                mFb.Prepare();
                
                owner.CastEvent(LogicGame.EventType.ActorThrowFireBottle);
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                mFb.Fire(this.mOwner.Pos + new V3(0, 1.85, 0), this.mOwner.SightDir);
                return false;
            }
        }

        /// <summary>
        /// ActionAxeLight loads a bullet from cfg.ParamStr at the start, then fires it from actor
        /// height along the sight direction at the end and adds the skill's buffs.
        /// </summary>
        protected class ActionAxeLight : ActionBase
        {
            private Bullet mBullet;

            public override bool CanMove
            {
                get { return true; }
            }

            public ActionAxeLight(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                mBullet = new Bullet(owner.mGame, owner);

                mBullet.LoadCfg(cfg.ParamStr);
                
                owner.CastEvent(LogicGame.EventType.PlayAnim, UnionParam.Ctor("axlight"));
                
                owner.CastEvent(LogicGame.EventType.PlayEffectOnce, UnionParam.Ctor("effect_axlight_fushen,5,Bip_RightHandCenter"));
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                mBullet.Fire(this.mOwner.Pos + new V3(0, this.mOwner.GetHeight(), 0), this.mOwner.SightDir);
                mOwner.AddParamBuff(mOwner, CfgSkill.BuffAdd);

                return false;
            }
        }

        /// <summary>
        /// ActionStealth serves both stealth casts; mStealthOp is true when entering and false when
        /// leaving, decided once from the current Stealthing.
        /// </summary>
        protected class ActionStealth : ActionBase
        {
            public bool mStealthOp;

            public override bool CanMove
            {
                get { return true; }
            }

            public ActionStealth(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                // The skill's buffs are added both when entering and when leaving.
                owner.AddParamBuff(owner, cfg.BuffAdd);

                mStealthOp = !owner.Stealthing;
                
                // Entering takes effect at once: mStealthing is set, the score start frame is
                // recorded, and a fade toward 0.1 is timed to end cfg.Frame frames later,
                // expressed in seconds.
                if (mStealthOp)
                {
                    owner.mStealthing = true;

                    owner.mKillerScore.stealthStartFrame = this.mStartFrame;

                    owner.mStealthTweenEndTweenEndTime = (owner.Game.FrameCount + cfg.Frame)/LogicConst.FPS;
                    owner.mStealthValue = 0.1f;
                    
                }
                else
                {
                    // Leaving drops the Stealthing auto flag at once and fades toward 1;
                    // mStealthing itself stays true until Stop.
                    this.mOwner.CheckAutoEnabled(AutoEnabledType.Stealthing, false);
                    owner.mStealthTweenEndTweenEndTime = (owner.Game.FrameCount + cfg.Frame) / LogicConst.FPS;
                    owner.mStealthValue = 1;
                    
                    var paramAnim = UnionParam.Ctor("attackStiff");
                    owner.CastEvent(LogicGame.EventType.SetAnimBool, UnionParam.Ctor(true));
                }
                
                owner.CastEvent(LogicGame.EventType.BeginStealth,UnionParam.Ctor(mStealthOp));
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                // The Stealthing auto flag turns on only after the entering fade has completed.
                if (mStealthOp)
                {
                    mOwner.CheckAutoEnabled(AutoEnabledType.Stealthing, true);
                    
                }

                return false;
            }

            public override void Stop()
            {
                // Leaving stealth finishes here: the flag is cleared, the animation bool is reset,
                // and stealthFrameCount grows by this action's end frame minus the frame at which
                // stealth began. With stealth started at frame 100 and this action ending at 400,
                // 300 frames are added.
                if (!mStealthOp)
                {
                    ((Killer) mOwner).mStealthing = false;
                    var paramAnim = UnionParam.Ctor("attackStiff");
                    mOwner.CastEvent(LogicGame.EventType.SetAnimBool, UnionParam.Ctor(false));
                    ((Killer)mOwner).mKillerScore.stealthFrameCount += this.mEndFrame - ((Killer)mOwner).mKillerScore.stealthStartFrame;
                }

                base.Stop();
            }
        }

        /// <summary>
        /// ActionDeadEyeReady adds the dead-eye buffs after its wind-up and records the first buff
        /// id; setting the skill cooldown and clearing progress are handed to AddParamBuff as a
        /// callback.
        /// </summary>
        protected class ActionDeadEyeReady : ActionBase
        {
            public override bool CanMove
            {
                get { return true; }
            }
            
            public override bool CanCast
            {
                get { return true; }
            }
            public ActionDeadEyeReady(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                this.mOwner.CastEvent(LogicGame.EventType.RePlayAnim, UnionParam.Ctor("daylightstart"));
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }
                this.mOwner.AddParamBuff(this.mOwner, mCfgSkill.BuffAdd, param =>
                {
                    mOwner.SetSkillCDFrame(mCfgSkill, true);
                
                    mKiller.ClearDeadEyeProgress();
                });
                mKiller.mDeadEyeBuffId = mCfgSkill.BuffAdd[0].BuffId;
                return false;
            }

            /// <summary>
            /// An interrupted wind-up still puts the skill on cooldown.
            /// </summary>
            public override void Broken()
            {
                base.Broken();
                mOwner.SetSkillCDFrame(mCfgSkill, true);
            }
        }

        /// <summary>
        /// ActionDeadEye chooses its victims when cast and applies the damage when it stops.
        /// </summary>
        protected class ActionDeadEye : ActionBase
        {
            public override bool CanMove
            {
                get { return true; }
            }
            
            public override bool CanCast
            {
                get { return true; }
            }
            
            /// <summary>
            /// Victims are fixed at cast time; this list is filled in the constructor from
            /// IsDeadEyeHitEnable.
            /// </summary>
            List<Survivor> mDamageSurvivors = new List<Survivor>(6);
            public ActionDeadEye(Killer owner, ConfigSkillCastLine cfg) : base(owner, cfg, -1)
            {
                mDamageSurvivors.Clear();
                var survivors = mOwner.Game.Survivors;
                for (int i = 0; i < survivors.Count; i++)
                {
                    if (survivors[i].IsDeadEyeHitEnable(mOwner))
                    {
                        mDamageSurvivors.Add(survivors[i]);
                    }
                }
                // The ready buff is removed by the id stored in mDeadEyeBuffId.
                mOwner.DelBuff(((Killer) mOwner).mDeadEyeBuffId);
                mOwner.CastEvent(LogicGame.EventType.RePlayAnim,UnionParam.Ctor("daylighthit"));
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Each chosen survivor is damaged after the base stop; accepted hits count for
            /// behaviour and for deadEyeHitSurvivorNum, and all progress is cleared at the end.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                for (int i = 0; i < mDamageSurvivors.Count; i++)
                {
                    var result = mDamageSurvivors[i].OnDamage(mKiller, DamageType.DeadEyeAttack);
                    if (result)
                    {
                        mOwner.OnBehaviorDone(BehaviourScore.Damage);
                        ((Killer) mOwner).mKillerScore.deadEyeHitSurvivorNum++;
                    }
                }
                mKiller.ClearDeadEyeProgress();
            }
        }

        /// <summary>
        /// Two overloads register Cast functions: the bool form receives a press flag and the int
        /// form receives a count.
        /// </summary>
        private static void AddCast(CastFunc<Killer, int> func)
        {
            AddCastT(func);
        }

        private static void AddCast(CastFunc<Killer, bool> func)
        {
            AddCastT(func);
        }

        /// <summary>
        /// Registers every killer Cast function once, when the type is initialised; only CastAttack
        /// uses the bool form.
        /// </summary>
        static Killer()
        {
            AddCast(CastAttack);
            AddCast(CastCatch);
            AddCast(CastLockSurvivor);
            AddCast(CastBreakFireworksMachine);
            AddCast(CastDestoryWood);
            AddCast(CastOpenCloset);
            AddCast(CastFallDown);
            AddCast(CastThrowFireBottle);
            AddCast(CastAxeLight);
            AddCast(CastStealth);
            AddCast(CastUnStealth);
            AddCast(CastDeadEyeReady);
            AddCast(CastDeadEye);
        }

        /// <summary>
        /// With pressUp true, a swing starts when idle and Normal: an attackable target, or a held
        /// survivor, gives an immediate ActionAttack, and anything else starts ActionTrack. With
        /// pressUp false, a running ActionTrack is only asked to stop. isTry checks availability
        /// without acting.
        /// </summary>
        private static bool CastAttack(Killer owner, bool pressUp, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.IsKiller)
            {
                return false;
            }

            // 隐身状态暂时不能攻击
            if (owner.Stealthing || owner.DeadEyeWorking)
            {
                return false;
            }
            
            if (pressUp)
            {
                if (owner.mCurAction != null || !owner.InStatus(KillerStatus.Normal))
                {
                    return false;
                }
                if (!isTry)
                {
                    var survivor = owner.GetTrackSurvivor() as Survivor;
                    if (owner.IsAttackAvailable(ref survivor))
                    {
                        new ActionAttack(owner, cfg, survivor);
                    }
                    else
                    {
                        new ActionTrack(owner, cfg);
                    }
                }
            }
            else
            {
                if (owner.mCurAction is ActionTrack)
                {
                    (owner.mCurAction as ActionTrack).TryStop();
                }
            }
            
            return true;
        }

        /// <summary>
        /// Cast functions that take a count start their action only for an odd count and a non-try
        /// call; an even count just reports availability. Catching needs Normal status, no hold, no
        /// dead-eye, and a survivor offered by GetCanOperateObject under Catch.
        /// </summary>
        private static bool CastCatch(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(KillerStatus.Normal) || owner.mCatching != null || owner.DeadEyeWorking)
                return false;

            OperatingArea oa;
            var survivor = owner.GetCanOperateObject<Survivor>("Catch", out oa);
            if (survivor == null)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionCatchSurvivor(owner, cfg, (Survivor) survivor, null);
            }

            return true;
        }

        /// <summary>
        /// Needs a held survivor and a launcher offered under Lock with the lock tag.
        /// </summary>
        private static bool CastLockSurvivor(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.Catching || owner.DeadEyeWorking)
            {
                return false;
            }
            
            OperatingArea oa;
            var launcher = owner.GetCanOperateObject<Launcher>("Lock", out oa, "lock");
            if (launcher == null)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionLockSurvivor(owner, cfg, launcher, oa);
            }

            return true;
        }

        /// <summary>
        /// A machine whose RepairRatio is below cfg.Param1 cannot be broken: with Param1 0.3, a
        /// ratio of 0.2 is refused.
        /// </summary>
        private static bool CastBreakFireworksMachine(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(KillerStatus.Normal) || owner.Catching || owner.DeadEyeWorking)
            {
                return false;
            }
            
            OperatingArea oa;
            var machine = owner.GetCanOperateObject<FireworksMachine>("Break", out oa);

            if (machine == null || machine.RepairRatio < cfg.Param1)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionBreakFireworksMachine(owner, cfg, machine, oa);
            }

            return true;
        }

        /// <summary>
        /// Requires Normal status, no hold, and a board offered under Destory with the killer tag.
        /// </summary>
        private static bool CastDestoryWood(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(KillerStatus.Normal) || owner.Catching)
            {
                return false;
            }
            
            OperatingArea oa;
            var wood = owner.GetCanOperateObject<Wood>("Destory", out oa, "killer");
            
            if (wood == null)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionDestoryWood(owner, cfg, wood, oa);
            }

            return true;
        }

        private static bool CastOpenCloset(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.mCatching != null || owner.DeadEyeWorking)
            {
                return false;
            }
            
            OperatingArea oa;
            var closet = owner.GetCanOperateObject<Closet>("Open", out oa, "out");
            
            if (closet == null)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionOpenCloset(owner, cfg, closet, oa);
            }

            return true;
        }

        /// <summary>
        /// Needs a held survivor and dead-eye off.
        /// </summary>
        private static bool CastFallDown(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.mCatching == null || owner.DeadEyeWorking)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionFallDown(owner, cfg);
            }

            return true;
        }

        private static bool CastThrowFireBottle(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.Catching || owner.DeadEyeWorking)
            {
                return false;
            }
            
            if (count % 2 == 1 && !isTry)
            {
                new ActionThrowFireBottle(owner, cfg);
            }

            return true;
        }

        private static bool CastAxeLight(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.Catching || owner.DeadEyeWorking)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionAxeLight(owner, cfg);
            }

            return true;
        }

        /// <summary>
        /// CastStealth and CastUnStealth start the same action, and ActionStealth decides the
        /// direction from Stealthing; these guards make each cast run only in its matching state.
        /// </summary>
        private static bool CastStealth(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.Catching || owner.Stealthing || owner.DeadEyeWorking)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionStealth(owner, cfg);
            }

            return true;
        }

        private static bool CastUnStealth(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.Catching || !owner.Stealthing || owner.DeadEyeWorking)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionStealth(owner, cfg);
            }

            return true;
        }

        /// <summary>
        /// Dead-eye can be readied only when not stealthing, not already working and not holding.
        /// </summary>
        private static bool CastDeadEyeReady(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.Stealthing || owner.DeadEyeWorking || owner.Catching)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionDeadEyeReady(owner, cfg);
            }

            return true;
        }

        /// <summary>
        /// The firing cast is available only while dead-eye works.
        /// </summary>
        private static bool CastDeadEye(Killer owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.DeadEyeWorking)
            {
                return false;
            }

            if (count % 2 == 1 && !isTry)
            {
                new ActionDeadEye(owner, cfg);
            }

            return true;
        }
        #endregion
    }
}
