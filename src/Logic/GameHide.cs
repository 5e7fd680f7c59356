/*
 * Runs a timed, round-based hide mode. Init parses the round list from the game rule into
 * cumulative end frames and starts the first round, and Update advances rounds as the frame count
 * passes each end frame. Each round switch calls a handler chosen by round id, which gives
 * survivors wand skill charges and, in some rounds, respawns or changes the killers; it then casts
 * a round-change event to every actor. After the last round, Update asks the game for a result
 * check, and CalcGameResult lets living survivors escape, so the killer wins only if all survivors
 * are dead.
 */
namespace Logic
{
    using System;
    using System.Collections.Generic;

    internal class GameHide : BaseGameMode
    {
        /// <summary>
        /// Rounds in order; each endFrame counts from the start of the game, not from the start of
        /// its round.
        /// </summary>
        private List<ProcessStruct> mProcessList;
        private int mCurrentProcessIndex;
        private ProcessStruct mCurProcess;
        private ConfigSkillCastLine mWandSkillCfg;
        /// <summary>
        /// These defaults are overwritten in Init by the game rule parameters.
        /// </summary>
        private int mInitWandCnt = 2;
        private int mRoundAddWandCnt = 1;
        private int mRoundStartFrame;
        /// <summary>
        /// Set to -1 after the last round, which stops Update from advancing further.
        /// </summary>
        private int mRoundEndFrame;
        private bool mKillerWin;
        private List<Actor.PlayerCtrl> mCacheList;

        public GameHide(LogicGame game) : base(game)
        {
        }

        /// <summary>
        /// Dead survivors keep their charge count unchanged.
        /// </summary>
        private void AddRoundWandCnt(Survivor actor, int addCnt)
        {
            if (!actor.InStatus(SurvivorStatus.Dead))
            {
                int skillCount = actor.GetSkillCount(this.mWandSkillCfg);
                actor.SetSkillCount(this.mWandSkillCfg, skillCount + addCnt);
            }
        }

        /// <summary>
        /// Depends on mKillerWin set by CalcGameResult; a survivor wins only if alive and the
        /// killer did not win. Any other actor loses.
        /// </summary>
        public override bool CalcActorResult(IActor actor)
        {
            if (actor.IsKiller)
            {
                return this.mKillerWin;
            }
            if (actor.IsSurvivor)
            {
                return (!actor.Survivor.InStatus(SurvivorStatus.Dead) && !this.mKillerWin);
            }
            return false;
        }

        public override void CalcGameResult()
        {
            List<Survivor> survivors = base.mGame.Survivors;
            bool allDead = true;
            // True only after Update has moved past the last round.
            bool allRoundsDone = this.mCurrentProcessIndex == this.mProcessList.Count;
            for (int i = 0; i < survivors.Count; i++)
            {
                if (!survivors[i].InStatus(SurvivorStatus.Dead))
                {
                    allDead = false;
                    // After the last round, every living survivor escapes and receives the
                    // last-survival score.
                    if (allRoundsDone)
                    {
                        survivors[i].Escape(true);
                        survivors[i].OnBehaviorDone(BehaviourScore.LastSurvival, -1);
                    }
                }
            }
            // With no survivors allDead stays true, so the killer wins; only killers receive the
            // result event here.
            if (allDead || allRoundsDone)
            {
                this.mKillerWin = allDead;
                for (int j = 0; j < base.mGame.Killers.Count; j++)
                {
                    Killer killer = base.mGame.Killers[j];
                    if (killer != null)
                    {
                        killer.CastEvent(LogicGame.EventType.GameResult, null);
                    }
                }
                base.mGame.StopGame();
            }
        }

