/*
 * Empty node that does nothing on start and returns Success from every Update.
 */
using UnityEngine;

namespace AI
{
    /// <summary>
    /// 空节点
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "空节点", "空节点")]
    class None : Action
    {
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            return BehaviorStatus.Success;
        }
    }
}
