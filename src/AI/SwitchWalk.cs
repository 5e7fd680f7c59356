/*
 * Switches a survivor owner to walking when the node starts; other owners are ignored, and status
 * comes from the base Action.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 切换行走状态
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "行走", "切换成行走状态")]
    class SwitchWalk : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            if (!data.Owner.IsSurvivor)
            {
                return;
            }
            Survivor sur = data.Owner as Survivor;
            sur.SwitchWalk();
        }
    }
}
