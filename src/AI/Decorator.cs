/*
 * Base for parent nodes that hold a single child: AddChild asserts that no child exists yet, and
 * each subclass handles child completion itself.
 */
using Logic;
namespace AI
{
	/// <summary>
	/// 装饰者结点
	/// </summary>
	abstract class Decorator : Parent
	{
		public override void AddChild(BehaviorNode child){
			LogicUtil.Assert (mChildren.Count == 0);
			base.AddChild (child);
		}
		public abstract override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status);
	}
}
