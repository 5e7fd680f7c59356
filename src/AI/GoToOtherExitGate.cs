/*
 * Behavior-tree action that paths the owner to the gate in Game.ExitGates that is farthest from
 * it. Initialize may set up auto actions, keeps the gate with the largest squared distance in the
 * per-owner context and starts AutoPath with the arrival radius. Update fails without a target or
 * when a survivor enters an AI stop status. It succeeds within the radius, or when pathing ends
 * with a success result, and triggers the auto action while running.
 */
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去另一边逃生门", "去另一边逃生门")]
    class GoToOtherExitGate : Action
    {
        /// <summary>
        /// Used both as AutoPath's stop radius and, squared, as the arrival test in Update.
        /// </summary>
        [DoubleFieldAttr("到达半径", "进入目标点指定半径范围内时则认为到达停下", 0, 100, 0.01f, 2, "m")]
        double AutoMoveCheckRadius = 0;
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        bool NeedAutoAction = false;

        public override void InitByCDict(CDict dict)
        {
            this.AutoMoveCheckRadius = dict.Double("AutoMoveCheckRadius");
            this.NeedAutoAction = dict.Bool("NeedAutoAction");
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            // Survivors and killers get different ID sets; any other actor gets none.
            if (this.NeedAutoAction)
            {
                if (data.Owner.IsSurvivor)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 17 });
                }
                else if (data.Owner.IsKiller)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
                }
            }

            var ctx = GetContext<GoToOtherExitGateContent>(data);
            ctx.TargetObj = null;
            // Starting at -1 lets even a gate at distance 0 win, and because the test is >=, a tie
            // picks the later gate. With a single gate, that gate is chosen even if the owner
            // stands next to it.
            double maxdistance = -1;
            List<ExitGate> exitGates = data.Owner.Game.ExitGates;
            for(int i = 0; i < exitGates.Count; i ++)
            {
                ExitGate exitGate = exitGates[i];
                double distance = data.Owner.Pos.DistanceSquare(exitGate.Pos);
                if (distance >= maxdistance)
                {
                    maxdistance = distance;
                    ctx.TargetObj = exitGate;
                }
            }
            // An empty ExitGates list leaves no target, so Update fails.
            if (ctx.TargetObj == null) return;
            data.Owner.AutoPath(ctx.TargetObj.Pos, AutoMoveCheckRadius);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<GoToOtherExitGateContent>(data);
            if(ctx.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // With a radius of 0 only an exact position counts; otherwise the end of pathing
            // decides.
            if (data.Owner.Pos.DistanceSquare(ctx.TargetObj.Pos) <= AutoMoveCheckRadius * AutoMoveCheckRadius)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }
            else if (!data.Owner.IsAutoPathing)
            {
                // Pathing ended outside the radius, so the result comes from IsAutoPathSuccess.
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            // Triggered on each tick while the owner is still walking.
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToOtherExitGateContent>(mUniqueKey);
        }

        /// <summary>
        /// Only survivors can break, and only on AI stop status; killers never break here.
        /// </summary>
        private bool IsBreakCondition(WorkingData data)
        {
            Actor actor = data.Owner;
            if (actor.IsSurvivor)
            {
                Survivor survivor = (Survivor)actor;
                if (survivor.IsAIStopStatus())
                {
                    return true;
                }
            }

            return false;
        }

        class GoToOtherExitGateContent : BehaviorContext
        {
            public MapObj TargetObj = null;
        }
    }
}
