/*
 * Defines the node lifecycle that BehaviorTree.Update drives: Evalute picks the node to run,
 * Initialize marks it Running, Update reports a status, and Terminate resets it to Init and
 * reports to the parent. Mutable run state lives in a BehaviorContext fetched from WorkingData by
 * the node's UniqueKey, not in the node itself, so node instances hold only configuration read in
 * InitByCDict. Action nodes make themselves WorkingData.Current when evaluated and clear it on
 * termination. OperateItem, OperatePlayer and WalkAround are concrete actions that drive the
 * owning Actor's skills and pathing.
 */
using System;
using Logic;

namespace AI
{
    //节点的执行状态
    //Running状态表示该节点的每次更新都可能需切换状态
    //Success和Failure状态表示该节点执行完毕，需更新该节点的父节点
    public enum BehaviorStatus
    {
        /// <summary>
        /// Init means not started: the tree loop calls Initialize only when a node's context holds
        /// this value, and Terminate writes it back.
        /// </summary>
        Init,
        Running,
        Success,
        Failure,
    }
    //行为树节点的基类
    abstract class BehaviorNode
    {
        protected long mUniqueKey;
        /// <summary>
        /// Static counter shared by every node; keys start at 1 and grow by one per constructed
        /// node, so nodes get distinct keys.
        /// </summary>
        private static long _UniqueKeySeed = 0;

        private static long _GenUniqueKey()
        {
            return ++_UniqueKeySeed;
        }

        public long UniqueKey
        {
            get { return mUniqueKey; }
        }

        protected Parent mParent;
        public Parent Parent
        {
            get { return mParent; }
        }

