/*
 * Runs a repairable machine as a small state machine shared by killers and survivors. A killer
 * moves it from Normal through Breaking to Broken, survivors join through AddRepairer to move it
 * into Repairing, and Repaired ends it. Each frame, Update either decays progress while Broken or
 * sums the repairers' speeds and passes them to AddRepairProgress. AddRepairProgress clamps
 * progress, splits the gain among repairers and, at the maximum, rewards them, clears the repairer
 * map and calls SetRepaired. BeginRepair and StopRepair use mIsRepairing so each in-repair event
 * is cast once per change, and FreezeRepair blocks progress until a target frame.
 */
namespace Logic
{
    using System;
    using System.Collections.Generic;

    internal class FireworksMachine : SceneItem, IFireworksMachine, IMapObj
    {
        private FireworksMachineStatus mStatus;
        private double mRepairProgress;
        private double mRepairProgressMax = 1.0;
        /// <summary>
        /// Crowd multipliers indexed by repairer count minus one; the array's length caps how many
        /// repairers Update accepts.
        /// </summary>
        private double[] mRepairSpeedRatios;
        private double mBrokenSpeed;
        /// <summary>
        /// Set by SetBroken and never cleared here, so a machine broken once counts toward each
        /// repairer's broken-machine tally when it is completed.
        /// </summary>
        public bool HasBeBreak;
        /// <summary>
        /// Frame number before which AddRepairProgress adds nothing; a value at or below the
        /// current frame means no freeze.
        /// </summary>
        private int mFreezeEndFram;
        /// <summary>
        /// Maps each survivor to the operating area it uses; CanOperated refuses an area that
        /// already appears as a value, so each area holds one repairer.
        /// </summary>
        private Dictionary<Survivor, OperatingArea> mRepairers;
        /// <summary>
        /// Records whether the in-repair event has been cast, so BeginRepair and StopRepair raise
        /// their events only on a change.
        /// </summary>
        private bool mIsRepairing;

        public FireworksMachine(LogicGame game) : base(game)
        {
            this.mRepairers = new Dictionary<Survivor, OperatingArea>();
            base.mBlockTags = PathBlockTag.FireworksMachine;
            base.mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.FireworksMachine, this);
            ConfigFightMisc fightMisc = ConfigMgr.FightMisc;
            this.mRepairSpeedRatios = fightMisc["RepairSpeedRatio"].ValueArray;
            this.mRepairProgressMax = fightMisc["RepairProgressMax"].ValueDouble;
            this.mBrokenSpeed = fightMisc["FireworksMachineBrokenSpeed"].ValueDouble;
        }

        /// <summary>
        /// Refuses when the machine is Breaking or Repaired; otherwise registers the survivor and
        /// switches to Repairing, which also stops the Broken decay in Update. Dictionary.Add
        /// throws if the survivor is already registered.
        /// </summary>
        public bool AddRepairer(Survivor repairer, OperatingArea oa)
        {
            if (!this.CanRepair)
            {
                return false;
            }
            this.mRepairers.Add(repairer, oa);
            this.mStatus = FireworksMachineStatus.Repairing;
            if (LogicUtil.IsShowLog)
            {
                LogicUtil.LogDebug("FireworksMachine [{0}] {1} AddRepairer：{2} Count:{3}", new object[] { base.mId, base.mPos, repairer.Player.PlayerName, this.mRepairers.Count });
            }
            return true;
        }

