/*
 * Exit gates opened by accumulating progress. Each UpdateRatio call from an opening actor adds a
 * speed derived from that actor's gate speed properties, clamped by config and divided by ten.
 * Reaching the maximum calls Open, which disables the collider, raises the open event, triggers
 * gate-open buffs and sets the game's exit flag. ExitGate stops gaining speed at an unlock-stage
 * fraction of the maximum, while ExitGate2 has no such stop and leaves unlocking to a game flag.
 */
namespace Logic
{
    class ExitGate : SceneItem, IExitGate
    {
        public bool IsOpen;

        protected double mRatio;
        protected double mRatioMax;

        protected Actor mOwner;    // 开门者

        public Actor Owner { get { return mOwner; } }
        public double Progress { get { return mRatio / mRatioMax; } }
        public virtual double ProgressLimit { get { return mGame.ExitGateLimitRatio; } }
        public ExitGate(LogicGame game)
            : base(game)
        {
            //初始化传送门中的OperatingArea
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.ExitGate, this);

            mRatioMax = ConfigMgr.FightMisc["OpenGateProgressMax"].ValueDouble;
        }
        /// <summary>
        /// An existing owner is never replaced by another actor, but passing null clears it.
        /// </summary>
        public void SetOwner(Actor owner)
        {
            if (owner != null && mOwner != null)
                return;
            mOwner = owner;
        }
        public override void Born(PosAndRot bornPoint, string group = "0")
        {
            base.Born(bornPoint);
            mCollider.Enable = true;
            // 门尚未打开
            IsOpen = false;
        }

        public void Open()
        {
            mCollider.Enable = false;
            IsOpen = true;
            CastEvent(LogicGame.EventType.ExitGateOpen);
            mGame.BuffTriggerAllActors(Logic.Actor.AutoCastType.GateOpen);
            Game.ExitGateOpen = true;

            if (Owner != null && Owner.IsSurvivor)
            {
                (Owner as Survivor).openGateNum += 1;
            }
        }

        public virtual bool UpdateRatio(Actor owner)
        {
            // With a maximum of 100 and a stage fraction of 0.5 the stage is 50; below it, a speed
            // of 20 with factor 100 gives 20, then 2 per call after the division.
            double lockStageRatio = mRatioMax * mGame.ExitGateUnLockStageRatio;
            double speed = mRatio < lockStageRatio ? owner.Prop.OpenGateSpeed * owner.Prop.OpenGateSpeedFactor / 100 : 0;
            speed = LogicUtil.Clamp(speed, ConfigMgr.FightMisc["ClampSurvivorOpenGateSpeed"].ValueArray);
            speed /= 10;
            // Caps the increment so mRatio never passes mRatioMax.
            mRatio += ((mRatio + speed) > mRatioMax ? (mRatioMax - mRatio) : speed);
            if (mRatio >= mRatioMax)
            {
                Open();
            }
            // True only while progress was gained and still sits below the unlock stage.
            return speed > 0 && mRatio < lockStageRatio;
        }

        public void GM_SetProgress(double progress)
        {
            mRatio = mRatioMax * progress;
            if (mRatio >= mRatioMax)
            {
                Open();
            }
        }

        public OperatingArea GetEscapeOa()
        {
            return GetOAByType("ExitArea");
        }

        public bool IsOpened { get { return IsOpen; } }

        public virtual bool CanUnlock()
        {
            return (mRatio < mRatioMax * mGame.ExitGateUnLockStageRatio) && !IsOpen;
        }
    }

    class ExitGate2 : ExitGate
    {
        public ExitGate2(LogicGame game)
            : base(game)
        {
        }

        public override double ProgressLimit
        {
            get
            {
                return -1;
            }
        }
        public override bool UpdateRatio(Actor owner)
        {
            double speed = mRatio < mRatioMax ? owner.Prop.OpenGateSpeed * owner.Prop.OpenGateSpeedFactor / 100 : 0;
            speed = LogicUtil.Clamp(speed, ConfigMgr.FightMisc["ClampSurvivorOpenGateSpeed"].ValueArray);
            speed /= 10;
            mRatio += ((mRatio + speed) > mRatioMax ? (mRatioMax - mRatio) : speed);
            if (mRatio >= mRatioMax)
            {
                Open();
            }
            // Unlike the base, reports true whenever progress was gained.
            return speed > 0;
        }

        public override bool CanUnlock()
        {
            // Unlocking depends on a game-wide flag rather than on this gate's progress.
            return Game.UnlockGateAvailable && !IsOpen;
        }
    }
}
