/*
 * Behavior-tree action that waits near an exit gate until it opens or a time limit passes, and it
 * never returns Failure. Initialize looks up an exit gate within Radius of the owner and records
 * the start frame. Update succeeds at once when no gate was found, when the gate is open, or after
 * WaitTime seconds converted to frames; otherwise it stays Running. Terminate resets the context.
 */
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "等待逃生门打开", "等待附近范围内的逃生门打开")]
    class WaitForExitGateOpen : Action
    {
        [DoubleFieldAttr("检测半径", "米", 1, 100, 0.01f, 2, "m")]
        double Radius = 0;
        [DoubleFieldAttr("等待时间", "秒", 0, 1000, 0.01f, 1, "s")]
        double WaitTime = 0;

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius");
            this.WaitTime = dict.Double("WaitTime");
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            var ctx = GetContext<IdelContent>(data);
            ctx.NearestGate = null;
            ctx.StartFrameCount = 0;

            double distanceSquare;
            // The out distance is required by the call but is not used afterwards.
            ctx.NearestGate = data.Owner.Game.Physics.GetSceneItemAround<ExitGate>(data.Owner.Pos, Radius, false, out distanceSquare);

            ctx.StartFrameCount = data.Owner.Game.FrameCount;
        }
        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<IdelContent>(data);
            // With no gate in range there is nothing to wait for, so this is a Success rather than
            // a Failure.
            if (ctx.NearestGate == null)
			{
                return BehaviorStatus.Success;
			}
            if (ctx.NearestGate.IsOpen)
            {
                return BehaviorStatus.Success;
			}
            // Example: if LogicConst.FPS were 30, a WaitTime of 2.5 gives 75 frames, so a wait
            // started at frame 100 ends at frame 175. A WaitTime of 0 succeeds on the first
            // Update.
            if (data.Owner.Game.FrameCount >= ctx.StartFrameCount + WaitTime * LogicConst.FPS)
            {
                return BehaviorStatus.Success;
            }
            return BehaviorStatus.Running;
        }
        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);
            var ctx = GetContext<IdelContent>(data);
            // Reset on every termination, so a new run never sees the previous gate or start
            // frame.
            ctx.NearestGate = null;
            ctx.StartFrameCount = 0;
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<IdelContent>(mUniqueKey);
        }
        class IdelContent : BehaviorContext
        {
            public ExitGate NearestGate;
            public int StartFrameCount;
        }
    }
}