        /// <summary>
        /// Beyond the base checks, Break is allowed only for a killer on a Normal machine, and
        /// Repair only while CanRepair holds and the area is unused; any other operation type
        /// returns false.
        /// </summary>
        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            if (!base.CanOperated(actor, oa, operationType, oaType))
            {
                return false;
            }
            if (operationType == "Break")
            {
                return (actor.IsKiller && (this.mStatus == FireworksMachineStatus.Normal));
            }
            return ((operationType == "Repair") && (this.CanRepair && !this.mRepairers.ContainsValue(oa)));
        }

        /// <summary>
        /// Removing the last repairer sets a Repairing machine back to Normal with its progress
        /// kept and casts the out-of-repair event; the survivor's repair score is recalculated
        /// either way.
        /// </summary>
        public void DelRepairer(Survivor repairer)
        {
            this.mRepairers.Remove(repairer);
            if ((this.mRepairers.Count == 0) && (this.mStatus == FireworksMachineStatus.Repairing))
            {
                this.mStatus = FireworksMachineStatus.Normal;
                this.StopRepair();
            }
            repairer.CalcRepairRatioScore();
            if (LogicUtil.IsShowLog)
            {
                object[] args = new object[] { base.mId, base.mPos, repairer.Player.PlayerName, this.mStatus };
                LogicUtil.LogDebug("FireworksMachine [{0}] {1} DelRepairer：{2} Status:{3}", args);
            }
        }

        public bool HasRepairer(Survivor repairer)
        {
            return this.mRepairers.ContainsKey(repairer);
        }

        /// <summary>
        /// Only a Normal machine can start breaking, so this does nothing during a repair or after
        /// completion.
        /// </summary>
        public void StartBreak()
        {
            if (this.mStatus == FireworksMachineStatus.Normal)
            {
                this.mStatus = FireworksMachineStatus.Breaking;
            }
        }

        /// <summary>
        /// An interrupted break returns to Normal; other states are left unchanged.
        /// </summary>
        public void StopBreak()
        {
            if (this.mStatus == FireworksMachineStatus.Breaking)
            {
                this.mStatus = FireworksMachineStatus.Normal;
            }
        }

        /// <summary>
        /// HasBeBreak is set even when the machine is not Breaking, but the status becomes Broken
        /// only from Breaking.
        /// </summary>
        public void SetBroken()
        {
            this.HasBeBreak = true;
            if (this.mStatus == FireworksMachineStatus.Breaking)
            {
                this.mStatus = FireworksMachineStatus.Broken;
            }
        }

        public bool IsFreezeRepair()
        {
            return (this.mFreezeEndFram > base.mGame.FrameCount);
        }

        /// <summary>
        /// Converts seconds to an end frame, truncating; at 30 FPS, FreezeRepair(2.5) blocks
        /// progress for the next 75 frames. A later call replaces the earlier end frame rather than
        /// extending it.
        /// </summary>
        public void FreezeRepair(double time)
        {
            this.mFreezeEndFram = base.mGame.FrameCount + ((int) (time * LogicConst.FPS));
        }

        public void UnFreezeRepair()
        {
            // Setting the end to the current frame makes IsFreezeRepair false at once, since it
            // needs a strictly later frame.
            this.mFreezeEndFram = base.mGame.FrameCount;
        }

        /// <summary>
        /// Sets progress as a fraction of the maximum; at 1.0 or more it completes the repair as
        /// AddRepairProgress does, but without recalculating repair scores or counting
        /// broken-machine repairs.
        /// </summary>
        public void GM_SetProgress(double progress)
        {
            this.mRepairProgress = this.mRepairProgressMax * progress;
            if (this.mRepairProgress >= this.mRepairProgressMax)
            {
                List<IActor> actors = new List<IActor>();
                foreach (KeyValuePair<Survivor, OperatingArea> pair in this.mRepairers)
                {
                    pair.Key.OnBehaviorDone(BehaviourScore.RepairSuccess, -1);
                    actors.Add(pair.Key);
                }
                this.mRepairers.Clear();
                this.SetRepaired();
                base.mGame.UpdateEscapeAvailable();
                base.CastEventToNotifyToKiller(EventNotifyId.KILLER_FOUND_FIREWORK_FIX);
                base.CastEventToNotifyToSurvivors(EventNotifyId.SURVIVOR_FOUND_FIREWORK_FIX, actors);
            }
        }

        /// <summary>
        /// Returns the fraction of the maximum actually added, or 0 while not Repairing or while
        /// frozen. With a maximum of 1.0, progress 0.95 plus 0.1 is capped to 0.05, so 0.05 is
        /// returned and progress reaches exactly 1.0.
        /// </summary>
        public double AddRepairProgress(double progressAdd, bool byQTE = false)
        {
            if (this.mStatus != FireworksMachineStatus.Repairing)
            {
                return 0.0;
            }
            if (this.mFreezeEndFram > base.mGame.FrameCount)
            {
                if (LogicUtil.IsShowLog && ((base.mGame.FrameCount % 10) == 0))
                {
                    LogicUtil.LogDebug("冻结中...：{0}%", new object[] { (int) (this.RepairRatio * 100.0) });
                }
                return 0.0;
            }
            double appliedProgress = progressAdd;
            if ((this.mRepairProgress + progressAdd) > this.mRepairProgressMax)
            {
                appliedProgress = this.mRepairProgressMax - this.mRepairProgress;
            }
            this.mRepairProgress += appliedProgress;
            if (LogicUtil.IsShowLog && ((base.mGame.FrameCount % 10) == 0))
            {
                LogicUtil.LogDebug("维修进度：{0}%", new object[] { (int) (this.RepairRatio * 100.0) });
            }
            // Non-QTE gains are split evenly: with two repairers and 0.02 applied against a 1.0
            // maximum, each gets 0.01 and is flagged as a joint repair. QTE gains skip this split.
            if (!byQTE)
            {
                bool multipleRepair = this.mRepairers.Count > 1;
                double repairerShare = (appliedProgress / this.mRepairProgressMax) / ((double) this.mRepairers.Count);
                using (Dictionary<Survivor, OperatingArea>.Enumerator enumerator = this.mRepairers.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Key.AddRepairRatio(repairerShare, multipleRepair);
                    }
                }
            }
            // On completion, every current repairer is scored and rewarded and counted for a
            // broken-machine repair when HasBeBreak is set. The map is then emptied, the machine
            // is marked Repaired, and the game re-evaluates escape availability.
            if (this.mRepairProgress >= this.mRepairProgressMax)
            {
                List<IActor> actors = new List<IActor>();
                using (Dictionary<Survivor, OperatingArea>.Enumerator enumerator = this.mRepairers.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Key.CalcRepairRatioScore();
                        enumerator.Current.Key.OnBehaviorDone(BehaviourScore.RepairSuccess, -1);
                        if (this.HasBeBreak)
                        {
                            enumerator.Current.Key.repairBrokenFireworksMachineNum++;
                        }
                        actors.Add(enumerator.Current.Key);
                    }
                }
                this.mRepairers.Clear();
                this.SetRepaired();
                base.mGame.UpdateEscapeAvailable();
                base.CastEventToNotifyToKiller(EventNotifyId.KILLER_FOUND_FIREWORK_FIX);
                base.CastEventToNotifyToSurvivors(EventNotifyId.SURVIVOR_FOUND_FIREWORK_FIX, actors);
            }
            return (appliedProgress / this.mRepairProgressMax);
        }

        /// <summary>
        /// Repaired is final here: CanRepair is false afterwards, so no new repairers are accepted.
        /// Also records the completion frame on the game and casts the repaired and out-of-repair
        /// events.
        /// </summary>
        public void SetRepaired()
        {
            this.mStatus = FireworksMachineStatus.Repaired;
            base.mGame.fireMachineRepairedFrame.Add(base.mGame.FrameCount);
            base.CastEvent(LogicGame.EventType.FireworkMachineRepaired, null);
            this.StopRepair();
        }

        public void BeginRepair()
        {
            if (!this.mIsRepairing)
            {
                this.mIsRepairing = true;
                base.CastEvent(LogicGame.EventType.FireworkMachineInRepair, null);
            }
        }

        public void StopRepair()
        {
            if (this.mIsRepairing)
            {
                this.mIsRepairing = false;
                base.CastEvent(LogicGame.EventType.FireworkMachineOutRepair, null);
            }
        }

        /// <summary>
        /// Broken decays progress by mBrokenSpeed per second and returns to Normal at zero, while
        /// Repairing advances it. The branches are checked in order, so a machine that reaches
        /// Normal this frame does not also repair.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (this.mStatus == FireworksMachineStatus.Broken)
            {
                this.mRepairProgress -= this.mBrokenSpeed / LogicConst.FPS;
                if (this.mRepairProgress <= 0.0)
                {
                    this.mRepairProgress = 0.0;
                    this.mStatus = FireworksMachineStatus.Normal;
                }
                if (LogicUtil.IsShowLog && ((base.mGame.FrameCount % 10) == 0))
                {
                    LogicUtil.LogDebug("衰减进度：{0}%", new object[] { (int) (this.RepairRatio * 100.0) });
                }
            }
            if (this.mStatus == FireworksMachineStatus.Repairing)
            {
                // The assert requires between one and mRepairSpeedRatios.Length repairers, which
                // keeps the index on the next lines in range.
                LogicUtil.Assert((0 < this.mRepairers.Count) && (this.mRepairers.Count <= this.mRepairSpeedRatios.Length), "烟花机修理异常");
                this.BeginRepair();
                double crowdSpeedRatio = this.mRepairSpeedRatios[this.mRepairers.Count - 1];
                double totalSpeed = 0.0;
                using (Dictionary<Survivor, OperatingArea>.Enumerator enumerator = this.mRepairers.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // Each repairer's speed is a percentage product: speed 10 with factor 100
                        // gives 10 per second, which is then clamped by the per-escaper range.
                        double repairerSpeed = (enumerator.Current.Key.Prop.RepairSpeed * enumerator.Current.Key.Prop.RepairSpeedFactor) / 100.0;
                        repairerSpeed = LogicUtil.Clamp(repairerSpeed, ConfigMgr.FightMisc["ClampSurvivorRepairSpeed"].ValueArray);
                        totalSpeed += repairerSpeed;
                    }
                }
                // Example: repairers clamped to 10 and 12 per second with a crowd ratio of 0.8
                // give 17.6 per second, which is clamped by the machine range and divided by FPS
                // for this frame's share.
                totalSpeed *= crowdSpeedRatio;
                totalSpeed = LogicUtil.Clamp(totalSpeed, ConfigMgr.FightMisc["ClampFireworksMachineRepairSpeed"].ValueArray);
                this.AddRepairProgress(totalSpeed / LogicConst.FPS, false);
            }
        }

        /// <summary>
        /// AddRepairProgress never pushes this above 1, and the Broken decay never takes it below
        /// 0.
        /// </summary>
        public double RepairRatio
        {
            get
            {
                return (this.mRepairProgress / this.mRepairProgressMax);
            }
        }

        public FireworksMachineStatus Status
        {
            get
            {
                return this.mStatus;
            }
        }

        public bool IsBroken
        {
            get
            {
                return (this.mStatus == FireworksMachineStatus.Broken);
            }
        }

        /// <summary>
        /// True for Normal, Repairing and Broken, so Breaking and Repaired reject new repairers.
        /// </summary>
        public bool CanRepair
        {
            get
            {
                return ((this.mStatus == FireworksMachineStatus.Normal) || ((this.mStatus == FireworksMachineStatus.Repairing) || (this.mStatus == FireworksMachineStatus.Broken)));
            }
        }
    }
}
