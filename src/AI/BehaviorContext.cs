/*
 * Per-node run state, looked up in WorkingData by node key.
 */
using Logic;

namespace AI
{
    //行为树上下文基类
    class BehaviorContext
    {
        public BehaviorStatus Status;
    }
}
