/*
 * Behavior-tree action that paths the owner to the nearest Launcher in Normal status. Initialize
 * scans the launchers from a physics query, keeps the closest one by squared distance in the
 * per-owner context and starts AutoPath. Update fails without a target. In NeedOperate mode a
 * killer can finish early. Otherwise Update follows the pathing result. Terminate clears the
 * target, so each run picks again.
 */
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去距离最近的闲置状态喷射机位置", "去距离最近的闲置状态喷射机位置")]
    class GoToNearbyLauncher : Action
    {
        [BoolFieldAttr("需要交互", "一定会停在物品的交互区内，便于后续的交互操作")]
        bool NeedOperate = false;

        public override void InitByCDict(CDict dict)
        {
            this.NeedOperate = dict.Bool("NeedOperate");
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            var ctx = GetContext<GoToNearbyLauncherContext>(data);
            ctx.TargetObj = null;
            // Starting at MaxValue lets the first Normal launcher become the candidate. Because
            // the test is >=, a tie goes to the later launcher in the list.
            double mindistance = double.MaxValue;
            List<MapObj> findsceneitems = data.Owner.Game.Physics.GetSceneItemsAround<Launcher>(V3.Zero, 9999999);
            for (int i = 0; i < findsceneitems.Count; i++)
            {
                Launcher fm = findsceneitems[i] as Launcher;
                if (fm.Status == LauncherStatus.Normal)
                {
                    var distance = data.Owner.Pos.DistanceSquare(fm.Pos);
                    if (mindistance >= distance)
                    {
                        mindistance = distance;
                        ctx.TargetObj = fm;
                    }
                }
            }
            if (ctx.TargetObj == null) return;
            // With NeedOperate the stop radius is 0 and the owner walks to the exact point;
            // otherwise it halts within 0.5.
            data.Owner.AutoPath(ctx.TargetObj.Pos, NeedOperate? 0 : 0.5f);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            if(GetContext<GoToNearbyLauncherContext>(data).TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }

            Actor owner = data.Owner;

            if (this.NeedOperate)
			{
                // Only killers enter here. When SkillClick(6, 1) returns true, pathing stops and
                // the skill is clicked again with false as the third argument before Success is
                // returned.
                if (owner.IsKiller && owner.SkillClick(6, 1))
                {
                    owner.StopAutoPath();
                    owner.SkillClick(6, 1, false);
                    return BehaviorStatus.Success;
                }
			}
            // Survivors, and killers whose click returned false, fall through to the plain pathing
            // result.
            if (!owner.IsAutoPathing)
            {
                if (!owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);
            // Cleared on every termination, whatever the status.
            GetContext<GoToNearbyLauncherContext>(data).TargetObj = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToNearbyLauncherContext>(mUniqueKey);
        }

        /// <summary>
        /// Kept per owner, so each owner sharing this node keeps its own target.
        /// </summary>
        class GoToNearbyLauncherContext : BehaviorContext
        {
            public MapObj TargetObj = null;
        }
    }
}
