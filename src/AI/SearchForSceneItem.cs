/*
 * Behavior-tree action that picks a random fireworks machine not in Repaired status and paths the
 * owner to it. Initialize shuffles the scene items from a physics query, takes the first such
 * machine and records the start frame. Update fails when there is no target or a break condition
 * holds. With NeedOperate it succeeds once the role's skill is clickable; otherwise, every 20
 * frames while within 5 of the target, it re-paths to a random operating point. It then triggers
 * the auto action and follows the pathing result.
 */
using Logic;

namespace AI
{
    /// <summary>
    /// 随机搜索场景物品
    /// </summary>
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "随机去往一个未完成的场景物品位置", "随机去往一个未完成的场景物品位置")]
    class SearchForSceneItem : Action
    {
        /// <summary>
        /// Only FireworksMachine is acted on in Initialize and Update; any other value finds no
        /// target, so the node fails.
        /// </summary>
        [EnumFieldAttr("搜寻目标","要搜寻的场景物品类型", "FireworksMachine", new string[]{"None", "Count"})]
        SceneItemType TargetType;
        [DoubleFieldAttr("到达半径", "进入目标点指定半径范围内时则认为到达停下", 0, 100, 0.01f, 2, "m")]
        double AutoMoveCheckRadius = 0;
        [BoolFieldAttr("需要交互", "一定会停在物品的交互区内，便于后续的交互操作")]
        bool NeedOperate = false;
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        bool NeedAutoAction = false;

        public override void InitByCDict(CDict dict)
        {
            // Enum.Parse throws if the stored string is not a SceneItemType name.
            this.TargetType = (SceneItemType)System.Enum.Parse(typeof(SceneItemType), dict.Str("TargetType"));
            this.AutoMoveCheckRadius = dict.Double("AutoMoveCheckRadius");
            this.NeedOperate = dict.Bool("NeedOperate");
            this.NeedAutoAction = dict.Bool("NeedAutoAction");
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<SearchForSceneItemContext>(mUniqueKey);
        }
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            // Survivors and killers get different ID sets; any other actor gets none.
            if (this.NeedAutoAction)
            {
                if (data.Owner.IsSurvivor)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 17,110 });
                }
                else if (data.Owner.IsKiller)
                {
                    data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
                }
            }

            var ctx = GetContext<SearchForSceneItemContext>(data);
            ctx.TargetObj = null;

            // Shuffled before the scan, so the first machine met that is not Repaired is a random
            // pick among them.
            var findsceneitems = data.Owner.Game.Physics.GetSceneItemsAround<SceneItem>(V3.Zero, 9999999);
            data.Owner.Game.RandomSort<MapObj>(findsceneitems);
            for (int i = 0; i < findsceneitems.Count; i++)
            {
                if (this.TargetType == SceneItemType.FireworksMachine)
                {
                    FireworksMachine fm = findsceneitems[i] as FireworksMachine;
                    if (fm != null)
                    {
                        if (fm.Status == FireworksMachineStatus.Repaired) continue;
                        ctx.TargetObj = fm;
                        break;
                    }
                }
            }
            if (ctx.TargetObj == null) return;
            // NeedOperate overrides the arrival radius with 0, so the owner walks to the exact
            // point.
            data.Owner.AutoPath(ctx.TargetObj.Pos, NeedOperate? 0 : AutoMoveCheckRadius);

            // Marks the start of the 20-frame window that Update uses to space out re-pathing.
            ctx.StartFrame = data.Owner.Game.FrameCount;
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<SearchForSceneItemContext>(data);
            if(ctx.TargetObj == null)
            {
                return BehaviorStatus.Failure;
            }
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            //需要操作的停留
			if (this.NeedOperate)
			{
                if (this.TargetType == SceneItemType.FireworksMachine)
                {
                    // Survivors test skill 10 and killers skill 16; a true result stops pathing
                    // and ends the node with Success.
                    if ((data.Owner.IsSurvivor && data.Owner.SkillClick(10, 1)) || (data.Owner.IsKiller && data.Owner.SkillClick(16, 1)))
                    {
                        data.Owner.StopAutoPath();
                        return BehaviorStatus.Success;
                    }
                }

				// Example: with StartFrame 100, from frame 121 on, a squared distance under 25
				// (within 5) triggers a re-path and restarts the window at the current frame.
				if (data.Owner.Game.FrameCount > ctx.StartFrame + 20)
				{
                    if (data.Owner.Pos.DistanceSquare(ctx.TargetObj.Pos) < 25)
                    {
                        ctx.StartFrame = data.Owner.Game.FrameCount;
                        // A random operating area of the target is chosen, and the owner paths to
                        // its point with radius 0.
                        OperatingArea operatingArea = data.Owner.Game.Rand<OperatingArea>(ctx.TargetObj.Areas);
                        data.Owner.AutoPath(operatingArea.operatingPoint.pos, 0);
                    }
				}
			}

            // Triggered on every tick before the pathing result is read.
            data.Owner.AutoAction(4);

            // When NeedOperate is off, or no skill click succeeded, the end of pathing decides the
            // result.
            if (!data.Owner.IsAutoPathing)
            {
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }

            return BehaviorStatus.Running;
        }
        /// <summary>
        /// Both roles break once exit gates are active. Killers also break on seeing a survivor
        /// they can attack; survivors break on AI stop status or on being found.
        /// </summary>
        private bool IsBreakCondition(WorkingData data)
        {
            Actor actor = data.Owner;
            if (actor.IsKiller)
            {
                if (data.Owner.Game.IsExitGatesActived)
                {
                    return true;
                }
                Killer killer = (Killer)actor;
                if (killer.FindInSightCanAttackSurvivors())
                {
                    return true;
                }
            }
            else if (actor.IsSurvivor)
            {
                if (data.Owner.Game.IsExitGatesActived)
                {
                    return true;
                }
                Survivor survivor = (Survivor)actor;
                if (survivor.IsAIStopStatus())
                {
                    return true;
                }
                if (data.Owner.Game.IsSurvivorBeFound(survivor))
                {
                    return true;
                }
            }

			// This applies to every role: the run also ends when the target machine is in any
			// status other than Comming or Repairing.
			var ctx = GetContext<SearchForSceneItemContext>(data);
			FireworksMachine fm = ctx.TargetObj as FireworksMachine;
			if (fm != null && fm.Status != FireworksMachineStatus.Comming && fm.Status != FireworksMachineStatus.Repairing)
			{
                return true;
			}

            return false;
        }

        class SearchForSceneItemContext : BehaviorContext
        {
            /// <summary>
            /// Set only by Initialize; null means the node fails on its next Update.
            /// </summary>
            public MapObj TargetObj;
            public int StartFrame;
        }
    }
}
