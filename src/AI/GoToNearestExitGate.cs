/*
 * Behavior-tree action that paths the owner to the closest gate in Game.ExitGates. Initialize may
 * set up auto actions, picks the gate with the smallest squared distance and starts AutoPath with
 * the arrival radius. Update fails when there is no target or when a survivor must break off. It
 * succeeds inside the radius, or when pathing ends with a success result, and triggers the auto
 * action while running. Terminate clears the target.
 */
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去距离最近的逃生门", "去距离最近的逃生门")]
    class GoToNearestExitGate : Action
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

            var ctx = GetContext<GoToNearestExitGateContent>(data);
            ctx.TargetObj = null;
            // Because the test is <=, a tie keeps the later gate. An empty ExitGates list leaves
            // TargetObj null.
            double mindis = double.MaxValue;
            List<ExitGate> exitGates = data.Owner.Game.ExitGates;
            for(int i = 0; i < exitGates.Count; i ++)
            {
                ExitGate exitGate = exitGates[i];
                double distance = data.Owner.Pos.DistanceSquare(exitGate.Pos);
                if (distance <= mindis)
                {
                    mindis = distance;
                    ctx.TargetObj = exitGate;
                }
            }
            // Without a gate no path starts, and Update fails on its first tick.
            if (ctx.TargetObj == null) return;
            data.Owner.AutoPath(ctx.TargetObj.Pos, AutoMoveCheckRadius);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<GoToNearestExitGateContent>(data);
            if(ctx.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }
            // Checked before arrival, so a survivor who stops or is found fails even while
            // standing at the gate.
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // Example: a radius of 1.5 gives 2.25, so a squared distance of 2 counts as arrived
            // and pathing is stopped.
            if (data.Owner.Pos.DistanceSquare(ctx.TargetObj.Pos) <= AutoMoveCheckRadius * AutoMoveCheckRadius)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }
            else if (!data.Owner.IsAutoPathing)
            {
                // Pathing ended outside the radius, so success comes from the pathing result
                // rather than from the distance.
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
            return workingData.GetContext<GoToNearestExitGateContent>(mUniqueKey);
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);
            var ctx = GetContext<GoToNearestExitGateContent>(data);
            ctx.TargetObj = null;
        }

        /// <summary>
        /// Only survivors can break, on AI stop status or on being found; killers and other actors
        /// always get false.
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
                if (data.Owner.Game.IsSurvivorBeFound(survivor))
                {
                    return true;
                }
            }

            return false;
        }

        class GoToNearestExitGateContent : BehaviorContext
        {
            public MapObj TargetObj = null;
        }
    }
}
