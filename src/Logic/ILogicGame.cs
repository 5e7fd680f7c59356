/*
 * Contract of a running match: commands enter through DoCmd, Update advances the match, StopGame
 * and ResumeGame halt and continue it, and IsRunning, FrameCount and the time values report where
 * it stands. Callers also read the map and rule configs, physics and path finding, the actor
 * lists, exit and surrender state, and the counts sent with the result.
 */
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// The running match as its players and views drive it (LogicGame implements it).
    /// </summary>
    interface ILogicGame
    {
        void DoCmd(CtrlCmd c);

        /// <summary>
        /// CallBack has a setter, so the receiver of the match's events can be swapped while the
        /// game exists.
        /// </summary>
        LogicGame.EventCallBack CallBack { get; set; }
        void SetMyCtrlId(int ctrlId);
        /// <summary>
        /// The stream parameter is optional and defaults to null, so SetRecord() can be called with
        /// no argument.
        /// </summary>
        void SetRecord(System.IO.Stream stream = null);
        void Update();
        void StopGame();
        void ResumeGame();
        bool IsRunning { get; }
        int FrameCount { get; }
        double GameTime { get; }
        double RemainTime { get; }

        ConfigMap CurMap { get; }
        ConfigMapListLine CurMapList { get; }
        ConfigTiledMap CurTiledMap { get; }
        ConfigGameRuleLine CfgGameRule { get; }
        BaseGameMode CurGameMode { get; }
        Physics Physics { get; }
        PathFinder PathFinder { get; }

        List<Actor> Actors { get; }
        List<Survivor> Survivors { get; }
        List<Killer> Killers { get; }

        LogicGame.EventNotifyParam eventNotifyParam { get; }

        int TotalFireworkMachineCnt { get; }
        int FixedFireworkMachineCnt { get; }
        bool UnlockGateAvailable { get; }
        double ExitGateUnLockStageRatio { get; }
        bool ShowExitHoleAvailable { get; }
        bool UnlockExitHoleAvailable { get; }

        // Surrender vote
        bool CanSurrender { get; }
        bool CanLogicVote { get; }
        bool CanViewVote { get; }
        double RemainCDTime { get; }
        double RemainValidTime { get; }
        int SurrenderValidTime { get; }
        /// <summary>
        /// surrenderParam and eventNotifyParam are nested LogicGame types, so this interface is
        /// tied to the concrete LogicGame class.
        /// </summary>
        LogicGame.SurrenderParam surrenderParam { get; }

        // Counts reported with the match result
        int ExitHoleOpenNum { get; }
        int FirstFindEnemy { get; }
        int FirstFindFireworksMachine { get; }
        List<int> FireMachineRepairedFrame { get; }
        List<int> SurvivorDeadFrame { get; }
        int FourSurvivorLockerOnCellarChair { get; }
    }
}
