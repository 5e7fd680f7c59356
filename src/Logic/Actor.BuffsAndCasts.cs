/*
 * Part of the Actor class: it builds an actor's starting state from its config and then runs its
 * buffs, halos, behaviour scoring, automatic actions, QTE results and skill casts. DoCfg applies
 * property setters, innate buffs and the skill list; from that list it fills the passive buff
 * pairs, the skill charges and energy, and the skin. Buffs live in mBufferList, sorted by
 * EndFrame. AddBuff also files each buff into the mAutoCast and mAutoEnabled lists, which
 * TriggerAutoCast, CheckAutoEnabled and RemoveBuff keep in step. The static constructor registers
 * cast and check delegates under their method names, and _SkillCast finds a skill's delegate by
 * its Action string, runs it, then charges CD, count and energy.
 */
namespace Logic
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    internal partial class Actor : MapObj, IActor
    {
        /// <summary>
        /// Order matters here. The passive pairs look up buffs that the BornBuff step added earlier
        /// in the same iteration. Charges and energy are seeded only after Package entries have
        /// widened the skill list.
        /// </summary>
        private void DoCfg()
        {
            //属性
            mCamp = mCfg.Camp;
            // The actor's own setters run first, then the game rule's setters below write into the
            // same mProp. mCfg.Props is not null-checked and must be non-null.
            for (int i = 0; i < mCfg.Props.Length; i++)
            {
                PropSetDef prop = mCfg.Props[i];
                // A def whose Func lookup yields null is skipped without a warning.
                PropSetFunc func = prop.Func<PropSetFunc>();
                if (func != null)
                    func(mProp, prop.value);
            }

            // CfgGameRule.Props may be null, which simply means the rule adds no property setters.
            PropSetDef[] defProps = mGame.CfgGameRule.Props;
            if (defProps != null)
            {
                for (int i = 0; i < defProps.Length; i++)
                {
                    PropSetDef prop = defProps[i];
                    PropSetFunc func = prop.Func<PropSetFunc>();
                    if (func != null)
                        func(mProp, prop.value);
                }
            }

            // The skill table is cached here, and every later step and _SkillCast read it, so
            // DoCfg must run before any skill is cast. Innate buffs are added next with frame 0,
            // which AddBuff turns into a permanent buff.
            mCfgTableSkillCast = ConfigMgr.GetTextCfg<ConfigSkillCast>();
            //固有BUFF
            for (int i = 0; i < mCfg.OwnBuff.Length; i++)
                AddBuff(this, mCfg.OwnBuff[i], 0);

            // Cleared before the refill below, so a second DoCfg call does not keep pairs from the
            // first.
            mPassiveBuffPairList.Clear();
            //里面还有些技能Package携带的技能，临时补充并扫技能表
            List<int> tmpSkillList = new List<int>();
            // Only the skills present before this loop are scanned. Ids brought in by a Package
            // are appended afterwards, so a Package nested inside one is not expanded, and
            // duplicate ids are not filtered.
            for (int i = 0; i < mSkillList.Count; i++)
            {
                int skillId = mSkillList[i];
                ConfigSkillCastLine skillCfg;
                if (mCfgTableSkillCast.TryGet(skillId, out skillCfg))
                {
                    if (skillCfg.Action == "Package")
                    {
                        // ParamStr is a comma-separated id list: "101,102" adds 101 and 102.
                        // int.Parse throws on any piece that is not an integer, including the
                        // empty piece a trailing comma produces.
                        string[] skillStr = skillCfg.ParamStr.Split(',');
                        for (int j = 0; j < skillStr.Length; j++)
                        {
                            tmpSkillList.Add(int.Parse(skillStr[j]));
                        }
                    }
                }
            }

            // Appending after the scan keeps the loop from walking the ids it is adding.
            if (tmpSkillList.Count > 0)
            {
                mSkillList.AddRange(tmpSkillList);
            }

            // Runs over the widened list, so skills from a Package also get their born buffs,
            // halos, passive pairs and hand model.
            for (int i = 0; i < mSkillList.Count; i++)
            {
                int skillId = mSkillList[i];
                ConfigSkillCastLine skillCfg;

                if (mCfgTableSkillCast.TryGet(skillId, out skillCfg))
                {
                    //永久BUFF
                    if (skillCfg.BornBuff != null && skillCfg.BornBuff.Length > 0)
                        AddParamBuff(this, skillCfg.BornBuff);
                    //永久光环
                    if (skillCfg.BornHalo > 0)
                        AddHalo(skillCfg.BornHalo);
                    //被动BUFF
                    if (skillCfg.Action == "PassiveSkill" && skillCfg.BornBuff != null && skillCfg.BornBuff.Length > 0)
                    {
                        // FindBuff returns the first buff with this id, or null when AddBuff
                        // refused it, for example for an unknown id. The stored pair may therefore
                        // hold a null buff.
                        IBuff buff = FindBuff(skillCfg.BornBuff[0].BuffId);
                        mPassiveBuffPairList.Add(new KeyValuePair<ConfigSkillCastLine, IBuff>(skillCfg, buff));
                    }
                    //被动类操作技能
                    if (skillCfg.Action == "PassiveSkill" && skillCfg.BornHalo > 0)
                    {
                        // A passive skill with both a born buff and a halo gets two pairs, one of
                        // them with a null buff.
                        mPassiveBuffPairList.Add(new KeyValuePair<ConfigSkillCastLine, IBuff>(skillCfg, null));
                    }
                    //手持物
                    if (!string.IsNullOrEmpty(skillCfg.ModelInHand))
                    {
                        // When several skills carry a hand model, the last one in list order wins.
                        mCfgInHand = skillCfg;
                    }
                }
            }

            for (int i = 0; i < mSkillList.Count; i++)
            {
                int skillId = mSkillList[i];
                ConfigSkillCastLine skillCfg;

                if (mCfgTableSkillCast.TryGet(skillId, out skillCfg))
                {
                    // Skills with a non-zero ShareId are skipped, so they don't seed count or
                    // energy from their own line.
                    if (skillCfg.Count > 0 && skillCfg.ShareId == 0)
                    {
                        SetSkillCount(skillCfg, skillCfg.Count);
                    }

                    if (skillCfg.Energy != null && skillCfg.ShareId == 0)
                    {
                        // Energy is stored as a (max, current) pair: Key is the maximum and Value
                        // the current amount, as _SkillCast relies on when spending.
                        SetSkillEnergy(skillCfg, new KeyValuePair<double, double>(skillCfg.Energy.max, skillCfg.Energy.value));
                    }
                }
            }


            // The first skill in list order that maps to a skin line decides the skin.
            for (int i = 0; i < mSkillList.Count; i++)
            {
                int skillId = mSkillList[i];
                ConfigItemHeroSkinLine skinCfg = ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().GetLineBySkillId(skillId);

                if (skinCfg != null)
                {
                    mCfgSkin = skinCfg;
                    break;
                }
            }

            // Falls back to the base config's SkinId only if no skill matched and mCfgSkin was
            // still unset.
            if (mCfgSkin == null)
            {
                mCfgSkin = ConfigMgr.GetTextCfg<ConfigItemHeroSkin>()[mCfg.SkinId];
            }
        }

        /// <summary>
        /// This test (CastSelfBuff with no input type) is separate from the "PassiveSkill" Action
        /// that DoCfg uses to build passive pairs.
        /// </summary>
        private bool IsPassiveSkill(ConfigSkillCastLine cfg)
        {
            return cfg.Action == "CastSelfBuff" && cfg.InputType == InputType.None;
        }

        /// <summary>
        /// Grants behaviour score for one trigger, subject to a per-behaviour cooldown, a per-type
        /// cap and a per-behaviour cap, then raises CreditAdd with the amount granted. A scoreAdd
        /// of -1 means "use the configured Score". A scoreAdd of 0 returns after the CD check
        /// without recording anything.
        /// </summary>
        public void OnBehaviorDone(BehaviourScore cfgId, int scoreAdd = -1)
        {
            // The trigger id is first mapped to the id that applies to the current game type. An
            // id with no config line then ends the call silently.
            cfgId = ConfigMgr.GetTextCfg<ConfigBehaviorScore>().GetRealIdByTriggerId(mGame.CfgGameRule.GameType, cfgId);
            int cfgIdNum = (int)cfgId;
            ConfigBehaviorScoreLine cfg;
            if (!ConfigMgr.GetTextCfg<ConfigBehaviorScore>().TryGet(cfgIdNum, out cfg)) return;
            // Score state is kept per controlling player, found by Player.CtrlId, not on this
            // actor.
            ActorBehaviourScore actorBehaviorScore = mGame.GetActorBehaviorScore(Player.CtrlId);
            int behaviorFrame = actorBehaviorScore.mBehaviorScoreFrame[cfgIdNum];
            // A stored frame of 0 means "never triggered", so the first trigger is never blocked.
            // After that, triggers within CDFrame frames of the last one are dropped.
            if (behaviorFrame != 0 && mGame.FrameCount - behaviorFrame < cfg.CDFrame) return;//进入CD
            if (scoreAdd == 0) return;
            if (scoreAdd == -1) scoreAdd = cfg.Score;
            // Worked example: Score 10 and a type factor of 1.25 give ceil(12.5) = 13. A type cap
            // of 100 with 95 already earned cuts this to 5. A behaviour MaxScore of 50 with 48
            // already earned cuts it to 2.
            int typeIndex = (int)cfg.Type;
            //应用加分倍率
            scoreAdd = (int)Math.Ceiling(scoreAdd * mBehaviorTypeScoreFactor[typeIndex]());
            //加分上限
            int maxScore = actorBehaviorScore.mBehaviorTypeScoreMax[typeIndex];
            int curScore = actorBehaviorScore.mBehaviorTypeScore[typeIndex];
            // Once a cap is reached, scoreAdd comes out at 0 (or below, if a stored total already
            // exceeds the cap). The event is still raised and the trigger frame still refreshed,
            // which restarts the CD.
            if (curScore + scoreAdd > maxScore)
                scoreAdd = maxScore - curScore;
            int behaviorScoreSum = actorBehaviorScore.mBehaviorScoreSum[cfgIdNum];
            if (behaviorScoreSum + scoreAdd > cfg.MaxScore)
                scoreAdd = cfg.MaxScore - behaviorScoreSum;
            BehaviourScoreStruct behaviorEx = new BehaviourScoreStruct();
            behaviorEx.cfgId = cfgId;
            behaviorEx.addScore = scoreAdd;
            CastEvent(LogicGame.EventType.CreditAdd, UnionParam.Ctor(behaviorEx));
            // All four tallies take the capped amount, so the type total, the behaviour sum and
            // the overall total stay consistent.
            actorBehaviorScore.mBehaviorScoreFrame[cfgIdNum] = mGame.FrameCount;//更新行为触发帧
            actorBehaviorScore.mBehaviorScoreSum[cfgIdNum] += scoreAdd;
            actorBehaviorScore.mBehaviorTypeScore[typeIndex] += scoreAdd;
            actorBehaviorScore.mBehaviorTotalScore += scoreAdd;
            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("OnBehaviorDone {0}, add score {1}, {2}, {3}", cfg.Id, scoreAdd, cfg.Type,
                    actorBehaviorScore.mBehaviorTypeScore[typeIndex]);
        }

        /// <summary>
        /// Replaces the auto-action list. Each skill starts with a last-fired frame of 0, which
        /// AutoAction treats as ready at once.
        /// </summary>
        public void InitAutoAction(int[] skills)
        {
            mLastActionFrameList.Clear();
            for (int i = 0; i < skills.Length; i++)
            {
                mLastActionFrameList.Add(new KeyValuePair<int, int>(skills[i], 0));
            }
        }

        /// <summary>
        /// Fires at most one skill per call: the first in list order whose check call succeeds and
        /// whose own gap has passed. The gap is cd seconds, converted to cd * LogicConst.FPS frames
        /// and truncated to int.
        /// </summary>
        public void AutoAction(int cd = 4)
        {
            if (mLastActionFrameList.Count == 0) return;//无可加载行为
            for (int i = 0; i < mLastActionFrameList.Count; i++)
            {
                KeyValuePair<int, int> pair = mLastActionFrameList[i];
                int skillId = pair.Key;
                int lastFrame = mLastActionFrameList[i].Value;
                int curFrame = Game.FrameCount;
                // SkillClick is called first with true. Only if that returns true and the timer
                // allows is it called again with false, so a skill that fails the first call never
                // blocks the ones after it.
                if (SkillClick(skillId, 1, true))
                {
                    if (lastFrame == 0 || curFrame > lastFrame + (int)(cd * LogicConst.FPS))
                    {
                        // A Survivor is switched to walking before the skill is clicked.
                        if (this is Survivor)
                        {
                            Survivor survivor = this as Survivor;
                            survivor.SwitchWalk();
                        }
                        // The frame is stored before the second click and whatever that click
                        // returns. The break ends the scan after one action.
                        mLastActionFrameList[i] = new KeyValuePair<int, int>(skillId, curFrame); SkillClick(skillId, 1, false); break;
                    }
                }
            }
        }

        /// <summary>
        /// Listeners of TriggerBattleTip receive the tip's config line, looked up by its string
        /// key.
        /// </summary>
        public void TriggerBattleTip(string tipKey)
        {
            ConfigBattleTipLine cfg = ConfigMgr.GetTextCfg<ConfigBattleTip>()[tipKey];
            CastEvent(LogicGame.EventType.TriggerBattleTip, UnionParam.Ctor(cfg));
        }

        /// <summary>
        /// 检查当前动作是否有事件break
        /// </summary>
        public virtual void CheckBreakCurAction(ActionBreakEvent ev)
        {
            // Nothing to break when no action is running.
            if (mCurAction == null)
                return;
            // BreakEvents is a bit mask of ActionBreakEvent values. An event whose bit the current
            // action didn't set is ignored.
            if ((mCurAction.BreakEvents & (int)ev) == 0)
                return;

            // qte special
            if (ev == ActionBreakEvent.QTEFailed)
                CastEvent(LogicGame.EventType.QTEResult, UnionParam.Ctor(false));

            if (LogicUtil.IsShowLog)
                LogicUtil.LogDebug("{0} break by {1}", mCurAction.GetType().Name, ev);

            // The action is first marked broken and then stopped, so both happen for every event
            // that passes the mask.
            mCurAction.Broken();
            mCurAction.Stop();
        }

        #region buff & halo

        /// <summary>
        /// Calls Trigger on every buff registered under this auto-cast type, passing other. Nothing
        /// fires while Ignore is set, or when no buff uses that type, since RemoveBuff nulls
        /// emptied lists.
        /// </summary>
        public void TriggerAutoCast(AutoCastType type, Actor other = null)
        {
            if (Ignore)
                return;
            List<ActorBuff> autoCast = mAutoCast[(int)type];
            if (autoCast == null)
                return;
            for (int i = 0; i < autoCast.Count; i++)
            {
                autoCast[i].Trigger(other);
            }
        }

        /// <summary>
        /// Switches every buff waiting on this auto-enable condition on or off together. Buffs with
        /// AutoEnabled None were enabled in AddBuff and are never in these lists.
        /// </summary>
        public void CheckAutoEnabled(AutoEnabledType type, bool value)
        {
            List<ActorBuff> autoEnabled = mAutoEnabled[(int)type];
            if (autoEnabled == null)
                return;
            for (int i = 0; i < autoEnabled.Count; i++)
            {
                autoEnabled[i].Enabled = value;
            }
        }

        /// <summary>
        /// Drives progress meters on buffs that have ProgressAutoCast info. While the check skill
        /// is off CD, the check runs again, the CD restarts, and trueAddRate or falseAddRate is
        /// chosen. During the CD, the last chosen rate and other actor keep applying every call.
        /// </summary>
        private void CheckProgressAutoCast()
        {
            for (LinkedListNode<ActorBuff> node = mBufferList.First; node != null; node = node.Next)
            {
                ActorBuff buff = node.Value;
                ProgressAutoCastInfo info = buff.Cfg.ProgressAutoCast;
                ConfigSkillCastLine skillCfg;
                CheckFunc checkBuff;

                // A buff qualifies only when it is live, enabled, has no auto-cast wait left, has
                // a check skill in the table, and that skill's Action names a registered check
                // function.
                if (info != null && !buff.Removed && buff.Enabled && buff.RestAutoCastTime <= 0
                    && mCfgTableSkillCast.TryGet(info.checkSkillId, out skillCfg) && msBuffCheck.TryGetValue(skillCfg.Action, out checkBuff))
                {
                    Actor otherActor = null;
                    // Between checks, ProgressAddRate and TmpOtherActor keep the values from the
                    // last check, starting from whatever the buff held before its first check.
                    bool inCD = GetSkillCDFrame(skillCfg) > mGame.FrameCount;
                    if (!inCD)
                    {
                        SetSkillCDFrame(skillCfg, mGame.FrameCount + skillCfg.CDFrame);
                        buff.ProgressAddRate = checkBuff(this, ref otherActor, skillCfg) ? info.trueAddRate : info.falseAddRate;
                        buff.TmpOtherActor = otherActor;
                    }

                    buff.Progress += buff.ProgressAddRate;

                    // A negative rate can drain the meter, and it is clamped at 0.
                    if (buff.Progress < 0)
                    {
                        buff.Progress = 0;
                    }
                    else if (buff.Progress >= info.maxValue)
                    {
                        // The meter resets to 0 instead of carrying over. With maxValue 100 and
                        // rate 30 it goes 30, 60, 90, then 120, which triggers and resets to 0.
                        buff.Progress = 0;
                        buff.Trigger(buff.TmpOtherActor);
                    }
                }
            }
        }

        public bool AddParamBuff(Actor caster, BuffAdd buffAdd)
        {
            return AddBuff(caster, buffAdd.BuffId, buffAdd.BuffFrame);
        }

        public bool AddParamBuff(Actor caster, BuffAdd buffAdd, Action<ConfigBuffLine> onBuffRemoved)
        {
            return AddBuff(caster, buffAdd.BuffId, buffAdd.BuffFrame, onBuffRemoved);
        }

        /// <summary>
        /// Adds the entries in order and ignores individual failures. It always returns true, and a
        /// null array does nothing.
        /// </summary>
        public bool AddParamBuff(Actor caster, BuffAdd[] buffAddArray, Action<ConfigBuffLine> onBuffRemoved = null)
        {
            if (buffAddArray == null)
                return true;
            for (int i = 0; i < buffAddArray.Length; i++)
            {
                AddParamBuff(caster, buffAddArray[i], onBuffRemoved);
            }

            return true;
        }

        /// <summary>
        /// Deletes one buff per entry, the first with that id in list order. It always returns
        /// true.
        /// </summary>
        public bool DelParamBuff(BuffAdd[] buffAddArray)
        {
            if (buffAddArray == null)
                return true;
            for (int i = 0; i < buffAddArray.Length; i++)
            {
                DelBuff(buffAddArray[i].BuffId);
            }

            return true;
        }

        /// <summary>
        /// An existing buff is toggled. A missing buff is added only when enable is true, so
        /// disabling never creates one. A newly added buff's Enabled follows its AutoEnabled
        /// setting, not enable.
        /// </summary>
        public bool SetOrAddParamBuffEnabled(Actor caster, BuffAdd[] buffAddArray, bool enable)
        {
            if (buffAddArray == null)
                return true;
            for (int i = 0; i < buffAddArray.Length; i++)
            {
                ActorBuff buff = FindBuff(buffAddArray[i].BuffId);
                if (buff == null)
                {
                    if (enable)
                        AddParamBuff(caster, buffAddArray[i]);
                }
                else
                {
                    buff.Enabled = enable;
                }
            }

            return true;
        }

        /// <summary>
        /// Param1 is truncated to a buff id, and Param2 is read as seconds and converted to frames
        /// with truncation. A Param2 of 0 or less gives a permanent buff.
        /// </summary>
        public bool AddParamBuff(Actor caster, double param1, double param2)
        {
            return AddBuff(caster, (int)param1, (int)(param2 * LogicConst.FPS));
        }

        /// <summary>
        /// First applies the config's Append rule against an existing buff with the same id.
        /// TimePlus and TimeMax extend the existing buff and create nothing, Override deletes it,
        /// Skip keeps it, and None allows duplicates. It then inserts the new buff in end order,
        /// registers it for auto-cast or auto-enable, and removes buffs that overwrite this id.
        /// </summary>
        public bool AddBuff(Actor caster, int id, int frame, Action<ConfigBuffLine> onBuffDel = null)
        {
            ConfigBuffLine buffCfg;
            if (!ConfigMgr.GetTextCfg<ConfigBuff>().TryGet(id, out buffCfg))
            {
                if (LogicUtil.IsShowLog)
                    LogicUtil.LogWarning("Buff[{0}] not found!", id);
                return false;
            }

            switch (buffCfg.Append)
            {
                // Each helper returns false only when no buff with this id exists. Execution then
                // falls through and creates a new buff.
                case BuffAppend.TimePlus: if (BuffAppendTimePlus(id, frame)) return true; break;
                case BuffAppend.TimeMax: if (BuffAppendTimeMax(id, frame)) return true; break;
                case BuffAppend.Override: DelBuff(id); break;
                // Skip keeps the existing buff untouched; the new frame count and onBuffDel are
                // dropped.
                case BuffAppend.Skip: if (FindBuff(id) != null) return true; break;
                case BuffAppend.None: break;
                // An unknown Append value is refused instead of being treated as None.
                default: if (LogicUtil.IsShowLog) LogicUtil.LogWarning("BuffAppend({0}) unknown!", buffCfg.Append); return false;
            }

            ActorBuff actorBuff = new ActorBuff(caster, this, buffCfg, onBuffDel);
            // Example: at FrameCount 500, frame 90 gives EndFrame 590. Frame 0 or less stores
            // int.MaxValue, which InsertBuff places at the tail and the append helpers treat as
            // never extendable.
            if (frame <= 0)
            {
                actorBuff.EndFrame = int.MaxValue;
            }
            else
            {
                actorBuff.EndFrame = mGame.FrameCount + frame;
            }
            // BuffFrame keeps the requested duration, while EndFrame holds the absolute frame.
            actorBuff.BuffFrame = frame;
            InsertBuff(actorBuff);

            if (buffCfg.AutoCast != AutoCastType.None)
            {
                List<ActorBuff> autoCast = mAutoCast[(int)buffCfg.AutoCast];
                if (autoCast == null)
                    mAutoCast[(int)buffCfg.AutoCast] = autoCast = new List<ActorBuff>();
                autoCast.Add(actorBuff);
            }
            // With AutoEnabled None the buff is on at once. Otherwise Enabled stays as the
            // constructor left it until CheckAutoEnabled sets it for that condition.
            if (actorBuff.Cfg.AutoEnabled == AutoEnabledType.None)
            {
                actorBuff.Enabled = true;
            }
            else
            {
                List<ActorBuff> autoEnabled = mAutoEnabled[(int)buffCfg.AutoEnabled];
                if (autoEnabled == null)
                    mAutoEnabled[(int)buffCfg.AutoEnabled] = autoEnabled = new List<ActorBuff>();
                autoEnabled.Add(actorBuff);
            }

            // Runs after insertion and removes every buff whose OverWriteBuff lists this id.
            OverWriteBuff(id);
            return true;
        }

        /// <summary>
        /// Keeps mBufferList sorted by ascending EndFrame. Example: with ends 100, 200 and a
        /// permanent buff, a new 150 goes before 200. A timed buff goes before the first node with
        /// an equal or later end, so among equal ends the newest comes first. Permanent buffs skip
        /// the scan. buff.Node must not already be in a list, which is why the append helpers
        /// remove it first.
        /// </summary>
        private void InsertBuff(ActorBuff buff)
        {
            if (buff.EndFrame < int.MaxValue)
            {
                for (LinkedListNode<ActorBuff> node = mBufferList.First; node != null; node = node.Next)
                {
                    if (node.Value.EndFrame >= buff.EndFrame)
                    {
                        // Both the insert here and the append at the tail set mBuffChanged.
                        mBufferList.AddBefore(node, buff.Node);
                        mBuffChanged = true;
                        return;
                    }
                }
            }

            mBufferList.AddLast(buff.Node);
            mBuffChanged = true;
        }

        /// <summary>
        /// Linear scan in list order. Duplicates of one id (possible under Append None) resolve to
        /// the one ending soonest.
        /// </summary>
        internal ActorBuff FindBuff(int id)
        {
            for (LinkedListNode<ActorBuff> node = mBufferList.First; node != null; node = node.Next)
            {
                if (node.Value.Cfg.Id == id)
                {
                    return node.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Ids are collected first and deleted afterwards, because DelBuff unlinks nodes and would
        /// break the walk over mBufferList. mTmpRemoveBuffIdList is a shared scratch list, cleared
        /// on each call.
        /// </summary>
        internal void OverWriteBuff(int id)
        {
            mTmpRemoveBuffIdList.Clear();
            for (LinkedListNode<ActorBuff> node = mBufferList.First; node != null; node = node.Next)
            {
                int[] overWriteBuff = node.Value.Cfg.OverWriteBuff;
                if (overWriteBuff != null)
                {
                    for (int i = 0; i < overWriteBuff.Length; i++)
                    {
                        if (overWriteBuff[i] == id)
                            mTmpRemoveBuffIdList.Add(node.Value.Cfg.Id);
                    }
                }
            }

            // One DelBuff per collected id. If two buffs with the same id both matched, both are
            // removed.
            for (int i = 0; i < mTmpRemoveBuffIdList.Count; i++)
            {
                DelBuff(mTmpRemoveBuffIdList[i]);
            }
        }

        /// <summary>
        /// Example: EndFrame 300 and frame 60 give 360. A non-positive frame makes the buff
        /// permanent. The node is unlinked and reinserted to keep the list sorted. The existing
        /// buff keeps its BuffFrame.
        /// </summary>
        private bool BuffAppendTimePlus(int id, int frame)
        {
            ActorBuff buff = FindBuff(id);
            if (buff == null)
                return false;
            // A permanent buff can't be extended further, but true still stops AddBuff from adding
            // a second one.
            if (buff.EndFrame >= int.MaxValue)
                return true;
            if (frame <= 0)
            {
                buff.EndFrame = int.MaxValue;
            }
            else
            {
                buff.EndFrame += frame;
            }

            mBufferList.Remove(buff.Node);
            InsertBuff(buff);
            return true;
        }

        /// <summary>
        /// Moves the end to whichever is later: the current end or now + frame. Example: at
        /// FrameCount 500 with EndFrame 560, frame 90 gives 590 and replaces it, while frame 30
        /// gives 530 and changes nothing. Both cases return true, so AddBuff creates no new buff.
        /// </summary>
        private bool BuffAppendTimeMax(int id, int frame)
        {
            ActorBuff buff = FindBuff(id);
            if (buff == null)
                return false;
            if (buff.EndFrame >= int.MaxValue)
                return true;
            if (frame <= 0)
            {
                buff.EndFrame = int.MaxValue;
            }
            else if ((frame += mGame.FrameCount) > buff.EndFrame)
            {
                buff.EndFrame = frame;
            }
            else
                return true;

            mBufferList.Remove(buff.Node);
            InsertBuff(buff);
            return true;
        }

        /// <summary>
        /// Removes only the first buff with this id. It returns false when none is found or it was
        /// already removed.
        /// </summary>
        public bool DelBuff(int id)
        {
            ActorBuff buff = FindBuff(id);
            return buff != null && RemoveBuff(buff);
        }

        /// <summary>
        /// The Removed flag makes removal happen once per buff. The buff is also disabled and
        /// dropped from its auto-enable and auto-cast lists. A list that becomes empty is set to
        /// null, which the lookups elsewhere treat as "type unused".
        /// </summary>
        protected bool RemoveBuff(ActorBuff buff)
        {
            if (buff.Removed)
                return false;
            mBuffChanged = true;
            mBufferList.Remove(buff.Node);
            buff.Removed = true;

            ConfigBuffLine cfg = buff.Cfg;
            buff.Enabled = false;

            // Lists are indexed by the config's enum values, including None. The buff was never
            // added under None, so Remove just returns false there.
            List<ActorBuff> autoEnabled = mAutoEnabled[(int)cfg.AutoEnabled];
            if (autoEnabled != null && autoEnabled.Remove(buff) && autoEnabled.Count <= 0)
                mAutoEnabled[(int)cfg.AutoEnabled] = null;
            autoEnabled = mAutoCast[(int)cfg.AutoCast];
            if (autoEnabled != null && autoEnabled.Remove(buff) && autoEnabled.Count <= 0)
                mAutoCast[(int)cfg.AutoCast] = null;

            return true;
        }

        /// <summary>
        /// Refills and returns the same cached list on every get, so a caller must not keep it
        /// across gets or write to it.
        /// </summary>
        public List<IBuff> BuffList
        {
            get
            {
                mBuffList.Clear();
                for (LinkedListNode<ActorBuff> node = mBufferList.First; node != null; node = node.Next)
                {
                    mBuffList.Add(node.Value);
                }

                return mBuffList;
            }
        }

        /// <summary>
        /// No duplicate check: adding the same halo id twice yields two halos in mHaloList.
        /// </summary>
        protected bool AddHalo(int id)
        {
            ConfigHaloLine haloCfg;
            if (!ConfigMgr.GetTextCfg<ConfigHalo>().TryGet(id, out haloCfg))
            {
                if (LogicUtil.IsShowLog)
                    LogicUtil.LogWarning("Halo[{0}] not found!", id);
                return false;
            }

            ActorHalo halo = new ActorHalo(this, haloCfg);
            mHaloList.Add(halo);

            return true;
        }

        #endregion

        #region prop

        /// <summary>
        /// With add false, each property is reverted. What reverting means is up to each function;
        /// PropBuff, for one, does nothing on revert.
        /// </summary>
        private void DoProps(PropAddDef[] props, bool add)
        {
            if (props == null)
                return;
            for (int i = 0; i < props.Length; i++)
            {
                PropAddDef prop = props[i];
                PropAddFunc func = prop.Func<PropAddFunc>();
                if (func != null)
                    func(this, add, prop);
            }
        }

        /// <summary>
        /// Stores the function under its method name minus the "Prop" prefix, so PropBuff is keyed
        /// "Buff". Assigning through the indexer replaces any earlier function with that key.
        /// </summary>
        private static void AddSpecialProp(PropAddFunc func)
        {
            string funcName = func.Method.Name;
            LogicUtil.Assert(funcName.StartsWith("Prop"));
            msPropAddFunc[funcName.Substring(4)] = func;
        }

        /// <summary>
        /// Fills the shared msDefaultProp from the property definition table. Names with no setter
        /// are logged and skipped.
        /// </summary>
        public static void InitDefaultProp()
        {
            foreach (ConfigPropDefLine line in ConfigMgr.GetTextCfg<ConfigPropDef>().All)
            {
                PropSetFunc func;
                if (msPropSetFunc.TryGetValue(line.Name, out func))
                {
                    func(msDefaultProp, line.Value);
                }
                else
                {
                    if (LogicUtil.IsShowLog)
                        LogicUtil.LogWarning(string.Format("属性[{0}]无效！", line.Name));
                }
            }
        }

        private static void InitProp()
        {
            AddSpecialProp(PropBuff);
        }

        /// <summary>
        /// The buff is added only when the prop is applied, and removing the prop leaves the buff
        /// in place.
        /// </summary>
        private static void PropBuff(Actor actor, bool add, PropAddDef cfg)
        {
            if (!add)
                return;
            actor.AddParamBuff(actor, cfg.Param1, cfg.Param2);
        }

        #endregion

        #region qte

        /// <summary>
        /// Ignored while no QTE is active.
        /// </summary>
        public void OnQTEResult(QTEResult result)
        {
            if (mCurQTE == null)
                return;
            // The current action is captured before HandleResult. A failure then breaks the action
            // only if that same action is still running afterwards.
            ActionBase curAction = mCurAction;
            mCurQTE.HandleResult(result);
            if (result == QTEResult.Failed && mCurAction != null && mCurAction == curAction)
            {
                CheckBreakCurAction(ActionBreakEvent.QTEFailed);
            }
        }

        public void DestroyQTE()
        {
            if (mCurQTE != null)
                mCurQTE.Destroy();
        }
        #endregion

        #region cast

        /// <summary>
        /// The overload picks the table by value type: int casts go to msSkillClick and bool casts
        /// to msSkillPress.
        /// </summary>
        protected static void AddCastT<T>(CastFunc<T, int> func) where T : Actor
        {
            _AddCastT(msSkillClick, func);
        }

        protected static void AddCastT<T>(CastFunc<T, bool> func) where T : Actor
        {
            _AddCastT(msSkillPress, func);
        }

        /// <summary>
        /// Keyed by method name. CheckProgressAutoCast looks a function up by its check skill's
        /// Action string, and Add throws on a repeated name.
        /// </summary>
        private static void AddCheck(CheckFunc func)
        {
            msBuffCheck.Add(func.Method.Name, func);
        }

        private static void _AddCastT<Ta, Tv>(Dictionary<string, CastFunc<Tv>> dict, CastFunc<Ta, Tv> func) where Ta : Actor
        {
            // Delegates are keyed by method name, which is also the skill Action string.
            // Dictionary.Add throws on a duplicate name. An actor of another class cannot cast it.
            dict.Add(func.Method.Name, (a, v, c, i) => a is Ta && func(((Ta)a), ((Tv)v), c, i));
        }

        /// <summary>
        /// Missing config or missing delegate returns false, and logs only for real casts. For a
        /// direct real cast that succeeds, the CD runs to FrameCount + CDFrame, one charge is
        /// spent, and cost energy is spent, both floored at 0.
        /// </summary>
        private bool _SkillCast<T>(Dictionary<string, CastFunc<T>> dict, string type, Actor owner, int id, T value, bool isTry)
        {
            ConfigSkillCastLine cfg;
            if (!mCfgTableSkillCast.TryGet(id, out cfg))
            {
                if (LogicUtil.IsShowLog && !isTry)
                    LogicUtil.LogWarning("{0}Skill [{1}] not found!", type, id);
                return false;
            }

            CastFunc<T> func;
            if (!dict.TryGetValue(cfg.Action, out func))
            {
                if (LogicUtil.IsShowLog && !isTry)
                    LogicUtil.LogWarning("{0}Skill {1}[{2}] not found!", type, cfg.Action, cfg.Id);
                return false;
            }

            if (LogicUtil.IsShowLog && !isTry)
                LogicUtil.LogDebug("{3}:[{4}]{0}Skill {1}[{2}]", type, cfg.Action, cfg.Id, owner.Player.CtrlId, owner.Game.FrameCount);
            // Skills with a wind-up (BeforeFrame > 0) are only checked here and run when the
            // wind-up action ends: the CD starts now, but charges and energy are not spent on this
            // path. Dry runs (isTry) always take the direct path, so they never start a CD.
            if (isTry || cfg.BeforeFrame <= 0)
            {
                bool succ = func(owner, value, cfg, isTry);

                if (!isTry)
                    if (succ)
                    {
                        // set cd
                        owner.SetSkillCDFrame(cfg, owner.mGame.FrameCount + cfg.CDFrame);

                        // 次数
                        if (cfg.Count > 0)
                        {
                            // Example: 3 charges become 2, and 0 stays 0.
                            SetSkillCount(cfg, Math.Max(0, GetSkillCount(cfg) - 1));
                        }

                        // 能量
                        if (cfg.Energy != null)
                        {
                            KeyValuePair<double, double> energy = GetSkillEnergy(cfg);
                            // The max (Key) is kept. Example: (100, 30) with cost 50 becomes (100,
                            // 0).
                            SetSkillEnergy(cfg, new KeyValuePair<double, double>(energy.Key, Math.Max(0, energy.Value - cfg.Energy.cost)));
                        }
                    }

                return succ;
            }
            else
            {
                // The delegate runs in try mode as a check. ActionBeforeSkillCast is handed the
                // delegate to run for real later.
                if (!func(owner, value, cfg, true))
                    return false;
                owner.SetSkillCDFrame(cfg, owner.mGame.FrameCount + cfg.CDFrame);
                new ActionBeforeSkillCast<T>(owner, value, cfg, func);
                return true;
            }
        }

        private static void AddCast(CastFunc<int> func)
        {
            msSkillClick.Add(func.Method.Name, func);
        }

        private static void AddCast(CastFunc<bool> func)
        {
            msSkillPress.Add(func.Method.Name, func);
        }

        /// <summary>
        /// Starts an after-cast action only when AfterFrame is positive and no action is running. A
        /// running action makes it log an error and skip the after-cast step.
        /// </summary>
        protected void HandleAfterSkillCast(ConfigSkillCastLine cfg)
        {
            if (cfg.AfterFrame <= 0)
                return;
            if (mCurAction != null)
            {
                LogicUtil.LogError("HandleAfterSkillCast {0} error, action '{1}' executing!", cfg.Action, mCurAction.GetType().Name);
                return;
            }

            new ActionAfterSkillCast(this, cfg);
        }

        /// <summary>
        /// Runs once, before Actor is first used. It registers the "Buff" prop function, the base
        /// cast delegates under their method names (each name must match a skill Action string),
        /// and the check functions.
        /// </summary>
        static Actor()
        {
            InitProp();
            AddCast(CastSelfBuff);
            AddCast(CastRemoveSelfBuff);
            AddCast(CastJumpTest);
            AddCast(CastAutoPathTest);
            AddCast(CastChangeAI);
            AddCast(CastCrossWindow);
            AddCast(CastAllSurvivorsBuff);
            AddCast(CastReady);
            AddCast(CastAutoPath);
            AddCast(CastPlayAnim);
            AddCast(CastEmpty);
            AddCast(CastReduceSkillCd);
            AddCast(CastRepairAll);
            AddCast(CastUnlockAllExitGate);
            RegeditBuffCheckFunc();
        }

        /// <summary>
        /// Like most casts below, a dry run reports success with no side effect.
        /// </summary>
        protected static bool CastSelfBuff(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.AddParamBuff(owner, cfg.BuffAdd);
            return true;
        }

        /// <summary>
        /// Param1 is truncated to a buff id, and only the first buff with that id is removed.
        /// </summary>
        private static bool CastRemoveSelfBuff(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.DelBuff((int)cfg.Param1);
            return true;
        }

        /// <summary>
        /// cfg.BuffAdd is read without a null check, so it must be set for this Action.
        /// </summary>
        private static bool CastAllSurvivorsBuff(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            BuffAdd[] buffAddArray = cfg.BuffAdd;
            for (int i = 0; i < buffAddArray.Length; i++)
            {
                owner.mGame.AddParamBuffToAllSurvivors(owner, buffAddArray[i].BuffId, buffAddArray[i].BuffTime);
            }

            return true;
        }

        private static bool CastJumpTest(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.Jump();
            return true;
        }

        private static bool CastAutoPathTest(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            List<Survivor> survivors = owner.Game.Physics.GetRangeSurvivors(owner.mPos, 1e6, SurvivorStatus.All, false);
            for (int i = 0; i < survivors.Count; i++)
            {
                if (survivors[i] != owner)
                    owner.AutoPath(survivors[i].Pos, 1.2);
            }

            return true;
        }

        private static bool CastChangeAI(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            owner.Player.SetAITreeName(cfg.ParamStr);
            return true;
        }

        /// <summary>
        /// Acts only on odd count values, such as 1 or 3. Even values and dry runs return true with
        /// no effect. CastAutoPath and CastPlayAnim below follow the same rule.
        /// </summary>
        private static bool CastReady(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (count % 2 == 0 || isTry)
                return true;
            owner.RemoveBornFixBuff();
            return true;
        }

        /// <summary>
        /// Validates even in try mode. A dry run fails when the actor can't move or isn't grounded,
        /// is a killer that is Catching, is a survivor that is falling or lifted, or has no "Cross"
        /// window to operate.
        /// </summary>
        private static bool CastCrossWindow(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (owner == null || !owner.CanMove || !owner.IsGrounded
                || (owner.IsKiller && owner.Killer.Catching)
                || (owner.IsSurvivor && owner.Survivor.InStatus(SurvivorStatus.Fall | SurvivorStatus.Lifted)))
                return false;

            OperatingArea area;
            Window window = owner.GetCanOperateObject<Window>("Cross", out area, "");
            if (window == null)
                return false;
            if (!isTry)
                new ActionAcrossWindow(owner, cfg, window, area);
            return true;
        }

        private static bool CastAutoPath(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (count % 2 == 0 || isTry)
                return true;
            owner.AutoPath(V3.Parse(cfg.ParamStr), 0.05f);
            return true;
        }

        private static bool CastPlayAnim(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (count % 2 == 0 || isTry)
                return true;
            owner.CastEvent(LogicGame.EventType.PlayAnim, UnionParam.Ctor(cfg.ParamStr));
            return true;
        }

        private static bool CastEmpty(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            return true;
        }

        /// <summary>
        /// Moves the target skill's CD end back by Param2 of its full CDFrame. Example: end 1000,
        /// CDFrame 300 and Param2 0.5 give 850. It fails when the target is unknown or its CD frame
        /// is 0 or less, and it runs these checks in try mode too.
        /// </summary>
        private static bool CastReduceSkillCd(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            int skillId = (int)cfg.Param1;
            double reduceRate = cfg.Param2;
            ConfigSkillCastLine skillCfg;
            if (!owner.mCfgTableSkillCast.TryGet(skillId, out skillCfg))
                return false;
            int cdFrame = owner.GetSkillCDFrame(skillCfg);
            if (cdFrame <= 0)
                return false;
            if (!isTry)
                owner.SetSkillCDFrame(skillCfg, cdFrame - (int)(skillCfg.CDFrame * reduceRate));
            return true;
        }

        /// <summary>
        /// Finds FireworksMachine items within a 999999 radius and sets each one's progress to
        /// Param1. CastUnlockAllExitGate does the same for ExitGate.
        /// </summary>
        private static bool CastRepairAll(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            List<MapObj> objs = owner.Game.Physics.GetSceneItemsAround<FireworksMachine>(owner.Pos, 999999, true);
            for (int i = 0; i < objs.Count; i++)
            {
                FireworksMachine machine = objs[i] as FireworksMachine;
                if (machine != null)
                    machine.GM_SetProgress(cfg.Param1);
            }

            return true;
        }

        private static bool CastUnlockAllExitGate(Actor owner, int count, ConfigSkillCastLine cfg, bool isTry)
        {
            if (isTry)
                return true;
            List<MapObj> objs = owner.Game.Physics.GetSceneItemsAround<ExitGate>(owner.Pos, 999999, true);
            for (int i = 0; i < objs.Count; i++)
            {
                ExitGate gate = objs[i] as ExitGate;
                if (gate != null)
                    gate.GM_SetProgress(cfg.Param1);
            }

            return true;
        }
        #endregion

        #region buff

        /// <summary>
        /// Registers the check functions that progress buffs select through their check skill's
        /// Action string.
        /// </summary>
        private static void RegeditBuffCheckFunc()
        {
            AddCheck(CheckSeenKiller);
            AddCheck(CheckIdle);
        }
        #endregion
    }
}
