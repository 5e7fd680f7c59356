/*
 * Chases the survivor a killer has locked onto with LockOnNearestSurvivor. Initialize copies
 * killer.AILockOnSurvivor into the context, optionally registers auto actions, and paths to the
 * target's position at that moment. Update fails when an attackable survivor is within 6 units and
 * succeeds within Radius of the target or when the path ends well; otherwise it runs AutoAction.
 * The lock stays on the killer; only the context copy is cleared.
 */
using UnityEngine;
using System;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫追逐锁定的逃生者目标
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫追逐锁定的逃生者目标", "屠夫追逐锁定的逃生者目标")]
    class TraceLockOnSurvivor : Action
    {
        //目标点到达半径
        [DoubleFieldAttr("到达半径", "进入目标点指定半径范围内时则认为到达", 0f, 100f, 0.01f, 2, "m")]
        private double Radius;

        /// <summary>
        /// Controls only the InitAutoAction call in Initialize; Update calls AutoAction(4) whatever
        /// this value is.
        /// </summary>
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        private bool NeedAutoAction;

        private class TraceLockOnSurvivorContext : BehaviorContext
        {
            public Survivor TargetObj;
        }

        public override void InitByCDict(CDict dict)
        {
            // Missing keys give Radius 0, so arrival needs an exact position match, and auto
            // actions stay off.
            this.Radius = dict.Double("Radius", 0f);
            this.NeedAutoAction = dict.Bool("NeedAutoAction", false);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            TraceLockOnSurvivorContext context = this.GetContext<TraceLockOnSurvivorContext>(data);
            context.TargetObj = null;

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }
            // 没有锁定
            if (killer.AILockOnSurvivor == null)
            {
                return;
            }
            // 设置目标
            context.TargetObj = killer.AILockOnSurvivor;
            if (NeedAutoAction)
            {
                data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
            }

            // 追逐锁定的人
            data.Owner.AutoPath(context.TargetObj.Pos, this.Radius);
        }

        /// <summary>
        /// The path aims where the target stood at Initialize and is not renewed here, but the
        /// arrival test uses the target's live position.
        /// </summary>
        public override BehaviorStatus Update(WorkingData data)
        {
            TraceLockOnSurvivorContext context = this.GetContext<TraceLockOnSurvivorContext>(data);

            // 没有标识成功
            if (context.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }

            // 判断是否满足条件
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // 追到
            if (context.TargetObj.Pos.DistanceSquare(data.Owner.Pos) <= this.Radius * this.Radius)
            {
                // Example: Radius 1.5 succeeds once the squared distance is 2.25 or less.
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }

            if (!data.Owner.IsAutoPathing)
            {
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }

                return BehaviorStatus.Success;
            }

            // 自动处理翻窗等动作
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            TraceLockOnSurvivorContext context = this.GetContext<TraceLockOnSurvivorContext>(data);
            context.TargetObj = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<TraceLockOnSurvivorContext>(this.mUniqueKey);
        }

        /// <summary>
        /// True when the owner is a killer and FindInRangeCanAttackSurvivors(6.0) reports an
        /// attackable survivor; Update checks this before arrival, so it wins even at the target.
        /// </summary>
        public bool IsBreakCondition(WorkingData data)
        {
            // 是否处在留人状态，如果满足条件，则中断追逐
            if (data.Owner.IsKiller)
            {
                Killer killer = data.Owner as Killer;
                if (killer.FindInRangeCanAttackSurvivors(6.0))
                {
                    // 满足条件了中断追击
                    return true;
                }
            }

            return false;
        }
    }
}
