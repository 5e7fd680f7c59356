/*
 * Defines the actor's AI check functions and the base class for timed actions, plus the actions
 * for skill wind-up, skill recovery and crossing a window. The checks share one signature: they
 * take the actor, a ref target and a skill config row, return whether the condition holds, and may
 * write the found actor into the target. An action makes itself the owner's single current action
 * in its constructor and adds the configured action buff. Each frame its Update returns true to
 * keep running or false once it ends, and Stop clears the current action and removes the buff
 * again.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Map中及时运算的物体
    /// </summary>
    internal partial class Actor : MapObj, IActor
    {
        /// <summary>
        /// The idle result from the previous CheckIdle call. The paired begin frame is written only
        /// when this flips from false to true, so it marks the first frame of the current idle
        /// streak.
        /// </summary>
        private bool mIdleCheckLast;
        private int mIdleCheckBeginFrame;

        #region ctrl
        public abstract class CtrlBase
        {
            public virtual void Update() { }
        }

        private class AICtrl : CtrlBase
        {
            public override void Update()
            {
                base.Update();
            }
        }

        /// <summary>
        /// True when a survivor who is not fallen, lifted or hung can see a killer within Param1
        /// distance. The view is taken from a camera point behind the survivor, and the first
        /// killer that passes both the front check and the line-of-sight check is written to
        /// target.
        /// </summary>
        private static bool CheckSeenKiller(Actor owner, ref Actor target, ConfigSkillCastLine cfg)
        {
            Survivor survivor = owner as Survivor;
            if (survivor == null || survivor.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp))
            {
                return false;
            }

            // Distances are compared squared to avoid a square root. For example, Param1 = 10
            // gives 100, so a killer 8 units away (64) passes and one 11 units away (121) does
            // not.
            var param1 = cfg.Param1 * cfg.Param1;

            V3 pos = survivor.Pos;
            pos.y += survivor.Cfg.CameraHeights[0];

            var cameraPos = pos;
            // The camera sits CameraRadius behind the eye point, opposite the sight direction, at
            // CameraHeights[0] above the feet.
            cameraPos += survivor.SightDir * -1 * survivor.Cfg.CameraRadius;
            var newPos = V3.Zero;
            // When geometry blocks the eye-to-camera segment, the camera is pulled in to the
            // blocking point newPos, so the visibility rays do not start inside a wall.
            if (!survivor.Game.Physics.IsConnected(pos, cameraPos, out newPos))
            {
                cameraPos = newPos;
            }

            var killers = survivor.mGame.Killers;
            for (int i = 0; i < killers.Count; i++)
            {
                if (killers[i].Pos.DistanceSquare(survivor.Pos) <= param1)
                {
                    // The ray aims at the top of the killer (Pos plus GetHeight) rather than the
                    // feet.
                    var pos1 = killers[i].Pos + new V3(0, killers[i].GetHeight(), 0);
                    if (V3.IsFront(survivor.SightDir, pos1 - cameraPos) && survivor.Game.Physics.IsConnected(cameraPos, pos1))
                    {
                        target = killers[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports idle only for a survivor who is not hidden in a closet, not fallen, lifted or
        /// hung, not being cured, has no current action, is not moving and lacks the born-fix buff.
        /// When Param1 &gt; 0, that state must also have lasted Param1 seconds.
        /// </summary>
        private static bool CheckIdle(Actor owner, ref Actor target, ConfigSkillCastLine cfg)
        {
            bool checkIdle = true;

            var survivor = owner as Survivor;
            if (survivor == null || survivor.IsHideCloset || survivor.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted | SurvivorStatus.HangUp))
            {
                checkIdle = false;
            }
            else if (survivor.IsBeCuring || survivor.CurAction != null || survivor.IsMoving)
            {
                checkIdle = false;
            }
            else if(survivor.FindBuff(ConfigMgr.FightMisc["BornFixBuffID"].ValueInt) != null)
            {
                checkIdle = false;
            }

            // The streak start is recorded only on the false-to-true edge. A continuous idle
            // streak therefore keeps its first frame, and any non-idle call restarts the count.
            if(!owner.mIdleCheckLast)
            {
                if(checkIdle)
                {
                    owner.mIdleCheckBeginFrame = owner.mGame.FrameCount;
                }
            }
            // The last idle state and the idle start frame are kept per actor.
            owner.mIdleCheckLast = checkIdle;
            // Example: Param1 = 3 needs 3 * FPS frames. With a begin frame of 100 and 90 frames
            // needed, frame 189 returns false and frame 190 returns true.
            if(cfg.Param1>0&&cfg.Param1 * LogicConst.FPS + owner.mIdleCheckBeginFrame > owner.mGame.FrameCount)
            {
                return false;
            }

            return checkIdle;
        }

        #endregion

        #region action
        /// <summary>
        /// Base for all timed actions. Only one action per actor exists at a time: the constructor
        /// asserts the owner has none and installs itself, and Stop uninstalls it. The mEndFrame
        /// value of 0 or less means the action runs until it is stopped or its energy runs out.
        /// </summary>
        protected class ActionBase : IAction
        {
            protected Actor mOwner;
            protected Killer mKiller;
            protected Survivor mSurvivor;
            protected int mBreakEvents;
            protected int mStartFrame;
            protected int mEndFrame;
            protected ConfigSkillCastLine mCfgSkill;
            string mActionName;
            string mSkillName;
            
            public int BreakEvents { get { return mBreakEvents; } }
            public IActor Owner { get { return mOwner; } }
            public double StartTime { get { return mStartFrame / LogicConst.FPS; } }
            public double EndTime { get { return mEndFrame / LogicConst.FPS; } }
            public virtual bool CanMove { get { return false; } }
            public virtual bool CanCast { get { return false; } }
            public ConfigSkillCastLine CfgSkill { get { return mCfgSkill; } }
            public virtual double ProgressRatio { get { return -1; } }
            public virtual double ProgressRatioLimit { get { return -1; } }
            public string ActionMethodName { get{ return mActionName; } }
            public string SkillName { get { return mSkillName; } }
            /// <summary>
            /// 开始Action, 设置owner.CurAction
            /// </summary>
            /// <param name="owner">Action所属角色</param>
            /// <param name="cfg">参数配置</param>
            /// <param name="totalFrame">持续时间, 重写时长或前后摇, -1表示持到持续时间为止</param>
            protected ActionBase(Actor owner, ConfigSkillCastLine cfg, int totalFrame = -1)
            {
                mCfgSkill = cfg;
                mActionName = GetType().Name;
                mOwner = owner;
                mKiller = owner as Killer;
                mSurvivor = owner as Survivor;
                mBreakEvents = cfg.BreakEvents;
                mStartFrame = owner.Game.FrameCount;
                mSkillName = cfg.ProgressName;
                // The end frame is set only when cfg.Frame > 0, and a totalFrame other than -1
                // then replaces cfg.Frame. Example: start 100, Frame 30 and no override gives end
                // 130. Otherwise mEndFrame stays 0 unless a subclass sets it, as
                // ActionAcrossWindow does.
                if (cfg.Frame > 0)
                {
                    mEndFrame = mStartFrame + (totalFrame == -1 ? cfg.Frame : totalFrame);
                }
                // A previous action must be stopped before a new one is built.
                LogicUtil.Assert(owner.mCurAction == null);
                owner.mCurAction = this;

                // The action buff added here is removed in Stop, so it lasts exactly as long as
                // the action.
                if (cfg.ActionBuff != null && cfg.ActionBuff.Length > 0)
                {
                    owner.AddParamBuff(owner, cfg.ActionBuff);
                }
            }

            /// <summary>
            /// 行为进度函数
            /// </summary>
            /// <returns>true表示继续，false表示结束</returns>
            public virtual bool Update()
            {
                // Drains skill energy by costRate each frame while the action runs. Drink skills
                // scale the cost by DrinkCostFactor. Example: value 1.0 and costRate 0.4 go 0.6,
                // 0.2, then 0 after clamping, and the third update ends the action.
                if (mCfgSkill != null && mCfgSkill.Energy != null && mCfgSkill.Energy.costRate > 0)
                {
                    var pair = mOwner.GetSkillEnergy(mCfgSkill);
                    if(pair.Value > 0)
                    {
                        double rate = 1.0;
                        if(mCfgSkill.Id == SkillConst.DrinkSelf || mCfgSkill.Id == SkillConst.DrinkOther)
                        {
                            rate = mOwner.Prop.DrinkCostFactor;
                        }
                        pair = new KeyValuePair<double, double>(pair.Key, Math.Max(0, pair.Value - mCfgSkill.Energy.costRate * rate));
                        mOwner.SetSkillEnergy(mCfgSkill, pair);
                        if(pair.Value == 0)
                        {
                            return false;
                        }
                    }
                }
                if (mEndFrame <= 0)
                {
                    return true;
                }
                // The action continues while FrameCount < mEndFrame, so with end 130 the update at
                // frame 130 returns false.
                return mOwner.Game.FrameCount < mEndFrame;
            }

            /// <summary>
            /// Action走完或者被打断
            /// </summary>
            public virtual void Stop()
            {
                // The owner's current action is cleared only when it is still this action, so
                // stopping an older action does not detach a newer one.
                if (this == mOwner.mCurAction)
                {
                    mOwner.mCurAction = null;
                }
                if (mCfgSkill != null && mCfgSkill.ActionBuff != null && mCfgSkill.ActionBuff.Length > 0)
                {
                    mOwner.DelParamBuff(mCfgSkill.ActionBuff);
                }
            }

            public virtual void Broken()
            {
            }

            #region  tools
            protected void ActorAttachToOa(Actor actor, OperatingArea oa, bool adjustDir = true)
            {
                if (oa == null)
                {
                    return;
                }

                var pos = oa.operatingPoint.pos;
                // The actor snaps to the operating point horizontally but keeps its own height.
                pos.y = actor.Pos.y;
                actor.SetPos(pos);

                if (adjustDir)
                {
                    actor.SetSightDir(oa.operatingPoint.dir);
                }
            }

            protected void OwnerAttachToOa(OperatingArea oa, bool adjustDir = true)
            {
                ActorAttachToOa(mOwner, oa, adjustDir);
            }

            /// <summary>
            /// Returns the area closest to the actor whose areaType equals oaType, or null when the
            /// array is empty or no area matches.
            /// </summary>
            protected OperatingArea GetActorNearestOA(Actor actor, OperatingArea[] areas, string oaType = "")
            {
                OperatingArea oaTmp = null;
                var Len2 = double.MaxValue;
                for (int i = 0; i < areas.Length; i++)
                {
                    var len2 = Physics.GetDistanceSquare(actor.Pos, areas[i].operatingPoint.pos);
                    if (len2 < Len2 && oaType == areas[i].oaCfg.areaType)
                    {
                        Len2 = len2;
                        oaTmp = areas[i];
                    }
                }
                return oaTmp;
            }


            protected void OwnerFaceToMapObj(MapObj actor)
            {
                if (actor == null)
                {
                    return;
                }
                var pos = actor.Pos;
                // The target's height is flattened to the owner's so the new sight direction stays
                // horizontal.
                pos.y = mOwner.Pos.y;
                mOwner.SetSightDir(pos - mOwner.Pos);
            }
            #endregion
        }

        /// <summary>
        /// Wind-up phase of a skill. It fires ActorBeforeSkill on start, lasts BeforeFrame frames
        /// through the base end-frame rule, and when that time is over it runs the stored cast
        /// function with the stored value.
        /// </summary>
        protected class ActionBeforeSkillCast<T> : ActionBase
        {
            T mValue;
            ConfigSkillCastLine mCfg;
            CastFunc<T> mFunc;
            public ActionBeforeSkillCast(Actor owner, T value, ConfigSkillCastLine cfg, CastFunc<T> func)
                : base(owner, cfg, cfg.BeforeFrame)
            {
                LogicUtil.Assert(cfg.BeforeFrame > 0, cfg.Action);
                mValue = value;
                mCfg = cfg;
                mFunc = func;
                owner.CastEvent(LogicGame.EventType.ActorBeforeSkill, UnionParam.Ctor(cfg));
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("{0} 开始前摇：{1} - {2}", mOwner.Game.FrameCount, cfg.Action, cfg.BeforeFrame); 
                }
            }

            public override bool Update()
            {
                if (base.Update())
                {
                    return true;
                }
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("{0} 结束前摇：{1} - {2}", mOwner.Game.FrameCount, mCfg.Action, mCfg.BeforeFrame);
                }
                // Stop runs before mFunc, so the owner has no current action when the cast
                // function runs. This lets that function build a new action without tripping the
                // constructor assertion.
                Stop();
                mFunc(mOwner, mValue, mCfg, false);
                return false;
            }
        }

        /// <summary>
        /// Recovery phase after a cast. It lasts AfterFrame frames, and unlike the base action it
        /// lets the owner move meanwhile.
        /// </summary>
        protected class ActionAfterSkillCast : ActionBase
        {
            public override bool CanMove { get { return true; } }
            public ActionAfterSkillCast(Actor owner, ConfigSkillCastLine cfg)
                : base(owner, cfg, cfg.AfterFrame)
            {
                LogicUtil.Assert(cfg.AfterFrame > 0, cfg.Action);
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("{0} 开始后摇：{1} - {2}", mOwner.Game.FrameCount, cfg.Action, cfg.AfterFrame); 
                }
            }

            public override void Stop()
            {
                base.Stop();
                if (LogicUtil.IsShowLog)
                {
                    LogicUtil.LogDebug("{0} 结束后摇", mOwner.Game.FrameCount);
                }
            }
        }

        /// <summary>
        /// Moves the owner through a window from one operating area to the other over a time chosen
        /// by role and run state. The window stays locked for the whole crossing, and a killer's
        /// facing is locked too.
        /// </summary>
        protected class ActionAcrossWindow : ActionBase
        {
            Window mWindow;
            V3 mMoveStep;
            V3 mMoveTarget;
            public ActionAcrossWindow(Actor owner, ConfigSkillCastLine cfg, Window window, OperatingArea oa)
                : base(owner, cfg)
            {
                // On a null or already locked window the action stays installed but mWindow stays
                // null, so the first Update returns false.
                if (window == null || window.Locked)
                {
                    return;
                }

                LogicUtil.Assert(window.Areas.Length == 2, window.Areas.Length.ToString());
                // A window has exactly two areas, and the destination is whichever one the actor
                // did not enter from.
                OperatingArea oaTarget = window.Areas[0] == oa ? window.Areas[1] : window.Areas[0];

                string moveDistance = "";
                double time = 0;
                if (owner.IsSurvivor)
                {
                    moveDistance = owner.Survivor.MoveState == SurvivorMoveState.Run ? "CrossWindowDistanceFast" : "CrossWindowDistanceSlow";
                    time = owner.Survivor.MoveState == SurvivorMoveState.Run ? owner.Prop.AcrossWindowTimeMin : owner.Prop.AcrossWindowTime;
                }
                else
                {
                    moveDistance = "CrossWindowKiller";
                    time = owner.Prop.AcrossWindowTime1;
                }
                double moveDistanceParam = ConfigMgr.FightMisc[moveDistance].ValueDouble;

                V3 pos0 = oa.operatingPoint.pos; pos0.y = owner.Pos.y;
                V3 pos1 = oaTarget.operatingPoint.pos; pos1.y = owner.Pos.y;
                pos1.y = owner.Game.Physics.GetGroundHeight(pos1, 1.0, 0.0);
                // The horizontal part of move is the unit direction between the areas scaled by
                // the configured crossing distance. The vertical part is the difference from the
                // owner's height to the ground height under the far area.
                V3 move = (pos1 - pos0).Normalized * moveDistanceParam;
                move.y = (pos1 - pos0).y;

                OwnerAttachToOa(oa);
                if (owner.IsKiller)
                {
                    owner.SetLockCurDir(true);
                }
                if (owner.IsSurvivor && mSurvivor.IsBeTrack())
                {
                    mSurvivor.crossWindowNum++;
                }
                mEndFrame = mStartFrame + (int)(time * LogicConst.FPS);
                owner.mStopViewPosSyncEndFrame = mEndFrame;
                // Example: time * FPS = 15 and a move length of 1.5 give a step of 0.1 per frame.
                // The end frame truncates the frame count, so Update snaps to mMoveTarget at the
                // end. That target is measured from the attach point set above.
                mMoveStep = move / (time * LogicConst.FPS);
                mMoveTarget = owner.Pos + move;
                mOwner.CastEvent(LogicGame.EventType.ActorCrossWindow, UnionParam.Ctor(oa.oaCfg.areaAnim));
                mWindow = window;
                window.Locked = true;
                window.OnCrossed(owner);
                owner.TriggerAutoCast(AutoCastType.CrossWindowBegin);
                if (owner.IsSurvivor && owner.Survivor.MoveState == SurvivorMoveState.Run)
                {
                    double distance;
                    // A running survivor alerts the window's killer notification only when a
                    // killer is within RunAcrossWindowNotifyRadius.
                    Killer killer = mOwner.mGame.Physics.GetActorAround<Killer>(mOwner.Pos, mOwner.Prop.RunAcrossWindowNotifyRadius, true, out distance);
                    if (killer != null)
                    {
                        window.CastEventToNotifyToKiller(8);
                    }
                }
            }

            public override bool Update()
            {
                if (mWindow == null)
                {
                    return false;
                }
                // The owner steps before the end check, so the last frame also moves before the
                // final snap to the target.
                mOwner.SetPos(mOwner.Pos + mMoveStep);
                if (base.Update())
                {
                    return true;
                }
                mOwner.SetPos(mMoveTarget);
                mOwner.SetLockCurDir(false);
                mWindow.Locked = false;
                return false;
            }

            /// <summary>
            /// An interrupted crossing releases the direction lock and the window here as well.
            /// Both end auto-casts fire on every stop, including after the early return.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                if (mWindow != null)
                {
                    mOwner.SetLockCurDir(false);
                    mWindow.Locked = false;
                }
                mOwner.TriggerAutoCast(AutoCastType.CrossWindowEnd);
                mOwner.TriggerAutoCast(AutoCastType.CrossWindowOrCrossWoodEnd);
            }
        }
        #endregion
    }
}
