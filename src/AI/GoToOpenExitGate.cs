/*
 * Behavior-tree action that paths the owner to the nearest exit gate that is already open.
 * Initialize sets up auto actions for survivors only, picks the closest open gate from
 * Game.ExitGates by squared distance and starts AutoPath with a 1.2 stop radius. Update fails
 * without a target or when a survivor enters an AI stop status. It succeeds within distance 2, or
 * when pathing ends with a success result, and otherwise keeps triggering the auto action.
 */
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去已打开的逃生门", "去已打开的最近的逃生门")]
    class GoToOpenExitGate : Action
    {
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        bool NeedAutoAction = false;

        public override void InitByCDict(CDict dict)
        {
            this.NeedAutoAction = dict.Bool("NeedAutoAction");
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            // Killers get no auto actions from this node, even with NeedAutoAction set.
            if (this.NeedAutoAction && data.Owner.IsSurvivor)
            {
                data.Owner.InitAutoAction(new int[] { 14, 17 });
            }

            var ctx = GetContext<GoToOpenExitGateContent>(data);
            ctx.TargetObj = null;
            double mindis = double.MaxValue;
            List<ExitGate> exitGates = data.Owner.Game.ExitGates;
            for(int i = 0; i < exitGates.Count; i ++)
            {
                ExitGate exitGate = exitGates[i];
                // Closed gates are skipped. If none are open, TargetObj stays null and Update
                // fails.
                if (exitGate.IsOpen)
                {
                    double distance = data.Owner.Pos.DistanceSquare(exitGate.Pos);
                    if (distance <= mindis)
                    {
                        mindis = distance;
                        ctx.TargetObj = exitGate;
                    }
                }
            }
            if (ctx.TargetObj == null) return;
            data.Owner.AutoPath(ctx.TargetObj.Pos, 1.2);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<GoToOpenExitGateContent>(data);
            if(ctx.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // The constant 4 is a squared distance, meaning arrival within 2. This is independent
            // of the 1.2 stop radius given to AutoPath.
            if (data.Owner.Pos.DistanceSquare(ctx.TargetObj.Pos) <= 4)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }
            else if (!data.Owner.IsAutoPathing)
            {
                // Pathing ended farther than 2 away, so the result comes from IsAutoPathSuccess.
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToOpenExitGateContent>(mUniqueKey);
        }

        /// <summary>
        /// Only a survivor's AI stop status ends the run. Being found, or the gate's open state
        /// after selection, is not checked.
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

        class GoToOpenExitGateContent : BehaviorContext
        {
            public MapObj TargetObj = null;
        }
    }
}
