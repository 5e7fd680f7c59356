/*
 * Implements the survivor side of the match logic. A static table of cast handlers turns skill
 * casts into state changes or timed sub-actions. The per-frame Update drives bleeding, curing,
 * fear, struggling, escape, idle detection and score tracking. Callbacks such as OnDamage,
 * OnCatched, LockedBy, OnUnLocked and OnDie move the survivor between the Normal, Injured, Fall,
 * Lifted, HangUp, Dead and Escaped states. Most handlers act only on an odd, non-try count and
 * otherwise just report whether the cast is allowed; when they act, they usually construct a
 * nested action that attaches the survivor to an operating area, may start a quick-time event, and
 * releases what it registered when stopped.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Status, move state, cure, life and score fields are private and change only through the
    /// methods below. The nested actions and the outer game reach them through those methods and
    /// the read-only properties.
    /// </summary>
    class Survivor : Actor, ISurvivor
    {
        /// <summary>
        /// Registers each cast handler once for the type through AddCastT. The handlers are static
        /// and receive the survivor as their first argument, so one table serves all instances.
        /// </summary>
        static Survivor()
        {
            AddCast(CastSwitchRun);
            AddCast(CastSwitchCrouch);
            AddCast(CastDrinkSelf);
            AddCast(CastCureSelf);
            AddCast(CastCureOther);
            AddCast(CastQTEResult);
            AddCast(CastRepair);
            AddCast(CastBreakLauncher);
            AddCast(CastSave);
            AddCast(CastPutDownWood);
            AddCast(CastCrossWood);
            AddCast(CastUnlockExitGate);
            AddCast(CastEnterExitHole);
            AddCast(CastEnterCloset);
            AddCast(CastExitCloset);
            AddCast(CastShakeSwitch);
            AddCast(CastRecallFireworksMachine);
            AddCast(CastUseRocket);
            AddCast(CastWand);
            AddCast(CastUnWand);
            AddCast(CastSurrender);
            AddCast(CastAgreement);
            AddCast(CastRejection);
            AddCast(CastSurvivorStealth);
        }

        /// <summary>
        /// Both overloads forward to the generic AddCastT. Overload resolution gives each method
        /// group a concrete delegate type to convert to before it is passed on.
        /// </summary>
        private static void AddCast(CastFunc<Survivor, int> func)
        {
            AddCastT(func);
        }

        private static void AddCast(CastFunc<Survivor, bool> func)
        {
            AddCastT(func);
        }

        /// <summary>
        /// Toggles between Run and Walk; Run becomes Walk and any other state becomes Run. A
        /// fallen, carried or hung survivor is refused before the count test, so even a try reports
        /// false in those states.
        /// </summary>
        private static bool CastSwitchRun(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp))
                return false;
            // Tries and even counts succeed without acting; only an odd real count flips the
            // state, as when SwitchRun clicks with count 1.
            if (count%2 == 0 || isTry)
                return true;

            owner.mMoveState = owner.mMoveState == SurvivorMoveState.Run ? (SurvivorMoveState.Walk) : (SurvivorMoveState.Run);
            return true;
        }

        /// <summary>
        /// Same pattern as CastSwitchRun for crouching: it is blocked while fallen, carried or
        /// hung, and it acts only on an odd real count.
        /// </summary>
        private static bool CastSwitchCrouch(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp))
                return false;
            // Crouch goes back to Walk, and any other move state goes to Crouch.
            if (count%2 == 1 && !isTry)
                owner.mMoveState = owner.mMoveState == SurvivorMoveState.Crouch ? (SurvivorMoveState.Walk) : (SurvivorMoveState.Crouch);
            return true;
        }

        /// <summary>
        /// Drinking and plain self-cure are split by CanDrinkStatus: this handler needs it true,
        /// CastCureSelf needs it false. Both then ask CanCuredBy(owner), which also enforces the
        /// fall self-cure cap and refuses when a teammate is already curing.
        /// </summary>
        private static bool CastDrinkSelf(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.CanDrinkStatus)
                return false;
            if (!owner.CanCuredBy(owner))
                return false;
            if (count%2 == 1 && !isTry)
                new ActionCure(owner, cfg, owner);
            return true;
        }

        /// <summary>
        /// Self-cure when drinking is not available, for instance while fallen. CanCuredBy allows
        /// it there only while CureRatio is below FallCureSelfMaxRatio.
        /// </summary>
        private static bool CastCureSelf(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner.CanDrinkStatus)
                return false;
            if (!owner.CanCuredBy(owner))
                return false;
            if (count%2 == 1 && !isTry)
                new ActionCure(owner, cfg, owner);
            return true;
        }

        /// <summary>
        /// Cures the teammate found through a CureOther operating area. The curer must be Normal or
        /// Injured. The target may not be the curer itself, shape-shifted, stealthed or hidden in a
        /// closet.
        /// </summary>
        private static bool CastCureOther(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var target = owner.GetCanOperateObject<Survivor>("CureOther", out oa);
            if (target == null || target == owner)
                return false;
            if (target.ShapeShifting || target.Stealthing || target.IsHideCloset)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionCure(owner, cfg, target);
            return true;
        }

        /// <summary>
        /// Answers the active quick-time event. Param1 of the cast line selects the result: 1 means
        /// Success, 2 means Perfect, and anything else counts as Failed.
        /// </summary>
        private static bool CastQTEResult(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            // A repair keeps its QTE between triggers: only one that waits for its answer takes it.
            if (owner.mCurQTE == null || !owner.mCurQTE.Active)
                return false;
            // As in the other handlers, only an odd real count delivers the answer; a try or an
            // even count just reports that an answer is possible.
            if (count%2 == 0 || isTry)
                return true;

            // The result starts as Failed, so an unexpected Param1 counts as a miss in the tallies
            // below.
            QTEResult result = QTEResult.Failed;
            if (cfg.Param1 == 1)
                result = QTEResult.Success;
            else if (cfg.Param1 == 2)
                result = QTEResult.Perfect;
            owner.OnQTEResult(result);

            // 统计QTE次数
            owner.qteNum++;
            // 统计QTE成功次数
            if (result != QTEResult.Failed)
            {
                owner.qteSuccessNum++;
            }
            // 统计QTE完美次数
            if (result == QTEResult.Perfect)
            {
                // A Perfect was already counted as a success above, so qtePerfectSuccessNum never
                // exceeds qteSuccessNum.
                owner.qtePerfectSuccessNum++;
            }
            return true;
        }

        /// <summary>
        /// Starts repairing the fireworks machine found through the QTE_REPAIR area, provided the
        /// machine reports CanRepair. The area found here is passed on so the action attaches the
        /// survivor to that spot.
        /// </summary>
        private static bool CastRepair(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var machine = owner.GetCanOperateObject<FireworksMachine>(QTE_REPAIR, out oa);
            if (machine == null || !machine.CanRepair)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionRepair(owner, cfg, machine, oa);
            return true;
        }

        /// <summary>
        /// Sabotage of a launcher from its lock area. CanBreak gates the cast here, and
        /// ActionBreakLauncher checks again that the launcher is still Normal before registering
        /// the breaker.
        /// </summary>
        private static bool CastBreakLauncher(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var launcher = owner.GetCanOperateObject<Launcher>("Break", out oa, "lock");
            if (launcher == null || !launcher.CanBreak)
                return false;
            if (count%2 == 1 && !isTry)
            {
                new ActionBreakLauncher(owner, cfg, launcher, oa);
            }
            return true;
        }

        /// <summary>
        /// Rescue from a launcher's save area. No launcher state is checked here; ActionSave itself
        /// requires the launcher to be Locked and the rescuer to be Normal or Injured.
        /// </summary>
        private static bool CastSave(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var launcher = owner.GetCanOperateObject<Launcher>("save", out oa, "save");
            if (launcher == null)
                return false;
            if (count % 2 == 1 && !isTry)
                new ActionSave(owner, cfg, launcher, oa);
            return true;
        }

        /// <summary>
        /// Drops a standing board. ActionPutDownWood does nothing unless the board is still Normal.
        /// </summary>
        private static bool CastPutDownWood(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var wood = owner.GetCanOperateObject<Wood>("PutDown", out oa); 
            if (wood == null)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionPutDownWood(owner, cfg, wood, oa);
            return true;
        }

        /// <summary>
        /// Vaults a dropped board. ActionAcrossWood needs it GroundDown and not locked by another
        /// crossing.
        /// </summary>
        private static bool CastCrossWood(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var wood = owner.GetCanOperateObject<Wood>("Cross", out oa);
            if (wood == null)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionAcrossWood(owner, cfg, wood, oa);
            return true;
        }

        /// <summary>
        /// Unlocks an exit gate. A gate whose Owner is another survivor is refused, so a second
        /// survivor cannot start on a gate someone else is driving; the owner may cast again.
        /// </summary>
        private static bool CastUnlockExitGate(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var gate = owner.GetCanOperateObject<ExitGate>("Exit", out oa, "Exit");
            if (gate == null || !gate.CanUnlock())
                return false;
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            if (gate.Owner != null && gate.Owner != owner)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionUnlockExitGate(owner, cfg, gate, oa);
            return true;
        }

        /// <summary>
        /// Escape through an exit hole whose status is OPEN. Unlike most interactions, a fallen
        /// survivor may also enter.
        /// </summary>
        private static bool CastEnterExitHole(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured | SurvivorStatus.Fall))
                return false;
            OperatingArea oa;
            var exitHole = owner.GetCanOperateObject<ExitHole>("ExitArea", out oa);
            if (exitHole == null || exitHole.Status != ExitHoleStatus.OPEN)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionEnterExitHole(owner, cfg, exitHole, oa);
            return true;
        }

        /// <summary>
        /// The closet handlers have no status check of their own. Entering looks for the closet
        /// through its out area; ActionEnterCloset handles a closet that refuses the survivor.
        /// </summary>
        private static bool CastEnterCloset(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            OperatingArea oa;
            var closet = owner.GetCanOperateObject<Closet>("Enter", out oa, "out");
            if (closet == null)
                return false;
            if (count%2 == 1 && !isTry)
                new ActionEnterCloset(owner, cfg, closet, oa);
            return true;
        }

        /// <summary>
        /// Leaving uses the closet found through its in area and needs the survivor to be hidden in
        /// that same closet. InCloset is false for a null closet.
        /// </summary>
        private static bool CastExitCloset(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            OperatingArea oa;
            var closet = owner.GetCanOperateObject<Closet>("Leave", out oa, "in");
            if (!owner.InCloset(closet))
                return false;
            if (count%2 == 1 && !isTry)
                new ActionExitCloset(owner, cfg, closet, oa);
            return true;
        }

        /// <summary>
        /// Turns struggling on or off while carried; Param1 equal to 1 means on. It needs a catcher
        /// and an active shake-off QTE. On a real cast, the local switch is set first and then the
        /// catcher's SetShakeMove answer becomes the cast result.
        /// </summary>
        private static bool CastShakeSwitch(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Lifted) || owner.mCatcher == null)
                return false;
            if (owner.mCurQTE == null || owner.mCurQTE.Cfg.Type != QTE_SHAKEOFF)
                return false;
            if (count%2 == 1 && !isTry)
            {
                // Param1 is compared with a tolerance through IsFloatEqual rather than with ==.
                var shakeSwitch = LogicUtil.IsFloatEqual(cfg.Param1, 1f);
                owner.SetShakeOffSwitch(shakeSwitch);
                return owner.mCatcher.SetShakeMove(shakeSwitch);
            }
            return true;
        }

        /// <summary>
        /// On an odd real count, rebuilds mRecallFireworksMachineses from the fireworks machines
        /// found around the survivor that are not yet Repaired. The final result is left to
        /// CastSelfBuff. Tries and even counts leave the list untouched.
        /// </summary>
        private static bool CastRecallFireworksMachine(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (count%2 == 0 || isTry)
                return true;
            owner.mRecallFireworksMachineses.Clear();
            List<MapObj> objs = owner.Game.Physics.GetSceneItemsAround<FireworksMachine>(owner.Pos, 999999d, true);
            // The list is shuffled through the game's random source before filtering, so the kept
            // machines end up in random order.
            owner.Game.RandomSort(objs);
            for(int i=0;i<objs.Count;i++)
            {
                FireworksMachine machine = objs[i] as FireworksMachine;
                if (null == machine)
                    continue;
                if(machine.Status != FireworksMachineStatus.Repaired)
                {
                    owner.mRecallFireworksMachineses.Add(machine);
                }
            }
            return CastSelfBuff(owner, count, cfg, isTry);
        }

        /// <summary>
        /// Mounts a rocket found through the UseRocket area. The action calls UseRocket, which
        /// refuses a second rocket while one is in use.
        /// </summary>
        private static bool CastUseRocket(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            OperatingArea oa;
            var rocket = owner.GetCanOperateObject<Rocket>("UseRocket", out oa);
            if (rocket == null)
                return false;
            if (count % 2 == 1 && !isTry)
                new ActionUseRocket(owner, cfg, rocket, oa);
            return true;
        }

        /// <summary>
        /// Shape-shifting needs the survivor grounded and Normal or Injured. Casting again while
        /// transformed ends the running ActionWand without its exit effect; a new action then picks
        /// a fresh shape.
        /// </summary>
        private static bool CastWand(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!owner.IsGrounded || !owner.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            if (count % 2 == 0 || isTry)
                return true;
            if (owner.CurAction != null && owner.CurAction is ActionWand)
            {
                (owner.CurAction as ActionWand).StopWithOutEffect();
            }
            new ActionWand(owner, cfg);
            return true;
        }

        /// <summary>
        /// Ends a running ActionWand and fails when none runs; a try only reports that. Stop is
        /// virtual, so this path plays the exit effect, unlike the replacement in CastWand.
        /// </summary>
        private static bool CastUnWand(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (!(owner.CurAction is ActionWand))
                return false;
            if (!isTry)
                owner.CurAction.Stop();
            return true;
        }

        /// <summary>
        /// Opens a surrender vote for this player on any real cast, whatever the count. It stores
        /// three frame deadlines on the game: the cooldown after CDFrame frames, the logic deadline
        /// after Param1 seconds and the view deadline after Param2 seconds. For example, Param1 of
        /// 20 at 30 frames per second gives FrameCount + 600.
        /// </summary>
        private static bool CastSurrender(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.mGame.InitDicVote(owner.Player.PlayerId);
            owner.mGame.SetSkillCDFrame(cfg, owner.mGame.FrameCount + cfg.CDFrame);
            // The (int) casts truncate, so fractional seconds are rounded down to whole frames.
            owner.mGame.SetSkillLogicValidFrame(cfg, owner.mGame.FrameCount + (int)(cfg.Param1 * (int)LogicConst.FPS));
            owner.mGame.SetSkillViewValidFrame(cfg, owner.mGame.FrameCount + (int)(cfg.Param2 * (int)LogicConst.FPS));
            owner.CastEvent(LogicGame.EventType.LaunchSurrender);
            return true;
        }

        /// <summary>
        /// Agreement and rejection record this player's vote and raise UpdateSurrender. They also
        /// ignore the count; only a try is skipped.
        /// </summary>
        private static bool CastAgreement(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.mGame.AddDicVote(owner.Player.PlayerId, EnumVoteType.Agree);
            owner.CastEvent(LogicGame.EventType.UpdateSurrender);
            return true;
        }

        private static bool CastRejection(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.mGame.AddDicVote(owner.Player.PlayerId, EnumVoteType.Reject);
            owner.CastEvent(LogicGame.EventType.UpdateSurrender);
            return true;
        }

        /// <summary>
        /// Has no preconditions: a try always succeeds, and any odd real count starts
        /// ActionSurvivorStealth.
        /// </summary>
        private static bool CastSurvivorStealth(Survivor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (count%2 == 1 && !isTry)
                new ActionSurvivorStealth(owner, cfg);
            return true;
        }

        /// <summary>
        /// The base constructor runs first and has to provide mProp, because the helpers below read
        /// it and the config. SurvivorCure loads the per-curer speed ratios, SurvivorLife fills
        /// both life pools, SurvivorScore caches behaviour-score rows and SurvivorBattleTip caches
        /// tip ranges.
        /// </summary>
        public Survivor(LogicGame game, CtrlBase ctrl) : base(game, ctrl)
        {
            // Creates the survivor's own operating areas; CanOperated decides which operations
            // others may perform through them.
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Survivor, this);
            SurvivorCure(game, ctrl);
            SurvivorLife(game, ctrl);
            SurvivorScore(game, ctrl);
            SurvivorBattleTip(game, ctrl);
        }

        /// <summary>
        /// Adds survivor rules after the base check. Catch is allowed only for a killer and only on
        /// a fallen survivor. The cure operations need a survivor that CanCuredBy accepts, and
        /// CureOther also excludes the survivor itself. Any other operation type passes once the
        /// base check does.
        /// </summary>
        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            if (!base.CanOperated(actor, oa, operationType, oaType))
                return false;
            if (operationType == "Catch")
                return actor.IsKiller && mStatus == SurvivorStatus.Fall;
            if (operationType == QTE_CURE)
                return actor.IsSurvivor && CanCuredBy(actor as Survivor);
            if (operationType == "CureOther")
                return (actor.IsSurvivor && this != actor && CanCuredBy(actor as Survivor));
            return true;
        }

        public override int FillCastableSkills(ref ConfigSkillCastLine[] skills)
        {
            if (null == mHideCloset)
                return base.FillCastableSkills(ref skills);
            ConfigSkillCastLine cfg;
            if (!ConfigMgr.GetTextCfg<ConfigSkillCast>().TryGet(19, out cfg))
                return 0;
            if (StopViewPosSync)
                return 0;
            skills[0] = cfg;
            skills[1] = ConfigMgr.GetTextCfg<ConfigSkillCast>()[2];
            skills[2] = ConfigMgr.GetTextCfg<ConfigSkillCast>()[3];
            return 3;
        }

        public SurvivorStatus Status
        {
            get { return mStatus; }
        }

        public SurvivorMoveState MoveState
        {
            get { return mMoveState; }
        }

        /// <summary>
        /// SetState saves the status just before Escaped overwrites it, so this tells whether the
        /// survivor left Normal, Injured or Fall.
        /// </summary>
        public SurvivorStatus BeforeEscapeStatus
        {
            get { return mBeforeEscapeStatus; }
        }

        public bool IsHideCloset
        {
            get { return null != mHideCloset; }
        }

        public ICloset HideCloset
        {
            get { return mHideCloset; }
        }

        public bool ShakeOffSwitch
        {
            get { return mShakeOffSwitch; }
        }

        /// <summary>
        /// Struggle progress as a fraction of ShakeProgressMax. After a drop it can start above
        /// zero, because OnFallDown adds FallProgressReward and OnCatched does not reset it.
        /// </summary>
        public double ShakeOffRatio
        {
            get { return mShakeOffProgress/mProp.ShakeProgressMax; }
        }

        public bool isOpenGate
        {
            get { return null != mOpenGate; }
        }

        public bool isSaving
        {
            get { return mSaving; }
        }

        /// <summary>
        /// Filled by CastRecallFireworksMachine and left as it is until the next real cast.
        /// </summary>
        public List<IFireworksMachine> RecallFireworksMachines
        {
            get { return mRecallFireworksMachineses; }
        }

        public IRocket UsingRocket
        {
            get { return mUsingRocket; }
        }

        // 恐惧等级
        public int FearLvl
        {
            get { return mFearLvl; }
        }

        /// <summary>
        /// True only for an Injured survivor with CureSelfSwitch above zero. It decides between
        /// CastDrinkSelf and CastCureSelf and also lets CanCuredBy accept a self-cure.
        /// </summary>
        public bool CanDrinkStatus
        {
            get { return mStatus == SurvivorStatus.Injured && Prop.CureSelfSwitch > 0; }
        }

        public IKiller Catcher
        {
            get { return mCatcher; }
        }

        public bool Stealthing
        {
            get { return mStealthing; }
        }

        public ExitGate OpenGate
        {
            get { return mOpenGate; }
        }

        /// <summary>
        /// Dead and escaped survivors are ignored in addition to whatever the base excludes;
        /// UpdateBuffCondition returns early for them.
        /// </summary>
        public override bool Ignore
        {
            get { return base.Ignore || InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped); }
        }

        public DamageType LastDamageType
        {
            get { return mLastDamageType; }
        }
        
        /// <summary>
        /// Speed for the current move state is the base speed times SpeedFactor, clamped to the
        /// range configured for that state, then divided by 10. For example, a run speed of 40 with
        /// factor 1, inside its clamp range, gives 4. Crawling skips the clamp, and any other state
        /// uses the base speed.
        /// </summary>
        public override double GetSpeed()
        {
            switch (mMoveState)
            {
                case SurvivorMoveState.Walk: return LogicUtil.Clamp(mProp.WalkSpeed*mProp.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorWalkSpeed"].ValueArray)/10f;
                case SurvivorMoveState.Run: return LogicUtil.Clamp(mProp.RunSpeed*mProp.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorRunSpeed"].ValueArray)/10f;
                case SurvivorMoveState.Crouch: return LogicUtil.Clamp(mProp.CrouchMoveSpeed*mProp.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorCrouchSpeed"].ValueArray)/10f;
                case SurvivorMoveState.Crawl: return mProp.CrawlSpeed*mProp.SpeedFactor/10f;
            }
            return base.GetSpeed();
        }

        /// <summary>
        /// Returns false without moving while hidden or hung. A carried survivor copies the
        /// catcher's position and facing each frame instead of moving, which is why OnFallDown and
        /// OnShakeOff can place it relative to the catcher.
        /// </summary>
        protected override bool UpdateMove()
        {
            if (null != mHideCloset)
                return false;
            if (InStatus(SurvivorStatus.HangUp))
                return false;
            if (InStatus(SurvivorStatus.Lifted))
            {
                SetPos(mCatcher.Pos);
                SetCurDir(mCatcher.CurDir);
                return false;
            }
            // A fallen survivor is forced to crawl before the base move runs, so GetSpeed returns
            // crawl speed.
            if (InStatus(SurvivorStatus.Fall) && mMoveState != SurvivorMoveState.Crawl)
                mMoveState = SurvivorMoveState.Crawl;
            return base.UpdateMove();
        }

        /// <summary>
        /// StartWalk or StartRun fires only when movement actually begins. Every call reporting
        /// movement also releases this survivor's curers and offers the current action a Move
        /// break, so walking away ends a heal on it.
        /// </summary>
        protected override void OnMoveStateChange(bool prevMoveState, bool nowMoveState)
        {
            base.OnMoveStateChange(prevMoveState, nowMoveState);
            if (prevMoveState != nowMoveState)
            {
                if (nowMoveState)
                {
                    if (mMoveState == SurvivorMoveState.Walk)
                        TriggerAutoCast(AutoCastType.StartWalk);
                    else if(mMoveState == SurvivorMoveState.Run)
                        TriggerAutoCast(AutoCastType.StartRun);
                }
            }
            if (nowMoveState)
            {
                // StopWoundedCure banks each teammate curer's score and clears mCurers.
                StopWoundedCure();
                CheckBreakCurAction(ActionBreakEvent.Move);
            }
        }

        /// <summary>
        /// Chooses the progress bar the view shows. With no action running, a fallen survivor shows
        /// cure progress capped at CureRatioLimit, with a flag that is true when it is not curing
        /// itself. A survivor being cured shows plain cure progress. Otherwise, a nearby gate with
        /// some progress that can neither be unlocked nor is open shows its own progress and limit.
        /// A shake-off QTE then takes precedence over the base bar.
        /// </summary>
        public override ProgressInfo CurOpProgress
        {
            get
            {
                if (null == mCurAction)
                {
                    if (mStatus == SurvivorStatus.Fall)
                        return new ProgressInfo("治疗", CureRatio, !HasCurer(this), true, CureRatioLimit);
                    else if (mCurers.Count > 0)
                        return new ProgressInfo("治疗", CureRatio, false, true);
                    else
                    {
                        OperatingArea oa;
                        var gate = GetCanOperateObject<ExitGate>("Exit", out oa, "Exit");
                        if(gate != null && gate.Progress > 0f && !gate.CanUnlock() && !gate.IsOpen)
                        {
                            return new ProgressInfo("前往启动烟花机,可完全激活彩虹门", gate.Progress, true, true, gate.ProgressLimit);
                        }
                    }
                }
                if (mCurQTE != null && mCurQTE.Cfg.Type == QTE_SHAKEOFF)
                    return new ProgressInfo("摇晃", mShakeOffProgress/mProp.ShakeProgressMax);
                return base.CurOpProgress;
            }
        }

        public override void SetSightDir(V3 vector)
        {
            SetCurDir(vector);
        }

        /// <summary>
        /// Statuses are bit flags, and the test passes if any bit of the mask is set. For example,
        /// an Injured survivor passes InStatus(Normal | Injured) and fails InStatus(Fall | HangUp).
        /// </summary>
        public bool InStatus(SurvivorStatus status)
        {
            return (mStatus & status) != SurvivorStatus.None;
        }

        // true 本次受击生效
        public bool OnDamage(Killer killer, DamageType damageType = DamageType.DirectAttack)
        {
            // A hit moves Normal to Injured and running, or Injured to Fall and crawling. Any
            // other status, a null killer or NoDamage above zero leaves the survivor unchanged and
            // returns false.
            if (killer == null)
                return false;
            if (mProp.NoDamage > 0)
                return false;

            // This counter rises before the status test, so a hit that changes nothing, such as
            // one on a fallen survivor, still raises beHurtNum; Escape reads it for the no-hurt
            // tally.
            beHurtNum++;

            if (mStatus == SurvivorStatus.Normal)
            {
                SetState(SurvivorStatus.Injured);
                mMoveState = SurvivorMoveState.Run;
                mLastDamageType = damageType;
                // The hit event carries whether the killer stands in front of the survivor's
                // facing.
                CastEvent(LogicGame.EventType.ActorBeHit, UnionParam.Ctor(V3.IsFront(CurDir, killer.Pos - mPos)));
            }
            else if (mStatus == SurvivorStatus.Injured )
            {
                beFallOnGroudNum++;
                SetState(SurvivorStatus.Fall);
                // Knocking down a survivor riding a rocket earns the killer BreakRocket.
                if (null != mUsingRocket)
                    killer.OnBehaviorDone(BehaviourScore.BreakRocket);
                mMoveState = SurvivorMoveState.Crawl;
                killer.IncKonckDownNum();
                mLastDamageType = damageType;
                CastEvent(LogicGame.EventType.ActorBeHit, UnionParam.Ctor(V3.IsFront(CurDir, killer.Pos - mPos)));
            }
            else
                return false;

            // This runs after either branch, so both the injuring and the downing hit on a rocket
            // rider count.
            if (null != mUsingRocket)
                killer.mKillerScore.hitSurvivorOnRocket++;

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] OnDamage Status:{1}", Player.PlayerName, mStatus);

            // Any partial heal is lost, and current curers are released with their scores banked,
            // before the current action is offered an OnDamage break.
            mCureProgress = 0;
            StopWoundedCure();
            CheckBreakCurAction(ActionBreakEvent.OnDamage);

            TriggerAutoCast(AutoCastType.BeHit, killer);
            // Each successful hit adds a short collider-off buff, whose id and length come from
            // FightMisc.
            AddCloseColliderBuff();

            mMurderer = killer;

            OnBehaviorDone(BehaviourScore.OnDamaged);

            mGame.CurGameMode.OnSurvivorDamage(this);

            // 保护队友
            ConfigBehaviorScoreLine line = ConfigMgr.GetTextCfg<ConfigBehaviorScore>()[18];//18 保护队友
            // Config row 18 gives the search radius as Param[0], with -1 passed as the sector
            // bound. If a connected survivor is found, this survivor scores the row and triggers
            // Protect.
            Survivor mate = GetSectorNearestSurvivor(mPos, mCurDir, -1, line.Param[0]); //任意一个队友
            if (null != mate)
            {
                OnBehaviorDone(line.Id);
                TriggerAutoCast(AutoCastType.Protect);
                protectTeammatesNum++;
            }

            return true;
        }

        /// <summary>
        /// Only a carried survivor can be hung. Hanging ends the QTE and resets struggle progress,
        /// and mHangedFrame starts the grace period that UpdateLife waits out before draining life.
        /// </summary>
        public bool LockedBy(Killer killer, Launcher launcher)
        {
            if (mStatus != SurvivorStatus.Lifted)
                return false;
            DestroyQTE();
            SetState(SurvivorStatus.HangUp);
            mLockedLauncher = launcher;
            mShakeOffSwitch = false;
            mShakeOffProgress = 0;
            mHangedFrame = Game.FrameCount;

            killer.IncLockOnChairNum();
            // Launchers in group "0" are counted separately for the killer; the game-wide counter
            // rises when HasFourSurvivorsOnCellarChair holds.
            if (launcher.Group.Equals("0"))
            {
                killer.IncLockOnCellarChairNum();
                if (HasFourSurvivorsOnCellarChair())
                {
                    mGame.fourSurvivorLockerOnCellarChair++;
                }
            }

            mMurderer = killer;
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] LockedBy {1} {2}", Player.PlayerName, launcher.Id, launcher.Pos);
            return true;
        }

        /// <summary>
        /// Counts all of the game's launchers in group "0" whose Locked is set, and reports true at
        /// three or more.
        /// </summary>
        public bool HasFourSurvivorsOnCellarChair()
        {
            int count = 0;
            for (int i = 0; i < mGame.Launchers.Count; i++)
            {
                if (mGame.Launchers[i].Group.Equals("0") && null != mGame.Launchers[i].Locked)
                {
                    count++;
                }
            }
            return count >= 3;
        }

        /// <summary>
        /// Rescue from a hook: only a hung survivor returns to Injured and running. Each rescue
        /// spends one hanged life stage, the first zeroing mHangedLife1 and a later one
        /// mHangedLife2. After two rescues both stages are empty, so the next hang kills as soon as
        /// its grace period ends.
        /// </summary>
        public bool OnUnLocked(Actor rescurer)
        {
            if (mStatus != SurvivorStatus.HangUp)
                return false;
            mCureProgress = 0;
            DestroyQTE();
            SetState(SurvivorStatus.Injured);
            mMoveState = SurvivorMoveState.Run;
            mLockedLauncher = null;

            // The rescuer is cast to Survivor for its counters below, so it must be a survivor.
            beSaveFromChairNum++;

            if (mHangedLife1 > 0)
            {
                mHangedLife1 = 0;
            }
            else if (mHangedLife2 > 0)
            {
                mHangedLife2 = 0;
            }

            //统计救人次数+1
            (rescurer as Survivor).saveHangUpSurvivorNum++;
            if (mGame.ExitGateOpen)
            {
                (rescurer as Survivor).saveHangUpSurvivorAfterGateOpen++;
            }

            // BeRescured passes the rescuer along to the auto-cast.
            TriggerAutoCast(AutoCastType.BeRescured, rescurer);
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] OnUnlocked HangedLife1:{1} HangedLife2:{2}", Player.PlayerName, mHangedLife1,
                    mHangedLife2);

            return true;
        }

        /// <summary>
        /// Only a Normal or Injured survivor without a rocket can mount one. The speed buff is
        /// added with a duration of 0 and removed explicitly in GetOffRocket.
        /// </summary>
        public bool UseRocket(Rocket rocket)
        {
            if (!InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                return false;
            if (mUsingRocket != null)
                return false;
            rocket.Use(this);
            mUsingRocket = rocket;
            var speedUpBuff = ConfigMgr.FightMisc["RocketSpeedUpBuffID"].ValueInt;
            AddBuff(this, speedUpBuff, 0);
            return true;
        }

        /// <summary>
        /// Undoes UseRocket: removes the speed buff, destroys the rocket and clears OnRocket
        /// conditions. A second call returns at once because mUsingRocket is already null.
        /// </summary>
        public void GetOffRocket()
        {
            if (null == mUsingRocket)
                return;
            var speedUpBuff = ConfigMgr.FightMisc["RocketSpeedUpBuffID"].ValueInt;
            DelBuff(speedUpBuff);

            mUsingRocket.Destroy();
            mUsingRocket = null;

            CheckAutoEnabled(AutoEnabledType.OnRocket, false);
        }

        /// <summary>
        /// Only a null catcher is rejected here; CanOperated is where Catch is limited to killers
        /// and fallen survivors. Curers are released before the survivor is picked up.
        /// </summary>
        public bool OnCatched(Killer catcher)
        {
            if (null == catcher)
                return false;

            StopWoundedCure();
            mCatcher = catcher;
            SetPos(catcher.Pos);
            mMoveState = SurvivorMoveState.Run;

            beHugedNum++;

            SetState(SurvivorStatus.Lifted);
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] OnCatched by {1}", Player.PlayerName, catcher.Player.PlayerName);
            return true;
        }

        /// <summary>
        /// Dropped by the catcher: the survivor is placed at the local offset (-0.5, 0, 0) rotated
        /// into the catcher's facing, and goes back to Fall and crawling. Struggle progress is kept
        /// and raised by FallProgressReward, so the next carry starts closer to shaking off.
        /// </summary>
        public bool OnFallDown()
        {
            if (mStatus != SurvivorStatus.Lifted)
                return false;
            V3 offset = new V3(-0.5f, 0, 0);
            SetPos(mCatcher.Pos + (offset.RotateLocalToParent2D(mCatcher.CurDir.Normalized)));
            mCatcher = null;
            SetState(SurvivorStatus.Fall);
            mMoveState = SurvivorMoveState.Crawl;

            mShakeOffSwitch = false;

            CastEvent(LogicGame.EventType.ActorBeDropDown);
            if (null != mCurQTE && mCurQTE.Cfg.Type == QTE_SHAKEOFF)
                DestroyQTE();
            // The reward is added after the QTE is destroyed; only LockedBy, OnShakeOff and a
            // completed cure reset the progress.
            mShakeOffProgress += mProp.FallProgressReward;

            return true;
        }

        /// <summary>
        /// Breaking free resets shake-off and cure progress and leaves the survivor Injured and
        /// running. It reads mCatcher and then clears it, so a caller that needs the killer
        /// afterwards must keep its own reference, as UpdateShakeOff does.
        /// </summary>
        public void OnShakeOff()
        {
            mShakeOffProgress = 0;
            mShakeOffSwitch = false;
            mCureProgress = 0;
            DestroyQTE();
            V3 offset = new V3(-0.5f, 0, 0);
            // Uses the survivor's own facing, which UpdateMove keeps equal to the catcher's while
            // carried.
            SetPos(mCatcher.Pos + (offset.RotateLocalToParent2D(CurDir.Normalized)));
            mMoveState = SurvivorMoveState.Run;

            escapedFromHugedNum++;

            SetState(SurvivorStatus.Injured);
            OnBehaviorDone(BehaviourScore.ShakeOff);
            AddCloseColliderBuff();
            mCatcher = null;
        }

        public void SetShakeOffSwitch(bool on)
        {
            mShakeOffSwitch = on;
        }

        public bool InCloset(Closet closet)
        {
            return closet != null && mHideCloset == closet;
        }

        /// <summary>
        /// The closet has to accept the lock for this survivor before it is remembered, so a closet
        /// that refuses leaves mHideCloset unchanged.
        /// </summary>
        public bool EnterCloset(Closet closet)
        {
            if (null == closet)
                return false;
            if (!closet.Lock(this))
                return false;
            mHideCloset = closet;
            return true;
        }

        /// <summary>
        /// Returns false when not hidden or when the closet refuses to release; mHideCloset is
        /// cleared only after a successful UnLock.
        /// </summary>
        public bool ExitCloset()
        {
            if (null == mHideCloset)
                return false;
            if (!mHideCloset.UnLock(this))
                return false;
            mHideCloset = null;
            return true;
        }

        /// <summary>
        /// Set when an unlock starts and cleared in ActionUnlockExitGate.Stop, after
        /// BehavourScoreOpenGate(null) has read it.
        /// </summary>
        public void SetOpenGate(ExitGate gate)
        {
            mOpenGate = gate;
        }

        // 离开地图（仅在地图离开点）
        public bool Escape(bool skipCheck = false)
        {
            // 可以开门或者（出口大门开启且解锁出口小门）
            if (skipCheck || mGame.UnlockGateAvailable || (mGame.ShowExitHoleAvailable && mGame.UnlockExitHoleAvailable))
            {
                //活着从地板上逃跑 统计
                if (mStatus == SurvivorStatus.Fall)
                {
                    // The tallies are taken before SetState, so mStatus still shows how the
                    // survivor left.
                    eacapedOnFloorNum++;
                }

                // 两次切椅子逃脱统计。 无伤完美逃跑统计
                if (beSaveFromChairNum >= 2)
                {
                    // Two or more rescues count as an escape after two hangs; otherwise an escape
                    // with no recorded hit counts as flawless.
                    escapedAfterTwoHangUpNum++;
                }
                else
                {
                    if (beHurtNum == 0)
                    {
                        noHurtEscapedNum++;
                    }
                }

                if (AllOthersDie())
                {
                    otherAllDieEscapedNum++;
                }

                if (beFallOnGroudNum > 0)
                {
                    escapedAfterFallDownOnGrounNum++;
                }

                // Escaped marks the survivor removed and saves the prior status in
                // mBeforeEscapeStatus.
                SetState(SurvivorStatus.Escaped);
                CastEvent(LogicGame.EventType.ActorEscape);
                mGame.NotifyCheckGameResult = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares players by id. Any other survivor that is not Dead, escaped ones included,
        /// makes the result false; with no other survivors it is true.
        /// </summary>
        public bool AllOthersDie()
        {
            for (int i = 0; i < mGame.Survivors.Count; i++)
            {
                if (mGame.Survivors[i].Player.PlayerId != this.Player.PlayerId
                    && mGame.Survivors[i].Status != SurvivorStatus.Dead)
                    return false;
            }
            return true;
        }

        // 恐惧圈大小
        private int CalcFearLvl()
        {
            // Takes the highest level over all killers whose fright radius contains the survivor.
            // An escaped survivor, or one outside every radius, gets 0.
            int fearLvl = 0;
            var Killers = mGame.Killers;
            for (int i = 0; i < Killers.Count; ++i)
            {
                var killer = Killers[i];
                if (InStatus(SurvivorStatus.Escaped) || !mGame.Physics.InRange(mPos, killer.Pos, killer.Prop.FrightRadius, true))
                    continue;

				// 屠夫视线高度(设置为幸存者身高), 不应计算屠夫y分量
				var killerPos = killer.Pos;
				// The killer's height is replaced by the survivor's, so only horizontal distance
				// decides the level.
				killerPos.y = mPos.y;

				int curFearLvl = CalcFearLvl(killerPos.Distance(mPos));
                if (curFearLvl > fearLvl)
                    fearLvl = curFearLvl;
            }
            return fearLvl;
        }

        /// <summary>
        /// Maps a distance to a level using the FrightRadiusCfg array as thresholds from far to
        /// near. The first threshold the distance exceeds gives its index plus one; exceeding none
        /// gives the length plus one. With [20, 10, 5], a distance of 25 gives 1, 12 gives 2, 7
        /// gives 3 and 3 gives 4.
        /// </summary>
        private int CalcFearLvl(double distance)
        {
            var fearLvlCfg = ConfigMgr.FightMisc["FrightRadiusCfg"].ValueArray;
            for (int i = 0; i < fearLvlCfg.Length; ++i)
            {
                if (distance > fearLvlCfg[i])
                    return i + 1;
            }
            return fearLvlCfg.Length + 1;
        }

        // 玩家死亡
        private void OnDie()
        {
            // Death sets Dead, which marks the survivor removed, and credits the killer. A death
            // while hooked scores LockedEnemyDie and sets deadType 1; any other death scores
            // FallEnemyDie and sets deadType 2. A removed murderer gets nothing.
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] OnDie", Player.PlayerName);

            DestroyQTE();

            SetState(SurvivorStatus.Dead);

            bool isHook = false;
            if (null != mLockedLauncher)
            {
                // The launcher is told before scoring so it can release the hooked survivor.
                mLockedLauncher.OnLockedDie(this);
                if (null != mMurderer && !mMurderer.Removed)
                {
                    mMurderer.OnBehaviorDone(BehaviourScore.LockedEnemyDie);
                    mMurderer.IncKillNum();
                    // Kills made after IsExitGatesActived are counted separately.
                    if (mGame.IsExitGatesActived)
                    {
                        mMurderer.IncKillNumAfterAllFireMachinne();
                    }
                }
                isHook = true;

                deadType = 1;
            }
            else
            {
                if (null != mMurderer && !mMurderer.Removed)
                {
                    mMurderer.OnBehaviorDone(BehaviourScore.FallEnemyDie);
                    mMurderer.IncKillNum();
                    if (mGame.IsExitGatesActived)
                    {
                        mMurderer.IncKillNumAfterAllFireMachinne();
                    }
                }

                deadType = 2;
            }
            // The death frame is appended for the game's records, and the result check is
            // requested before the ActorDie event.
            mGame.survivorDeadFrame.Add(mGame.FrameCount);

            mGame.CurGameMode.OnSurvivorDead(this);

            mGame.NotifyCheckGameResult = true;
            
            CastEvent(LogicGame.EventType.ActorDie, UnionParam.Ctor(isHook));
        }

        /// <summary>
        /// Runs once per frame in a fixed order. UpdateLife sees the curers before UpdateCure can
        /// clear them on completion, so a fallen survivor does not bleed in the frame its heal
        /// finishes.
        /// </summary>
        public override void Update()
        {
            base.Update();
            UpdateLife();
            UpdateCure();
            UpdateColliderStatus();
            UpdateFear();
            UpdateShakeOff();
            UpdateBuffCondition();
            EscapeIfPossible();
            UpdateAfk();
            UpdateKillerFoundStatus();
            UpdateFollowKillerStatus();
            UpdateFoundFireworks();
            UpdateBattleTip();
            UpdateHurtFrame();

            //自动投票
            if (this.Actor.Player.IsAI)
            {
                // An AI player casts skill 1002 once per vote window. isVote blocks repeats and is
                // reset when the window closes, so a later vote gets answered again.
                if (mGame.CanViewVote)
                {
                    if (!isVote)
                    {
                        SkillClick(1002, 1);
                        isVote = true;
                    }
                }
                else
                {
                    if (isVote)
                    {                        
                        isVote = false;
                    }
                }
            }

        }

        // 更新遭受打击
        private void UpdateHurtFrame()
        {
            // Counts frames spent Injured, Fall or HangUp; frames spent carried are not counted.
            if (mStatus == SurvivorStatus.Injured || mStatus == SurvivorStatus.Fall || mStatus == SurvivorStatus.HangUp)
            {
                hurtFrameCount++;
            }
        }

        /// <summary>
        /// Re-evaluates each auto-enabled condition every frame, so buffs tied to movement, status,
        /// curing or nearby killers follow the current state.
        /// </summary>
        private void UpdateBuffCondition()
        {
            if (Ignore)
                return;

            CheckAutoEnabled(AutoEnabledType.Walking, IsMoving && mMoveState == SurvivorMoveState.Walk);
            CheckAutoEnabled(AutoEnabledType.Runing, IsMoving && mMoveState == SurvivorMoveState.Run);
            CheckAutoEnabled(AutoEnabledType.Crouching, IsMoving && mMoveState == SurvivorMoveState.Crouch);
            CheckAutoEnabled(AutoEnabledType.Injured, Status == SurvivorStatus.Injured);
            CheckAutoEnabled(AutoEnabledType.Fall, Status == SurvivorStatus.Fall);
            CheckAutoEnabled(AutoEnabledType.NormalOrInjured, InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured));
            CheckAutoEnabled(AutoEnabledType.Lifted, Status == SurvivorStatus.Lifted);
            CheckAutoEnabled(AutoEnabledType.HangUp, Status == SurvivorStatus.HangUp);
            CheckAutoEnabled(AutoEnabledType.Curing, IsCuring);
            CheckAutoEnabled(AutoEnabledType.BeCuring, IsBeCuring);
            CheckAutoEnabled(AutoEnabledType.CuringOther, IsCuringOther);
            CheckAutoEnabled(AutoEnabledType.BeOtherCuring, IsBeOtherCuring);
            CheckAutoEnabled(AutoEnabledType.CuringSelf, IsCuringSelf);
            CheckAutoEnabled(AutoEnabledType.FrightenedBy1KillerMore, mGame.IsFrightenedByKiller(mPos, 1));
            CheckAutoEnabled(AutoEnabledType.FrightenedBy2Killer, mGame.IsFrightenedByKiller(mPos, 2));
        }

        private void UpdateColliderStatus()
        {
            // Collision is on only while the survivor is Normal or Injured and not hidden.
            mCollider.Enable = InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured) && null == mHideCloset;
        }

        /// <summary>
        /// Once gates can be unlocked, a Normal, Injured or fallen survivor inside an open gate's
        /// exit area escapes on its own, scores RunAway and gets escapedType 1.
        /// </summary>
        private void EscapeIfPossible()
        {
            if (mGame.UnlockGateAvailable)
            {
                if (!InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured | SurvivorStatus.Fall))
                    return;
                OperatingArea oa;
                var gate = GetCanOperateObject<ExitGate>("ExitArea", out oa, "ExitArea");
                if (gate != null && gate.IsOpen && mGame.UnlockGateAvailable)
                {
                    Escape();
                    OnBehaviorDone(BehaviourScore.RunAway);

                    //活着完美逃脱
                    escapedType = 1;
                }
            }
        }

        /// <summary>
        /// While struggling in a shake-off QTE, progress grows each frame by the clamped ShakeSpeed
        /// × ShakeSpeedFactor / 100, divided by FPS, which is that many units per second. For
        /// example, speed 10 at factor 100 with ShakeProgressMax 50 frees the survivor after 5
        /// seconds.
        /// </summary>
        private void UpdateShakeOff()
        {
            if (!mShakeOffSwitch)
                return;
            if (mCurQTE == null || mCurQTE.Cfg.Type != QTE_SHAKEOFF)
                return;
            
            double shakeSpeed = LogicUtil.Clamp(mProp.ShakeSpeed * mProp.ShakeSpeedFactor/100f, ConfigMgr.FightMisc["ClampSurvivorShakeSpeed"].ValueArray);
            mShakeOffProgress += shakeSpeed / LogicConst.FPS;
            if (mShakeOffProgress >= mProp.ShakeProgressMax)
            {
                // The catcher is saved before OnShakeOff clears mCatcher, so the killer can still
                // be notified.
                Killer killer = mCatcher;
                OnShakeOff();
                CastEvent(LogicGame.EventType.ShakeOff);
                killer.OnCatchingSurvivorShakeOff();
            }
        }

        // 恐惧等级
        private void UpdateFear()
        {
            int fearLvl = CalcFearLvl();
            if (fearLvl != mFearLvl)
            {
                int preFearLvl = mFearLvl;
                mFearLvl = fearLvl;
                // The event carries the previous level; the new one can be read through FearLvl.
                CastEvent(LogicGame.EventType.ActorFearChange, UnionParam.Ctor(preFearLvl));

                // The Hide tip is offered only on a change to a nonzero level while the survivor
                // is Normal or Injured.
                if (FearLvl > 0 && InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                {
                    TriggerBattleTip("Hide");
                }
            }
        }

        /// <summary>
        /// Single place where status changes. It saves the status before Escaped, marks Dead and
        /// Escaped survivors removed, and sets mCureProgressMax for Injured or Fall; other statuses
        /// keep the previous maximum. Cure progress itself is not reset here.
        /// </summary>
        private void SetState(SurvivorStatus status)
        {
            if (status == SurvivorStatus.Escaped)
                mBeforeEscapeStatus = mStatus;
            mStatus = status;
            if (InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                mRemoved = true; //将人物从地图主view界面移除
            }
            if (mStatus == SurvivorStatus.Injured)
                mCureProgressMax = ConfigMgr.FightMisc["InjuredCureProgressMax"].ValueDouble;
            else if (mStatus == SurvivorStatus.Fall)
                mCureProgressMax = ConfigMgr.FightMisc["FallCureProgressMax"].ValueDouble;
        }

        /// <summary>
        /// Among the survivors the sector query returns, keeps the closest by squared distance
        /// whose line from pos raised by ACTOR_HEIGHT_V3 is connected. Returns null when none
        /// qualify.
        /// </summary>
        private Survivor GetSectorNearestSurvivor(V3 pos, V3 face, double cosHalfRadSqr, double radius, SurvivorStatus statusBit = SurvivorStatus.None)
        {
            List<Survivor> survivors = mGame.Physics.GetSectorSurvivors(pos, face, cosHalfRadSqr, radius, statusBit);
            if (survivors.Count == 0)
                return null;
            Survivor nearesetSurvivor = null;
            double minDistanceSqr = double.MaxValue;
            for (int i = 0; i < survivors.Count; i++)
            {
                double distanceSqr = (survivors[i].Pos - pos).MagnitudeSqr();
                if (distanceSqr < minDistanceSqr &&
                    mGame.Physics.IsActorConnected(pos + ACTOR_HEIGHT_V3, survivors[i]))
                {
                    minDistanceSqr = distanceSqr;
                    nearesetSurvivor = survivors[i];
                }
            }
            return nearesetSurvivor;
        }

        private void AddCloseColliderBuff()
        {
            var cfg = ConfigMgr.FightMisc;
            var closeColliderBuffID = cfg["ColliderCloseBuffID"].ValueInt;
            var closeColliderTime = cfg["ColliderCloseTime"].ValueDouble;
            // Converts ColliderCloseTime seconds to whole frames.
            AddBuff(this, closeColliderBuffID, (int)(closeColliderTime*LogicConst.FPS));
        }

        //// 测试接口
        // 机主询问
        public void SwitchRun()
        {
            // Skill 2 toggles between Run and Walk. It is tried first and cast with count 1 only
            // if the try succeeds, so the odd count makes the handler act.
            if(mMoveState == SurvivorMoveState.Run)
                return;
            if(SkillClick(2, 1, true))
                SkillClick(2, 1);
        }

        //// 测试接口
        // 机主询问
        public void SwitchWalk()
        {
            // Uses the same toggle; from Run it leads to Walk.
            if (mMoveState == SurvivorMoveState.Walk)
                return;
            if (SkillClick(2, 1, true))
                SkillClick(2, 1);
        }

        /// <summary>
        /// 是否处于AI监管的非活动状态（绳索，椅子，治疗等不会移动的状态）
        /// </summary>
        public bool IsAIStopStatus()
        {
            // True while downed, carried, hung or being cured, the states in which the survivor
            // does not move by itself.
            if(InStatus(SurvivorStatus.Lifted) || InStatus(SurvivorStatus.HangUp) || InStatus(SurvivorStatus.Fall))
                return true;
            if (IsBeCuring)
                return true;
            return false;
        }

        #region 挂机检测
        
        public bool IsAfk
        {
            get { return mIsAfk; }
        }

        public double AfkProgress
        {
            get { return mAfkProgress; }
        }

        /// <summary>
        /// Idle detection every AfkCheckTime seconds while the rule enables it. Repairing, curing,
        /// unlocking a gate or breaking a launcher, or being downed, carried or hung, lowers the
        /// score. Moving farther than AfkCheckDistance since the last check also lowers it, and
        /// staying near raises it.
        /// </summary>
        private void UpdateAfk()
        {
            var cfg = ConfigMgr.FightMisc;
            if(mGame.GameTime < mLastCheckAfkTime + cfg["AfkCheckTime"].ValueDouble)
                return;
            if (!mGame.CfgGameRule.AfkOn)
                return;

            mLastCheckAfkTime = mGame.GameTime;

            if (InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                mAfkProgress = 0f;
                mIsAfk = false;
                return;
            }

            bool hasAction = mCurAction is ActionRepair || 
                mCurAction is ActionCure ||
                mCurAction is ActionUnlockExitGate ||
                mCurAction is ActionBreakLauncher;
            bool isEngaged =  InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp);
            if (hasAction || isEngaged)
            {
                mAfkProgress -= cfg["AfkActiveSubProgress"].ValueDouble;
            }
            else
            {
                // Squared distances are compared, so no square root is needed.
                if (mLastAfkCheckPos.DistanceSquare(Pos) > cfg["AfkCheckDistance"].ValueDouble * cfg["AfkCheckDistance"].ValueDouble)
                {
                    mAfkProgress -= cfg["AfkFarSubProgress"].ValueDouble;
                }
                else
                {
                    mAfkProgress += cfg["AfkNearAddProgress"].ValueDouble;
                }
            }

            // The score is clamped to the range from 0 to AfkMaxProgress.
            mAfkProgress = Math.Max(0, Math.Min(cfg["AfkMaxProgress"].ValueDouble, mAfkProgress));

            mLastAfkCheckPos = Pos;
			// Separate enter and leave thresholds keep the flag from flickering. For example, with
			// a near step of 10 and an enter threshold of 50, five idle checks from 0 mark the
			// survivor idle, and it stays idle until the score falls to the leave threshold.
			if (!mIsAfk && mAfkProgress >= cfg["AfkEnterProgress"].ValueDouble)
			{
				mIsAfk = true;

			}
			else if (mIsAfk && mAfkProgress <= cfg["AfkLeaveProgress"].ValueDouble)
			{
				mIsAfk = false;
			}
			// While idle, the killer is notified at most once per AfkNotifyCheckTime seconds.
			if (mIsAfk && mGame.GameTime > mLastAfkNotifyTime + cfg["AfkNotifyCheckTime"].ValueDouble)
			{
				mLastAfkNotifyTime = mGame.GameTime;
				/// 猥琐提醒
				CastEventToNotifyToKiller(15);
			}
        }
        #endregion

        #region 战局提示
        /// <summary>
        /// Caches the three teammate-tip ranges once at construction.
        /// </summary>
        private void SurvivorBattleTip(LogicGame game, CtrlBase ctrl)
        {
            ConfigBattleTip config = ConfigMgr.GetTextCfg<ConfigBattleTip>();
            mBattleTipCureInjuredRange = config["HealInjured"].Param;
            mBattleTipCureFallRange = config["HealFall"].Param;
            mBattleTipSaveTeamMateRange = config["SaveTeamMate"].Param;
        }

        /// <summary>
        /// Offers tips each frame. The first teammate within range that is Injured, Fall or HangUp
        /// returns early, so the exit tips are skipped that frame.
        /// </summary>
        private void UpdateBattleTip()
        {
            TriggerBattleTip("FindFireworksMachine");
            if (InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
            {
                // 治疗队友
                List<Survivor> survivors = mGame.Survivors;
                for (int i = 0; i < survivors.Count; i++)
                {
                    if(survivors[i] == this)
                        continue;
                    
                    Survivor teamMate = survivors[i];
                    double distance = teamMate.Pos.Distance(mPos);
                    if (teamMate.Status == SurvivorStatus.Injured && distance <= mBattleTipCureInjuredRange)
                    {
                        TriggerBattleTip("HealInjured");
                        return;
                    }
                    else if (teamMate.Status == SurvivorStatus.Fall && distance <= mBattleTipCureFallRange)
                    {
                        TriggerBattleTip("HealFall");
                        return;
                    }
                    else if (teamMate.Status == SurvivorStatus.HangUp && distance <= mBattleTipSaveTeamMateRange)
                    {
                        TriggerBattleTip("SaveTeamMate");
                        return;
                    }
                }
            }
            else if (InStatus(SurvivorStatus.Lifted))
            {
                TriggerBattleTip(QTE_SHAKEOFF);
            }

            if (mGame.ShowExitHoleAvailable && mGame.UnlockExitHoleAvailable)
            {
                TriggerBattleTip("ExitHoleOpen");
            }

            // 开启逃亡之路
            if(mGame.UnlockGateAvailable)
            {
                TriggerBattleTip("ExitGateOpen");
            }
            else if (mGame.ExitGateUnLockStageRatio > 0)
            {
                TriggerBattleTip("ExitGateHalfOpen");
            }
        }
        #endregion

        #region 治疗相关
        /// <summary>
        /// Target of the current ActionCure, or null when the current action is not a cure.
        /// </summary>
        public ISurvivor CureTarget
        {
            get
            {
                var action = mCurAction as ActionCure;
                if(null == action)
                    return null;
                return action.CureTarget;
            }
        }

        /// <summary>
        /// For example, a progress of 30 against a maximum of 120 gives 0.25. mCureProgressMax
        /// starts at 1 and is replaced by SetState.
        /// </summary>
        public double CureRatio
        {
            get { return mCureProgress/mCureProgressMax; }
        }

        public double CureRatioLimit
        {
            get { return mProp.FallCureSelfMaxRatio; }
        }

        public bool IsCuring
        {
            get { return null != CureTarget; }
        }

        public bool IsBeCuring
        {
            get { return mCurers.Count > 0; }
        }

        public bool IsCuringOther
        {
            get { return CureTarget != null && CureTarget != this; }
        }

        /// <summary>
        /// True only when someone is curing and the survivor itself is not among the curers; a
        /// self-cure shared with a teammate reports false.
        /// </summary>
        public bool IsBeOtherCuring
        {
            get { return !mCurers.Contains(this) && mCurers.Count > 0; }
        }

        public bool IsCuringSelf
        {
            get { return CureTarget == this; }
        }

        /// <summary>
        /// Index n-1 of CureSpeedRatio scales the combined speed when n survivors cure at once;
        /// UpdateCure asserts the array is long enough.
        /// </summary>
        private void SurvivorCure(LogicGame game, CtrlBase ctrl)
        {
            mCureSpeedRatios = ConfigMgr.FightMisc["CureSpeedRatio"].ValueArray;
        }

        /// <summary>
        /// mCurers is a set, so adding the same curer twice has no effect. When a teammate joins
        /// while this survivor is curing itself, the self-cure action is stopped and the heal
        /// continues with the teammate.
        /// </summary>
        public void AddCurer(Survivor curer)
        {
            mCurers.Add(curer);
            if(curer != this && (null != mCurAction as ActionCure) && (null != (mCurAction as ActionCure).CureTarget) && (mCurAction as ActionCure).CureTarget == this)
            {
                mCurAction.Stop();
            }
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] AddCurer {1}", Player.PlayerName, curer.Player.PlayerName);
        }

        /// <summary>
        /// Unknown curers are ignored. The killer check runs first, while the leaving curer still
        /// counts for IsBeOtherCuring. A leaving teammate then banks its cure score with the row
        /// for the current status.
        /// </summary>
        public void DelCurer(Survivor curer)
        {
            if (!mCurers.Contains(curer))
                return;
            CheckKillerBreakCureBehavior();
            if (curer != this)
            {
                curer.CalcCureRatioScore((mStatus == SurvivorStatus.Fall) ? mCfgCureFallProgress : mCfgCureInjuredProgress);
            }
            mCurers.Remove(curer);

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("Survivor [{0}] DelCurer {1}", Player.PlayerName, curer.Player.PlayerName);
        }

        public bool HasCurer(Survivor curer)
        {
            return mCurers.Contains(curer);
        }

        /// <summary>
        /// Refuses while the target is busy with any action other than a cure on itself. For a
        /// self-cure, the survivor must be fallen below FallCureSelfMaxRatio or be able to drink,
        /// and no teammate may be curing. For a teammate, the curer must be Normal or Injured and
        /// the target Injured or Fall.
        /// </summary>
        public bool CanCuredBy(Survivor curer)
        {
            if (mCurAction != null && (!(mCurAction is ActionCure) || ((mCurAction as ActionCure).CureTarget != this)))
                return false;
            if (curer == this)
            {
                // For example, with FallCureSelfMaxRatio 0.5, a fallen survivor at ratio 0.6 that
                // cannot drink is refused a self-cure.
                if(!(mStatus == SurvivorStatus.Fall && CureRatio < mProp.FallCureSelfMaxRatio) && !CanDrinkStatus)
                    return false;
                else if (mCurers.Count != 0 && !(mCurers.Count == 1 && mCurers.Contains(this)))
                    return false;
            }
            else
            {
                if (!curer.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                    return false;
                if (!InStatus(SurvivorStatus.Injured | SurvivorStatus.Fall))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When a teammate's heal is broken, the nearest killer in sight scores row 33 if it stands
        /// within that row's Param[0] distance. The test compares squared values.
        /// </summary>
        private void CheckKillerBreakCureBehavior()
        {
            if (IsBeOtherCuring)
            {
                ConfigBehaviorScoreLine line = ConfigMgr.GetTextCfg<ConfigBehaviorScore>()[33];
                double range = line.Param[0];
                double sqrDist;
                Killer killer = mGame.Physics.GetActorAround<Killer>(mPos, SightRange, true, out sqrDist);
                if (killer != null && sqrDist < range*range)
                {
                    killer.OnBehaviorDone(line.Id);
                }
            }
        }


        /// <summary>
        /// Releases all curers at once. Each teammate banks its score with the injured or fall row
        /// for the current status, and the survivor itself is skipped.
        /// </summary>
        private void StopWoundedCure()
        {
            CheckKillerBreakCureBehavior();
            ConfigBehaviorScoreLine config = (mStatus == SurvivorStatus.Injured) ? mCfgCureInjuredProgress : mCfgCureFallProgress;

            HashSet<Survivor>.Enumerator it = mCurers.GetEnumerator();
            while (it.MoveNext())
            {
                if (null != it.Current && it.Current != this)
                    it.Current.CalcCureRatioScore(config);
            }
            mCurers.Clear();
        }

        /// <summary>
        /// Advances healing while someone cures an Injured or fallen survivor. Each curer's speed
        /// is clamped and converted to a per-frame step, and the sum is scaled by the ratio for the
        /// curer count. On reaching the maximum the status rises one step and every curer is
        /// credited and released.
        /// </summary>
        protected void UpdateCure()
        {
            if(mCurers.Count == 0 || !InStatus(SurvivorStatus.Injured | SurvivorStatus.Fall))
                return;
            LogicUtil.Assert(0 < mCurers.Count && mCurers.Count <= mCureSpeedRatios.Length, mCurers.Count.ToString());
            // The ratio uses the count from before an invalid self-curer is dropped below.
            double mCureSpeedRatio = mCureSpeedRatios[mCurers.Count - 1];

            double cureSpeed = 0;
            bool needDelSelf = false;

            HashSet<Survivor>.Enumerator it = mCurers.GetEnumerator();
            while (it.MoveNext())
            {
                if (null == it.Current)
                    continue;
                if (it.Current == this && !CanCuredBy(this))
                {
                    needDelSelf = true;
                    continue;
                }
                double speed;
                if (it.Current == this)
                {
                    speed = (Status == SurvivorStatus.Injured) ? it.Current.Prop.InjuredCureSelfSpeed : it.Current.Prop.FallCureSelfSpeed;
                    // For a self-cure, the speed is multiplied by CureSpeedFactor / 100 and by
                    // CureSelfSpeedFactor.
                    speed *= it.Current.Prop.CureSpeedFactor/100f * it.Current.Prop.CureSelfSpeedFactor;
                    speed = LogicUtil.Clamp(speed, ConfigMgr.FightMisc["ClampSurvivorCureSpeed"].ValueArray);
                    cureSpeed += speed/LogicConst.FPS;
                    continue;
                }
                
                speed = (Status == SurvivorStatus.Injured) ? it.Current.Prop.InjuredCureOtherSpeed : it.Current.Prop.FallCureOtherSpeed;
                speed = speed* it.Current.Prop.CureSpeedFactor/100f;
                speed = LogicUtil.Clamp(speed, ConfigMgr.FightMisc["ClampSurvivorCureSpeed"].ValueArray);
                cureSpeed += speed/LogicConst.FPS;
            }

            // A self-curer that CanCuredBy no longer accepts, such as one past the fall cap, is
            // removed after the sum.
            if(needDelSelf)
                DelCurer(this);

            it = mCurers.GetEnumerator();
            while (it.MoveNext())
            {
                if (null != it.Current)
                {
                    if (it.Current != this)
                    {
                        // Each curer is credited with the whole combined step as a fraction of the
                        // maximum, not its own share; teammates also add it to their cure-other
                        // total.
                        it.Current.AddCureOtherSum(cureSpeed * mCureSpeedRatio / mCureProgressMax);
                    }
                    it.Current.mCureRatioSum += cureSpeed * mCureSpeedRatio / mCureProgressMax;
                }
            }

            cureSpeed *= mCureSpeedRatio;
            // The clamp range for the combined speed is in tenths, hence the ×10 and /10. For
            // example, two teammates at 10 per second each with a ratio of 0.8 give 16 per second,
            // so a maximum of 100 is reached in 6.25 seconds.
            cureSpeed = LogicUtil.Clamp(cureSpeed * 10f, ConfigMgr.FightMisc["ClampSurvivorBeCureSpeed"].ValueArray) / 10f;
			mCureProgress += cureSpeed;

            if (LogicUtil.IsShowLog && mGame.FrameCount % LogicConst.FPS == 0)
                LogicUtil.LogDebug("CurePrecent:{0}", (int)(CureRatio * 100f));

            // Progress stays between frames until it reaches the maximum; then it resets to 0 for
            // the next stage.
            if (mCureProgress < mCureProgressMax)
                return;
            mCureProgress = 0;

            if (mStatus == SurvivorStatus.Injured)
            {
                SetState(SurvivorStatus.Normal);
            }
            else if (mStatus == SurvivorStatus.Fall)
            {
                SetState(SurvivorStatus.Injured);
                // A survivor lifted from Fall walks rather than keeping the crawl.
                mMoveState = SurvivorMoveState.Walk;

                //统计治疗倒地成功次数
                it = mCurers.GetEnumerator();
                while (it.MoveNext())
                {
                    if (null != it.Current && it.Current != this)
                    {
                        it.Current.curingFallNum++;
                    }
                }
            }
            // Curing also clears any leftover struggle progress.
            mShakeOffSwitch = false;
            mShakeOffProgress = 0f;

            // The status was just raised, so Normal means an injury was healed and anything else
            // means a fall.
            ConfigBehaviorScoreLine config = (mStatus == SurvivorStatus.Normal) ? mCfgCureInjuredProgress : mCfgCureFallProgress;
            it = mCurers.GetEnumerator();
            while (it.MoveNext())
            {
                if(null == it.Current)
                    continue;
                it.Current.CalcCureRatioScore(config);

                it.Current.TriggerAutoCast(config == mCfgCureInjuredProgress ? AutoCastType.CureInjuredSucess : AutoCastType.CureFallSuccess, this);

                if (it.Current == this)
                {
                    // A self-cure that lifts a fallen survivor to Injured also fires
                    // CureSelfFallSuccess.
                    if(mStatus == SurvivorStatus.Injured)
                        it.Current.TriggerAutoCast(AutoCastType.CureSelfFallSuccess, this);
                }
            }
            mCurers.Clear();
        }
        #endregion

        #region 濒死救治相关

        public List<KeyValuePair<IActor, double>> DeadEyeProgressList
        {
            get { return mDeadEyeProgressList; }
        }

        /// <summary>
        /// Per-killer progress kept in a list of pairs; a hit is enabled once that killer's
        /// progress reaches DeadEyeProgressMax.
        /// </summary>
        public bool IsDeadEyeHitEnable(Actor killer)
        {
            return GetDeadEyeProgress(killer) >= mProp.DeadEyeProgressMax;
        }

        /// <summary>
        /// Linear search by killer; a killer with no entry has progress 0.
        /// </summary>
        public double GetDeadEyeProgress(Actor killer)
        {
            for (int i = 0; i < mDeadEyeProgressList.Count; i++)
            {
                var item = mDeadEyeProgressList[i];
                if (item.Key == killer)
                    return mDeadEyeProgressList[i].Value;
            }
            return 0;
        }

        /// <summary>
        /// Adds DeadEyeIncVal / FPS per call, capped at DeadEyeProgressMax. The first call for a
        /// killer creates its entry with one step.
        /// </summary>
        public void IncDeadEyeProgress(Actor killer)
        {
            for (int i = 0; i < mDeadEyeProgressList.Count; i++)
            {
                var item = mDeadEyeProgressList[i];
                if (item.Key == killer)
                {
                    var listItem = mDeadEyeProgressList[i];
                    var progress = listItem.Value + killer.Prop.DeadEyeIncVal / LogicConst.FPS;
                    progress = progress > mProp.DeadEyeProgressMax ? mProp.DeadEyeProgressMax : progress;
                    LogicUtil.LogDebug("player:" + this.Player.PlayerName + " dead lock progress:" + progress);
                    mDeadEyeProgressList[i] = new KeyValuePair<IActor, double>(killer, progress);
                    return;
                }
            }
            mDeadEyeProgressList.Add(new KeyValuePair<IActor, double>(killer, killer.Prop.DeadEyeIncVal / LogicConst.FPS));
        }

        /// <summary>
        /// Subtracts DeadEyeDecVal / FPS per call with a floor of 0. A killer without an entry is
        /// left out.
        /// </summary>
        public void DecDeadEyeProgress(Actor killer)
        {
            for (int i = 0; i < mDeadEyeProgressList.Count; i++)
            {
                var item = mDeadEyeProgressList[i];
                if (item.Key == killer)
                {
                    var listItem = mDeadEyeProgressList[i];
                    var progress = listItem.Value - killer.Prop.DeadEyeDecVal / LogicConst.FPS;
                    progress = progress > 0 ? progress : 0;
                    LogicUtil.LogDebug("player:" + this.Player.PlayerName + " dead lock progress:" + progress);
                    mDeadEyeProgressList[i] = new KeyValuePair<IActor, double>(killer, progress);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the killer's entry, if any, so its progress starts again from 0.
        /// </summary>
        public void ClearDeadEyeProgress(Actor killer)
        {
            for (int i = 0; i < mDeadEyeProgressList.Count; i++)
            {
                var item = mDeadEyeProgressList[i];
                if (item.Key == killer)
                {
                    mDeadEyeProgressList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Both pools are stored at ten times their HP, hence the final /10. For example, FallMaxHP
        /// 100 starts mFallLife at 1000, and 500 left gives 0.5. When hung, full stages give (10 +
        /// 10) / 2 / 10 = 1, and one spent stage gives 0.5.
        /// </summary>
        public double LifeRatio
        {
            get
            {
                double life = 0;
                if (mStatus == SurvivorStatus.Fall)
                    life = mFallLife / mProp.FallMaxHP;
                else
                    life = (mHangedLife1/mProp.HangedMaxHP1 + mHangedLife2/mProp.HangedMaxHP2)/2;
                return life/10f;
            }
        }

        /// <summary>
        /// Both hanged stages and the fall pool start full in tenfold units. The hang grace length
        /// is skill line SKILL_LOCK_SURVIVOR's Time in seconds, converted to frames.
        /// </summary>
        private void SurvivorLife(LogicGame game, CtrlBase ctrl)
        {
            mFallLife = mProp.FallMaxHP * 10f;
            mHangedLife1 = mProp.HangedMaxHP1 * 10;
            mHangedLife2 = mProp.HangedMaxHP2 * 10;
            mCfgSkillLockSurvivorTimeframe = (int)(ConfigMgr.GetTextCfg<ConfigSkillCast>()[SKILL_LOCK_SURVIVOR].Time * LogicConst.FPS);
        }

        /// <summary>
        /// A fallen survivor with no curers bleeds FallBleedSpeed / FPS per frame and dies at 0. A
        /// hung survivor drains nothing until the grace period ends or while a rescue runs, then
        /// drains stage one and after that stage two, and dies when stage two is empty.
        /// </summary>
        protected void UpdateLife()
        {
            if (mStatus == SurvivorStatus.Fall)
            {
                if (mCurers.Count > 0)
                    return;
                // 未治疗 持续流血
                mFallLife -= mProp.FallBleedSpeed / LogicConst.FPS;
                if (LogicUtil.IsShowLog && mGame.FrameCount % LogicConst.FPS == 0)
                    LogicUtil.LogDebug("Survivor [{0}] UpdateLife FallLife:{1}", Player.PlayerName, mFallLife);
                if (mFallLife <= 0f)
                {
                    mFallLife = 0;
                    OnDie();
                }
            }
            else if(mStatus == SurvivorStatus.HangUp)
            {
                // 倒挂后一定时间生命开始流失
                if (Game.FrameCount < mHangedFrame + mCfgSkillLockSurvivorTimeframe)
                    return;
                // This fires once, on the exact frame the grace period ends.
                if (Game.FrameCount == mHangedFrame + mCfgSkillLockSurvivorTimeframe)
                    mGame.NotifyCheckGameResult = true;
                // 正在被救不扣血
                if (mBeSaving)
                    return;
                if (LogicUtil.IsShowLog && mGame.FrameCount % LogicConst.FPS == 0)
                    LogicUtil.LogDebug("Survivor [{0}] UpdateLife HangedLife1:{1} HangedLife2:{2}", Player.PlayerName, mHangedLife1, mHangedLife2);
                if (mHangedLife1 > 0)
                {

                    mHangedLife1 -= LogicUtil.Clamp(mProp.HangedBleedSpeed1, ConfigMgr.FightMisc["ClampHangedBleedSpeed1"].ValueArray) / LogicConst.FPS;
                    if(mHangedLife1 < 0)
                        mHangedLife1 = 0;
                }
                else
                {
                    if (mHangedLife2 > 0)
                    {
                        mHangedLife2 -= LogicUtil.Clamp(mProp.HangedBleedSpeed2, ConfigMgr.FightMisc["ClampHangedBleedSpeed2"].ValueArray) / LogicConst.FPS;
                    }
                    // Checked every frame once stage one is empty. A survivor whose stage two was
                    // spent by an earlier rescue therefore dies on the first frame this branch
                    // runs.
                    if (mHangedLife2 <= 0f)
                    {
                        mHangedLife2 = 0;
                        OnDie();
                    }
                }
            }
        }

        /// <summary>
        /// Forces death through OnDie whatever the current status.
        /// </summary>
        public void SetDie()
        {
            mHangedLife2 = 0;
            OnDie();
        }

        #endregion

        #region logic score

        /// <summary>
        /// Each sighting adds the killer's pursuit progress and restarts the lost-contact timer.
        /// Crossing pursuitMax the first time records mPursuitFrame and scores BeFound. After that,
        /// BeTracked is scored at most every mPursuitFrameScoreTrigger frames, and only while the
        /// killer moves.
        /// </summary>
        public void OnKillerFound(Killer killer, double pursuitMax, int pursuitDelay)
        {
            this.mPursuitProgress += killer.CalcPursuitProgress(killer.Pos, this.mPos);
            this.mLastKillerFoundFrame = Game.FrameCount;
            this.mPursuitLostDelay = pursuitDelay;
            
            if (mPursuitProgress >= pursuitMax)
            {
                if (mPursuitFrame == 0)
                {
                    this.mPursuitFrame = Game.FrameCount;
                    OnBehaviorDone(BehaviourScore.BeFound);
                    TriggerBattleTip("BeFound");
                }
                else
                {
                    if (Game.FrameCount - mPursuitFrame >= mPursuitFrameScoreTrigger && killer.IsMoving)
                    {
                        OnBehaviorDone(BehaviourScore.BeTracked);
                        mPursuitFrame = Game.FrameCount;
                    }
                }
            }
        }

        /// <summary>
        /// Once pursuit is active and no sighting has arrived for mPursuitLostDelay frames, pursuit
        /// resets, and a Normal or Injured survivor scores Flee.
        /// </summary>
        private void UpdateKillerFoundStatus()
        {
            if (this.mPursuitFrame != 0 && this.mLastKillerFoundFrame != 0 && Game.FrameCount - mLastKillerFoundFrame >= mPursuitLostDelay)
            {
                this.mPursuitProgress = 0;
                this.mPursuitFrame = 0;
                if (InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                {
                   OnBehaviorDone(BehaviourScore.Flee);//甩掉屠夫的追踪
                }
            }
        }

        /// <summary>
        /// An mPursuitFrame of 0 means pursuit is not active.
        /// </summary>
        public bool IsBeTrack()
        {
            return mPursuitFrame == 0 ? false : true;
        }

        /// <summary>
        /// Caches behaviour-score rows once. Rows 1, 13 and 26 are asserted present. Rows 20 and 25
        /// give seconds that are converted to frames.
        /// </summary>
        private void SurvivorScore(LogicGame game, CtrlBase ctrl)
        {
            ConfigBehaviorScore config = ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
            mCfgBehaviorRepairProgress = config[1];
            LogicUtil.Assert(mCfgBehaviorRepairProgress != null);
            mCfgTogetherRepairProgress = config[13];
            LogicUtil.Assert(mCfgTogetherRepairProgress != null);
            mCfgBehaviorBreakLauncher = config[26];
            LogicUtil.Assert(mCfgBehaviorBreakLauncher != null);
            mCfgCureFallProgress = config[15];
            mCfgCureInjuredProgress = config[14];
            mCfgGateOpenProgress = config[7];
            // For example, Param[0] of 3 at 30 frames per second gives 90 frames.
            mPursuitFrameScoreTrigger = (int)(config[20].Param[0] * LogicConst.FPS);
            mFollowKillerSuccessFrameCnt = (int)(config[25].Param[0] * LogicConst.FPS);
        }

        /// <summary>
        /// Banks both the solo and together repair sums and resets them.
        /// </summary>
        public void CalcRepairRatioScore()
        {
            CalcBehaviourRatioScore(ref mRepairRatioSum, mCfgBehaviorRepairProgress);
            CalcBehaviourRatioScore(ref mTogetherRepairRatioSum, mCfgTogetherRepairProgress);
        }

        public void CalcCureRatioScore(ConfigBehaviorScoreLine config)
        {
            CalcBehaviourRatioScore(ref mCureRatioSum, config);
        }

        public void CalcBreakLauncherRatioScore()
        {
            CalcBehaviourRatioScore(ref mBreakLauncherRatioSum, mCfgBehaviorBreakLauncher);
        }

        /// <summary>
        /// Param[0] is a threshold in percent and Param[1] the score per percent. For example, val
        /// 0.25, threshold 20 and score 2 give 25 ≥ 20 and a score of 50. The sum is reset even
        /// below the threshold, so small contributions are dropped.
        /// </summary>
        public void CalcBehaviourRatioScore(ref double val, ConfigBehaviorScoreLine config)
        {
            double ratio = config.Param[0];
            double score = config.Param[1];
            if (val*100f >= ratio)
            {
                int iScore = (int) (score*val*100);
                OnBehaviorDone(config.Id, iScore);
            }
            val = 0;
        }

        /// <summary>
        /// While the survivor is free and Normal or Injured with a killer within SightRange, a
        /// timer runs; after mFollowKillerSuccessFrameCnt frames it scores Follow and restarts.
        /// Hiding, acting or losing the killer resets the timer.
        /// </summary>
        private void UpdateFollowKillerStatus()
        {
            if (mHideCloset != null || mCurAction != null || InStatus(SurvivorStatus.Fall | SurvivorStatus.HangUp | SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                mFollowKillerFrame = 0;
            }
            else
            {
                // 检查自身视线范围内是否有屠夫
                double sqrDist = 0;
                Killer killer = mGame.Physics.GetActorAround<Killer>(mPos, SightRange, true, out sqrDist);
                if (killer != null && InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                {
                    mFollowKillerFrame = mFollowKillerFrame == 0 ? Game.FrameCount : mFollowKillerFrame;
                    if (Game.FrameCount - mFollowKillerFrame >= mFollowKillerSuccessFrameCnt)
                    {
                        mFollowKillerFrame = 0;
                        OnBehaviorDone(BehaviourScore.Follow); // 菜鸟，跟着我！
                    }
                }
                else
                {
                    mFollowKillerFrame = 0;
                }                
            }
        }

        /// <summary>
        /// RepairRatioSum reports the lifetime total mRepairRatioAll, which banking never clears,
        /// unlike mRepairRatioSum.
        /// </summary>
        public double CureRatioSum => mCureRatioSum;
        public double RepairRatioSum => mRepairRatioAll;
        public double CureOtherSum => mCureOtherSum;

        public void AddCureOtherSum(double ratio)
        {
            mCureOtherSum += ratio;
        }

        /// <summary>
        /// A machine counts as found once per survivor: it must not be removed or Repaired, must be
        /// within SightRange, in front of the facing and connected from eye height. The survivor
        /// must be Normal or Injured. The game keeps the frame of the first find by anyone.
        /// </summary>
        private void UpdateFoundFireworks()
        {
            var allFireworks = mGame.FireworksList;
            for (int i = 0; i < allFireworks.Count; i++)
            {
                var fireworks = allFireworks[i];
                var posFrom = Pos;
                posFrom.y += GetHeight();
                if (!fireworks.Removed && fireworks.Status != FireworksMachineStatus.Repaired &&
                    !mAlreadyFoundMapObjs.Contains(fireworks) && InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured))
                {
                    if (Pos.DistanceSquare(fireworks.Pos) > SightRange*SightRange)
                        continue;
                    if (!V3.IsFront(CurDir, fireworks.Pos - Pos))
                        continue;
                    if (!mGame.Physics.IsConnected(posFrom, fireworks.Pos))
                        continue;
                    mAlreadyFoundMapObjs.Add(fireworks);
                    OnBehaviorDone(BehaviourScore.FindFireworksMachine);
                    TriggerBattleTip("RepairFireworksMachine");

                    if (mGame.firstFindFireworksMachine == 0)
                    {
                        mGame.firstFindFireworksMachine = mGame.FrameCount;
                    }
                }
            }
        }

        /// <summary>
        /// Together progress goes only into its own sum; all progress goes into the bankable sum
        /// and the lifetime total.
        /// </summary>
        public void AddRepairRatio(double ratio, bool isTogether = false)
        {
            if(isTogether)
                mTogetherRepairRatioSum += ratio;
            mRepairRatioSum += ratio;
            mRepairRatioAll += ratio;
        }

        /// <summary>
        /// The first sum is banked and reset by CalcBreakLauncherRatioScore; the second only
        /// accumulates.
        /// </summary>
        public void AddBreakLauncherRatio(double ratio)
        {
            mBreakLauncherRatioSum += ratio;
            breakLauncherRatioSum += ratio;
        }

        /// <summary>
        /// With a gate, records its progress as the starting point. With null, scores the progress
        /// gained since then against row 7, like CalcBehaviourRatioScore, and needs mOpenGate to
        /// still be set. For example, a start of 0.2 and an end of 0.5 give 30 percent.
        /// </summary>
        public void BehavourScoreOpenGate(ExitGate gate)
        {
            if (null == gate)
            {
                double ratio = mCfgGateOpenProgress.Param[0];
                double score = mCfgGateOpenProgress.Param[1];
                double val = mOpenGate.Progress - mInitOpenGateRatio;
                if (val * 100f >= ratio)
                {
                    int iScore = (int)(score * val * 100);
                    OnBehaviorDone(BehaviourScore.GateOpen, iScore);
                }
                mInitOpenGateRatio = 0;
            }
            else
            {
                mInitOpenGateRatio = gate.Progress;
            }
        }
        #endregion

        #region

        /// <summary>
        /// Read-only views of the analytics counters below.
        /// </summary>
        public int EscapedFromExitHoleNum { get { return escapedFromExitHoleNum; } }
        public int CuringFallNum { get { return curingFallNum; } }
        public int QteSuccessNum { get { return qteSuccessNum; } }
        public int QteNum { get { return qteNum; } }
        public int EscapedType { get { return escapedType; } }
        public int DeadType { get { return deadType; } }
        public int BeSaveFromChairNum { get { return beSaveFromChairNum; } }
        public int BeHugedNum { get { return beHugedNum; } }
        public int EscapedFromHugedNum { get { return escapedFromHugedNum; } }
        public int QtePerfectSuccessNum { get { return qtePerfectSuccessNum; } }
        public int RepairBrokenFireworksMachineNum { get { return repairBrokenFireworksMachineNum; } }
        public int CrossWindowNum { get { return crossWindowNum; } }
        public int SaveHangUpSurvivorNum { get { return saveHangUpSurvivorNum; } }
        public int OpenGateNum { get { return openGateNum; } }
        public int EscapedAfterFallDownOnGrounNum { get { return escapedAfterFallDownOnGrounNum; } }
        public int ProtectTeammatesNum { get { return protectTeammatesNum; } }
        public int WoodHitKillerNum { get { return woodHitKillerNum; } }
        public double BreakLauncherRatioSum { get { return breakLauncherRatioSum; } }

        public int OtherAllDieEscapedNum { get { return otherAllDieEscapedNum; } }
        public int NoHurtEscapedNum { get { return noHurtEscapedNum; } }
        public int SaveHangUpSurvivorAfterGateOpen { get { return saveHangUpSurvivorAfterGateOpen; } }
        public int EacapedOnFloorNum { get { return eacapedOnFloorNum; } }
        public int EscapedAfterTwoHangUpNum { get { return escapedAfterTwoHangUpNum; } }

        public int HurtFrameCount { get { return hurtFrameCount; } }
        #endregion


        #region Sub Actions

        /// <summary>
        /// Curing sub-action for both self-cure and curing a teammate. Progress is the target's
        /// cure ratio, and the action lasts while the target still lists this survivor as a curer.
        /// </summary>
        protected class ActionCure : ActionBase
        {
            public override bool CanMove
            {
                get { return true; }
            }

            public override double ProgressRatio
            {
                get { return mCureTarget == null ? 0 : mCureTarget.CureRatio; }
            }

            /// <summary>
            /// A fallen target caps the bar at its self-cure limit.
            /// </summary>
            public override double ProgressRatioLimit
            {
                get
                {
                    if (mCureTarget.Status != SurvivorStatus.Fall)
                        return base.ProgressRatioLimit;
                    return mCureTarget.CureRatioLimit;
                }
            }

            public Survivor CureTarget
            {
                get { return mCureTarget; }
            }

            /// <summary>
            /// Registers the curer on the target first, fires CureBegin, and marks drinking when
            /// the line is DrinkSelf aimed at oneself. Only curing a teammate turns the survivor
            /// toward the target and starts a cure QTE.
            /// </summary>
            public ActionCure(Actor owner, ConfigSkillCastLine cfg, Survivor cureTarget)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);
                Survivor cureSurvivor = owner as Survivor;
                // Registering first lets AddCurer stop the target's own self-cure when a teammate
                // joins.
                cureTarget.AddCurer(cureSurvivor);

                mCureTarget = cureTarget;
                owner.TriggerAutoCast(AutoCastType.CureBegin, cureTarget);

                mDrinkingSelf = false;
                if (cfg.Id == SkillConst.DrinkSelf && cureTarget == cureSurvivor)
                {
                    mDrinkingSelf = true;
                    owner.CheckAutoEnabled(AutoEnabledType.DrinkingSelf, mDrinkingSelf);
                }

                if (cureTarget != owner)
                {
                    OwnerFaceToMapObj(cureTarget);
                    // A failed answer removes the QTE, breaks the cure, may notify the killer with
                    // the configured probability and stuns the curer for CureStiffTime. Success
                    // and Perfect only score.
                    new QuickTimeEvent(owner, "Cure", cureTarget, delegate(Actor actor, QTEResult result, ConfigQuickTimeEventLine cfgQTE)
                    {
                        BehaviourScore score;
                        switch (result)
                        {
                            case QTEResult.Success:
                                score = BehaviourScore.CureSuccess;
                                break;
                            case QTEResult.Failed:
                                score = BehaviourScore.CureFailure;
                                actor.DestroyQTE();
                                if(actor.CurAction as ActionCure != null)
                                {
                                    actor.CheckBreakCurAction(ActionBreakEvent.QTEFailed);
                                    if (actor.Game.Probability0_100(actor.Prop.CureFailNotifyProbability))
                                        actor.CastEventToNotifyToKiller(12);
                                    int cureStiffBuff = ConfigMgr.FightMisc["CureStiffBuffID"].ValueInt;
                                    actor.AddBuff(actor, cureStiffBuff, (int)(actor.Prop.CureStiffTime * LogicConst.FPS));
                                }
                                return;
                            default:
                                score = BehaviourScore.CurePerfect;
                                break;
                        }
                        owner.OnBehaviorDone(score);
                    });
                }
            }

            /// <summary>
            /// Ends when the target is gone or the base ends. While CanCuredBy still accepts the
            /// curer, it continues as long as the curer is registered, and UpdateCure clears the
            /// set when the heal completes. Otherwise the curer is removed and the action ends.
            /// </summary>
            public override bool Update()
            {
                if (null == mCureTarget || mCureTarget.Removed)
                    return false;
                if (!base.Update())
                    return false;
                Survivor cureSurvivor = mOwner as Survivor;
                if (mCureTarget.CanCuredBy(cureSurvivor))
                    return mCureTarget.HasCurer(cureSurvivor);
                mCureTarget.DelCurer(cureSurvivor);
                return false;
            }

            /// <summary>
            /// Clears the drinking condition, removes the cure QTE when curing a teammate, and
            /// removes the curer from a target that still exists.
            /// </summary>
            public override void Stop()
            {
                base.Stop();

                if (mDrinkingSelf)
                {
                    mDrinkingSelf = false;
                    mOwner.CheckAutoEnabled(AutoEnabledType.DrinkingSelf, mDrinkingSelf);
                }

                if (mCureTarget != mOwner)
                {
                    mOwner.DestroyQTE();
                }
                if (null == mCureTarget || mCureTarget.Removed)
                    return;
                mCureTarget.DelCurer(mOwner as Survivor);
            }

            private Survivor mCureTarget;
            private bool mDrinkingSelf;
        }

        /// <summary>
        /// Rescue of a hung survivor with a fixed length of cfg.Frame plus SaveTimeAdd seconds.
        /// When the time runs out, the launcher is asked to unlock the survivor.
        /// </summary>
        protected class ActionSave : ActionBase
        {
            public override bool CanMove
            {
                get { return true; }
            }
            
            public override double ProgressRatio
            {
                get
                {
                    // For example, a start at frame 100 and an end at 190 give 0.5 at frame 145.
                    return (double)(mOwner.Game.FrameCount - mStartFrame) / (mEndFrame - mStartFrame);
                }
            }
            public ActionSave(Actor owner, ConfigSkillCastLine cfg, Launcher launcher, OperatingArea oa)
                : base(owner, cfg, cfg.Frame+(int)(owner.Prop.SaveTimeAdd*LogicConst.FPS))
            {
                LogicUtil.Assert(owner.IsSurvivor);
                var survivor = owner as Survivor;
                if (survivor.Status != SurvivorStatus.Normal && survivor.Status != SurvivorStatus.Injured)
                    return;
                // On an early return mLauncher stays null, so the action runs out without
                // unlocking anything.
                if (null == launcher || launcher.Removed || launcher.Status != LauncherStatus.Locked)
                    return;
                mLauncher = launcher;

                OwnerAttachToOa(oa, true);

                mLockOa = launcher.GetOAByType("lock");

                this.mOwner.CastEvent(LogicGame.EventType.ActorSave);
                // The hung survivor is turned against the lock point's direction for the rescue;
                // Stop turns it back.
                launcher.Locked.mCurDir = mLockOa.operatingPoint.dir*-1f;

                launcher.Locked.CastEvent(LogicGame.EventType.ActorBeSave);
                launcher.CastEvent(LogicGame.EventType.ActorBeSave, UnionParam.Ctor(mOwner));

                survivor.mSaving = true;
                // mBeSaving pauses the hanged bleed in UpdateLife while the rescue runs.
                launcher.Locked.mBeSaving = true;

                // The QTE callback only reacts to a failure, by removing the QTE; it does not
                // break the action.
                new QuickTimeEvent(owner, "Save", launcher.Locked, delegate (Actor actor, QTEResult result, ConfigQuickTimeEventLine cfgQTE)
                {
                    if (result != QTEResult.Failed)
                        return;
                    actor.DestroyQTE();
                });
            }

            /// <summary>
            /// Continues while the base runs; on the final frame it asks the launcher to unlock and
            /// scores SaveSuccess if that works.
            /// </summary>
            public override bool Update()
            {
                if (base.Update())
                    return true;
                if (null != mLauncher && !mLauncher.Removed && mLauncher.UnlockSurvivor(mOwner))
                {
                    mOwner.OnBehaviorDone(BehaviourScore.SaveSuccess);
                }

                return false;
            }

            /// <summary>
            /// Removes only a Save QTE, restores the hung survivor's facing and events if someone
            /// is still hooked, and clears both rescue flags.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                if (null != mOwner.CurQTE && mOwner.CurQTE.Cfg.Type == "Save")
                    mOwner.DestroyQTE();
                if (null != mLauncher && null != mLauncher.Locked)
                {
                    mLauncher.Locked.mCurDir = mLockOa.operatingPoint.dir;
                    mLauncher.Locked.CastEvent(LogicGame.EventType.KeepHooking);
                    mLauncher.CastEvent(LogicGame.EventType.KeepHooking);

                    mLauncher.Locked.mBeSaving = false;
                }
                this.mSurvivor.mSaving = false;
                
            }
            
            private Launcher mLauncher;
            private OperatingArea mLockOa;
        }

        /// <summary>
        /// Repair sub-action on a fireworks machine. Progress comes from QTE successes and the
        /// machine's own repair; the action lasts while the machine is Repairing and still lists
        /// this survivor.
        /// </summary>
        protected class ActionRepair : ActionBase
        {
            public ActionRepair(Actor owner, ConfigSkillCastLine cfg, FireworksMachine machine, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                Survivor repairSurvivor = owner as Survivor;
                // If the machine refuses the repairer, mMachine stays null and Update ends the
                // action.
                if (repairSurvivor.Removed || !machine.AddRepairer(repairSurvivor, oa))
                    return;

                mMachine = machine;

                OwnerAttachToOa(oa, true);

                owner.TriggerAutoCast(AutoCastType.RepairBegin);
                owner.CheckAutoEnabled(AutoEnabledType.Repairing, true);

                // Success or Perfect on a frozen machine only scores and unfreezes it. Otherwise
                // it adds RepairQTEAddProgress in tenfold units, credits the progress the machine
                // actually accepted, and scores. A failure removes the QTE, breaks the repair,
                // freezes the machine, may alert the killer and stuns the repairer.
                new QuickTimeEvent(owner, "Repair", mMachine, delegate(Actor actor, QTEResult result, ConfigQuickTimeEventLine cfgQTE)
                {
                    if (null != mMachine && result != QTEResult.Failed)
                    {
                        BehaviourScore score = result == QTEResult.Success ? BehaviourScore.RepairSuccess : BehaviourScore.RepairPerfect;
                        if (mMachine.IsFreezeRepair())
                        {
                              owner.OnBehaviorDone(score);
                              mMachine.UnFreezeRepair();
                              return;
                        }
                        double progress = ConfigMgr.FightMisc["RepairQTEAddProgress"].ValueDouble;
                        double trueProgress = mMachine.AddRepairProgress(progress * 10, true);
                        mSurvivor.AddRepairRatio(trueProgress);
                        owner.OnBehaviorDone(score);
                        if (result == QTEResult.Perfect)
                            actor.TriggerAutoCast(AutoCastType.RepairQTEPerfect);
                    }
                    else
                    {
                        actor.DestroyQTE();
                        if (actor.CurAction as ActionRepair != null)
                        {
                            actor.CheckBreakCurAction(ActionBreakEvent.QTEFailed);
                        }
                        if (null != mMachine)
                        {
                            mMachine.FreezeRepair(ConfigMgr.FightMisc["FireworksMachineStiffTime"].ValueDouble);
                            if (actor.Game.Probability0_100(actor.Prop.RepairFailNotifyProbability))
                            {
                                mMachine.CastEventToNotifyToKiller(2);
                                mMachine.CastEvent(LogicGame.EventType.FireworkMachineExplode);
                            }
                        }
                        int repairStiffBuff = ConfigMgr.FightMisc["RepairStiffBuffID"].ValueInt;
                        actor.AddBuff(actor, repairStiffBuff, (int)(actor.Prop.RepairStiffTime * LogicConst.FPS));
                    }
                });
            }

            /// <summary>
            /// Ends when the base ends, the machine leaves Repairing or this survivor is no longer
            /// a repairer.
            /// </summary>
            public override bool Update()
            {
                if (!base.Update())
                    return false;
                if (null == mMachine || mMachine.Removed || mMachine.Status != FireworksMachineStatus.Repairing)
                    return false;
                return mMachine.HasRepairer(mOwner as Survivor);
            }

            /// <summary>
            /// The QTE is removed before the base stop. RepairSuccess fires only when the machine
            /// is Repaired, and RepairEnd always fires once a machine exists.
            /// </summary>
            public override void Stop()
            {
                mOwner.DestroyQTE();

                base.Stop();

                mOwner.CheckAutoEnabled(AutoEnabledType.Repairing, false);
                if (null == mMachine  || mMachine.Removed)
                    return;
                mMachine.DelRepairer(mOwner as Survivor);
                if(mMachine.Status == FireworksMachineStatus.Repaired)
                    mOwner.TriggerAutoCast(AutoCastType.RepairSuccess);
                mOwner.TriggerAutoCast(AutoCastType.RepairEnd);
            }

            public override double ProgressRatio
            {
                get
                {
                    if (mMachine == null)
                        return 0;
                    return mMachine.RepairRatio;
                }
            }

            public override bool CanMove
            {
                get { return true; }
            }

            private FireworksMachine mMachine;
        }

        /// <summary>
        /// Vault over a dropped board: the survivor moves from its side's area toward the opposite
        /// one in equal per-frame steps, then snaps to the exact target.
        /// </summary>
        protected class ActionAcrossWood : ActionBase
        {
            public ActionAcrossWood(Survivor owner, ConfigSkillCastLine cfg, Wood wood, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                Wood crossWood = wood;
                if (crossWood == null || (crossWood.Status != BoardStatus.GroundDown) || (crossWood.Locked == true))
                {
                    return;
                }

                LogicUtil.Assert(crossWood.SurvivorAreas.Length == 2, crossWood.SurvivorAreas.Length.ToString());
                // A board has exactly two survivor areas, and the one not used is the destination.
                OperatingArea opposite = crossWood.SurvivorAreas[0] == oa ? crossWood.SurvivorAreas[1] : crossWood.SurvivorAreas[0];
                string distanceStr = "CrossWoodDistanceSlow";
                if (owner.Survivor.MoveState == SurvivorMoveState.Run)
                {
                    distanceStr = "CrossWoodDistanceFast";
                }
                var s = ConfigMgr.FightMisc[distanceStr];

                double crossWoodDistance = s.ValueDouble;
                // Running uses CrossWoodDistanceFast and AcrossWoodTimeMin; otherwise the slow
                // distance and AcrossWoodTime are used.
                V3 moveDirection = (opposite.operatingPoint.pos - oa.operatingPoint.pos).Normalized * crossWoodDistance;

                OwnerAttachToOa(oa, true);

                double moveTime = owner.Survivor.MoveState == SurvivorMoveState.Run ? owner.Prop.AcrossWoodTimeMin : owner.Prop.AcrossWoodTime;
                // View position sync stays stopped until the vault ends.
                mEndFrame = this.mStartFrame + (int)(moveTime * LogicConst.FPS);
                mOwner.mStopViewPosSyncEndFrame = this.mEndFrame;

                // For example, 0.5 seconds at 30 frames per second gives a step of one fifteenth
                // of the distance.
                mMoveStep = moveDirection / (moveTime * LogicConst.FPS);
                mMoveTarget = this.mOwner.Pos + moveDirection;

                mOwner.CastEvent(LogicGame.EventType.ActorCrossWood, UnionParam.Ctor(oa.oaCfg.areaAnim));

                mWood = crossWood;
                // Locking the board keeps a second survivor from vaulting it at the same time.
                mWood.Locked = true;

                owner.TriggerAutoCast(AutoCastType.CrossWoodBegin);

                // Only a running vault with a killer within RunAcrossWoodNotifyRadius alerts the
                // killer.
                if (owner.Survivor.MoveState == SurvivorMoveState.Run)
                {
                    double distance = 0.0;
                    Killer killer = mOwner.Game.Physics.GetActorAround<Killer>(mOwner.Pos, mOwner.Prop.RunAcrossWoodNotifyRadius, true, out distance);//查找屠夫
                    if (killer != null)
                    {
                        wood.CastEventToNotifyToKiller(9);//9 快速跨木板，引起屠夫注意
                    }
                }
            }

            /// <summary>
            /// Moves one step before checking the base, and on the last frame snaps to mMoveTarget
            /// so truncation of the frame count cannot leave the survivor short.
            /// </summary>
            public override bool Update()
            {
                if(null == mWood)
                    return false;
                mOwner.SetPos(mOwner.Pos + mMoveStep);

                if (base.Update())
                    return true;

                mOwner.SetPos(mMoveTarget);
                mWood.Locked = false;
                return false;
            }

            /// <summary>
            /// Unlocks the board even when the vault is interrupted.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                if (null != mWood)
                    mWood.Locked = false;

                mOwner.TriggerAutoCast(AutoCastType.CrossWoodEnd);
                mOwner.TriggerAutoCast(AutoCastType.CrossWindowOrCrossWoodEnd);
            }

            private V3 mMoveStep;
            private V3 mMoveTarget;
            private Wood mWood;
        }

        /// <summary>
        /// Launcher sabotage sub-action; progress comes only from QTE successes, each adding
        /// BreakLauncherQTEAddProgress in tenfold units.
        /// </summary>
        protected class ActionBreakLauncher : ActionBase
        {
            public ActionBreakLauncher(Actor owner, ConfigSkillCastLine cfg, Launcher launcher, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                var survivor = owner.Survivor as Survivor;
                if (survivor.Removed)
                    return;
                // The launcher must still be Normal, and it must accept the breaker.
                if (launcher.Status != LauncherStatus.Normal)
                    return;
                if (!launcher.AddBreaker(owner as Survivor, oa))
                    return;

                mLauncher = launcher;

                OwnerAttachToOa(oa, true);

                new QuickTimeEvent(owner, "BreakLauncher", mLauncher, delegate(Actor actor, QTEResult result, ConfigQuickTimeEventLine cfgQTE)
                {
                    if (mLauncher != null && result != QTEResult.Failed)
                    {
                        double progress = ConfigMgr.FightMisc["BreakLauncherQTEAddProgress"].ValueDouble;
                        mLauncher.AddBreakProgress(progress * 10);
                        BehaviourScore score = result == QTEResult.Success ? BehaviourScore.BreakSuccess : BehaviourScore.BreakPerfect;
                        owner.OnBehaviorDone(score);
                    }
                    else
                    {
                        actor.DestroyQTE();
                        if (actor.CurAction as ActionBreakLauncher != null)
                        {
                            actor.CheckBreakCurAction(ActionBreakEvent.QTEFailed);
                            if (actor.Game.Probability0_100(actor.Prop.BreakFailNotifyProbability))
                                actor.CastEventToNotifyToKiller(13);
                            int breakStiffBuff = ConfigMgr.FightMisc["BreakStiffBuffID"].ValueInt;
                            actor.AddBuff(actor, breakStiffBuff, (int)(actor.Prop.BreakStiffTime * LogicConst.FPS));
                        }
                    }
                });
            }

            /// <summary>
            /// Ends when the base ends, the launcher is removed or this survivor is no longer a
            /// breaker.
            /// </summary>
            public override bool Update()
            {
                if (!base.Update())
                    return false;
                if (null == mLauncher || mLauncher.Removed)
                    return false;
                return mLauncher.HasBreaker(mOwner as Survivor);
            }

            /// <summary>
            /// Removes the QTE first, then unregisters the breaker.
            /// </summary>
            public override void Stop()
            {
                mOwner.DestroyQTE();

                base.Stop();

                if (null == mLauncher || mLauncher.Removed)
                    return;
                mLauncher.DelBreaker(mOwner as Survivor);
            }

            public override bool CanMove
            {
                get { return true; }
            }

            public override double ProgressRatio
            {
                get
                {
                    if (mLauncher == null)
                        return 0;
                    return mLauncher.BreakRatio;
                }
            }

            private Launcher mLauncher;
        }

        /// <summary>
        /// Drops the board at once, then checks for a stunned killer, pushes survivors standing in
        /// the board into its areas and may alert the killer.
        /// </summary>
        protected class ActionPutDownWood : ActionBase
        {
            public ActionPutDownWood(Actor owner, ConfigSkillCastLine cfg, Wood wood, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                if (null == wood || wood.Removed || wood.Status != BoardStatus.Normal)
                    return;

                mWood = wood;

                OwnerAttachToOa(oa, true);

                mWood.PutDown();

                mOwner.CastEvent(LogicGame.EventType.ActorPutDownWood, UnionParam.Ctor(oa.oaCfg.areaAnim));

                double distance = 0.0;
                Killer killer = mOwner.Game.Physics.GetActorAround<Killer>(mOwner.Pos, mOwner.SightRange, true, out distance);
                // Only the killer returned by the search within SightRange is tested, with 0.1
                // added to its collider radius.
                if (null != killer && Physics.TestCollider(killer.Pos, killer.Prop.ColliderRadius + 0.1, killer.GetHeight(), wood.Collider))
                {
                    if (null != killer.CurAction)
                        killer.CurAction.Stop();
                    mOwner.OnBehaviorDone(BehaviourScore.WoodHit);
                    mOwner.TriggerAutoCast(AutoCastType.WoodHit, killer);
                    killer.TriggerAutoCast(AutoCastType.BeWoodHit, mOwner);
                    killer.TriggerBattleTip("StunByWood");
                    OperatingArea oaTo = GetActorNearestOA(killer, wood.Areas, "killer");
                    ActorAttachToOa(killer, oaTo, false);
                    int stunBuff = ConfigMgr.FightMisc["PutDownWoodBuffID"].ValueInt;
                    // The stun lasts PutDownWoodStunTime × PutDownWoodStunTimeFactor / 100
                    // seconds, converted to frames. For example, 3 seconds at factor 150 gives 4.5
                    // seconds.
                    killer.AddBuff(owner, stunBuff, (int)(killer.Prop.PutDownWoodStunTime * owner.Prop.PutDownWoodStunTimeFactor / 100 * LogicConst.FPS));
                    killer.CastEvent(LogicGame.EventType.WoodStun);

                    //统计击中屠夫
                    mSurvivor.woodHitKillerNum++;

                    if(killer.Stealthing)
                        killer.BreakStealth();
                }
                // Survivors overlapping the board's collider are moved to their nearest board
                // area.
                var victims = owner.Game.Physics.GetSectorSurvivors(wood.Pos, wood.CurDir, -1, wood.Collider.maxRadius);
                for (int i = 0; i < victims.Count; i++)
                {
                    var victim = victims[i];
                    if (victim.Removed)
                        continue;
                    if (!Physics.TestCollider(victim.Pos, victim.Prop.ColliderRadius, victim.GetHeight(), wood.Collider))
                        continue;
                    var victimOa = GetActorNearestOA(victim, wood.Areas, "");
                    ActorAttachToOa(victim, victimOa, false);
                }

                double distance2 = 0.0;
                Killer killer2 = mOwner.Game.Physics.GetActorAround<Killer>(mOwner.Pos, mOwner.Prop.PutDownWoodNotifyRadius, true, out distance2);//查找屠夫
                if (killer2 != null)
                {
                    wood.CastEventToNotifyToKiller(14);
                }
            }

            private Wood mWood;
        }

        /// <summary>
        /// Gate unlock sub-action. Progress and limit come from the gate; the action lasts while
        /// the gate's UpdateRatio reports work left.
        /// </summary>
        protected class ActionUnlockExitGate : ActionBase
        {
            public override bool CanMove
            {
                get { return true; }
            }

            public override double ProgressRatio
            {
                get { return mGate.Progress; }
            }

            public override double ProgressRatioLimit
            {
                get
                {
                    // A limit of -1 means the gate has none, and the base limit is used.
                    if (mGate.ProgressLimit != -1)
                    {
                        return mGate.ProgressLimit;
                    }

                    return base.ProgressRatioLimit;
                }
            }

            /// <summary>
            /// Claims the gate: stores it as the survivor's open gate, records the starting
            /// progress for scoring and sets the gate's owner, which CastUnlockExitGate checks.
            /// </summary>
            public ActionUnlockExitGate(Survivor owner, ConfigSkillCastLine cfg, ExitGate gate, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                OwnerAttachToOa(oa, true);

                mGate = gate;

                var survivor = owner as Survivor;
                survivor.SetOpenGate(gate);
                survivor.BehavourScoreOpenGate(gate);

                gate.SetOwner(survivor);
                owner.CastEvent(LogicGame.EventType.ExitGateOpen);
                mGate.CastEvent(LogicGame.EventType.ExitGateInUnlock);
            }

            /// <summary>
            /// The base result is ignored; the gate decides when unlocking is over. When it is open
            /// at that point, the finish event fires and OpenGate is scored.
            /// </summary>
            public override bool Update()
            {
                base.Update();
                if (mGate == null)
                    return false;
                if (mGate.UpdateRatio(mOwner))
                    return true;
                if (mGate.IsOpen)
                {
                    mOwner.CastEvent(LogicGame.EventType.ExitGateOpenFinish);
                    mOwner.OnBehaviorDone(BehaviourScore.OpenGate);
                }
                return false;
            }

            /// <summary>
            /// Scoring must run before SetOpenGate(null), because BehavourScoreOpenGate reads
            /// mOpenGate.
            /// </summary>
            public override void Stop()
            {
                base.Stop();

                mSurvivor.OpenGate.SetOwner(null);
                mSurvivor.BehavourScoreOpenGate(null);
                mSurvivor.SetOpenGate(null);
                mGate.CastEvent(LogicGame.EventType.ExitGateOutUnlock);
            }

            private ExitGate mGate;
        }

        /// <summary>
        /// Escape through an exit hole, done entirely in the constructor; it sets escapedType 2.
        /// </summary>
        protected class ActionEnterExitHole : ActionBase
        {
            public ActionEnterExitHole(Survivor owner, ConfigSkillCastLine cfg, ExitHole exitHole, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);

                owner.Escape();
                owner.OnBehaviorDone(BehaviourScore.AcrossExitHole);
                owner.escapedFromExitHoleNum++;
                owner.escapedType = 2;
            }
        }

        /// <summary>
        /// Rocket ride: for cfg.Frame frames the survivor cannot move, then it rides for RocketTime
        /// seconds.
        /// </summary>
        protected class ActionUseRocket : ActionBase
        {
            private int mCanMoveFrame;
            private Rocket mRocket;

            public ActionUseRocket(Survivor owner, ConfigSkillCastLine cfg, Rocket rocket, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner.IsSurvivor);
                mRocket = rocket;
                owner.UseRocket(rocket);
                // For example, cfg.Frame 10 at frame 100 and RocketTime 2 at 30 frames per second
                // give movement from frame 111 and an end at frame 170.
                mCanMoveFrame = mOwner.Game.FrameCount + cfg.Frame;
                mEndFrame = mOwner.Game.FrameCount + cfg.Frame + (int)(owner.mProp.RocketTime*LogicConst.FPS);
                owner.CastEvent(LogicGame.EventType.UseRocket);
            }

            /// <summary>
            /// Falling ends the ride. On the exact can-move frame the OnRocket conditions are
            /// enabled and InRocket is raised.
            /// </summary>
            public override bool Update()
            {
                if (base.Update() && mSurvivor.Status != SurvivorStatus.Fall)
                {
                    if (mOwner.Game.FrameCount == mCanMoveFrame)
                    {
                        mOwner.CheckAutoEnabled(AutoEnabledType.OnRocket, true);
                        mRocket.CastEvent(LogicGame.EventType.InRocket);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Stopping always dismounts through GetOffRocket.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                mSurvivor.GetOffRocket();
            }

            public override bool CanMove
            {
                get { return mOwner.Game.FrameCount > mCanMoveFrame; }
            }
            
        }

        /// <summary>
        /// Entering a closet walks the survivor through it between its two areas. When the closet
        /// refuses the survivor while not enterable, the action only plays an occupied reaction for
        /// OpenClosetTime3 seconds.
        /// </summary>
        protected class ActionEnterCloset : ActionBase
        {
            public ActionEnterCloset(Survivor owner, ConfigSkillCastLine cfg, Closet closet, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner != null);
                if (closet == null)
                    return;

                OwnerAttachToOa(oa, true);

                // When EnterCloset fails but CanEnter is true, the action returns without changing
                // its end frame.
                if (!owner.EnterCloset(closet))
                {
                    if (closet.CanEnter)
                    {
                        return;
                    }

                    mEndFrame = this.mStartFrame + (int)(owner.Prop.OpenClosetTime3 * LogicConst.FPS);
                    owner.CastEvent(LogicGame.EventType.ClosetOccupied);
                    closet.CastEvent(LogicGame.EventType.ClosetOccupied);
                    return;
                }
                
                LogicUtil.Assert(closet.Areas.Length == 2, closet.Areas.Length.ToString());
                OperatingArea opposite = closet.Areas[0] == oa ? closet.Areas[1] : closet.Areas[0];
                V3 direction = opposite.operatingPoint.pos - oa.operatingPoint.pos;
                // The walk lasts OpenClosetTime × OpenClosetTimeFactor seconds, split into equal
                // per-frame steps.
                double time = owner.Prop.OpenClosetTime * owner.Prop.OpenClosetTimeFactor;
                this.mEndFrame = this.mStartFrame + (int)(time * LogicConst.FPS);
                mMoveStep = direction / (time*LogicConst.FPS);

                mOwner.mStopViewPosSyncEndFrame = mEndFrame;

                mOwner.CastEvent(LogicGame.EventType.OpenCloset);
                closet.CastEvent(LogicGame.EventType.OpenCloset, UnionParam.Ctor(mOwner));
            }

            /// <summary>
            /// Steps only while actually hidden. Reaching the end while hidden marks the entry
            /// finished.
            /// </summary>
            public override bool Update()
            {

                if(mSurvivor.HideCloset != null)
                    mOwner.SetPos(mOwner.Pos + mMoveStep);
                if (base.Update())
                    return true;
                if(mSurvivor.HideCloset != null)
                    mFinished = true;
            
                return false;
            }

            /// <summary>
            /// An interrupted entry leaves the closet again, so occupancy does not remain after a
            /// cancelled walk.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                if(!mFinished)
                    mSurvivor.ExitCloset();
            }

            private V3 mMoveStep = V3.Zero;
            private bool mFinished = false;
        }

        /// <summary>
        /// Leaving a closet mirrors the entry over LeaveClosetTime seconds. A survivor who is not
        /// inside is stopped immediately.
        /// </summary>
        protected class ActionExitCloset : ActionBase
        {
            public ActionExitCloset(Survivor owner, ConfigSkillCastLine cfg, Closet closet, OperatingArea oa)
                : base(owner, cfg, -1)
            {
                LogicUtil.Assert(owner != null);
                if (!owner.InCloset(closet))
                {
                    Stop();
                    return;
                }

                OwnerAttachToOa(oa, true);

                LogicUtil.Assert(closet.Areas.Length == 2, closet.Areas.Length.ToString());
                OperatingArea opposite = closet.Areas[0] == oa ? closet.Areas[1] : closet.Areas[0];
                V3 direction = opposite.operatingPoint.pos - oa.operatingPoint.pos;
                double time = owner.Prop.LeaveClosetTime;
                this.mEndFrame = this.mStartFrame + (int)(time * LogicConst.FPS);
                mMoveStep = direction / (time * LogicConst.FPS);

                mOwner.mStopViewPosSyncEndFrame = mEndFrame;

                mOwner.CastEvent(LogicGame.EventType.LeaveCloset);
                closet.CastEvent(LogicGame.EventType.LeaveCloset);
            }

            public override bool Update()
            {
                // ExitCloset runs only on the last frame, so the survivor counts as hidden during
                // the walk out.
                mOwner.SetPos(mOwner.Pos + mMoveStep);

                if (base.Update())
                    return true;
                mSurvivor.ExitCloset();
                return false;
            }

            private V3 mMoveStep = V3.Zero;
        }

        /// <summary>
        /// Shape-shift: adds the skill's buff and picks a random name from the map's
        /// ShapeShiftList. With an empty list nothing happens.
        /// </summary>
        protected class ActionWand : ActionBase
        {
            public ActionWand(Survivor owner, ConfigSkillCastLine cfg)
                : base(owner, cfg, -1)
            {
                var shapeConfig = owner.Game.CurMapList.ShapeShiftList;
                if (null == shapeConfig || shapeConfig.Length == 0)
                    return;
                owner.AddParamBuff(owner, cfg.BuffAdd);

                owner.mShapeShiftingName = shapeConfig[owner.Game.Rand(0, shapeConfig.Length)];
                owner.CastEvent(LogicGame.EventType.PlayEffectOnce, UnionParam.Ctor("effect_boom"));
            }

            public override void Stop()
            {
                base.Stop();
                mSurvivor.DelParamBuff(CfgSkill.BuffAdd);
                mSurvivor.mShapeShiftingName = null;
                mSurvivor.CastEvent(LogicGame.EventType.PlayEffectOnce, UnionParam.Ctor("effect_boom"));
            }

            /// <summary>
            /// Same cleanup as Stop but without the effect, used when a new wand replaces the old
            /// one.
            /// </summary>
            public void StopWithOutEffect()
            {
                base.Stop();
                mSurvivor.DelParamBuff(CfgSkill.BuffAdd);
                mSurvivor.mShapeShiftingName = null;
            }

            /// <summary>
            /// Reports castable only while the current action is a wand.
            /// </summary>
            public override bool CanCast
            {
                get { return mOwner.CurAction as ActionWand != null; }
            }

            public override bool CanMove
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Survivor stealth: sets mStealthing, which CastCureOther checks, and adds the skill's
        /// buff until stopped.
        /// </summary>
        protected class ActionSurvivorStealth : ActionBase
        {
            public ActionSurvivorStealth(Survivor owner, ConfigSkillCastLine cfg)
                : base(owner, cfg, -1)
            {
                owner.mStealthing = true;
                owner.AddParamBuff(owner, cfg.BuffAdd);
            }

            public override void Stop()
            {
                base.Stop();
                mOwner.DelParamBuff(CfgSkill.BuffAdd);
                mSurvivor.mStealthing = false;
                mSurvivor.TriggerAutoCast(AutoCastType.StealthEnd);
            }

            public override bool CanMove
            {
                get { return true; }
            }
        }
        #endregion


        /// <summary>
        /// Machines kept by CastRecallFireworksMachine, exposed as RecallFireworksMachines.
        /// </summary>
        private List<IFireworksMachine> mRecallFireworksMachineses = new List<IFireworksMachine>();
        private SurvivorStatus mStatus = SurvivorStatus.Normal;
        private SurvivorStatus mBeforeEscapeStatus = SurvivorStatus.Normal;
        private SurvivorMoveState mMoveState;
        /// <summary>
        /// Killer carrying this survivor; set by OnCatched and cleared on drop or escape.
        /// </summary>
        private Killer mCatcher;
        /// <summary>
        /// Launcher this survivor hangs on; OnDie uses it to tell a hooked death from a fallen one.
        /// </summary>
        private Launcher mLockedLauncher;
        /// <summary>
        /// Closet the survivor is hidden in; it disables movement and collision and changes the
        /// castable list.
        /// </summary>
        private Closet mHideCloset;
        private int mFearLvl;
        private bool mShakeOffSwitch;   // 逃离屠夫开关
        private double mShakeOffProgress;  // 逃离屠夫进度
        private Killer mMurderer;       // 猎杀自己的屠夫
        private Rocket mUsingRocket;
        /// <summary>
        /// Set while this survivor is rescuing; ActionSave clears it in Stop.
        /// </summary>
        internal bool mSaving;
        /// <summary>
        /// Set while this survivor is being rescued; it pauses the hanged bleed.
        /// </summary>
        internal bool mBeSaving;

        private ExitGate mOpenGate;

        private bool isVote = false;
        /// <summary>
        /// Survivors currently curing this one, possibly including itself; UpdateCure sizes the
        /// speed ratio by its count.
        /// </summary>
        private HashSet<Survivor> mCurers = new HashSet<Survivor>();
        private double mCureProgressMax = 1; // 等于InjuredCureProgressMax 或FallCureProgressMax
        // 濒死监听
        private List<KeyValuePair<IActor, double>> mDeadEyeProgressList = new List<KeyValuePair<IActor, double>>();

        private bool mStealthing = false;
        /// <summary>
        /// Fireworks machines already scored as found, so each counts once.
        /// </summary>
        private List<MapObj> mAlreadyFoundMapObjs = new List<MapObj>(10);

        private DamageType mLastDamageType;

        //是否猥琐状态
        private bool mIsAfk;
        /// <summary>
        /// Idle score, kept between 0 and AfkMaxProgress.
        /// </summary>
        private double mAfkProgress;
        private V3 mLastAfkCheckPos;
        /// <summary>
        /// Game time of the last idle check, in the same units as AfkCheckTime.
        /// </summary>
        private double mLastCheckAfkTime;
        private double mLastAfkNotifyTime;
        
        //战局desc
        private double mBattleTipCureInjuredRange;
        private double mBattleTipCureFallRange;
        private double mBattleTipSaveTeamMateRange;
        
        private const int SKILL_LOCK_SURVIVOR = 6;//6 锁定求生者

    #region logic score
        private double mCureProgress;//治疗进度
        private double[] mCureSpeedRatios;
        /// <summary>
        /// Fall life, stored at ten times FallMaxHP.
        /// </summary>
        private double mFallLife;//持续流血
        /// <summary>
        /// First hanged stage, ten times HangedMaxHP1; a rescue zeroes it first.
        /// </summary>
        private double mHangedLife1;//救援
        /// <summary>
        /// Second hanged stage, ten times HangedMaxHP2; when it empties the survivor dies.
        /// </summary>
        private double mHangedLife2;//救援
        /// <summary>
        /// Frame at which the hang began, the start of the grace period.
        /// </summary>
        private int mHangedFrame;//被吊挂时间
        private int mCfgSkillLockSurvivorTimeframe;// 对求生者的特殊处理时长

        private double mPursuitProgress;
        /// <summary>
        /// Frame pursuit was confirmed; 0 means not pursued.
        /// </summary>
        private int mPursuitFrame;//标记
        private int mLastKillerFoundFrame;
        private int mPursuitLostDelay;

        private ConfigBehaviorScoreLine mCfgGateOpenProgress;

        private ConfigBehaviorScoreLine mCfgBehaviorRepairProgress;
        private ConfigBehaviorScoreLine mCfgBehaviorBreakLauncher;
        private double mTogetherRepairRatioSum;
        private ConfigBehaviorScoreLine mCfgTogetherRepairProgress;
        private ConfigBehaviorScoreLine mCfgCureFallProgress;
        private ConfigBehaviorScoreLine mCfgCureInjuredProgress;
        private int mPursuitFrameScoreTrigger;
        private int mFollowKillerSuccessFrameCnt;

        private int mFollowKillerFrame;
        private double mRepairRatioSum;
        private double mCureRatioSum;
        private double mBreakLauncherRatioSum;
        
        private double mRepairRatioAll;

        private double mCureOtherSum;
        
        /// <summary>
        /// Gate progress when the current unlock began.
        /// </summary>
        private double mInitOpenGateRatio = 0;
    #endregion

		#region analytics
        public int escapedFromExitHoleNum = 0;  //通过出口小门逃跑的人数
        public int eacapedOnFloorNum = 0;       //活着从地板上逃跑
        public int beSaveFromChairNum = 0;      //总共被救过几次
        public int escapedAfterTwoHangUpNum = 0;//两次切椅子逃脱
        public int curingFallNum = 0;//治疗倒地成功次数
        public int saveHangUpSurvivorAfterGateOpen = 0;
        public int qteSuccessNum = 0;   //QTE成功次数
        public int qtePerfectSuccessNum = 0;    //QTE完美次数
        public int qteNum = 0;//QTE总次数
        public int beHurtNum = 0;     //受击次数
        public int beFallOnGroudNum = 0;    //倒地次数
        public int noHurtEscapedNum = 0;    //无伤完美逃跑
        public int crossWindowNum = 0;  //翻窗
        public int otherAllDieEscapedNum = 0;  //其他人全死
        public int repairBrokenFireworksMachineNum = 0;     //损坏状态修复
        public int saveHangUpSurvivorNum = 0;       //救倒挂求生者
        public int openGateNum = 0;     //开门次数
        public int escapedAfterFallDownOnGrounNum = 0;      //倒地逃生
        /// <summary>
        /// Set to 1 by EscapeIfPossible and to 2 by ActionEnterExitHole.
        /// </summary>
        public int escapedType = 0; // 非0：逃跑
        /// <summary>
        /// Set by OnDie: 1 for a death while hooked, 2 otherwise.
        /// </summary>
        public int deadType = 0;

        private double breakLauncherRatioSum = 0;
        public int woodHitKillerNum = 0;
        public int protectTeammatesNum = 0;
        public int hurtFrameCount = 0;
        public int beHugedNum = 0;
        public int escapedFromHugedNum = 0;

        #endregion

    }
}
