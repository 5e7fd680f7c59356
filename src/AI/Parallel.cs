/*
 * Provides the shared Parent base, which stores children and links each one back with SetParent,
 * and a Parallel node that runs several children at once. Parallel keeps its per-tree state in a
 * ParallelContext fetched by its unique key. Initialize creates or clears the context's two
 * collections, and Evalute marks every child whose own test passes as runnable. Update ticks the
 * runnable children and merges their results. Terminate clears data.Current so the tree no longer
 * points at this node.
 */
using Logic;
using System.Collections.Generic;
using System.Linq;

namespace AI
{
	class ParallelContext : BehaviorContext
	{
		public HashSet<long> RunableChildren;
		public Dictionary<long, BehaviorStatus> ChildrenStatus;
	}

	/// <summary>
	/// 父节点抽象
	/// </summary>
	abstract class Parent : BehaviorNode
	{
		protected List<BehaviorNode> mChildren;
		public Parent(){
			mChildren = new List<BehaviorNode>();
		}

		/// <summary>
		/// 添加子节点
		/// </summary>
		/// <param name="child"></param>
		public virtual void AddChild(BehaviorNode child){
			mChildren.Add (child);
			child.SetParent (this);
		}

		/// <summary>
		/// 获取子节点数量
		/// </summary>
		/// <returns></returns>
		public int GetChildCount(){
			return mChildren.Count;
		}

		/// <summary>
		/// 获取子节点序号
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public int GetChildIndex(BehaviorNode node){
			// Compares by reference and returns -1 when the node is not a child, which
			// IsIndexValid then rejects.
			for (int i = 0; i < mChildren.Count; ++i ){
				if (node == mChildren [i]) {
					return i;
				}
			}
			return -1;
		}

		public bool IsIndexValid(int index){
			return index >= 0 && index < mChildren.Count;
		}

		/// <summary>
		/// 获取子节点
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="index"></param>
		/// <returns></returns>
		public T GetChild<T>(int index) where T : BehaviorNode{
			// An out-of-range index gives null, and so does a child of another type through the
			// as-cast.
			if (index < 0 || index >= mChildren.Count) {
				return null;
			}

			return mChildren [index] as T;
		}

		/// <summary>
		/// 通知父节点孩子节点状态处理结果
		/// </summary>
		/// <param name="data"></param>
		/// <param name="child"></param>
		/// <param name="status"></param>
		public abstract void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status);
	}

	/// <summary>
	/// 并发节点
	/// </summary>
	class Parallel : Parent
	{
		public override BehaviorContext GetContext(WorkingData workingData) {
			return workingData.GetContext<ParallelContext>(mUniqueKey);
		}
		public override bool Evalute(WorkingData data)
		{
			bool result = false;
			var ctx = GetContext<ParallelContext>(data);
			for (int i = 0; i < mChildren.Count; ++i) {
				if (mChildren [i].Evalute (data)) {
					ctx.RunableChildren.Add (mChildren[i].UniqueKey);
					result = true;
				}
			}

			if (result) {
				data.Current = this;	
			}
			return result;
		}

		public override void Initialize(WorkingData data){
			base.Initialize (data);
			var ctx = GetContext<ParallelContext>(data);
			if (ctx.RunableChildren == null) {
				ctx.RunableChildren = new HashSet<long> ();
			}
			if (ctx.ChildrenStatus == null) {
				ctx.ChildrenStatus = new Dictionary<long, BehaviorStatus> ();
			}
			// Cleared on every Initialize so that runnable keys and results from an earlier run do
			// not carry over.
			ctx.RunableChildren.Clear ();
			ctx.ChildrenStatus.Clear ();
		}

		public override BehaviorStatus Update(WorkingData data) {
			var ctx = GetContext<ParallelContext>(data);
			for (int i = 0; i < mChildren.Count; ++i) {
				var taskKey = mChildren [i].UniqueKey;
				if (ctx.RunableChildren.Contains (taskKey)) {
					// A child is ticked only until it reports something other than Running; its
					// last result then stays in the dictionary and it is not updated again.
					if (!ctx.ChildrenStatus.ContainsKey (taskKey) || ctx.ChildrenStatus [taskKey] == BehaviorStatus.Running) {
						ctx.ChildrenStatus [taskKey] = mChildren[i].Update (data);
					}
				}
			}

			// Merges the results: any Running gives Running, otherwise any Success gives Success,
			// otherwise Failure, which is also the result when there are no entries. For example,
			// {Success, Failure} gives Success and {Failure, Running} gives Running.
			var status = BehaviorStatus.Failure;
			foreach (var kv in ctx.ChildrenStatus) {
				if (status == BehaviorStatus.Failure || kv.Value == BehaviorStatus.Running) {
					status = kv.Value;
				}

				if (status == BehaviorStatus.Running) {
					break;
				}
			}
			return status;
		}

		public override void Terminate(WorkingData data, BehaviorStatus status){
			data.Current = null;
			base.Terminate (data, status);
		}

		public override void OnChildComplete(WorkingData data, BehaviorNode child, BehaviorStatus status){
		}
	}
}