        public BehaviorNode()
        {
            // The key is taken at construction, so the context lookup key stays fixed for the
            // node's lifetime.
            mUniqueKey = _GenUniqueKey();
        }
        //从属性表初始化
        public virtual void InitByCDict(CDict dict)
        {
        }
        //获取当前节点上下文信息
        public virtual BehaviorContext GetContext(WorkingData workingData)
        {
            // Subclasses with their own context type override this so callers using the
            // non-generic form get the same context object as the subclass's typed calls.
            return workingData.GetContext<BehaviorContext>(mUniqueKey);
        }
        //获取当前节点上下文信息
        public T GetContext<T>(WorkingData workingData) where T : BehaviorContext, new()
        {
            return workingData.GetContext<T>(mUniqueKey);
        }
        //设置节点的父节点
        public void SetParent(Parent parent)
        {
            mParent = parent;
        }
        //每次计算当前节点时会调用，将当前节点置为运行状态
        //Composite子类有各自的实现
        public virtual void Initialize(WorkingData data)
        {
            GetContext(data).Status = BehaviorStatus.Running;
        }
        //每次计算当前节点时会调用，决定当前节点的执行状态
        //Composite子类有各自的实现
        //Decorator子类有各自的实现
        public virtual BehaviorStatus Update(WorkingData data)
        {
            // By default the node finishes at once: it records and returns Success, which makes
            // the tree loop terminate it in the same tick.
            var status = GetContext(data).Status = BehaviorStatus.Success;
            return status;
        }
        //每次计算当前节点结束时会调用，重置当前节点为初始状态并通知父节点
        //Composite子类有各自的实现
        public virtual void Terminate(WorkingData data, BehaviorStatus status)
        {
            // Status is reset before the parent is notified, so the next time the tree reaches
            // this node its Initialize runs again.
            GetContext(data).Status = BehaviorStatus.Init;
            if (mParent != null)
            {
                // A node without a parent, such as the root, only has its status reset.
                mParent.OnChildComplete(data, this, status);
            }
        }
        //主动评估节点是否可以执行，用来加速每次行为树的计算
        //Condition子类有各自的实现
        //Action子类都是可以执行
        //Composite子类有各自的实现
        //Decorator子类有各自的实现
        public abstract bool Evalute(WorkingData data);
    }
    //动作节点
    //依次执行，能执行就返回true,且无需传递给父节点
    //时间片内的执行就更新自己的status状态
    abstract class Action : BehaviorNode
    {
        //普通动作节点能执行则返回true
        public override bool Evalute(WorkingData data)
        {
            // Making itself Current is what lets BehaviorTree.Update run this node; later ticks
            // resume it without evaluating the root again.
            data.Current = this;
            return true;
        }
        //普通动作节点返回Success或者Failure，清空当前节点
        //设置上下文信息的status属性
        public override void Terminate(WorkingData data, BehaviorStatus status)
        {
            // Current is cleared before base.Terminate notifies the parent, so afterwards the tree
            // continues only with whatever Current the parent leaves behind.
            data.Current = null;
            base.Terminate(data, status);
        }
    }

#region 帮助行为树设计器自动生成文件的描述信息
    //与物品交互
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "与物品交互", "在当前位置执行与物品交换行为直到行为结束")]
    class OperateItem : Action
    {
        /// <summary>
        /// Percent chance used for each QTE roll; InitByCDict reads it from the QteSucessRate key
        /// and uses 0 when the key is absent.
        /// </summary>
        [IntFieldAttr("QTEC成功概率", "交互中若出现QTE，设置成功的概率", 0, 100, 1, "%")]
        private int QteSucessRate;
        //初始化
        public override void InitByCDict(CDict dict)
        {
            this.QteSucessRate = dict.Int("QteSucessRate", 0);
        }
        //AI初始化
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            // FillCastableSkills writes into the reused buffer and returns how many entries are
            // valid; only that many are scanned.
            int amount = data.Owner.FillCastableSkills(ref mCanCastSkills);
            for (int i = 0 ; i < amount ; ++i)
            {
                if (mCanCastSkills[i].InputType == InputType.OperateItem)
                {
                    // Only the first castable skill whose input type is OperateItem is clicked; if
                    // there is none, nothing is clicked here.
                    data.Owner.SkillClick(mCanCastSkills[i].Id, 1, false, false);
                    break;
                }
            }
        }
        //AI更新，返回当前节点的节点状态
        public override BehaviorStatus Update(WorkingData data)
        {
            // No current action on the owner is treated as the interaction having finished, so the
            // node reports Success.
            if (data.Owner.CurAction == null)
            {
                return BehaviorStatus.Success;
            }
            // Checked before the QTE step so a broken-off interaction reports Failure without
            // clicking anything this tick.
            if (IsBreakCondition(data))
            {
                return BehaviorStatus.Failure;
            }
            //QTE操作
            if (data.Owner.IsAICanOperateQTE)
            {
                // Rolls against QteSucessRate on each tick a QTE can be operated and clicks skill
                // id 102 when the roll succeeds, 101 otherwise.
                data.Owner.SkillClick(data.Owner.Game.Probability0_100(QteSucessRate) ? 102 : 101, 1, false, false);
            }
            return BehaviorStatus.Running;
        }

        private bool IsBreakCondition(WorkingData data)
        {
            Actor owner = data.Owner;
            // Only survivors can break off here; for any other actor this returns false.
            if (owner.IsSurvivor)
            {
                Survivor surv = owner as Survivor;
                //当前处于不可操作状态，直接结束
                if (surv.IsAIStopStatus())
                {
                    return true;
                }
                //自己已经被发现了，直接结束
                if (data.Owner.Game.IsSurvivorBeFound(surv))
                {
                    return true;
                }
            }
            return false;
        }
        //帮助检查角色当前可以使用的按钮
        private ConfigSkillCastLine[] mCanCastSkills = new ConfigSkillCastLine[40];
    }
    //与玩家交互
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "与玩家交互", "在当前位置执行与玩家交换行为直到行为结束")]
    class OperatePlayer : Action
    {
        [IntFieldAttr("QTEC成功概率", "交互中若出现QTE，设置成功的概率", 0, 100, 1, "%")]
        private int QteSucessRate;
        //初始化
        public override void InitByCDict(CDict dict)
        {
            QteSucessRate = dict.Int("QteSucessRate", 0);
        }
        //AI初始化
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            // Same flow as OperateItem, except that it looks for the OperateActor input type and
            // its Update has no break-off check.
            int amount = data.Owner.FillCastableSkills(ref mCanCastSkills);
            for (int i = 0 ; i < amount ; ++i)
            {
                if (mCanCastSkills[i].InputType == InputType.OperateActor)
                {
                    data.Owner.SkillClick(mCanCastSkills[i].Id, 1, false, false);
                    break;
                }
            }
        }
        //AI更新，返回当前节点的节点状态
        public override BehaviorStatus Update(WorkingData data)
        {
            if (data.Owner.CurAction == null)
            {
                return BehaviorStatus.Success;
            }
            //QTE操作
            if (data.Owner.IsAICanOperateQTE)
            {
                data.Owner.SkillClick(data.Owner.Game.Probability0_100(QteSucessRate) ? 102 : 101, 1, false, false);
            }
            return BehaviorStatus.Running;
        }
        //帮助检查角色当前可以使用的按钮
        private ConfigSkillCastLine[] mCanCastSkills = new ConfigSkillCastLine[40];
    }
    //自由走动
    [BehaviorNodeAttr(BehaviorNodeOwner.All, "在附近闲逛一段时间", "在附近闲逛一段时间")]
    class WalkAround : Action
    {
        /// <summary>
        /// Half-width of the square around the start position in which targets are picked: x and z
        /// are each offset by Rand(-Radius, Radius).
        /// </summary>
        [DoubleFieldAttr("闲逛矩形半径", "米", 0, 100, 0.01f, 2, "m")]
        private double Radius;
        [DoubleFieldAttr("闲逛总时间", "秒", 0, 100, 0.1f, 1, "s")]
        private double Time;
        [DoubleFieldAttr("每次移动停留时间", "秒", 0, 100, 0.1f, 1, "s")]
        private double WaitTime;
        //初始化
        public override void InitByCDict(CDict dict)
        {
            Radius = dict.Double("Radius", 0);
            Time = dict.Double("Time", 0);
            WaitTime = dict.Double("WaitTime", 0);
        }
        public override BehaviorContext GetContext(WorkingData workingData)
        {
            // Returns the WalkAroundContext so the tree loop's status reads and writes use the
            // same object that holds OriginPos and the timers.
            return GetContext<WalkAroundContext>(workingData);
        }
        //AI初始化
        public override void Initialize(WorkingData data)
        {
            base.Initialize(data);
            var context = GetContext<WalkAroundContext>(data);
            // The wander square is centred on where the actor stands when the node starts, not
            // where it is later.
            context.OriginPos = data.Owner.Pos;
            context.StartTime = data.Owner.Game.GameTime;
            // Set far in the past so the first Update picks a target at once, e.g. at GameTime 0
            // with WaitTime 2, 0 > -999 + 2 holds.
            context.LastReachTime = -999;
        }
        //AI更新，返回当前节点的节点状态
        public override BehaviorStatus Update(WorkingData data)
        {
            var context = GetContext<WalkAroundContext>(data);
            double curTime = data.Owner.Game.GameTime;
            // Ends after Time seconds of game time, e.g. StartTime 10 and Time 5 succeed on the
            // first tick after 15; pathing is stopped so the actor does not keep walking after
            // Success.
            if (curTime > context.StartTime + Time)
            {
                data.Owner.StopAutoPath();
                return BehaviorStatus.Success;
            }
            if (curTime > context.LastReachTime + WaitTime)
            {
                // The timer is reset before trying, so even if all three picks fail the next
                // attempt waits another WaitTime.
                context.LastReachTime = curTime;
                // Up to three random points are tried; the first one IsActorConnected accepts is
                // sent to AutoPath.
                for (int i = 0 ; i < 3 ; ++i)
                {
                    V3 pos = context.OriginPos;
                    pos.x += data.Owner.Game.Rand(-Radius, Radius);
                    pos.z += data.Owner.Game.Rand(-Radius, Radius);
                    // The candidate is raised by the actor's height before the connectivity test.
                    pos.y += data.Owner.GetHeight();
                    if (data.Owner.Game.Physics.IsActorConnected(pos, data.Owner))
                    {
                        data.Owner.AutoPath(pos, 1.2);
                        break;
                    }
                }
            }
            return BehaviorStatus.Running;
        }

        private class WalkAroundContext : BehaviorContext
        {
            public V3 OriginPos;
            public double StartTime;
            public double LastReachTime;
        }
    }
#endregion
}
