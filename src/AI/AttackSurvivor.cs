/*
 * Presses skill 4 once when the node starts, but only if the owner is a Killer; it overrides no
 * Update, so its status comes from the base Action.
 */
using UnityEngine;
using System;
using Logic;

namespace AI
{
    /// <summary>
    /// 屠夫发起攻击
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫发起攻击", "屠夫发起攻击")]
    class AttackSurvivor : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            Killer killer = data.Owner as Killer;
            if (killer == null)
            {
                return;
            }

            // 发起攻击
            data.Owner.SkillPress(4, true, false, false);
        }
    }
}
