/*
 * Chases the locked-on survivor like TraceLockOnSurvivor, but limits the chase by time and
 * distance. Initialize records the lock-on target and the start frame, optionally registers auto
 * actions and paths to the target. Update checks, in order, the attack break, arrival within
 * Radius, the path result, the maximum time and, after the minimum time, whether the target has
 * moved beyond TraceDis. Seconds become frames through LogicConst.FPS, measured from the per-owner
 * start frame.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫基于时间和距离判断追逐目标
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "根据时间和距离追逐锁定的逃生者目标", "根据时间和距离追逐锁定的逃生者目标")]
    class TraceLockOnSurvivor2 : Action
    {
        //追逐时间
        [DoubleFieldAttr("追逐最小时间", "秒", 0f, 1000f, 0.01f, 1, "s")]
        private double TraceMinTime;
        /// <summary>
        /// Hard limit in seconds after which the chase fails; the default 0 fails on the first
        /// Update that gets past the arrival and path checks.
        /// </summary>
        [DoubleFieldAttr("追逐最大时间", "秒", 0f, 1000f, 0.01f, 1, "s")]
        private double TraceMaxTime;

        /// <summary>
        /// Give-up distance, tested only once TraceMinTime has passed.
        /// </summary>
        [DoubleFieldAttr("追逐距离", "进入目标点指定半径范围内时则认为到达", 0f, 100f, 0.01f, 2, "m")]
        private double TraceDis;

        //目标点到达半径
        [DoubleFieldAttr("到达半径", "进入目标点指定半径范围内时则认为到达", 0f, 100f, 0.01f, 2, "m")]
        private double Radius;

        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        private bool NeedAutoAction;

        private class TraceLockOnSurvivor2Context : BehaviorContext
        {
            public Survivor TargetObj;
            public int StartFrameCount;
        }

        public override void InitByCDict(CDict dict)
        {
            this.TraceMinTime = dict.Double("TraceMinTime", 0);
            this.TraceMaxTime = dict.Double("TraceMaxTime", 0);
            this.TraceDis = dict.Double("TraceDis", 0f);
            
            this.Radius = dict.Double("Radius", 0f);
            this.NeedAutoAction = dict.Bool("NeedAutoAction", false);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            TraceLockOnSurvivor2Context context = this.GetContext<TraceLockOnSurvivor2Context>(data);

            context.TargetObj = null;
            context.StartFrameCount = 0;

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

            // The start frame is set only when a target exists; with a null target Update fails
            // before any timing test.
            context.StartFrameCount = killer.Game.FrameCount;

            if (NeedAutoAction)
            {
                data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
            }

            // 追逐锁定的人
            data.Owner.AutoPath(killer.AILockOnSurvivor.Pos, this.Radius);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            TraceLockOnSurvivor2Context context = this.GetContext<TraceLockOnSurvivor2Context>(data);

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

            V3 targetPos = context.TargetObj.Pos;

            // 追到
            if (targetPos.DistanceSquare(data.Owner.Pos) <= this.Radius * this.Radius)
            {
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

            // 总帧数>最大时间             
            if (data.Owner.Game.FrameCount >= context.StartFrameCount + TraceMaxTime * LogicConst.FPS)
            {
                // Example: TraceMaxTime 8, FPS 20 and start frame 100 fail from frame 260 on.
                // Because this test comes first, a TraceMinTime at or above TraceMaxTime means the
                // distance test never decides.
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // 总帧数>=最小时间 
            if (data.Owner.Game.FrameCount >= context.StartFrameCount + TraceMinTime * LogicConst.FPS)
            {
                // 足够时间了 检查是否需要继续追逐
                if (data.Owner.Pos.DistanceSquare(context.TargetObj.Pos) > TraceDis * TraceDis)
                {
                    // Example: TraceMinTime 3, TraceDis 10, FPS 20 and start frame 100 fail from
                    // frame 160 on while the target is more than 10 units away (squared distance
                    // over 100).
                    data.Owner.StopAutoPath();
                    return BehaviorStatus.Failure;
                }
            }

            // 自动处理翻窗等动作
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            TraceLockOnSurvivor2Context context = this.GetContext<TraceLockOnSurvivor2Context>(data);

            context.TargetObj = null;
            context.StartFrameCount = 0;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<TraceLockOnSurvivor2Context>(this.mUniqueKey);
        }

        /// <summary>
        /// The same 6-unit attack test as in TraceLockOnSurvivor; owners that aren't killers never
        /// break.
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
