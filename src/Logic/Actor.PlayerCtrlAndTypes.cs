/*
 * Holds the player controller nested in Actor, plus the QTE helper, delegates and enums that the
 * actor code shares. PlayerCtrl.LoadData reads a player record from a binary stream and hands off
 * to LoadActor, which creates a Killer or Survivor from the actor config's Camp, settles the skill
 * list, spawns the actor and, for a negative player id, attaches a behavior tree that Update then
 * ticks. DoCmd turns each command's snapshot of held skills and cumulative click counts into
 * press, release and click calls on the actor. QuickTimeEvent alternates between rolling for a
 * trigger and waiting for a result reported through HandleResult.
 */
using System;
using System.IO;
using System.Collections.Generic;
using AI;

namespace Logic
{
    //角色
    partial class Actor : MapObj, IActor
    {
        public class PlayerCtrl : CtrlBase, IPlayerData
        {
            private int mCtrlId;
            private long mPlayerId;
            private string mPlayerName;
            private int mActorId;
            private int mHeroLvl;
            private int mPlayerLvl;
            private int mInheritId;
            private int mRoleIcon;
            
            private Actor mActor;
            /// <summary>
            /// Skill ids held in the previous command; starts empty so every id in the first
            /// command counts as a new press.
            /// </summary>
            private int[] mSkillPress = new int[0];
            /// <summary>
            /// Maps a skill id to the last cumulative click count already forwarded to the actor.
            /// </summary>
            private Dictionary<int, int> mSkillClick = new Dictionary<int, int>();

            private AI.BehaviorTree mTree;
            public string AITreeName = "";

            public int CtrlId { get { return mCtrlId; } }
            public long PlayerId { get { return mPlayerId; } }
            public string PlayerName { get { return mPlayerName; } }
            public int ActorId { get { return mActorId; } }
            public int HeroLvl { get { return mHeroLvl; } }
            public int PlayerLvl { get { return mPlayerLvl; } }
            public int InheritId { get { return mInheritId; } }
            public int RoleIcon { get { return mRoleIcon; } }
            public IActor Actor
            {
                get { return mActor; }
            }
            
            /// <summary>
            /// True only while SetAITreeName has installed a tree; with no tree, Update does
            /// nothing.
            /// </summary>
            public bool IsAI
            {
                get { return mTree != null; }
            }


            public Actor GetActor()
            {
                return mActor;
            }

            public override void Update()
            {
                if (mTree != null)
                {
                    mTree.Update();
                }
            }

