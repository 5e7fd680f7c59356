/*
 * Chases the closest survivor the killer can see. Initialize scans
 * GetInSightSurvivors(SurvivorStatus.None) for the smallest squared distance, optionally registers
 * auto actions and paths to the winner. Update fails with no target and returns the path result
 * once pathing stops. It succeeds within Radius of the target's current position, and otherwise
 * runs AutoAction. The target lives in a per-owner context cleared on Terminate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫追逐视野内的逃生者", "屠夫追逐视野内的逃生者")]
    class TraceSurvivor : Action
    {
        //目标点到达半径
        [DoubleFieldAttr("到达半径", "进入目标点指定半径范围内时则认为到达", 0f, 100f,0.01f, 2,"m")]
        private double Radius;

        /// <summary>
        /// Enables the InitAutoAction call in Initialize; Update calls AutoAction whatever this
        /// value is.
        /// </summary>
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        private bool NeedAutoAction;

        private class TraceSurvivorContext : BehaviorContext
        {
            public Survivor targetObj;
        }

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius", 0f);
            this.NeedAutoAction = dict.Bool("NeedAutoAction", false);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            TraceSurvivorContext context = this.GetContext<TraceSurvivorContext>(data);

            context.targetObj = null;

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }

            // 找到距离最近的目标
            double distance = double.MaxValue;
            // Which survivors the None filter admits is decided by GetInSightSurvivors.
            List<Survivor> survivorList = killer.GetInSightSurvivors(SurvivorStatus.None);
            for (int i = 0; i < survivorList.Count; i++)
            {
                Survivor s = survivorList[i];
                double dis = data.Owner.Pos.DistanceSquare(s.Pos);
                // Strict > keeps the first of several equally distant survivors; an empty list
                // leaves the target null.
                if (distance > dis)
                {
                    distance = dis;
                    // 追击该目标
                    context.targetObj = survivorList[i];
                }
            }

            // 没有目标不追击
            if (context.targetObj == null)
            {
                return;
            }

            if (NeedAutoAction && data.Owner.IsKiller)
            {
                data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
            }

            // 追逐视野内的人
            data.Owner.AutoPath(context.targetObj.Pos, 0.0);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            TraceSurvivorContext context = this.GetContext<TraceSurvivorContext>(data);

            // 没有标识成功
            if (context.targetObj == null)
            {
                return BehaviorStatus.Failure;
            }

            Actor owner = data.Owner;

            // Unlike the other trace nodes, a stopped path returns here before the Radius test is
            // reached.
            if (!owner.IsAutoPathing)
            {
                if (!owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }

                return BehaviorStatus.Success;
            }

            // Example: Radius 2 succeeds at a squared distance of 4 or less; Radius 0 needs an
            // exact position match.
            if (context.targetObj.Pos.DistanceSquare(owner.Pos) <= this.Radius * this.Radius)
            {
                owner.StopAutoPath();
                return BehaviorStatus.Success;
            }

            // 自动处理翻窗等动作
            owner.AutoAction(4);

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            TraceSurvivorContext context = this.GetContext<TraceSurvivorContext>(data);
            context.targetObj = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<TraceSurvivorContext>(this.mUniqueKey);
        }
    }
}
