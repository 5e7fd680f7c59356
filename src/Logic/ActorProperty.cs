/*
 * Holds the runtime pieces of buff handling: live buff instances, halos that hand buffs to nearby
 * actors, and parsers for buff, progress and energy config strings. A buff applies or reverts its
 * property changes and fires display events only when its enabled state actually flips. When
 * triggered it auto-casts a skill or an extra buff on another actor, limited by cooldown, chance
 * and count. A halo rescans all actors at most every half unit of game time and enables or
 * disables its buff as each one enters or leaves its radius. The parsers split comma-separated
 * strings and turn per-second rates into per-frame values by dividing by FPS.
 */
using System;
using System.Collections.Generic;
using Logic;

namespace Logic
{
    partial class Actor
    {
        #region buff
        /// <summary>
        /// A buff instance on an owner, cast by a caster. Enabled drives its effects, Removed marks
        /// it dead, and the auto-cast fields count uses and the last cast frame.
        /// </summary>
        internal class ActorBuff : IBuff
        {
            public int EndFrame { get; set;  }
            public int BuffFrame { get; set; }
            Actor mCaster;
            Actor mOwner;
            ConfigBuffLine mCfg;
            public System.Action<ConfigBuffLine> mOnBuffRemoved;
            bool mEnabled;
            bool mRemoved;
            int mAutoCastTimes;
            int mAutoCastFrame;
            double mProgress;
            double mProgressAddRate;
            /// <summary>
            /// Created once with the buff and wrapping it, so a LinkedList can hold the buff
            /// without allocating a new node.
            /// </summary>
            LinkedListNode<ActorBuff> mNode;
            public LinkedListNode<ActorBuff> Node { get { return mNode; } }
            public IActor Owner { get { return mOwner; } }
            public IActor Caster { get { return mCaster; } }
            public double Progress
            {
                get { return mProgress; }
                set { mProgress = value; }
            }
            public double ProgressAddRate
            {
                get { return mProgressAddRate; }
                set { mProgressAddRate = value; }
            }
            public bool Enabled
            {
                get
                {
                    return mEnabled;
                }
                set
                {
                    // Setting the same value again does nothing, so props are never applied or
                    // reverted twice. Enabling may also break the owner's current action, and
                    // disabling calls the removal callback.
                    if (value != mEnabled)
                    {
                        mOwner.DoProps(Cfg.Props, value);
                        if (value)
                        {
                            if (Cfg.Effect != null && Cfg.Effect.Length > 0)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffEffectAdd, UnionParam.Ctor(this));
                            }
                            if (Cfg.UIEffect != null && Cfg.UIEffect.Length > 0)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffUIEffectAdd, UnionParam.Ctor(this));
                            }
                            if (Cfg.BreakEvent)
                            {
                                mOwner.CheckBreakCurAction(ActionBreakEvent.BuffBreak);
                            }
                            if (Cfg.BuffIcon != string.Empty)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffUIAdd, UnionParam.Ctor(this));
                            }
                        }
                        else
                        {
                            if (Cfg.Effect != null && Cfg.Effect.Length > 0)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffEffectRemove, UnionParam.Ctor(this));
                            }
                            if (Cfg.UIEffect != null && Cfg.UIEffect.Length > 0)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffUIEffectRemove, UnionParam.Ctor(this));
                            }
                            if (Cfg.BuffIcon != string.Empty)
                            {
                                mOwner.CastEvent(LogicGame.EventType.ActorBuffUIRemove, UnionParam.Ctor(this));
                            }
                            if (mOnBuffRemoved != null)
                            {
                                mOnBuffRemoved(mCfg);
                            }
                        }
                    }

                    // The flag is updated after the events, so handlers still see the previous
                    // Enabled value.
                    mEnabled = value;
                }
            }

            public ActorBuff(Actor caster, Actor owner, ConfigBuffLine cfg, System.Action<ConfigBuffLine> onBuffRemoved)
            {
                mCaster = caster;
                mOwner = owner;
                mCfg = cfg;
                mOnBuffRemoved = onBuffRemoved;
                mNode = new LinkedListNode<ActorBuff>(this);
            }

            public bool Removed { get { return mRemoved; } set { mRemoved = value; } }
            /// <summary>
            /// An EndFrame of Int32.MaxValue or more marks a permanent buff: RestTime is -1 and
            /// RestProgress is 1.
            /// </summary>
            public double RestTime { get { return EndFrame >= Int32.MaxValue ? -1 : (EndFrame - mOwner.Game.FrameCount) / LogicConst.FPS; } }
            /// <summary>
            /// Example: BuffFrame 100, EndFrame 250 and current frame 200 give (250 - 200) / 100 =
            /// 0.5.
            /// </summary>
            public double RestProgress { get { return EndFrame >= Int32.MaxValue ? 1 : ((EndFrame - mOwner.Game.FrameCount) * 1.0) / BuffFrame; } }

            public bool AutoCastCDFinish
            {
                get
                {
                    // Example: last cast at 100 with AutoCastCD 30 gives true from frame 131,
                    // matching Trigger, which blocks through frame 130. A zero or negative
                    // cooldown reports false here even though Trigger is not blocked.
                    if (mCfg.AutoCastCD > 0 && mOwner.Game.FrameCount >= mAutoCastFrame + mCfg.AutoCastCD + 1)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public ConfigBuffLine Cfg { get { return mCfg; } }
            /// <summary>
            /// The value -1 means no cast limit (AutoCastTimes of 0 or less). GetRestAutoCast below
            /// computes the same value.
            /// </summary>
            public int RestAutoCastCount { get { return mCfg.AutoCastTimes > 0 ? mCfg.AutoCastTimes - mAutoCastTimes : -1; } }
            public double RestAutoCastTime
            {
                get
                {
                    int frame;
                    if (mCfg.AutoCastCD <= 0)
                    {
                        return 0;
                    }
                    // A zero mAutoCastFrame means no cast has happened yet, so no cooldown is
                    // running.
                    if (mAutoCastFrame <= 0)
                    {
                        return 0;
                    }
                    frame = mAutoCastFrame + mCfg.AutoCastCD - mOwner.Game.FrameCount;
                    if (frame <= 0)
                    {
                        return 0;
                    }
                    return frame / LogicConst.FPS;
                }
            }

            public int GetRestAutoCast()
            {
                if (mCfg.AutoCastTimes <= 0)
                {
                    return -1;
                }
                return mCfg.AutoCastTimes - mAutoCastTimes;
            }
            public Actor TmpOtherActor;
            /// <summary>
            /// Tries one auto-cast. It fails when the buff is removed or disabled, during cooldown,
            /// or on a failed probability roll. It succeeds if it added the extra buff to other or
            /// the skill click went through; the skill is attempted even when the buff was already
            /// added.
            /// </summary>
            public bool Trigger(Actor other = null)
            {
                if (mRemoved
                    || !mEnabled)
                {
                    return false;
                }

                if (mCfg.AutoCastCD > 0
                    && mAutoCastFrame > 0
                    && mOwner.Game.FrameCount <= mAutoCastFrame + mCfg.AutoCastCD)
                {
                    return false;
                }

                if(!mOwner.mGame.Probability0_1(mCfg.AutoCastProbability))
                {
                    return false;
                }

                bool castOK = false;
                if (other != null
                    && mCfg.AutoCastOtherBuff != null
                    && mCfg.AutoCastOtherBuff.Length > 0)
                {
                    other.AddParamBuff(mOwner, mCfg.AutoCastOtherBuff);
                    castOK = true;
                }
                if (mOwner.SkillClick(mCfg.AutoCastSkillId, 1, false, false))
                {
                    castOK = true;
                }

                if(!castOK)
                {
                    return false;
                }

                // Frame and count advance only on success, and reaching AutoCastTimes removes the
                // buff from its owner.
                mAutoCastFrame = mOwner.Game.FrameCount;
                mAutoCastTimes++;
                if (mCfg.AutoCastTimes > 0 && mAutoCastTimes >= mCfg.AutoCastTimes)
                {
                    mOwner.RemoveBuff(this);
                }
                return true;
            }

            public override string ToString()
            {
                if (Cfg != null)
                {
                    return string.Format("Id:{0} AutoEnabledType:{1} [AutoCastType:{2} SkillId:{3}]", Cfg.Id, Cfg.AutoEnabled, Cfg.AutoCast, Cfg.AutoCastSkillId);
                }
                return base.ToString();
            }

        }

        /// <summary>
        /// A halo around an owner. Every other actor matching the target type gets the halo buff
        /// enabled while inside the radius and disabled when it leaves. mAffectHash remembers who
        /// currently has it, so each crossing toggles the buff once.
        /// </summary>
        class ActorHalo
        {
            Actor mOwner;
            ConfigHaloLine mCfg;
            double mLastUpdateTime;
            HashSet<Actor> mAffectHash = new HashSet<Actor>();
            public ActorHalo(Actor owner, ConfigHaloLine cfg)
            {
                mOwner = owner;
                mCfg = cfg;
            }
            public void Update()
            {
                // Scans run at most every 0.5 of GameTime. mLastUpdateTime starts at 0, so the
                // first scan waits for GameTime 0.5.
                if (mOwner.Game.GameTime - mLastUpdateTime < 0.5)
                {
                    return;
                }
                mLastUpdateTime = mOwner.Game.GameTime;

                var actors = mOwner.Game.Actors;
                for (int i = 0; i < actors.Count; i++)
                {
                    var temp = actors[i];
                    if (temp == mOwner)
                    {
                        continue;
                    }

                    // Target types other than Survivor and Killer fall through and include every
                    // actor.
                    switch (mCfg.TargetType)
                    {
                        case HaloTargetType.Survivor:
                            if (!temp.IsSurvivor)
                            {
                                continue;
                            }
                            break;
                        case HaloTargetType.Killer:
                            if (!temp.IsKiller)
                            {
                                continue;
                            }
                            break;
                    }
                    {
                        if (mAffectHash.Contains(temp))
                        {
                            Boolean needRemove = false;
                            if (mCfg.RadiusType == HaloRadiusType.Const)
                            {
                                // Removal uses > and addition uses <=, so an actor exactly on the
                                // radius counts as inside. Radius types other than Const and
                                // FrightRadius never add or remove.
                                needRemove = mOwner.Pos.DistanceSquare(temp.Pos) > mCfg.ConstRadius * mCfg.ConstRadius;
                            }
                            else if (mCfg.RadiusType == HaloRadiusType.FrightRadius)
                            {
                                needRemove = mOwner.Pos.DistanceSquare(temp.Pos) > mOwner.Prop.FrightRadius * mOwner.Prop.FrightRadius;

                            }
                            if (needRemove)
                            {
                                mAffectHash.Remove(temp);
                                temp.SetOrAddParamBuffEnabled(mOwner, mCfg.Buff, false);
                            }
                        }
                        else
                        {
                            bool needAdd = false;
                            if (mCfg.RadiusType == HaloRadiusType.Const)
                            {
                                needAdd = mOwner.Pos.DistanceSquare(temp.Pos) <= mCfg.ConstRadius * mCfg.ConstRadius;
                            }
                            else if (mCfg.RadiusType == HaloRadiusType.FrightRadius)
                            {
                                needAdd = mOwner.Pos.DistanceSquare(temp.Pos) <= mOwner.Prop.FrightRadius * mOwner.Prop.FrightRadius;

                            }
                            if (needAdd)
                            {
                                mAffectHash.Add(temp);
                                temp.SetOrAddParamBuffEnabled(mOwner, mCfg.Buff, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses "id" or "id,seconds". Example: "12,1.5" gives BuffId 12, BuffTime 1.5 and
        /// BuffFrame (int)(1.5 * FPS). Without a time, both time fields are 0.
        /// </summary>
        public class BuffAdd
        {
            public int BuffId;
            public int BuffFrame;
            public double BuffTime;

            public static BuffAdd Parse(string str)
            {
                string[] array = str.Split(',');
                var ret = new BuffAdd();
                ret.BuffId = int.Parse(array[0]);
                if (array.Length > 1)
                {
                    ret.BuffTime = double.Parse(array[1]);
                    ret.BuffFrame = (int)(ret.BuffTime * LogicConst.FPS);
                }
                else
                {
                    ret.BuffTime = 0;
                    ret.BuffFrame = 0;
                }
                return ret;
            }
        }

        /// <summary>
        /// Parses "skillId,trueRate,falseRate,max[,type]". Both rates are per second and are stored
        /// per frame, and fewer than four fields throws on the array index.
        /// </summary>
        public class ProgressAutoCastInfo
        {
            public int checkSkillId;
            public double trueAddRate;
            public double falseAddRate;
            public double maxValue;
            public string progressType ;
            public static ProgressAutoCastInfo Parse(string str)
            {
                var array = str.Split(',');
                var ret = new ProgressAutoCastInfo();
                ret.checkSkillId = int.Parse(array[0]);
                ret.trueAddRate = double.Parse(array[1]) / LogicConst.FPS;
                ret.falseAddRate = double.Parse(array[2]) / LogicConst.FPS;
                ret.maxValue = double.Parse(array[3]);
                if (array.Length > 4)
                {
                    ret.progressType = array[4];
                }
                return ret;
            }
        }
        /// <summary>
        /// Parses "max,value,cost,costRate,addRate" and returns null for a null or empty string.
        /// costRate and addRate are stored per frame; ActionBase.Update subtracts costRate every
        /// frame.
        /// </summary>
        public class SkillEnergy
        {
            public double max;
            public double value;
            public double cost;
            public double costRate;
            public double addRate;
            public static SkillEnergy Parse(string str)
            {
                if(string.IsNullOrEmpty(str))
                {
                    return null;
                }
                var array = str.Split(',');
                var ret = new SkillEnergy();
                ret.max = double.Parse(array[0]);
                ret.value = double.Parse(array[1]);
                ret.cost = double.Parse(array[2]);
                ret.costRate = double.Parse(array[3]) / LogicConst.FPS;
                ret.addRate = double.Parse(array[4]) / LogicConst.FPS;
                return ret;
            }
        }
        #endregion
    }
}
