/*
 * Behavior-tree action that paths the owner toward a survivor in HangUp status inside a sector in
 * front of it. Initialize takes the first match from the sector query and starts AutoPath with a
 * 0.5 stop radius. Update fails if no survivor was picked. Otherwise it reports Running until
 * pathing ends, then returns Success or Failure from IsAutoPathSuccess.
 */
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去附近上钩的逃生者位置", "去附近上钩的逃生者位置")]
    class GoToHuangUpSurvivor : Action
    {
        [DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
        double Radius = 0;

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius");
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            var ctx = GetContext<GoToHuangUpSurvivorContext>(data);
            ctx.Survivor = null;
            // The sector starts at the owner's position and facing, with Radius as its range. Only
            // the first survivor returned is used.
            var ss = data.Owner.Game.Physics.GetSectorSurvivors(data.Owner.Pos, data.Owner.CurDir, -1, Radius, SurvivorStatus.HangUp);
            if (ss.Count == 0)
            {
                // With nobody in HangUp status inside the sector, the context stays null and
                // Update fails at once.
                return;
            }
            ctx.Survivor = ss[0];
            data.Owner.AutoPath(ctx.Survivor.Pos, 0.5);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            if (GetContext<GoToHuangUpSurvivorContext>(data).Survivor == null)
            {
                return BehaviorStatus.Failure;
            }
            // The survivor's status is not rechecked here; only the pathing result decides the
            // outcome.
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

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToHuangUpSurvivorContext>(mUniqueKey);
        }

        class GoToHuangUpSurvivorContext : BehaviorContext
        {
            public Survivor Survivor;
        }
    }
}
