/*
 * Holds the leaf condition nodes of the behavior tree. Subclasses that need settings read them
 * from a CDict in InitByCDict, and each answers Evalute with a yes/no test against the owner's
 * game state, such as distances to exit gates, fireworks machines, killers or survivors, survivor
 * status and killer targeting. None of them sets data.Current, so the parent composite keeps
 * deciding what runs next. The hand-written range tests compare squared distances with Radius *
 * Radius, which avoids a square root. OutKillerSight is the only one that writes state, storing a
 * frame number on the shared blackboard.
 */
using Logic;

namespace AI
{
	/// <summary>
	///	条件节点，叶子节点
	/// </summary>
	abstract class Condition : BehaviorNode
	{
	}

	/// <summary>
	/// Passes when the physics query returns any map object of TargetType within Radius of the
	/// owner's position; the object found is not kept.
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "附近是否有物品", "附近是否有指定类型的场景物品")]
	class AllCheckNearbySceneItem : Condition
	{
		[EnumFieldAttr("检测目标", "要检测的场景物品类型", "FireworksMachine", new string[] { "None", "Count" })]
		SceneItemType TargetType;

		[DoubleFieldAttr("检测半径", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		public override bool Evalute(WorkingData data)
		{
			return data.Owner.Game.Physics.GetMapObjAround(data.Owner.Pos, Radius, TargetType) != null;
		}

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
			// Enum.Parse throws if the stored TargetType string is not a SceneItemType member
			// name, so the config must hold an exact name; Radius is read before it.
			this.TargetType = (SceneItemType)System.Enum.Parse(typeof(SceneItemType), dict.Str("TargetType"));
		}
	}

	/// <summary>
	/// 附近的逃生门完全打开
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "附近的逃生门完全打开", "附近的逃生门完全打开")]
	class ExitGateOpen : Condition
	{
		[DoubleFieldAttr("检测半径", "米", 1, 100, 0.01f, 2, "m")]
		private double Radius;
		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		/// <summary>
		/// Scans every exit gate and returns true at the first that is both within Radius and open;
		/// with Radius 3, a gate at squared distance 9 counts and one at 9.5 does not, and an empty
		/// gate list gives false.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			var gates = data.Owner.Game.ExitGates;
			for (int i = 0; i < gates.Count; ++i)
			{
				//先判断距离再判断开关
				if (data.Owner.Pos.DistanceSquare(gates[i].Pos) <= Radius * Radius && gates[i].IsOpen)
				{
					return true;
				}
			}

			return false;
		}
        
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.All, "附近一定范围内有逃生门", "附近一定范围内有逃生门")]
	class HasExitGate : Condition
	{
		[DoubleFieldAttr("检测半径", "米", 1, 100, 0.01f, 2, "m")]
		private double Radius;
		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		/// <summary>
		/// Same range scan as ExitGateOpen, but it ignores whether the gate is open, so any gate
		/// within Radius passes.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			var gates = data.Owner.Game.ExitGates;
			for (int i = 0; i < gates.Count; ++i)
			{
				if (data.Owner.Pos.DistanceSquare(gates[i].Pos) <= Radius * Radius)
				{
					return true;
				}
			}

			return false;
		}

	}

	/// <summary>
	/// 附近的烟花机处于闲置状态
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "附近的烟花机处于闲置状态", "附近的烟花机处于闲置状态")]
	class FireworksMachineNormal : Condition
	{
		[DoubleFieldAttr("检测半径", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;
		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		/// <summary>
		/// Takes the FireworksMachine the physics query returns within Radius and passes only if
		/// one exists and its status is Normal; with no machine in range the result is false.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			double dis;
			var sceneItem = data.Owner.Game.Physics.GetSceneItemAround<FireworksMachine>(data.Owner.Pos, Radius, false, out dis);
			return sceneItem != null && sceneItem.Status == FireworksMachineStatus.Normal;
		}
	}

	/// <summary>
	/// 附近的烟花机处于破坏状态
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "附近的烟花机处于破坏状态", "附近的烟花机处于破坏状态")]
	class FireworksMachineBroken : Condition
	{
		[DoubleFieldAttr("检测半径", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;
		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		/// <summary>
		/// Same lookup as FireworksMachineNormal; passes only when the returned machine is Broken.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			double dis;
			var sceneItem = data.Owner.Game.Physics.GetSceneItemAround<FireworksMachine>(data.Owner.Pos, Radius, false, out dis);
			return sceneItem != null && sceneItem.Status == FireworksMachineStatus.Broken;
		}
	}

	/// <summary>
	/// 概率
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "随机百分比概率", "随机百分比概率")]
	class Probability : Condition
	{
		[IntFieldAttr("概率", "百分比", 0, 100, 1, "%")]
		private int Percent;
		public override bool Evalute(WorkingData data)
		{
			// Draws from the game's Rand(100) and passes when the draw is no greater than Percent,
			// so a larger Percent passes more often.
			return data.Owner.Game.Rand(100) <= Percent;
		}
	
		public override void InitByCDict(CDict dict)
		{
			Percent = dict.Int("Percent");
		}
	}

	/// <summary>
	/// 逃生大门已激活
	/// </summary>
	[BehaviorNodeAttr(BehaviorNodeOwner.All, "逃生大门已激活", "逃生大门已激活")]
	class ExitGatesActived : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			return data.Owner.Game.IsExitGatesActived;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.All, "逃生大门已完全打开", "其中一个逃生大门完全打开")]
	class ExitGatesOpen : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			// Game-wide flag; unlike ExitGateOpen, it does not check distance from the owner.
			return data.Owner.Game.ExitGateOpen;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "发电机需要破坏", "发电机需要破坏的条件是发电机状态时空闲，且维修进度百分百大于指定数值")]
	class FireworksMachineNeedBreak : Condition
	{
		[IntFieldAttr("需要破坏的必要条件是维修进度百分比大于此值", "", 0, 100, 1, "%")]
		int RepairRatio;
		/// <summary>
		/// Uses the FireworksMachine the owner's "Break" operating-area lookup returns. It passes
		/// when that machine is Normal and its repair ratio times 100 is strictly above the
		/// configured percent: a ratio of 0.6 gives 60, which passes for RepairRatio 50 but not for
		/// 60.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			OperatingArea oaInfo;
			var fw = data.Owner.GetOAObject<FireworksMachine>("Break", out oaInfo);
			if (fw != null && fw.Status == FireworksMachineStatus.Normal && fw.RepairRatio*100 > RepairRatio)
			{
				return true;
			}

			return false;
		}
		public override void InitByCDict(CDict dict)
		{
			RepairRatio = dict.Int("RepairRatio");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫发现逃生者", "屠夫发现逃生者")]
	class FindSurvivors : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			// IsKiller is checked before the cast to Killer; the killer's own in-sight attack test
			// then gives the result.
			if(!data.Owner.IsKiller)
			{
				return false;
			}
			var killer = data.Owner as Killer;
			return killer.FindInSightCanAttackSurvivors();
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "视野内有倒地逃生者", "视野内有倒地的逃生者")]
	class FindFallSurvivors : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		 private double Radius;
		public override void InitByCDict(CDict dict)
        {
            Radius = dict.Double("Radius");
        }

		public override bool Evalute(WorkingData data)
		{
            // Sector query from the owner's position and facing, with -1 as its third argument; at
            // least one fallen survivor within Radius makes it pass.
            var list = data.Owner.Game.Physics.GetSectorSurvivors(data.Owner.Pos, data.Owner.CurDir, -1, Radius, SurvivorStatus.Fall);
			return list.Count > 0;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "屠夫正在抱着逃生者", "屠夫正在抱着逃生者")]
	class KillerCatching : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			// The as-cast gives null for an owner that is not a Killer, and such an owner fails
			// here instead of reaching the Catching read.
			var killer = data.Owner as Killer;
			if (killer == null) {
				return false;
			}

			return killer.Catching;
		}
	}

    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "距离最小的发电机需要破坏", "距离最小的发电机需要破坏")]
    class NearestFireworksMachineNeedBreak : Condition
    {
		/// <summary>
		/// Starts at 1 metre, but InitByCDict overwrites it with the stored value.
		/// </summary>
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 1, "m")]
        private double Radius = 1.0;

        [IntFieldAttr("需要破坏的必要条件是维修进度百分比大于此值", "", 0, 100, 1, "%")]
        private int RepairRatio;

        public override void InitByCDict(CDict dict)
        {
            RepairRatio = dict.Int("RepairRatio");
            Radius = dict.Double("Radius");
        }

        public override bool Evalute(WorkingData data)
        {
            double dis;
            // Unlike FireworksMachineNeedBreak, the machine comes from a physics query within
            // Radius of the owner rather than from an operating area; the same Normal-status and
            // strictly-greater percent test follows.
            var fw = data.Owner.Game.Physics.GetSceneItemAround<FireworksMachine>(data.Owner.Pos, Radius, false, out dis);
            if (fw != null && fw.Status == FireworksMachineStatus.Normal && fw.RepairRatio * 100 > RepairRatio)
            {
                return true;
            }
            return false;
        }
    }

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "附近有可攻击的逃生者", "附近一定范围内有可攻击的逃生者")]
	class HasSurvivorsCanAttack : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 1, "m")]
		private double Radius;

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		public override bool Evalute(WorkingData data)
		{
			var killer = data.Owner as Killer;
			// Lets the killer test for attackable survivors within Radius.
			return killer.FindInRangeCanAttackSurvivors(Radius);
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "正在锁定逃生者目标", "正在锁定逃生者目标")]
	class IsLockingOnSurvivor : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			var killer = data.Owner as Killer;
			if (killer == null) {
				return false;
			}
			// Passes while the killer holds a lock target.
			return killer.AILockOnSurvivor != null;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "与锁定的逃生者目标的距离是否小于某个范围", "与锁定的逃生者目标的距离是否小于某个范围")]
	class IsLockOnSurvivorInRange : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 1, "m")]
		private double Radius;

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		public override bool Evalute(WorkingData data)
		{
			var killer = data.Owner as Killer;
			var survivor = killer.AILockOnSurvivor;
			if (survivor == null) {
				return false;
			}
				
			// Squared-distance test against the locked survivor, so Radius 1.5 compares with 2.25;
			// having no lock target gives false above.
			return data.Owner.Pos.DistanceSquare (survivor.Pos) <= Radius * Radius;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Killer, "锁定的逃生者目标可追逐", "锁定的逃生者目标可追逐")]
	class IsLockOnSurvivorCanTrace : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			var killer = data.Owner as Killer;
			var survivor = killer.AILockOnSurvivor;
			if (survivor == null) {
				return false;
			}

			// The combined flag Normal | Injured is passed to InStatus, so the test covers both
			// statuses in one call; statuses outside that flag, such as Fall, reach the false
			// below.
			if (survivor.InStatus (SurvivorStatus.Normal | SurvivorStatus.Injured)) {
				return true;
			}

			return false;
		}
	}

    [BehaviorNodeAttr(BehaviorNodeOwner.Killer, "满足追逐条件", "满足追逐条件")]
    class IsInTraceCondition : Condition
    {
        [DoubleFieldAttr("追逐最小时间", "秒", 0, 1000, 0.01f, 1, "s")]
        private double TraceMinTime;
        [DoubleFieldAttr("追逐最大时间", "秒", 0, 1000, 0.01f, 1, "s")]
        private double TraceMaxTime;
        [DoubleFieldAttr("追逐距离", "进入目标点指定半径范围内时则认为到达", 0, 100, 0.01f, 2, "m")]
        private double TraceDis;
        public override void InitByCDict(CDict dict)
        {
            TraceMinTime = dict.Double("TraceMinTime");
            TraceMaxTime = dict.Double("TraceMaxTime");
            TraceDis = dict.Double("TraceDis");
        }

        /// <summary>
        /// Works in frames from the lock start frame fc. Before fc + TraceMinTime * FPS the chase
        /// always continues. From then until fc + TraceMaxTime * FPS it continues only while the
        /// squared distance is below TraceDis squared, and after that it stops. For example, with
        /// fc 100, a 2 s minimum and a 5 s maximum, the result is true before frame 100 + 2 * FPS
        /// and false from frame 100 + 5 * FPS.
        /// </summary>
        public override bool Evalute(WorkingData data)
        {
            var killer = data.Owner as Killer;
            var survivor = killer.AILockOnSurvivor;
            if (survivor == null)
            {
                return false;
            }

            var fc = killer.AILockOnSurvivorStartFrame;
            // A start frame of 0 is taken to mean that no chase start was recorded, so the test
            // fails.
            if (fc == 0)
            {
                return false;
            }

            //超过最大追逐时间，没有理由追逐
            if (data.Owner.Game.FrameCount >= fc + TraceMaxTime * LogicConst.FPS)
            {
                return false;
            }

            //追逐时间小于最小追逐时间，就没理由不继续追
            if (data.Owner.Game.FrameCount >= fc + TraceMinTime * LogicConst.FPS)
            {
                //在最大-最小时间区间，逃生者已经在追逐距离之外
                if (data.Owner.Pos.DistanceSquare(survivor.Pos) >= TraceDis * TraceDis)
                {
                    return false;
                }
            }

            return true;
        }
    }

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者健康", "逃生者处于健康状态")]
	class SurvivorNormal : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    // The is-check comes first, so an owner that is not a Survivor gives false before the
		    // cast; the status conditions below follow the same pattern.
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.Normal;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者受伤", "逃生者处于受伤状态")]
	class SurvivorlInjured : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.Injured;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者倒地", "逃生者处于倒地状态")]
	class SurvivorlFall : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.Fall;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者被抱起", "逃生者处于被屠夫抱起状态")]
	class SurvivorlLifted : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.Lifted;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者被挂起", "逃生者处于被挂起的状态")]
	class SurvivorlHangUp : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.HangUp;
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者已逃脱", "逃生者处于已逃脱的状态")]
	class SurvivorlEscaped : Condition
	{
		public override bool Evalute(WorkingData data)
		{
		    return data.Owner is Survivor && (data.Owner as Survivor).Status == SurvivorStatus.Escaped;
		}
	}

    [BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者正在被治疗", "逃生者处于被治疗的状态")]
    class SurvivorBeCuring : Condition
    {
        public override bool Evalute(WorkingData data)
        {
            // Reads the IsBeCuring flag rather than comparing Status.
            return data.Owner is Survivor && (data.Owner as Survivor).IsBeCuring;
        }
    }

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者被屠夫看见", "逃生者出现在屠夫视野中，被屠夫看见")]
	class InKillerSight : Condition
	{
		public override bool Evalute(WorkingData data)
		{
			if(!data.Owner.IsSurvivor)
			{
				return false;
			}
			// Owners that are not survivors fail first; the game then decides whether this
			// survivor has been found.
			return data.Owner.Game.IsSurvivorBeFound(data.Owner as Survivor);
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "逃生者脱离屠夫视野", "逃生者脱离屠夫的视野一段时间")]
	class OutKillerSight : Condition
	{
		[DoubleFieldAttr("时间", "秒", 0, 100, 0.1f, 1, "s")]
		private double Second;
		/// <summary>
		/// Looks for a killer within the owner's SightRange. If that killer sees this survivor, the
		/// current frame is stored on the blackboard under "LastInKillerSightFrame"; otherwise the
		/// stored frame is read back. It passes once at least Second * FPS frames have gone by
		/// since that frame, so with Second 3 the survivor must stay unseen for 3 * FPS frames, and
		/// any sighting restarts the count.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
		    int lastInSightFrame;
            //如果在视野内重置时间
		    double dis;
		    var killer = data.Owner.Game.Physics.GetActorAround<Killer>(data.Owner.Pos, data.Owner.SightRange, true, out dis);
            if (killer != null && killer.IsSurvivorInSight(data.Owner as Survivor))
            {
                lastInSightFrame = data.Owner.Game.FrameCount;
                data.SetBlackboardValue("LastInKillerSightFrame", UnionParam.Ctor(lastInSightFrame));
            }
            else
            {
                lastInSightFrame = data.GetBlackboardValue("LastInKillerSightFrame").ToInt();
            }

		    return data.Owner.Game.FrameCount - lastInSightFrame >= Second * LogicConst.FPS;
		}

		public override void InitByCDict(CDict dict)
		{
			Second = dict.Double("Second");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "最低恐惧等级", "逃生者当前恐惧等级大于等于某一值")]
	class FearLvlEqualOrGreater : Condition
	{
		[IntFieldAttr("等级", "级", 0, 100, 1, "")]
		private int FearLevel;

		public override bool Evalute(WorkingData data)
		{
			// Passes when the survivor's FearLvl is at least FearLevel, so level 2 passes for
			// FearLevel 2 but level 1 does not.
			return (data.Owner as Survivor).FearLvl >= FearLevel;
		}

		public override void InitByCDict(CDict dict)
		{
			FearLevel = dict.Int("FearLevel");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "附近有屠夫", "附近一定范围内有屠夫")]
	class HasKillerNearby : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		/// <summary>
		/// Scans every killer, skipping null entries, and passes at the first whose squared
		/// distance to the owner is within Radius squared.
		/// </summary>
		public override bool Evalute(WorkingData data)
		{
			var killers = data.Owner.Game.Killers;
			for (int i = 0; i < killers.Count; ++i)
			{
				var kill = killers[i];
				//屠夫已经在地图中并且在Radius之内
				if (kill != null && Physics.GetDistanceSquare(data.Owner.Pos, kill.Pos) <= Radius * Radius)
				{
					return true;
				}
			}

			return false;
		}

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "附近有受伤逃生者", "附近一定范围内有受伤的逃生者")]
	class HasInjuredSurvivorNearby : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		public override bool Evalute(WorkingData data)
		{
		    var sur = data.Owner;
            // Same sector query as FindFallSurvivors, but with the Injured status; any result
            // passes.
            var list = sur.Game.Physics.GetSectorSurvivors(sur.Pos, sur.CurDir, -1, Radius, SurvivorStatus.Injured);
            return list.Count > 0;
		}

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "附近有倒地逃生者", "附近一定范围内有倒地的逃生者")]
	class HasFalledSurvivorNearby : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		public override bool Evalute(WorkingData data)
		{
		    var sur = data.Owner;
            // Sector query for survivors in Fall status within Radius; any result passes.
            var list = sur.Game.Physics.GetSectorSurvivors(sur.Pos, sur.CurDir, -1, Radius, SurvivorStatus.Fall);
            return list.Count > 0;
		}

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "附近有被挂起逃生者", "附近一定范围内有被挂起的逃生者")]
	class HasHangedSurvivorNearby : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		public override bool Evalute(WorkingData data)
		{
		    var sur = data.Owner;
            // Sector query for survivors in HangUp status within Radius; any result passes.
            var list = sur.Game.Physics.GetSectorSurvivors(sur.Pos, sur.CurDir, -1, Radius, SurvivorStatus.HangUp);
            return list.Count > 0;
		}

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}
	}

	[BehaviorNodeAttr(BehaviorNodeOwner.Survivor, "附近有逃生者在开逃生门", "附近一定范围内有逃生者在开逃生门")]
	class HasSurvivorOpenExitGate : Condition
	{
		[DoubleFieldAttr("距离", "米", 0, 100, 0.01f, 2, "m")]
		private double Radius;

		public override void InitByCDict(CDict dict)
		{
			Radius = dict.Double("Radius");
		}

		public override bool Evalute(WorkingData data)
		{
			// Scans all survivors with no exclusion of the owner, and passes at the first within
			// Radius whose isOpenGate flag is set.
			var sur = data.Owner.Game.Survivors;
			for (int i = 0; i < sur.Count; ++i) {
				var s = sur [i];
				if (Physics.GetDistanceSquare (data.Owner.Pos, s.Pos) <= Radius * Radius && s.isOpenGate) {
					return true;
				}
			}

			return false;
		}
	}


}
