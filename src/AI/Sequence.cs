/*
 * Sequence that evaluates children in order, stopping with false at the first failure and with
 * true once a child sets data.Current.
 */
using Logic;

namespace AI
{
	/// <summary>
	/// 顺序节点
	/// </summary>
	class Sequence : Parent
	{
		bool Evalute(WorkingData data, int start){
			LogicUtil.Assert (start >= 0);
			for (int i = start; i < mChildren.Count; i++) {
				if (mChildren [i].Evalute (data) == false) {
					return false;
				}
				// Condition children pass without setting data.Current, so evaluation moves on to
				// the next child; the first child that takes control ends the pass.
				if (data.Current != null) {
					return true;
				}
			}
			return true;
		}

		public override bool Evalute(WorkingData data){
			return Evalute (data, 0);
		}

		public override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status){
			if (status == BehaviorStatus.Failure) {
				return;
			}
			int index = GetChildIndex (child);
			if (IsIndexValid (index) && index+1 < mChildren.Count) {
				Evalute (data, index+1);
			}
		}
	}
}