        public override void Init()
        {
            this.mWandSkillCfg = ConfigMgr.GetTextCfg<ConfigSkillCast>()[986];
            // A missing or mismatched wand skill only logs an error, and Init continues with it.
            if ((this.mWandSkillCfg == null) || (this.mWandSkillCfg.Action != "CastWand"))
            {
                LogicUtil.LogError("变身技能id已被更改,查看配置获取最新id", new object[0]);
            }
            this.mProcessList = new List<ProcessStruct>();
            this.mCacheList = new List<Actor.PlayerCtrl>();
            string gameTypeParam = base.mGame.CfgGameRule.GameTypeParam1;
            // int.Parse throws on text that is not an integer.
            this.mInitWandCnt = int.Parse(base.mGame.CfgGameRule.GameTypeParam2);
            this.mRoundAddWandCnt = int.Parse(base.mGame.CfgGameRule.GameTypeParam3);
            int endFrame = 0;
            char[] separator = new char[] { ';'};
            // Each entry reads id#seconds#name#killerTips#survivorTips. Seconds are truncated to
            // whole numbers before multiplying by FPS, and end frames add up: at 30 FPS, entries
            // of 30 and 60.5 seconds end at frames 900 and 2700.
            foreach (string roundParam in gameTypeParam.Split(separator))
            {
                string[] roundFields = roundParam.Split(new char[] { '#' });
                endFrame += (int) (((int) double.Parse(roundFields[1])) * LogicConst.FPS);
                this.mProcessList.Add(new ProcessStruct { id = roundFields[0], endFrame = endFrame, name = roundFields[2], killerTips = roundFields[3], survivorTips = roundFields[4] });
            }
            base.mGame.EndFrame = endFrame;
            if (this.mProcessList.Count <= 0)
            {
                LogicUtil.LogError("关卡流程参数是空", new object[0]);
            }
            else
            {
                this.mCurrentProcessIndex = 0;
                this.mCurProcess = this.mProcessList[0];
                this.mRoundStartFrame = 0;
                this.mRoundEndFrame = this.mProcessList[0].endFrame;
                // The first round's handler runs at once, with an empty previous id.
                this.OnSwitchProcess(string.Empty, this.mCurProcess.id);
            }
        }

        public override void OnPlayerJoin(Actor.PlayerCtrl player)
        {
            Actor actor = player.GetActor();
            if (actor is Survivor)
            {
                // Survivors start with the configured wand charges; other actors get none and are
                // moved to the fixed position below.
                actor.SetSkillCount(this.mWandSkillCfg, this.mInitWandCnt);
            }
            else
            {
                actor.SetPos(new V3(9999.0, 9999.0, 9999.0));
            }
        }

        /// <summary>
        /// Any damage ends the survivor's locked view; only a survivor that has fallen is scored
        /// for its survival time and then killed.
        /// </summary>
        public override void OnSurvivorDamage(Survivor survivor)
        {
            survivor.CastEvent(LogicGame.EventType.EndLockView, null);
            if (survivor.Status == SurvivorStatus.Fall)
            {
                survivor.CastEvent(LogicGame.EventType.DamageOnGameHide, null);
                ConfigBehaviorScoreLine line = ConfigMgr.GetTextCfg<ConfigBehaviorScore>()[50];
                double secondsPerStep = line.Param[0];
                double scorePerStep = line.Param[1];
                // The score grows with survival time: whole seconds divided by the first
                // parameter, times the second. For example, 120 seconds with parameters 10 and 5
                // gives 60.
                survivor.OnBehaviorDone(BehaviourScore.LastSurvival, (int) ((((long) (base.mGame.FrameCount / LogicConst.FPS)) / secondsPerStep) * scorePerStep));
                survivor.SetDie();
            }
        }

        private void OnSwitchProcess(string now, string next)
        {
            if (next == "Search_1")
            {
                this.Search_1();
            }
            else if (next == "Search_2")
            {
                this.Search_2();
            }
            else if (next == "Crazy")
            {
                this.Crazy();
            }
            for (int i = 0; i < base.mGame.Actors.Count; i++)
            {
                base.mGame.Actors[i].CastEvent(LogicGame.EventType.GameModeRoundChange, null);
            }
        }