            /// <summary>
            /// Linear search returning the first slot holding skillId, or -1 when it is not held.
            /// </summary>
            private int _FindSkillPress(int skillId)
            {
                for (int i = 0; i < mSkillPress.Length; i++)
                {
                    if (mSkillPress[i] == skillId)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Held skills are diffed against the previous command: an id present now but not
            /// before is pressed, one present before but not now is released, and one in both gets
            /// no call. Example: previous [3,5], command [5,7,7]; the second 7 is zeroed, 5 is
            /// found and blanked in the old array, 7 is pressed, the leftover 3 is released, and
            /// [5,7,0] is recorded.
            /// </summary>
            public void DoCmd(CtrlCmdPlayer cmd)
            {
                mActor.SetMoveDir(cmd.moveX, cmd.moveZ);
                mActor.SetRotate(cmd.rotateX, cmd.rotateY, cmd.rotateZ);
                for (int i = 0; i < cmd.skillPress.Length; i ++)
                {
                    int skillId = cmd.skillPress[i];
                    if (skillId > 0)
                    {
                        //清除重复的销毁技能
                        for (int j = i + 1; j < cmd.skillPress.Length; j++)
                        {
                            if (cmd.skillPress[j] == skillId)
                            {
                                // Zeroing writes into the command's own array, so a repeated id is
                                // pressed at most once.
                                cmd.skillPress[j] = 0;
                            }
                        }
                        //开始点击技能
                        bool again = false;
                        for (int j = 0; j < mSkillPress.Length; j++)
                        {
                            if (mSkillPress[j] == skillId)
                            {
                                again = true;
                                // Blanking the matched old entry marks it as still held so the
                                // release pass below skips it.
                                mSkillPress[j] = 0;
                                break;
                            }
                        }
                        if (!again)
                        {
                            mActor.SkillPress(skillId, true);
                        }
                    }
                }
                //销毁
                for (int i = 0; i < mSkillPress.Length; i++)
                {
                    if (mSkillPress[i] > 0)
                    {
                        mActor.SkillPress(mSkillPress[i], false);
                    }
                }
                //记录
                mSkillPress = cmd.skillPress;

                for (int i = 0; i < cmd.skillClick.Length; i++)
                {
                    var sc = cmd.skillClick[i];
                    int lastClickCount;
                    // A skill never clicked before reads 0 here. Counts are cumulative: with 2
                    // recorded and 5 received, SkillClick gets 3 and 5 is stored; an equal or
                    // lower count sends nothing.
                    mSkillClick.TryGetValue(sc.skillId, out lastClickCount);
                    if (sc.clickCount > lastClickCount)
                    {
                        mActor.SkillClick(sc.skillId, sc.clickCount - lastClickCount);
                        mSkillClick[sc.skillId] = sc.clickCount;
                    }
                }
            }

            /// <summary>
            /// Reads in this fixed order: a byte control id, an Int64 player id, a length-prefixed
            /// string name, five Int32 values, a byte skill count and that many Int32 skill ids;
            /// the writer must match it exactly, and the count byte limits the list to 255.
            /// </summary>
            public void LoadData(BinaryReader br, LogicGame game)
            {
                mCtrlId = br.ReadByte();
                mPlayerId = br.ReadInt64();
                mPlayerName = br.ReadString();
                mActorId = br.ReadInt32();
                mHeroLvl = br.ReadInt32();
                mPlayerLvl = br.ReadInt32();
                mInheritId = br.ReadInt32();
                mRoleIcon = br.ReadInt32();
                ConfigActorLine cfg = ConfigMgr.GetTextCfg<ConfigActor>()[mActorId];

                PosAndRot bornPoint = new PosAndRot();
                // Camp 1 builds a Killer and camp 2 a Survivor, each taking a random point from
                // its camp's born-point group; any other camp keeps the default PosAndRot.
                if (cfg.Camp == 1)
                {
                    mActor = new Killer(game, this);
                    bornPoint = game.Rand(game.PopKillerBpGroup().BornPoints);
                }
                else if (cfg.Camp == 2)
                {
                    mActor = new Survivor(game, this);
                    bornPoint = game.Rand(game.PopSurvivorBpGroup().BornPoints);
                }

                int cnt = br.ReadByte();
                var skillList = new List<int>();
                for (int i = 0; i < cnt; i++)
                {
                    int skillId = br.ReadInt32();
                    skillList.Add(skillId);
                }
                // LoadActor creates the actor again from the same config, and that instance is the
                // one kept.
                LoadActor(mActorId, bornPoint, skillList, game);
            }

            /// <summary>
            /// Can be called without LoadData; a null skillList falls back to the config's Skill
            /// array. A list passed in is stored and edited in place, so the caller's list sees the
            /// replacements.
            /// </summary>
            public void LoadActor(int actorId, PosAndRot bp, List<int> skillList, LogicGame game)
            {
                mActorId = actorId;
                ConfigActorLine cfg = ConfigMgr.GetTextCfg<ConfigActor>()[mActorId];

                if (cfg.Camp == 1)
                {
                    mActor = new Killer(game, this);
                }
                else if (cfg.Camp == 2)
                {
                    mActor = new Survivor(game, this);
                }

                if (skillList == null)
                {
                    int cnt = cfg.Skill.Length;
                    skillList = new List<int>();
                    for (int i = 0; i < cnt; i++)
                    {
                        skillList.Add(cfg.Skill[i]);
                    }
                }
                mActor.mSkillList = skillList;
                //替换技能
                string replaceSkill = game.CfgGameRule.ReplaceSkill;
                var removeSkillList = new List<int>();
                var addSkillList = new List<int>();
                // ReplaceSkill holds pairs such as "20#25;40#45": each old id present in the list
                // is removed once and its new id appended at the end. From [10,20,30] that gives
                // [10,30,25], and 40#45 is skipped because 40 is absent; a malformed pair makes
                // int.Parse throw.
                if (!string.IsNullOrEmpty(replaceSkill))
                {
                    string[] replaceList = replaceSkill.Split(';');
                    foreach (var str in replaceList)
                    {
                        var temp = str.Split('#');
                        int removeSkill = int.Parse(temp[0]);
                        for (int i = 0; i < mActor.mSkillList.Count; i++)
                        {
                            if (mActor.mSkillList[i] == removeSkill)
                            {
                                addSkillList.Add(int.Parse(temp[1]));
                                removeSkillList.Add(removeSkill);
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < removeSkillList.Count; i++)
                    {
                        mActor.mSkillList.Remove(removeSkillList[i]);
                    }
                    for (int i = 0; i < addSkillList.Count; i++)
                    {
                        mActor.mSkillList.Add(addSkillList[i]);
                    }
                }
                // Replacement is finished here, so the skill list is final before DoCfg and Born
                // run.
                mActor.mCfg = cfg;
                mActor.DoCfg();
                mActor.Born(bp);
                mActor.RefreshIsGroundStatus();
                //ai
                if (mPlayerId < 0)
                {
                    var name = mActor.IsKiller ? mActor.Game.CfgGameRule.KillerAI : mActor.Game.CfgGameRule.SurvivorAI;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = mActor.IsKiller ? "KillerAI" : "SurvivorAI";
                    }
                    SetAITreeName(name);
                }
            }

            /// <summary>
            /// An empty name drops the tree; otherwise a new tree is built and bound to whatever
            /// mActor holds at call time.
            /// </summary>
            public void SetAITreeName(string name)
            {
                AITreeName = name;
                if (string.IsNullOrEmpty(AITreeName))
                {
                    mTree = null;
                    return;
                }
                mTree = new AI.BehaviorTree(this.mActor, ConfigMgr.GetBehaviorTree(AITreeName));
            }
        }


        public partial class ActorProp
        {
            public ActorProp() { }
        }

        protected delegate bool CastFunc<T>(Actor owner, T value, ConfigSkillCastLine cfg, bool isTry);
        protected delegate bool CastFunc<Ta, Tv>(Ta owner, Tv value, ConfigSkillCastLine cfg, bool isTry) where Ta : Actor;
        protected delegate bool CheckFunc(Actor owner, ref Actor target, ConfigSkillCastLine cfg);
        private delegate void PropAddFunc(Actor actor, bool add, PropAddDef cfg);
        private delegate void PropSetFunc(ActorProp prop, double value);

        public class QuickTimeEvent
        {
            protected Actor mOwner;
            protected MapObj mActionTarget;
            protected ConfigQuickTimeEventLine mCfg;
            protected QTEResultHandler mResultHandler;
            /// <summary>
            /// Frame of the last probability roll; the constructor sets it to the creation frame,
            /// so the first roll comes TriggerFrame frames later.
            /// </summary>
            private int mLastTryFrame;
            /// <summary>
            /// Consecutive failed rolls, used as the index into the Probability table and reset to
            /// 0 on a trigger.
            /// </summary>
            private int mTryTimes;
            private bool mWaiting;
            protected int mTriggerFrame;//第一次触发的帧数 
            public bool Active { get { return mWaiting; } }
            public ConfigQuickTimeEventLine Cfg { get { return mCfg; } }
            //虚拟按键能操作的状态
            public bool IsAICanOperate
            {
                get
                {
                    // True once the frames elapsed since the trigger reach DelayFrame +
                    // OperateFrame: with 10 and 5 and a trigger at frame 100, from frame 115. For
                    // types other than 2, Update fails the event once elapsed exceeds that sum, so
                    // that is the last such frame.
                    return mWaiting && mOwner.Game.FrameCount - mTriggerFrame > mCfg.DelayFrame + mCfg.OperateFrame - 1;
                }
            }
            /// <summary>
            /// Asserts the QTE type exists in config and installs this event as the owner's current
            /// QTE, replacing whatever was there.
            /// </summary>
            public QuickTimeEvent(Actor owner, String type, MapObj target, QTEResultHandler resultHandler)
            {
                mOwner = owner;
                ConfigQuickTimeEventLine cfg;
                LogicUtil.Assert(ConfigMgr.GetTextCfg<ConfigQuickTimeEvent>().TryGet(type, out cfg));
                mCfg = cfg;
                mActionTarget = target;
                mResultHandler = resultHandler;
                mLastTryFrame = owner.Game.FrameCount;
                owner.mCurQTE = this;
            }
            /// <summary>
            /// Clears the owner's current QTE and raises QTECanceled on the owner; the result
            /// handler is not called.
            /// </summary>
            public void Destroy()
            {
                mOwner.mCurQTE = null;
                mOwner.CastEvent(LogicGame.EventType.QTECanceled);
            }
            /// <summary>
            /// Returns true only on the frame the event triggers; while waiting it only checks for
            /// failure.
            /// </summary>
            public bool Update()
            {
                int timelen = mOwner.Game.FrameCount;
                if (mWaiting)
                {
                    //非投掷类型，超过容错时间则QTE判定为失败
                    if (mCfg.QTEType != 2 && (timelen - mTriggerFrame >
                        mCfg.DelayFrame + mCfg.OperateFrame))
                    {
                        HandleResult(QTEResult.Failed);
                    }
                    //有移动则QTE判定为失败
                    else if (mOwner.mMoveDir != V3.Zero && mOwner.CanMove)
                    {
                        HandleResult(QTEResult.Failed);
                    }
                    return false;
                }
                // Rolls at most once per TriggerFrame frames.
                if (timelen - mLastTryFrame < mCfg.TriggerFrame)
                {
                    return false;
                }
                mLastTryFrame = timelen;
                // Clamps the try index to the last table entry, then advances it: with Probability
                // [10,30,60] the rolls use 10, 30, then 60 for every later try, each scaled by
                // RepairTestRateFactor/100, so a factor of 150 gives 15, 45 and 90.
                mTryTimes = mTryTimes < mCfg.Probability.Length ? mTryTimes : (mCfg.Probability.Length - 1);
                if (!mOwner.Game.Probability0_100(mCfg.Probability[mTryTimes++] * (mOwner.mProp.RepairTestRateFactor / 100d)))
                {
                    return false;
                }
                mTryTimes = 0;
                QuickTimeEventStruct param = new QuickTimeEventStruct { Cfg = mCfg };
                param.MapObj = mActionTarget != null ? mActionTarget : null;
                mOwner.Game.CastEvent(LogicGame.EventType.QTETrigger, mOwner, UnionParam.Ctor(param));
                // The trigger frame anchors the delay, the operate window and the timeout check.
                mTriggerFrame = timelen;
                mWaiting = true;
                return true;
            }
            /// <summary>
            /// A result reported before DelayFrame frames have passed since the trigger is
            /// downgraded to Failed; with DelayFrame 10 and a trigger at 100, a success at 105
            /// fails.
            /// </summary>
            public void HandleResult(QTEResult result)
            {
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("QuickTimeEvent HandleResult {0} {1}", mCfg.Type, result);
                }
                if (mOwner.Game.FrameCount - mTriggerFrame < mCfg.DelayFrame)
                {
                    result = QTEResult.Failed;
                }
                mResultHandler(mOwner, result, mCfg);
                // Clearing the wait resumes rolling; mLastTryFrame still holds the trigger frame,
                // so the next roll comes as soon as TriggerFrame frames have passed since the
                // trigger.
                mWaiting = false;
            }
        }

        // 角色行为触发自动技能的类型
        public enum AutoCastType
        {
            None = 0,
            AnySurvivorBorn = 1,
            GateHasPower = 2,
            GateHalfOpen = 3,
            GateOpen = 4,
            TrackBegin = 5,
            AttackBegin = 6,
            AttackEnd = 7,
            AttackSuccess = 8,
            BeHit = 9,
            AlmostBeHit = 10,
            BeWoodHit = 11,
            WoodHit = 12,
            Catch = 13,
            CatchingAttackSuccess = 14,
            StartMove = 15,
            StartWalk = 16,
            StartRun = 17,
            Protect = 18,
            LockSurvivor = 19,
            CrossWindowBegin = 20,
            CrossWindowEnd = 21,
            CrossWoodBegin = 22,
            CrossWoodEnd = 23,
            CrossWindowOrCrossWoodEnd = 24,
            CureBegin = 25,
            CureInjuredSucess = 26,
            CureFallSuccess = 27,
            RepairBegin = 28,
            RepairEnd = 29,
            RepairSuccess = 30,
            BreakFireworksMachineBegin = 31,
            BreakFireworksMachineEnd = 32,
            BreakFireworksMachineSuccess = 33,
            BreakWoodBegin = 34,
            BreakWoodEnd = 35,
            BreakWoodSuccess = 36,
            BeRescured = 37,
            KillerLookAtSurvivorDir = 38,
            CureSelfFallSuccess = 39,
            RepairQTEPerfect = 40,
            StealthEnd = 41,
            /// <summary>
            /// Equals the number of members above it, None included.
            /// </summary>
            Count = 42
        }
        // 自动技能启用类型
        public enum AutoEnabledType
        {
            None = 0,
            PursuitStage1 = 1,
            PursuitStage2 = 2,
            PursuitStage3 = 3,
            PursuitStage1More = 4,
            PursuitStage2More = 5,
            PursuitStage3More = 6,
            KillerInMyRange8 = 7,
            LockedSurvivor1InMyRange10More = 8,
            LockedSurvivor1InMyRange12More = 9,
            LockedSurvivor1InMyRange15More = 10,
            AnySurvivorInjuredFallHangUp = 11,
            Survivor1InMyRange8 = 12,
            Survivor2InMyRange8 = 13,
            Survivor3InMyRange8 = 14,
            Survivor1InMyRange8More = 15,
            Survivor2InMyRange8More = 16,
            Survivor3InMyRange8More = 17,
            SurvivorRemain1 = 18,
            SurvivorRemain2 = 19,
            SurvivorRemain3 = 20,
            SurvivorRemain2Less = 21,
            SurvivorRemain3Less = 22,
            SurvivorDead1 = 23,
            SurvivorDead2 = 24,
            SurvivorDead3 = 25,
            SurvivorDead4 = 26,
            SurvivorDead5 = 27,
            SurvivorDead1More = 28,
            SurvivorDead2More = 29,
            SurvivorDead3More = 30,
            SurvivorDead4More = 31,
            SurvivorDead5More = 32,
            SurvivorInjuredFallHangUp2 = 33,
            SurvivorInjuredFallHangUp3 = 34,
            SurvivorInjuredFallHangUp4More = 35,
            GateHadPower = 36,
            GateNoPower = 37,
            ExitHoleOpen = 38,
            Catching = 39,
            Pursuing = 40,
            Walking = 41,
            Runing = 42,
            Crouching = 43,
            Injured = 44,
            Fall = 45,
            NormalOrInjured = 46,
            Lifted = 47,
            HangUp = 48,
            Curing = 49,
            BeCuring = 50,
            CuringOther = 51,
            BeOtherCuring = 52,
            CuringSelf = 53,
            Repairing = 54,
            FrightenedBy1KillerMore = 55,
            FrightenedBy2Killer = 56,
            Stealthing = 57,
            BuffNotCD = 58,
            DrinkingSelf = 59,
            OnRocket = 60,
            /// <summary>
            /// Equals the number of members above it, None included.
            /// </summary>
            Count = 61
        }
        // 角色行为打断事件类型
        // 失效自动技能状态，要求和UE5客户端中UFFActionEvent类型保持一致
        public enum ActionBreakEvent
        {
            /// <summary>
            /// Values are distinct powers of two, so several events can be ORed into one value.
            /// </summary>
            OnDamage = 1,
            Move = 2,
            QTEFailed = 4,
            BuffBreak = 8
        }

        public enum BuffAppend
        {
            /** None: 不会添加Buff. */
            None = 0,
            /** Add Time: 添加已有Buff的持续时间 (添加持续时间). */
            TimePlus = 1,
            /** Time Max: 取两者最大的时间 (取持续时间大的). */
            TimeMax = 2,
            /** Override: 替代已有的Buff (替代). */
            Override = 3,
            /** Skip: 保留已有的Buff (叠加时保留原持续时间). */
            Skip = 4
        }
        // 光环范围类型
        public enum HaloRadiusType
        {
            Const = 0,
            FrightRadius = 1,
        }
        // 光环影响目标类型
        public enum HaloTargetType
        {
            Survivor = 0,
            Killer = 1,
        }

        /// <summary>
        /// HandleResult can only lower a reported result, and only to Failed.
        /// </summary>
        public enum QTEResult
        {
            Failed = 0,
            Success = 1,
            Perfect = 2,
        }

        /// <summary>
        /// Called by HandleResult with the owner, the final result and the event's config.
        /// </summary>
        public delegate void QTEResultHandler(Actor actor, QTEResult result, ConfigQuickTimeEventLine cfgQTE);

        /// <summary>
        /// Payload of the QTETrigger game event raised by QuickTimeEvent.Update: the event's config
        /// and its target, which may be null.
        /// </summary>
        public struct QuickTimeEventStruct
        {
            public ConfigQuickTimeEventLine Cfg;
            public IMapObj MapObj;
        }
    }
}
