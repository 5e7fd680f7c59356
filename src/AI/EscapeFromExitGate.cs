/*
 * Sends a survivor to the escape area of the nearest open exit gate. Initialize scans all gates
 * for the closest open one by squared distance, picks that gate's first area whose config type is
 * "ExitArea", and starts pathing there. Update then reports the path result. The chosen area is
 * stored per owner and stays null when no open gate or matching area exists, which fails the node
 * on its first Update.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 逃生者从逃生门逃脱
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "从逃生门逃脱", "从附近的逃生门逃脱")]
    class EscapeFromExitGate : Action
    {
        class EscapeFromExitGateContext : BehaviorContext
        {
            public OperatingArea oa;
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            EscapeFromExitGateContext context = this.GetContext<EscapeFromExitGateContext>(data);
            context.oa = null;
            ExitGate gate = null;
            // Squared distances pick the same gate as real distances without a square root;
            // because of <=, a later gate at an equal distance replaces an earlier one.
            double distance = double.MaxValue;
            var exitGates = data.Owner.Game.ExitGates;
            for (var i = 0; i < exitGates.Count; ++i)
            {
                var t = exitGates[i];
                var di = data.Owner.Pos.DistanceSquare(t.Pos);
                if (t.IsOpen && di <= distance)
                {
                    distance = di;
                    gate = t;
                }
            }

            // No gate is open, so oa stays null.
            if (gate == null)
            {
                return;
            }
            foreach (var area in gate.Areas)
            {
                if (area.oaCfg.areaType == "ExitArea")
                {
                    context.oa = area;
                    break;
                }
            }

            if (context.oa != null)
            {
                data.Owner.AutoPath(context.oa.operatingPoint.pos, 0f);
            }
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            EscapeFromExitGateContext context = this.GetContext<EscapeFromExitGateContext>(data);

            if (context.oa == null)
            {
                return BehaviorStatus.Failure;
            }

            // The node ends with the path: arriving is Success, and a failed path is Failure.
            if (data.Owner.IsAutoPathing == false)
            {
                if (data.Owner.IsAutoPathSuccess == false)
                {
                    return BehaviorStatus.Failure;
                }
                else
                {
                    return BehaviorStatus.Success;
                }
            }

            return BehaviorStatus.Running;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<EscapeFromExitGateContext>(this.mUniqueKey);
        }
    }
}