        private void Search_1()
        {
            for (int i = 0; i < base.mGame.Survivors.Count; i++)
            {
                this.AddRoundWandCnt(base.mGame.Survivors[i], this.mRoundAddWandCnt);
            }
            // The loop runs over a copy taken before any ChangeActor call. Each killer keeps its
            // player's actor id and moves to a random born point from a newly popped group.
            List<Killer> killerSnapshot = new List<Killer>();
            killerSnapshot.AddRange(base.mGame.Killers);
            for (int j = 0; j < killerSnapshot.Count; j++)
            {
                killerSnapshot[j].ChangeActor(base.mGame.Killers[j].Actor.Player.ActorId, base.mGame.Rand<PosAndRot>(base.mGame.PopKillerBpGroup().BornPoints), new List<int>());
            }
        }

        private void Search_2()
        {
            for (int i = 0; i < base.mGame.Survivors.Count; i++)
            {
                // An alive survivor who is standing still outside a closet gets one extra charge
                // and casts the wand at once. Every survivor then gets the round increment, which
                // AddRoundWandCnt skips for the dead.
                if (!(base.mGame.Survivors[i].IsHideCloset || base.mGame.Survivors[i].IsMoving || base.mGame.Survivors[i].InStatus(SurvivorStatus.Dead)))
                {
                    this.AddRoundWandCnt(base.mGame.Survivors[i], 1);
                    base.mGame.Survivors[i].SkillClick(this.mWandSkillCfg.Id);
                }
                this.AddRoundWandCnt(base.mGame.Survivors[i], this.mRoundAddWandCnt);
            }
        }

        private void Crazy()
        {
            List<Killer> killers = base.mGame.Killers;
            for (int i = 0; i < killers.Count; i++)
            {
                // Every killer switches to actor id 1002, and then survivors get the round
                // increment.
                killers[i].ChangeActor(1002);
            }
            for (int j = 0; j < base.mGame.Survivors.Count; j++)
            {
                this.AddRoundWandCnt(base.mGame.Survivors[j], this.mRoundAddWandCnt);
            }
        }

        /// <summary>
        /// Crosses at most one round boundary per frame; reaching the end of the last round flags
        /// the game for a result check instead of switching.
        /// </summary>
        public override void Update()
        {
            if (this.mRoundEndFrame != -1)
            {
                if (base.mGame.FrameCount >= this.mRoundEndFrame)
                {
                    this.mCurrentProcessIndex++;
                    ProcessStruct prev = this.mCurProcess;
                    if (this.mCurrentProcessIndex == this.mProcessList.Count)
                    {
                        base.mGame.NotifyCheckGameResult = true;
                        this.mRoundEndFrame = -1;
                    }
                    else
                    {
                        this.mCurProcess = this.mProcessList[this.mCurrentProcessIndex];
                        this.mRoundStartFrame = this.mRoundEndFrame;
                        this.mRoundEndFrame = this.mProcessList[this.mCurrentProcessIndex].endFrame;
                        this.OnSwitchProcess(prev.id, this.mCurProcess.id);
                    }
                }
            }
        }

        public ProcessStruct CurProcess
        {
            get
            {
                return this.mCurProcess;
            }
        }

        public string NextStageName
        {
            get
            {
                // Returns empty during the last round and after it.
                if (this.mProcessList.Count > (this.mCurrentProcessIndex + 1))
                {
                    return this.mProcessList[this.mCurrentProcessIndex + 1].name;
                }
                return string.Empty;
            }
        }

        public double RoundRemainTime
        {
            get
            {
                // Seconds until the current round's end frame; RoundTime below counts seconds
                // since the round's start frame.
                return (((double) (this.mRoundEndFrame - base.mGame.FrameCount)) / LogicConst.FPS);
            }
        }

        public double RoundTime
        {
            get
            {
                return (((double) (base.mGame.FrameCount - this.mRoundStartFrame)) / LogicConst.FPS);
            }
        }
    }
}
