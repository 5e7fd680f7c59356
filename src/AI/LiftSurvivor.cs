/*
 * Makes a killer pick up a fallen survivor. Initialize searches a sector in front of the killer,
 * out to Radius, for survivors in Fall status, takes the first one returned and paths toward it.
 * Update fails if the target leaves Fall and succeeds as soon as the lift skill fires. Otherwise,
 * once within 5 units, it re-aims the path at the survivor's first operating area. The survivor is
 * kept per owner and cleared on Terminate.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫抱起逃生者
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫抱起逃生者", "屠夫抱起逃生者")]
    class LiftSurvivor : Action
    {
        /// <summary>
        /// Reach of the sector search, read from the "Radius" key; it is 0 when the key is absent.
        /// </summary>
        [DoubleFieldAttr("搜索距离", "搜索距离", 0f, 1000f, 0.01f, 2, "m")]
        private double Radius;

        class LiftSurvivorContext : BehaviorContext
        {
            public Survivor TargetObj;
        }

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius", 0f);
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            LiftSurvivorContext context = this.GetContext<LiftSurvivorContext>(data);
            context.TargetObj = null;

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }

            // 在扇形范围内是否有濒死的人
            List<Survivor> fallSurvivorList = killer.Game.Physics.GetSectorSurvivors(killer.Pos, killer.CurDir, -1, this.Radius, SurvivorStatus.Fall);
            if (fallSurvivorList.Count > 0)
            {
                // Takes the first entry of the returned list, in whatever order GetSectorSurvivors
                // produced.
                context.TargetObj = fallSurvivorList[0];
                data.Owner.AutoPath(context.TargetObj.Pos, 1.2); //使抱上的时候有正确朝向
            }
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            LiftSurvivorContext context = this.GetContext<LiftSurvivorContext>(data);

            if (context.TargetObj == null)
            {
                // 没有目标
                return BehaviorStatus.Failure;
            }

            Actor owner = data.Owner;

            // 目标不在倒地状态了
            if (!context.TargetObj.InStatus(SurvivorStatus.Fall))
            {
                // The target is no longer down, so movement stops and there is nothing left to
                // lift.
                owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // 能抱起则直接抱起（距离要在控制范围内）
            if (owner.SkillClick(5, 1, true, false))
            {
                // The call with true tries the lift; the follow-up with false releases it, the
                // same press-and-reset pair used for breaking fireworks machines.
                owner.StopAutoPath();

                // 需要重置
                owner.SkillClick(5, 1, false, false);
                return BehaviorStatus.Success;
            }

            // 锁定一个倒地状态下的使用频次比较高的操作区
            if (owner.Pos.DistanceSquare(context.TargetObj.Pos) < 5 * 5)
            {
                // Inside 5 units (squared distance under 25) the path is restarted on every Update
                // toward the survivor's first operating area, so the approach ends at that point.
                OperatingArea[] areas = context.TargetObj.Areas;
                if (areas.Length > 0)
                {
                    owner.StopAutoPath();
                    owner.AutoPath(areas[0].operatingPoint.pos, 0f);
                }
            }

            // Once pathing stops, the path result decides the outcome.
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

            LiftSurvivorContext context = this.GetContext<LiftSurvivorContext>(data);

            context.TargetObj = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<LiftSurvivorContext>(this.mUniqueKey);
        }

    }

}
