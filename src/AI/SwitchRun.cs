/*
 * Switches a survivor owner to running when the node starts; other owners are ignored, and status
 * comes from the base Action.
 */
using UnityEngine;
using Logic;

namespace AI
{
    /// <summary>
    /// 切换跑步状态
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "跑步", "切换成跑步状态")]
    class SwitchRun : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            if (!data.Owner.IsSurvivor)
            {
                return;
            }
            Survivor sur = data.Owner as Survivor;
            sur.SwitchRun();
        }
    }
}
