namespace Logic
{
    using System.Runtime.CompilerServices;

    internal class GameClassic : BaseGameMode
    {
        private int mActivateExitHoleNeedKillCnt;

        public GameClassic(LogicGame game) : base(game)
        {
        }

        /// <summary>
        /// The hunter wins with at least two kills and the configured score; an escaper wins only
        /// by escaping with the configured score.
        /// </summary>
        public override bool CalcActorResult(IActor actor)
        {
            ConfigMisc textCfg = ConfigMgr.GetTextCfg<ConfigMisc>();
            int num = textCfg["survivor_win_score"].ValueInt;
            int num2 = textCfg["killer_win_score"].ValueInt;
            if (actor.IsKiller)
            {
                return (actor.Killer.KillNum >= 2) && (actor.Killer.TotalScore >= num2);
            }
            if (actor.IsSurvivor)
            {
                return (actor.Survivor.Status == SurvivorStatus.Escaped) && (actor.Survivor.TotalScore >= num);
            }
            LogicUtil.LogError("游戏角色既非挑战者，也非馆长", new object[0]);
            // An actor that is neither role counts as a winner, after logging an error.
            return true;
        }

        public override void CalcGameResult()
        {
            bool flag = false;
            // flag2 marks the first survivor, so flag ends up true only when every survivor is
            // escaped, dead, hung up or removed; with no survivors flag stays false.
            bool flag2 = true;
            int num = 0;
            int num2 = 0;
            for (int i = 0; i < base.mGame.Survivors.Count; i++)
            {
                Survivor survivor = base.mGame.Survivors[i];
                if (survivor.Status == SurvivorStatus.Dead)
                {
                    num++;
                }
                if (!survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
                {
                    num2++;
                }
                if (flag2)
                {
                    flag = survivor.InStatus(SurvivorStatus.Escaped | SurvivorStatus.Dead | SurvivorStatus.HangUp) || survivor.Removed;
                    flag2 = false;
                }
                else
                {
                    flag = flag && (survivor.InStatus(SurvivorStatus.Escaped | SurvivorStatus.Dead | SurvivorStatus.HangUp) || survivor.Removed);
                }
            }
            // The exit hole unlocks once enough escapers are dead or when exactly one escaper is
            // left neither dead nor escaped.
            if ((num >= this.mActivateExitHoleNeedKillCnt) || (num2 == 1))
            {
                base.mGame.UnlockExitHoleAvailable = true;
            }
            // The result event fires when no survivor can still act or when the game has already
            // stopped running.
            if (flag || !base.mGame.IsRunning)
            {
                for (int j = 0; j < base.mGame.Actors.Count; j++)
                {
                    Actor actor = base.mGame.Actors[j];
                    if (actor != null)
                    {
                        actor.CastEvent(LogicGame.EventType.GameResult, null);
                        // At a natural end, escapers still hung up are killed so they count as
                        // dead in the results.
                        if (flag && ((actor is Survivor) && (actor.Survivor.Status == SurvivorStatus.HangUp)))
                        {
                            (actor as Survivor).SetDie();
                        }
                    }
                }
                base.mGame.StopGame();
            }
        }

        public override void Init()
        {
            this.mActivateExitHoleNeedKillCnt = ConfigMgr.FightMisc["ExitHoleOpen"].ValueInt;
        }

        public override void Update()
        {
        }
    }
}
