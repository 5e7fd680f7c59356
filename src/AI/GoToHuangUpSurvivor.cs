using Logic;

namespace AI
{
    /// <summary>
    /// Goes to the first hooked survivor from the sector query within Radius; fails when none is
    /// found.
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去附近上钩的逃生者位置", "去附近上钩的逃生者位置")]
    class GoToHuangUpSurvivor : Action
    {
        Survivor mSurvivor;
        [DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
        double Radius = 0;

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius");
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            this.mSurvivor = null;
            // -1 is passed where the sector angle sits, with the bot's facing; the first result is
            // used as is.
            var ss = data.Owner.Game.Physics.GetSectorSurvivors(data.Owner.Pos, data.Owner.CurDir, -1, Radius, SurvivorStatus.HangUp);
            if (ss.Count == 0)
            {
                return;
            }
            mSurvivor = ss[0];
            data.Owner.AutoPath(mSurvivor.Pos, 0.5);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            if (mSurvivor == null)
            {
                return BehaviorStatus.Failure;
            }
            if (!data.Owner.IsAutoPathing)
            {
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            return BehaviorStatus.Running;
        }
    }
}
