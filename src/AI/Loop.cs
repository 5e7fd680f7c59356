using Logic;

namespace AI
{
	class LoopContext : BehaviorContext {
		public int LoopTimes;
	}
	/// <summary>
	/// 循环节点
	/// </summary>
	class Loop : Decorator
	{
		int mTotalTimes;
		public void SetTimes(int times){
			mTotalTimes = times;
		}
		public override BehaviorContext GetContext(WorkingData workingData) {
			return workingData.GetContext<LoopContext>(mUniqueKey);
		}
		public override void InitByCDict(CDict dict)
		{
			mTotalTimes = dict.Int ("TotalTimes");
			// A count of zero or less is refused, so the loop runs at least once.
			LogicUtil.Assert (mTotalTimes > 0);
		}

		public override bool Evalute(WorkingData data)
		{
			// Evaluating the child first lets a child that cannot start stop the loop from being
			// chosen.
			if (mChildren [0].Evalute (data) == false) {
				return false;
			}
			data.Current = this;
			return true;
		}

		public override void Initialize(WorkingData data){
			base.Initialize (data);
			var ctx = GetContext<LoopContext>(data);
			ctx.LoopTimes = 0;
		}

		public override BehaviorStatus Update(WorkingData data) {
			BehaviorStatus status = mChildren[0].Update(data);
			if (status == BehaviorStatus.Failure || status == BehaviorStatus.Running) {
				return status;
			}		

			var ctx = GetContext<LoopContext>(data);
			// The count goes up only for Success results. With TotalTimes 3, the third Success
			// result is returned as is.
			if(++ctx.LoopTimes >= mTotalTimes)
			{
				return status;
			}
			// The child is terminated between passes so the next Update starts it fresh.
			mChildren[0].Terminate(data, status);
			return BehaviorStatus.Running;
		}

		public override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status){
		}
	}
}
