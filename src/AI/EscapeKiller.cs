/*
 * Moves a survivor in a straight line toward a random point near its current position. Initialize
 * takes random X and Z offsets from Rand(-10, 10) and splits the offset into equal per-update
 * steps. Update shifts the position by one step until it is within 1 unit of the target. Terminate
 * logs the outcome and zeroes the target.
 */
using UnityEngine;
using System;
using Logic;

namespace AI
{
    /// <summary>
    /// Per-owner state stored in WorkingData under the node's unique key.
    /// </summary>
    internal class EscapeKillerContext : BehaviorContext
    {
        public V3 Target;    // 目标点
        public V3 Step;      // 每次的目标点
    }

    /// <summary>
    /// 逃生者逃离屠夫
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃离屠夫", "逃离屠夫")]
    class EscapeKiller : Action
    {
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<EscapeKillerContext>(this.mUniqueKey);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            EscapeKillerContext context = this.GetContext<EscapeKillerContext>(data);

            // 选择一个位置然后移动离开
            double tmpX = data.Owner.Game.Rand(-10, 10);
            double tmpZ = data.Owner.Game.Rand(-10, 10);
            context.Target = data.Owner.Pos + new V3(tmpX, 0, tmpZ);
            // Example: an offset of (6, 0, -8) with FPS 20 gives a step of (0.03, 0, -0.04), so
            // the target is reached after 200 updates, which is 10 seconds' worth of frames.
            context.Step = (context.Target - data.Owner.Pos) / LogicConst.FPS / 10;

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("{0} 选择目标点 {1}", data.Owner.Game.FrameCount, context.Target);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            EscapeKillerContext context = this.GetContext<EscapeKillerContext>(data);

            // 这里只是在执行动作，条件判断都为在之前进行的。脱离屠夫范围后应该退出执行
            if (Logic.Physics.GetDistanceSquare(data.Owner.Pos, context.Target) <= 1.0)
            {
                // Arrival means a squared distance of at most 1, i.e. within 1 unit; a zero random
                // offset succeeds on the first Update.
                return BehaviorStatus.Success;
            }

            // 1s 10帧
            data.Owner.SetPos(data.Owner.Pos + context.Step);

            // Position logging is limited to frames divisible by 5.
            if (LogicUtil.IsShowLog && data.Owner.Game.FrameCount % 5 == 0)
            {
                LogicUtil.LogDebug("{0} 当前位置:  {1}", data.Owner.Game.FrameCount, data.Owner.Pos);
            }

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            EscapeKillerContext context = this.GetContext<EscapeKillerContext>(data);

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("{0} 逃离结束 {1} {2} - {3} : {4}", data.Owner.Game.FrameCount,status,context.Target,data.Owner.Pos, context.Target - data.Owner.Pos);

            // Only Target is reset here; Step is recomputed by the next Initialize.
            context.Target = V3.Zero;
        }
    }
}
