/*
 * Idles the owner for a configured number of seconds, measured in game frames. Initialize records
 * the start frame and stops any auto-pathing. Update stays Running until WaitTime seconds' worth
 * of frames have passed, and Terminate zeroes the stored frame.
 */
using System;
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 什么都不做
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "什么都不做", "什么都不做")]
    class DoNothing : Action
    {
        //等待时间(单位：秒)
        [DoubleFieldAttr("持续时间", "秒", 0f, 1000f, 0.01f, 1, "s")]
        private double WaitTime;

        /// <summary>
        /// Per-owner state, kept in the WorkingData under this node's unique key rather than on the
        /// shared node.
        /// </summary>
        private class DoNothingContext : BehaviorContext
        {
            public int StartFrameCount;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<DoNothingContext>(this.mUniqueKey);
        }

        public override void InitByCDict(CDict dict)
        {
            // A missing WaitTime key gives 0, which makes the first Update succeed.
            this.WaitTime = dict.Double("WaitTime", 0f);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            DoNothingContext context = this.GetContext<DoNothingContext>(data);
            context.StartFrameCount = data.Owner.Game.FrameCount;

            // 清除移动目标
            data.Owner.StopAutoPath();
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            DoNothingContext context = this.GetContext<DoNothingContext>(data);

            //总帧数
            if (data.Owner.Game.FrameCount < context.StartFrameCount + WaitTime * LogicConst.FPS)
            {
                // Example: WaitTime 1.5 with FPS 20 keeps the node Running until 30 frames after
                // StartFrameCount.
                return BehaviorStatus.Running;
            }

            // Restarting the count here means that an Update after Success, without a fresh
            // Initialize, waits another full period.
            context.StartFrameCount = data.Owner.Game.FrameCount;
            return BehaviorStatus.Success;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            DoNothingContext context = this.GetContext<DoNothingContext>(data);
            context.StartFrameCount = 0;
        }
    }
}
