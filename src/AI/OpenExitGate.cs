/*
 * Sends a survivor to open the nearest exit gate once gates are active. Initialize takes the gate
 * from FindNearbyExitGate, drops it if already open, selects its first operating area of type
 * "Exit" and paths there. Update fails when the survivor is in danger. It succeeds when the gate
 * is open or the open-gate skill fires, and otherwise follows the path result. Gate and area are
 * stored per owner and cleared in both Initialize and Terminate; a null area fails the first
 * Update.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 逃生者开逃生门
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "开逃生门", "去开距离最近的逃生门")]
    class OpenExitGate : Action
    {
        /// <summary>
        /// Skill id used with SkillClick to open the gate.
        /// </summary>
        private const int SKILL_ID_OPEN_EXIT_GATE = 104;

        class OpenExitGateContext : BehaviorContext
        {
            public OperatingArea GateOa;

            public ExitGate Gate;
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            OpenExitGateContext context = this.GetContext<OpenExitGateContext>(data);
            context.GateOa = null;
            context.Gate = null;

            // Before gates are activated nothing is stored, so Update fails.
            if (!data.Owner.Game.IsExitGatesActived)
            {
                return;
            }

            context.Gate = data.Owner.Game.FindNearbyExitGate(data.Owner);
            if (context.Gate == null)
            {
                return;
            }

            // An already open gate is cleared along with the area, so the node fails rather than
            // succeeds.
            if (context.Gate.IsOpen)
            {
                context.Gate = null;
                return;
            }

            foreach (var area in context.Gate.Areas)
            {
                if (area.oaCfg.areaType == "Exit")
                {
                    context.GateOa = area;
                    break;
                }
            }

            if (context.GateOa != null)
            {
                data.Owner.AutoPath(context.GateOa.operatingPoint.pos, 0f);
            }
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            OpenExitGateContext context = this.GetContext<OpenExitGateContext>(data);

            // GateOa is set only when Gate is non-null and closed, so this single check also
            // guards the later uses of Gate.
            if (context.GateOa == null)
            {
                return BehaviorStatus.Failure;
            }

            // Danger is checked before the success tests, so a hurt or found survivor stops even
            // right beside an opened gate.
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            if (context.Gate.IsOpen)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }

            // 能开则直接开
            if (data.Owner.IsSurvivor && data.Owner.SkillClick(SKILL_ID_OPEN_EXIT_GATE, 1, true, false))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }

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

        /// <summary>
        /// Owners that aren't survivors never break.
        /// </summary>
        private bool IsBreakCondition(WorkingData data)
        {
            Actor ownwer = data.Owner;
            if (ownwer.IsSurvivor)
            {
                Survivor sur = ownwer as Survivor;
                // 逃生者如果进入轻伤以下状态，则直接退出开逃生门
                if (sur.IsAIStopStatus())
                {
                    return true;
                }
                // 逃生者是否在屠夫附近
                if (data.Owner.Game.IsSurvivorBeFound(sur))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            OpenExitGateContext context = this.GetContext<OpenExitGateContext>(data);
            context.GateOa = null;
            context.Gate = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<OpenExitGateContext>(this.mUniqueKey);
        }
    }
}
