/*
 * Behavior-tree action that sends the owner to a fireworks machine, preferring one at least Radius
 * away. Initialize collects machines from a physics query, keeps those far enough, shuffles them
 * and takes the first. If none qualify it falls back to the first unfiltered machine. Pathing
 * stops within 1.2, and auto actions are set up only once a target exists. Update fails when there
 * is no target or a break condition holds, follows the pathing result, and triggers the auto
 * action while running. Terminate clears the target.
 */
using System.Collections.Generic;
using Logic;

namespace AI
{
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "去半径范围以外的发电机位置", "随机去距离自己半径范围以外的发电机位置")]
    class GoToNextFireworksMachine : Action
    {
        /// <summary>
        /// This is a minimum distance compared in squared form: a radius of 10 excludes machines
        /// whose squared distance is under 100.
        /// </summary>
        [DoubleFieldAttr("检测半径", "米", 1, 100, 0.01f, 2, "m")]
        double Radius = 0;
        [BoolFieldAttr("需要翻窗", "寻路过程中自动翻窗翻木板等")]
        bool NeedAutoAction = false;

        public override void InitByCDict(CDict dict)
        {
            this.Radius = dict.Double("Radius");
            this.NeedAutoAction = dict.Bool("NeedAutoAction");
        }

        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);

            var ctx = GetContext<GoToNextFireworksMachineContent>(data);
            ctx.FmNext = null;

            var findfms = new List<MapObj>();
            var findsceneitems = data.Owner.Game.Physics.GetSceneItemsAround<FireworksMachine>(data.Owner.Pos, 9999999);
            for (int i = 0; i < findsceneitems.Count; i++)
            {
                var distance = data.Owner.Pos.DistanceSquare(findsceneitems[i].Pos);
                // Because the test is >=, a machine exactly at Radius counts as far enough.
                if (distance >= Radius * Radius)
                {
                    findfms.Add(findsceneitems[i]);
                }
            }
            // Only the filtered list is shuffled, so the choice is random among the distant
            // machines.
            if (findfms.Count > 0)
            {
                data.Owner.Game.RandomSort<MapObj>(findfms);
                ctx.FmNext = findfms[0];
            }
            else if (findsceneitems.Count > 0)
            {
                // This fallback applies when every machine is inside Radius: the unshuffled first
                // entry is taken, even if it is close by.
                ctx.FmNext = findsceneitems[0];
            }
            if (ctx.FmNext != null)
            {
                data.Owner.AutoPath(ctx.FmNext.Pos, 1.2);
                // Auto actions are configured only after a path starts, so a run with no machine
                // never calls InitAutoAction.
                if (this.NeedAutoAction)
				{
                    if (data.Owner.IsSurvivor)
                    {
                        data.Owner.InitAutoAction(new int[] { 14, 17, 110 });
                    }
                    else if (data.Owner.IsKiller)
                    {
                        data.Owner.InitAutoAction(new int[] { 14, 15, 17 });
                    }
				}
            }
        }

        public override BehaviorStatus Update(WorkingData data)
        {
            var ctx = GetContext<GoToNextFireworksMachineContent>(data);
            if(ctx.FmNext == null)
            {
                return BehaviorStatus.Failure;
            }
            if (this.IsBreakCondition(data))
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Failure;
            }

            // A survivor that was found keeps pathing here after SwitchRun; only the pathing
            // result ends the run.
            if (!data.Owner.IsAutoPathing)
            {
                if (!data.Owner.IsAutoPathSuccess)
                {
                    return BehaviorStatus.Failure;
                }
                return BehaviorStatus.Success;
            }
            data.Owner.AutoAction(4);

            return BehaviorStatus.Running;
        }

        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            base.Terminate(data, status);
            var ctx = GetContext<GoToNextFireworksMachineContent>(data);
            ctx.FmNext = null;
        }

        public override BehaviorContext GetContext(WorkingData workingData)
        {
            return workingData.GetContext<GoToNextFireworksMachineContent>(mUniqueKey);
        }

        /// <summary>
        /// Survivors break when exit gates are active or when in an AI stop status. Being found
        /// only calls SwitchRun and still returns false. Killers never break here.
        /// </summary>
        private bool IsBreakCondition(WorkingData data)
        {
            Actor actor = data.Owner;
            if (actor.IsSurvivor)
            {
                if (actor.Game.IsExitGatesActived)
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
                    survivor.SwitchRun();
                }
            }

            return false;
        }

        class GoToNextFireworksMachineContent : BehaviorContext
        {
            public MapObj FmNext = null;
        }
    }
}
