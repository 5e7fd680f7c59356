/*
 * Selector that runs the first child whose Evalute passes and, after a child does not succeed,
 * tries the children that follow it.
 */
using Logic;

namespace AI
{
	/// <summary>
	/// 选择结点
	/// </summary>
	class Selector : Parent
	{
		bool Evalute(WorkingData data, int start){
			LogicUtil.Assert (start >= 0);
			for (int i = start; i < mChildren.Count; i++) {
				// Condition children are asserted out, and a passing child must have set
				// data.Current.
				LogicUtil.Assert(!(mChildren[i] is Condition));
				if (mChildren [i].Evalute (data)) {
					LogicUtil.Assert (data.Current != null);
					return true;
				}
			}
			return false;
		}
			
		public override bool Evalute(WorkingData data){
			return Evalute (data, 0);
		}

		public override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status){
			// Any status other than Success moves on: if B fails among A, B and C, evaluation
			// restarts at C.
			if(status == BehaviorStatus.Success) return;
			int index = GetChildIndex (child);
			if (IsIndexValid (index) && index+1 < mChildren.Count) {
				Evalute (data, index+1);
			}
		}
	}
}
