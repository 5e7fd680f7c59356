/*
 * Negating decorator that accepts only a Condition child and returns the opposite of its Evalute
 * result; it neither sets data.Current nor acts on completion.
 */
using Logic;

namespace AI
{
	/// <summary>
	/// 取非节点
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "非", "对条件节点的结果进行取反操作")]
	class Not : Decorator
	{
		public override void AddChild(BehaviorNode child){
			LogicUtil.Assert (child is Condition);
			base.AddChild (child);
		}
		public override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status){
		}

		public override bool Evalute(WorkingData data)
		{
			return !mChildren [0].Evalute (data);
		}
	}
}
