/*
 * Survivor action that keeps triggering a shake skill while the survivor is lifted. Initialize
 * records the survivor and the current frame only when the survivor is lifted. Update fails
 * without that record, succeeds once the survivor is no longer lifted, and otherwise stays
 * Running. Terminate resets the context.
 */
using Logic;
using System;

namespace AI {
	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "挣扎", "被屠夫抱起时挣扎")]
	class TryShake : Action {
		class TryShakeContext : BehaviorContext {
			public Survivor Owner;
			public int LastShakeFrame;
		}

		#region Inherit
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="data"></param>
		public override void Initialize(WorkingData data) {
			base.Initialize(data);
			var ctx = GetContext<TryShakeContext>(data);
			// Reset before the checks, so an owner that is not a survivor or is not lifted leaves
			// Owner null and Update fails.
			ctx.Owner = null;
			ctx.LastShakeFrame = 0;
			if (!data.Owner.IsSurvivor) {
				return;
			}
			var survivor = data.Owner as Survivor;
			if (!survivor.InStatus(SurvivorStatus.Lifted)) {
				return;
			}
			ctx.Owner = survivor;
			ctx.LastShakeFrame = survivor.Game.FrameCount;
		}

		/// <summary>
		/// 主逻辑函数
		/// </summary>
		/// <param name="data"></param>
		public override BehaviorStatus Update(WorkingData data) {
			var ctx =GetContext<TryShakeContext>(data);
			if (ctx.Owner == null) {
				return BehaviorStatus.Failure;
			}
			if (!ctx.Owner.InStatus(SurvivorStatus.Lifted)) {
				return BehaviorStatus.Success;
			}
			// More than 10 frames must pass, so with the last shake at frame 200 the next try is
			// at frame 211. The frame test runs first, so SkillClick is not called inside that
			// window. The frame is recorded only when the first call returns true, and the second
			// call follows with false as its third argument.
			if (data.Owner.Game.FrameCount > ctx.LastShakeFrame + 10 && ctx.Owner.SkillClick(107, 1, true, false)) {
				ctx.LastShakeFrame = data.Owner.Game.FrameCount;
				ctx.Owner.SkillClick(107, 1, false, false);
			}

			return BehaviorStatus.Running;
		}

		/// <summary>
		/// 复位
		/// </summary>
		/// <param name="data"></param>
		public override void Terminate(WorkingData data, BehaviorStatus status) {
			base.Terminate(data, status);
			var ctx = GetContext<TryShakeContext>(data);
			ctx.Owner = null;
			ctx.LastShakeFrame = 0;
		}

		/// <summary>
		/// 获取行为节点上下文环境的类型
		/// </summary>
		/// <returns></returns>
		public override BehaviorContext GetContext(WorkingData workingData) {
			return workingData.GetContext<TryShakeContext>(mUniqueKey);
		}
		#endregion
	}
}
