/*
 * Models a scene object that a killer locks a survivor onto and that survivors can break down
 * together, which then restores itself after a delay. Its status moves from Normal to Locked
 * through LockSurvivor and back through UnlockSurvivor, or to Broken when the locked survivor
 * dies, while AddBreaker and DelBreaker switch between Normal and Breaking. While Breaking, each
 * Update sums the breakers' clamped speeds, scales the sum by a ratio chosen by breaker count, and
 * feeds AddBreakProgress, which credits every breaker and switches to Broken at the maximum.
 * CanOperated gates the "Lock", "Break" and "save" operations on this status.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    // 喷射机
    class Launcher : SceneItem, ILauncher, IMapObj
    {
        /// <summary>
        /// Frame at which the object became Broken; Update measures the renew delay from it.
        /// </summary>
        private int mBrokenFrame;
        private double mBreakProgress = 0.0;
        private LauncherStatus mStatus;
        private Survivor mLocked;
        /// <summary>
        /// Earliest frame at which a "save" operation is allowed, set when the survivor is locked
        /// on.
        /// </summary>
        private int mSaveStartFrame;
        private double mBreakProgressMax = 1.0;
        
        //几个求生者破坏，根据求生者数量计算
        private double[] mBreakSpeedRatios;

        private int mRenewFrame;
        
        //同时破机的求生者
        private Dictionary<Survivor, OperatingArea> mBreakers = new Dictionary<Survivor, OperatingArea>();

        public Survivor Locked { get { return mLocked; } }
        public LauncherStatus Status { get { return mStatus; } }
        public double BreakRatio { get { return mBreakProgress / mBreakProgressMax; } }

        public bool CanBreak
        {
            get
            {
                return mStatus == LauncherStatus.Normal || mStatus == LauncherStatus.Breaking;
            }
        }
        public Launcher(LogicGame game) : base(game)
        {
            mBlockTags = PathBlockTag.Launcher;
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Launcher, this);

            ConfigFightMisc misc = ConfigMgr.FightMisc;
            // Renew delay is configured in seconds and stored in frames at ten per second; the
            // value is scaled before the cast, so 2.7 becomes 27 frames.
            mRenewFrame = (int)(misc["LauncherRenewTime"].ValueDouble * LogicConst.FPS);
            // The configured maximum is truncated to a whole number before being stored in the
            // double.
            mBreakProgressMax = (int)misc["BreakLauncherProgressMax"].ValueDouble;
            mBreakSpeedRatios = misc["BreakLauncherSpeedRatio"].ValueArray;
        }

        public bool LockSurvivor(Killer killer, Survivor survivior, int saveStartFrame)
        {
            // Status is checked before asking the survivor, so a refused call leaves both sides
            // unchanged.
            if (mStatus != LauncherStatus.Normal)
            {
                return false;
            }
            if (!survivior.LockedBy(killer, this))
            {
                return false;
            }
            mLocked = survivior;
            mStatus = LauncherStatus.Locked;

            mSaveStartFrame = saveStartFrame;

            survivior.CastEvent(LogicGame.EventType.ActorBeHook, null);
            CastEvent(LogicGame.EventType.ActorBeHook, null);

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Launcher [{0}] {1} LockSurvivor {2}", this.mId, this.mPos, this.mLocked.Player.PlayerName);

            return true;
        }

        public bool UnlockSurvivor(Actor rescurer)
        {
            if (mStatus != LauncherStatus.Locked)
                return false;

            // The survivor is notified and the unlock is logged before mLocked is cleared, because
            // the log reads its name.
            mLocked.OnUnLocked(rescurer);

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Launcher [{0}] {1} UnlockSurvivor {2}", this.mId, this.mPos, this.mLocked.Player.PlayerName);

            mLocked.mBeSaving = false;
            mLocked = null;
            mStatus = LauncherStatus.Normal;

            //通知电椅求生者喷射机离开气闸
            CastEventToNotifyToKiller(5);

            return true;
        }

        public void OnLockedDie(Survivor suvivior)
        {
            // Casting to object forces a reference comparison, bypassing any overloaded equality
            // operator.
            if ((object)suvivior != (object)mLocked) return;

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Launcher [{0}] {1} OnLockedDie {2}", this.mId, this.mPos, this.mLocked.Player.PlayerName);

            mStatus = LauncherStatus.Broken;
            mBrokenFrame = mGame.FrameCount;
            suvivior.mBeSaving = false;

            CastEventToNotifyToKiller(6);

            CastEvent(LogicGame.EventType.ActorDie, null);
        }

        public bool AddBreaker(Survivor breaker, OperatingArea oa)
        {
            if (!CanBreak) return false;

            // Dictionary.Add throws on a duplicate key, so callers must not add a survivor who is
            // already breaking.
            mBreakers.Add(breaker, oa);

            mStatus = LauncherStatus.Breaking;

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Launcher [{0}] {1} AddBreaker：{2} Count:{3}", this.mId, this.mPos, breaker.Player.PlayerName, mBreakers.Count);

            return true;
        }

        public void DelBreaker(Survivor breaker)
        {
            this.mBreakers.Remove(breaker);
            // Status falls back to Normal only when the last breaker leaves and the object is
            // still Breaking, so a Broken or Locked status is kept.
            if (mBreakers.Count == 0 && mStatus == LauncherStatus.Breaking)
            {
                mStatus = LauncherStatus.Normal;
            }

            breaker.CalcBreakLauncherRatioScore();

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Launcher [{0}] {1} DelBreaker：{2} Status:{3}", this.mId, this.mPos, breaker.Player.PlayerName, mStatus);
        }

        public bool HasBreaker(Survivor breaker)
        {
            return mBreakers.ContainsKey(breaker);
        }

        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            if (!base.CanOperated(actor, oa, operationType, oaType)) return false;

            if (operationType == "Lock")
            {
                return actor.IsKiller && mStatus == LauncherStatus.Normal;
            }
            else if (operationType == "Break")
            {
                // Each operating area admits one breaker, checked by value since the dictionary is
                // keyed by survivor.
                return actor.IsSurvivor && CanBreak && !mBreakers.ContainsValue(oa);
            }
            else if (operationType == "save")
            {
                // Saving also waits until the frame count reaches the start frame set at lock
                // time, and refuses a second rescuer while one is already saving.
                return actor.IsSurvivor&& mStatus == LauncherStatus.Locked && mLocked != null && 
                    !mLocked.mBeSaving && Game.FrameCount >= mSaveStartFrame;
            }

            return false;
        }

        public void AddBreakProgress(double progressAdd)
        {
            if (mStatus != LauncherStatus.Breaking) return;

            double realAdd = progressAdd;
            // The added amount is capped so progress never exceeds the maximum; with max 100,
            // progress 95 and add 8, only 5 is applied.
            if (mBreakProgress + progressAdd > mBreakProgressMax)
            {
                realAdd = mBreakProgressMax - mBreakProgress;
            }

            mBreakProgress += realAdd;

            if (LogicUtil.IsShowLog && mGame.FrameCount % 10 == 0)
                LogicUtil.LogDebug("喷射机破坏进度：{0}%", (int)(BreakRatio * 100));
            
            //增加个人修机贡献
            foreach (var kv in mBreakers)
            {
                // Each breaker is credited the applied share of the whole, so in the example above
                // every breaker gets 0.05.
                kv.Key.AddBreakLauncherRatio(realAdd / mBreakProgressMax);
            }

            if (mBreakProgress >= mBreakProgressMax)
            {
                //增加修机经验
                foreach (var kv in mBreakers)
                {
                    kv.Key.CalcBreakLauncherRatioScore();
                }

                // Breakers are scored before the dictionary is cleared, then progress resets to
                // zero so the next break starts fresh.
                mBreakers.Clear();

                mStatus = LauncherStatus.Broken;

                CastEventToNotifyToKiller(7);
                CastEvent(LogicGame.EventType.LauncherBroken, null);
                mBrokenFrame = mGame.FrameCount;
                mBreakProgress = 0;
            }
        }

        public override void Update()
        {
            base.Update();

            if (mStatus == LauncherStatus.Broken)
            {
                // This check runs before the Breaking block, so on the frame the object renews it
                // is Normal and gains no progress.
                if (mGame.FrameCount - mBrokenFrame >= mRenewFrame)
                {
                    mStatus = LauncherStatus.Normal;
                    CastEvent(LogicGame.EventType.LauncherRenew, null);
                }
            }

            if (mStatus == LauncherStatus.Breaking)
            {
                LogicUtil.Assert(mBreakers.Count > 0 && mBreakers.Count <= mBreakSpeedRatios.Length, mBreakers.Count.ToString());
                double breakSpeedRatio = mBreakSpeedRatios[mBreakers.Count - 1];

                double breakSpeedSum = 0;
                //几个求生者破坏，根据求生者数量计算
                foreach (var kv in mBreakers)
                {
                    // Speed is the base value scaled by a percentage factor, then clamped using
                    // the configured array; for example, 50 at factor 100 gives 50.
                    double breakSpeed = kv.Key.Prop.BreakLauncherSpeed * kv.Key.Prop.BreakLauncherSpeedFactor / 100;
                    breakSpeed = LogicUtil.Clamp(breakSpeed, ConfigMgr.FightMisc["ClampSurvivorBreakSpeed"].ValueArray);
                    breakSpeedSum += breakSpeed;
                }
                // Two breakers at 50 each with a ratio of 0.8 add 100 × 0.8 / 10 = 8 progress this
                // frame.
                AddBreakProgress(breakSpeedSum * breakSpeedRatio / 10);
            }
        }
    }
}
