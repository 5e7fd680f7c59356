/*
 * Behavior-tree action that picks one exit gate at random and auto-paths the owning actor to it.
 * Initialize may set up auto actions, stores the chosen gate in the per-owner context and starts
 * pathing. Update then checks the owner on each tick. It fails when there is no target or a break
 * condition holds. It succeeds once the owner is inside the arrival radius, or when pathing ends
 * with a success result. Otherwise it keeps triggering the auto action. Initialize must fill the
 * context before Update reads it.
 */
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "随机去一个逃生门", "随机去一个逃生门")]
    class GoToExitGate : Action
    {
        /// <summary>
        /// Used as AutoPath's stop radius. Update also compares squared distance against its
        /// square, so a radius of 2 counts as arrived at a squared distance of 4 or less.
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
            // Survivors and killers get different ID sets; an owner that is neither gets no
            // InitAutoAction call.
            if (this.NeedAutoAction)
            {
                if (data.Owner.IsSurvivor)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 17});
                }
                else if (data.Owner.IsKiller)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
                }
            }

            var ctx = GetContext<GoToExitGateContext>(data);
            ctx.TargetObj = null;

            // Searches around V3.Zero with radius 9999999. Shuffling the result makes the first
            // entry that passes the ExitGate cast a random pick.
            var findsceneitems = data.Owner.Game.Physics.GetSceneItemsAround<ExitGate>(V3.Zero, 9999999);
            data.Owner.Game.RandomSort<MapObj>(findsceneitems);
            for (int i = 0; i < findsceneitems.Count; i++)
            {
                ExitGate gate = findsceneitems[i] as ExitGate;
                if (gate != null)
				{
                    ctx.TargetObj = gate;
                    break;
				}
            }
            // With no gate found, TargetObj stays null, no path starts, and Update reports Failure
            // on its first tick.
            if (ctx.TargetObj == null) return;
            data.Owner.AutoPath(ctx.TargetObj.Pos, AutoMoveCheckRadius);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<GoToExitGateContext>(data);
            if(ctx.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }
            // The break check runs before the arrival test, so an interruption wins even when the
            // owner is already in range.
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // With a radius of 0 only an exact position match passes here, which leaves completion
            // to the end of pathing.
            if (data.Owner.Pos.DistanceSquare(ctx.TargetObj.Pos) <= AutoMoveCheckRadius * AutoMoveCheckRadius)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }
            else if (!data.Owner.IsAutoPathing)
            {
                // Pathing has stopped outside the radius, so the result comes from
                // IsAutoPathSuccess.
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            // Still walking, so the auto action is triggered on every Running tick.
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToExitGateContext>(mUniqueKey);
        }

        /// <summary>
        /// Survivors break when in an AI stop status or found by the game. Killers break when they
        /// see a survivor they can attack. Any other actor never breaks.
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
            else if (actor.IsKiller)
            {
                Killer killer = (Killer)actor;
                if (killer.FindInSightCanAttackSurvivors())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Held in WorkingData under this node's mUniqueKey, so each WorkingData keeps its own
        /// target.
        /// </summary>
        class GoToExitGateContext : BehaviorContext
        {
            public MapObj TargetObj;
        }
    }
}
