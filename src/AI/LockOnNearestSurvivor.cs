/*
 * Locks a killer onto the closest survivor in sight whose status is Normal or Injured. It stores
 * the survivor and the current frame on the killer, where the trace nodes read them. With no
 * survivor in sight, any existing lock is left as it is.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫锁定视野内距离最近的逃生者
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫锁定逃生者目标", "屠夫锁定距离最近的逃生者目标")]
    class LockOnNearestSurvivor : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }

            List<Survivor> list = killer.GetInSightSurvivors(SurvivorStatus.Normal | SurvivorStatus.Injured);
            if (list.Count <= 0)
            {
                return;
            }

            double distance = double.MaxValue;
            Survivor candidate = null;
            for (int i = 0; i < list.Count; ++i)
            {
                double dis = killer.Pos.Distance(list[i].Pos);
                // Strict < keeps the first of several equally close survivors.
                if (dis < distance)
                {
                    distance = dis;
                    candidate = list[i];
                }
            }

            killer.AILockOnSurvivor = candidate;
            killer.AILockOnSurvivorStartFrame = data.Owner.Game.FrameCount;
        }
    }
}
