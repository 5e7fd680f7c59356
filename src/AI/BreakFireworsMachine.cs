/*
 * Drives a killer to a fireworks machine and breaks it. Initialize finds the machine through the
 * owner's "Break" operating area and starts pathing to that area's operating point. Each Update
 * tries the break skill first and otherwise waits on the path. Terminate clears the area. That
 * area, kept in a per-owner context, is the node's only state and also serves as its failure flag.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫破坏烟花机
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫破坏烟花机", "屠夫破坏烟花机")]
    class BreakFireworsMachine : Action
    {
        /// <summary>
        /// Skill id passed to SkillClick, both to trigger the break and to release it afterwards.
        /// </summary>
        private const int SKILL_ID_BREAK = 16;

        class BreakFireworsMachineContext : BehaviorContext
        {
            public OperatingArea Oa;
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            BreakFireworsMachineContext context = this.GetContext<BreakFireworsMachineContext>(data);
            context.Oa = null;

            FireworksMachine fireworksMachine = data.Owner.GetOAObject<FireworksMachine>("Break", out context.Oa);
            if (fireworksMachine == null || fireworksMachine.Status != FireworksMachineStatus.Normal)
            {
                // When no machine is found or its status isn't Normal, this clears whatever
                // GetOAObject wrote to Oa, so the next Update fails at once.
                context.Oa = null;
                return;
            }

            data.Owner.AutoPath(context.Oa.oaCfg.operatingPoint.pos, 0f);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            BreakFireworsMachineContext context = this.GetContext<BreakFireworsMachineContext>(data);

            if (context.Oa == null)
            {
                return BehaviorStatus.Failure;
            }

            // 能破坏则直接破坏（距离要在控制范围内）
            if (data.Owner.IsKiller && data.Owner.SkillClick(SKILL_ID_BREAK, 1, true, false))
            {
                // Stops moving first; the second SkillClick with false then releases the press
                // made by the first call.
                data.Owner.StopAutoPath();

                // 需要重置
                data.Owner.SkillClick(SKILL_ID_BREAK, 1, false, false);
                return BehaviorStatus.Success;
            }

            // Once pathing has stopped without the skill firing, the path outcome decides the
            // result: failing to arrive fails the node, and arriving succeeds.
            if (!data.Owner.IsAutoPathing)
            {
                if (!data.Owner.IsAutoPathSuccess)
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

            BreakFireworsMachineContext context = this.GetContext<BreakFireworsMachineContext>(data);

            context.Oa = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<BreakFireworsMachineContext>(this.mUniqueKey);
        }
    }

}
