/*
 * Decides the outcome of the classic mode. CalcGameResult counts dead and still-active survivors
 * to unlock the exit hole and, once every survivor is settled or the game stops running,
 * broadcasts the result and stops the game. CalcActorResult judges each actor against kill count,
 * escape status and configured score thresholds. Init must run first so that the kill threshold is
 * loaded.
 */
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
        /// A killer wins with at least two kills and the configured killer score, and a survivor
        /// wins only if escaped with the configured survivor score. Any other actor logs an error
        /// and counts as a winner.
        /// </summary>
        public override bool CalcActorResult(IActor actor)
        {
            ConfigMisc textCfg = ConfigMgr.GetTextCfg<ConfigMisc>();
            int survivorWinScore = textCfg["survivor_win_score"].ValueInt;
            int killerWinScore = textCfg["killer_win_score"].ValueInt;
            if (actor.IsKiller)
            {
                return (actor.Killer.KillNum >= 2) && (actor.Killer.TotalScore >= killerWinScore);
            }
            if (actor.IsSurvivor)
            {
                return (actor.Survivor.Status == SurvivorStatus.Escaped) && (actor.Survivor.TotalScore >= survivorWinScore);
            }
            LogicUtil.LogError("游戏角色既非挑战者，也非馆长", new object[0]);
            return true;
        }

        public override void CalcGameResult()
        {
            bool allSettled = false;
            // isFirstSurvivor marks the first survivor, so allSettled ends up true only when every
            // survivor is escaped, dead, hung up or removed; with no survivors allSettled stays false.
            bool isFirstSurvivor = true;
            // deadCount includes only Dead, while activeCount includes anyone neither dead nor
            // escaped, so hung-up and removed survivors still count as active.
            int deadCount = 0;
            int activeCount = 0;
            for (int i = 0; i < base.mGame.Survivors.Count; i++)
            {
                Survivor survivor = base.mGame.Survivors[i];
                if (survivor.Status == SurvivorStatus.Dead)
                {
                    deadCount++;
                }
                if (!survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
                {
                    activeCount++;
                }
                if (isFirstSurvivor)
                {
                    allSettled = survivor.InStatus(SurvivorStatus.Escaped | SurvivorStatus.Dead | SurvivorStatus.HangUp) || survivor.Removed;
                    isFirstSurvivor = false;
                }
                else
                {
                    allSettled = allSettled && (survivor.InStatus(SurvivorStatus.Escaped | SurvivorStatus.Dead | SurvivorStatus.HangUp) || survivor.Removed);
                }
            }
            // With a threshold of 2, one death among four survivors opens the hole only if exactly
            // one survivor is left active. Before Init the threshold is 0, so the hole always
            // opens.
            if ((deadCount >= this.mActivateExitHoleNeedKillCnt) || (activeCount == 1))
            {
                base.mGame.UnlockExitHoleAvailable = true;
            }
            if (allSettled || !base.mGame.IsRunning)
            {
                for (int j = 0; j < base.mGame.Actors.Count; j++)
                {
                    Actor actor = base.mGame.Actors[j];
                    if (actor != null)
                    {
                        actor.CastEvent(LogicGame.EventType.GameResult, null);
                        // Hung-up survivors die only when the game ends because all survivors are
                        // settled, not when it stops for another reason.
                        if (allSettled && ((actor is Survivor) && (actor.Survivor.Status == SurvivorStatus.HangUp)))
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
