/*
 * Chases the nearest survivor around the owner for a set time. Initialize asks
 * Physics.GetActorAround for the nearest Survivor within Radius, records the start frame,
 * registers auto actions for killer owners when enabled and paths to the survivor. Update succeeds
 * within 2 units, when the path ends well, or when LastTime seconds have passed. It fails only
 * without a target or on a failed path, and otherwise runs AutoAction.
 */
using UnityEngine;
using System;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫追逐距离最近的逃生者
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫追逐距离最近的逃生者", "屠夫追逐距离最近的逃生者一段时间，忽略阻挡")]
    class TraceNearestSurvivor : Action
    {
        //追逐持续时间(单位：秒)
        [IntFieldAttr("持续时间", "追逐持续时间", 0, 1000, 1, "s")]
        private uint LastTime;

        //搜索半径
        [DoubleFieldAttr("搜索距离", "搜索距离", 0f, 1000f, 0.01f, 2, "m")]
        private double Radius;

        /// <summary>
        /// Takes effect only when the owner is a killer.
        /// </summary>
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        private bool NeedAutoAction;

        private class TraceNearestSurvivorContext : BehaviorContext
        {
            public Survivor TargetObj;
            public int StartFrameCount;
        }

        public override void InitByCDict(CDict dict)
        {
            // LastTime defaults to 0, which ends the chase with Success on the first Update that
            // passes the arrival and path checks.
            this.LastTime = dict.UInt("LastTime", 0);
            this.Radius = dict.Double("Radius", 0f);

            this.NeedAutoAction = dict.Bool("NeedAutoAction", false);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            TraceNearestSurvivorContext context = this.GetContext<TraceNearestSurvivorContext>(data);
            context.TargetObj = null;
            context.StartFrameCount = 0;

            double distance;

            // Radius limits only this search; arrival in Update uses a fixed 2-unit distance.
            context.TargetObj = data.Owner.Game.Physics.GetActorAround<Survivor>(data.Owner.Pos, this.Radius, true, out distance);
            if (context.TargetObj == null)
            {
                return;
            }

            context.StartFrameCount = data.Owner.Game.FrameCount;

            if (NeedAutoAction && data.Owner.IsKiller)
            {
                data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
            }

            // 追逐最近的人
            data.Owner.AutoPath(context.TargetObj.Pos, 0.0);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            TraceNearestSurvivorContext context = this.GetContext<TraceNearestSurvivorContext>(data);

            // 没有标识成功
            if (context.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }

            // 追到
            if (context.TargetObj.Pos.DistanceSquare(data.Owner.Pos) <= 2.0 * 2.0)
            {
                // Fixed arrival test: a squared distance of at most 4, i.e. 2 units, whatever
                // Radius is.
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

            // 总帧数
            if (data.Owner.Game.FrameCount >= context.StartFrameCount + this.LastTime * LogicConst.FPS)
            {
                // Running out of time counts as Success here, unlike the failing time limit in
                // TraceLockOnSurvivor2. Example: LastTime 5, FPS 20 and start frame 40 stop at
                // frame 140.
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }

            // 自动处理翻窗等动作
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);

            TraceNearestSurvivorContext context = this.GetContext<TraceNearestSurvivorContext>(data);

            context.TargetObj = null;
            context.StartFrameCount = 0;
        }


        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<TraceNearestSurvivorContext>(this.mUniqueKey);
        }

        public bool IsBreakCondition(WorkingData data)
        {
            return false;
        }
    }
}
