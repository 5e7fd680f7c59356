/*
 * Clears a killer's AI lock-on target and its start frame when the node starts; non-killer owners
 * are left untouched, and status comes from the base Action.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫取消锁定的逃生者
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫取消锁定逃生者目标", "屠夫取消之前锁定的逃生者目标")]
    class CancelLockOnSurvivor : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }

            killer.AILockOnSurvivor = null;
            killer.AILockOnSurvivorStartFrame = 0;
        }
    }
}
