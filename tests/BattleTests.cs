/*
 * Drives the logic layer through the Battle harness, one match per fact: the constructor reloads
 * every table, each test builds a match from a rule, seed and actor ids, then feeds input by
 * control id and checks statuses, counters and the callback log. The first actor gets control id
 * 1, so the killer is ctrl 1 and Survivor(0) is ctrl 2. Bot matches leave the players to their AI
 * trees, while human matches are moved only by the test's input. The tables and ConfigMgr caches
 * are static and shared, so the assembly attribute turns parallel runs off. The frame counts read
 * a second as ten logic frames: the 1 s RepairStiffTime is checked as 10 frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BattleTests
{
    /// <summary>
    /// Actor ids in ConfigActor: one killer and one survivor type, reused for every survivor slot.
    /// </summary>
    const int Killer = 1002, Surv = 2001;

    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts from freshly read tables and
    /// emptied caches, including after the loader test's edited FightMisc.
    /// </summary>
    public BattleTests() { Battle.Load(); }

    /// <summary>The survivor stands at (0, -8) and the killer 1.5 behind, facing it.</summary>
    static void FaceKiller(Battle b, Survivor s)
    {
        // The killer stands 1.5 further along +z, and his rotation points down -z, straight at the
        // survivor, so a swing lands without any walking.
        s.SetPos(new V3(0, 0, -8));
        b.Killer.SetPos(new V3(0, 0, -6.5));
        b.Killer.SetRotate(0, 0, -1);
    }

    /// <summary>The frames from now until the killer, his stick held at (x, z), leaves his place
    /// (at most 30).</summary>
    static int FramesUntilTheKillerMoves(Battle b, double x, double z)
    {
        // Run checks its condition before each frame, so the count includes the frame on which he
        // first moves; a killer who never moves gives 30.
        int from = b.Game.FrameCount;
        V3 at = b.Killer.Pos;
        b.Input(1).SetMove(x, z);
        // The stick is let go once he moves, so the steps that follow start from a still killer.
        b.Run(30, () => b.Killer.Pos != at).Input(1).SetMove(0, 0);
        return b.Game.FrameCount - from;
    }

    [Fact]
    public void ClassicBotMatchEndsWithAResultAfterBothSidesPlayed()
    {
        // The rule the tutorial starts a map with: its first in MapList.
        string rule = ConfigMgr.GetTextCfg<ConfigMapList>()["1001"].GameRule[0];
        // 3000 frames is only a cap: Run stops as soon as the game stops running.
        var b = new Battle(rule, 3, new[] { Killer, Surv, Surv, Surv, Surv }).Run(3000);

        Assert.IsType<GameClassic>(b.Game.CurGameMode);
        Assert.False(b.Game.IsRunning);
        Assert.True(b.Game.FrameCount < b.Game.EndFrame, "ended before the time limit");
        // One GameResult callback for each of the five actors.
        Assert.Equal(5, b.Count("GameResult"));
        // Survivors repaired, powered and opened a gate and got out; the killer hit, carried and hung.
        Assert.True(b.Game.UnlockGateAvailable && b.Game.ExitGateOpen);
        Assert.True(b.Count("FireworkMachineRepaired") >= 2);
        Assert.True(b.Count("ActorBeHit") >= 2);
        // Describe logs an actor by its player name, "P" plus its ctrl id, so P1 is the killer;
        // any other object is logged by its type name, as Launcher is here.
        Assert.Equal(1, b.Count("ActorCatch P1"));
        Assert.Equal(1, b.Count("ActorBeHook Launcher"));
        // The bots answer their repair QTEs by their tree's success rate: some hit, some miss.
        Assert.InRange(b.Game.Survivors.Sum(s => s.QteSuccessNum), 1, b.Game.Survivors.Sum(s => s.QteNum) - 1);
        var escaped = b.Game.Survivors.Where(s => s.Status == SurvivorStatus.Escaped).ToList();
        Assert.Equal(3, escaped.Count);
        Assert.Single(b.Game.Survivors, s => s.Status == SurvivorStatus.Dead);
        // Escaping counts as a win for a survivor; with one survivor killed and three out, the
        // killer's result is a loss.
        Assert.All(escaped, s => Assert.True(b.Game.CurGameMode.CalcActorResult(s)));
        Assert.False(b.Game.CurGameMode.CalcActorResult(b.Killer));
    }

    [Fact]
    public void HideBotMatchRunsItsRoundsAndEndsAtTheLastOne()
    {
        // Seed 1 and bots again, this time under the hide rule.
        var b = new Battle("Hide_1", 1, new[] { Killer, Surv, Surv, Surv, Surv });
        Assert.IsType<GameHide>(b.Game.CurGameMode);
        // The killer starts parked far off the map, at x 9999.
        Assert.Equal(9999, b.Killer.Pos.x);
        b.Run(101);
        Assert.True(Math.Abs(b.Killer.Pos.x) < 20, "the search round brings the killer in");
        b.Run(1000);

        Assert.False(b.Game.IsRunning);
        // The match ends on frame 500 even though Run allowed more frames, so the end comes from
        // the rule's last round.
        Assert.Equal(500, b.Game.FrameCount);
        Assert.Equal(2 * 5, b.Count("GameModeRoundChange"));
        Assert.Contains(b.Game.Survivors, s => s.Status == SurvivorStatus.Dead);
        // In this mode a survivor wins exactly when it escaped, and the killer wins exactly when
        // every survivor is dead.
        Assert.All(b.Game.Survivors, s => Assert.Equal(s.Status == SurvivorStatus.Escaped, b.Game.CurGameMode.CalcActorResult(s)));
        Assert.Equal(b.Game.Survivors.All(s => s.Status == SurvivorStatus.Dead), b.Game.CurGameMode.CalcActorResult(b.Killer));
    }

    [Fact]
    public void RepairsPowerTheGatesOnlyAtThePreconditionThenASurvivorEscapes()
    {
        // With human set the player ids are positive, so no AI moves anyone: ctrl 1 is the killer
        // and ctrl 2 and 3 are survivors.
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv, Surv }, human: true);
        var s = b.Survivor(0);
        var machines = b.Game.FireworksList;

        // Skill 10 is the repair; after 50 frames the ratio sits near a half, so one survivor
        // needs about 100 frames for a full repair.
        b.Place(s, machines[0].Areas[0]).Click(2, 10).Run(50);
        Assert.Equal(FireworksMachineStatus.Repairing, machines[0].Status);
        Assert.InRange(machines[0].RepairRatio, 0.4, 0.6);
        b.Run(100, () => machines[0].Status == FireworksMachineStatus.Repaired);
        Assert.Equal(FireworksMachineStatus.Repaired, machines[0].Status);
        Assert.Equal(1, b.Game.FixedFireworkMachineCnt);
        // A single repaired machine is below the gates' precondition.
        Assert.False(b.Game.UnlockGateAvailable);

        // Below the precondition a gate unlocks only up to its stage ratio and stalls there.
        var gate = b.Game.ExitGates[0];
        // Skill 104 unlocks the gate from its Exit area.
        b.Place(s, gate.GetOAByType("Exit")).Click(2, 104).Run(60);
        // Progress stops at the stage ratio 0.5 (checked to three decimals) and does not pass it.
        Assert.Equal(0.5, gate.Progress, 3);
        Assert.False(gate.IsOpen);
        Assert.False(gate.CanUnlock());

        // Unanswered, a repair QTE fails: the machine freezes and the survivor stiffens, held at it
        // for RepairStiffTime (1 s) before he can walk off.
        var from = machines[1].Areas[0].operatingPoint;
        // Waits for a QTE to come up and then gives no answer to it.
        b.Place(s, machines[1].Areas[0]).Click(2, 10).Run(100, () => s.CurQTE != null && s.CurQTE.Active);
        b.Run(30, () => machines[1].IsFreezeRepair());
        int failed = b.Game.FrameCount;
        // The stick points against the operating point's facing, away from the machine.
        b.Input(2).SetMove(-from.dir.x, -from.dir.z);
        b.Run(20, () => s.CurAction == null).Input(2).SetMove(0, 0);
        // Ten frames from the failure until the action clears: the 1 s of stiffness.
        Assert.Equal(10, b.Game.FrameCount - failed);

        // Repairs go on until the precondition is met, and then the same unlock from before
        // finishes.
        b.Place(s, machines[1].Areas[0]).Click(2, 10).Run(200, () => b.Game.UnlockGateAvailable);
        Assert.True(b.Game.UnlockGateAvailable);
        Assert.All(machines, m => Assert.Equal(FireworksMachineStatus.Repaired, m.Status));

        b.Place(s, gate.GetOAByType("Exit")).Click(2, 104).Run(60, () => gate.IsOpen);
        Assert.True(gate.IsOpen);
        Assert.Equal(SurvivorStatus.Normal, s.Status);
        // Walks against the gate's direction and out of the gate.
        b.Input(2).SetMove(-gate.CurDir.x, -gate.CurDir.z);
        b.Run(30, () => s.Status == SurvivorStatus.Escaped);
        Assert.Equal(SurvivorStatus.Escaped, s.Status);
        Assert.Equal(1, b.Count("ActorEscape P2"));
    }

    [Fact]
    public void KillerHitsTwiceToFellThenCatchesAndHangsTheSurvivor()
    {
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv, Surv }, human: true);
        var k = b.Killer;
        var s = b.Survivor(0);
        FaceKiller(b, s);

        // Press holds skill 4, the attack, for one frame; 22 frames let the swing finish, and a
        // healthy survivor becomes injured.
        b.Press(1, 4).Run(22);
        Assert.Equal(SurvivorStatus.Injured, s.Status);
        // A second hit on an injured survivor fells them.
        b.Press(1, 4).Run(22);
        Assert.Equal(SurvivorStatus.Fall, s.Status);
        Assert.Equal(2, b.Count("ActorBeHit P2"));

        // Skill 5 is the catch. Two frames in, the skill has started but the survivor is still
        // down; two frames later they are lifted.
        b.Click(1, 5).Run(2);
        Assert.Equal(1, b.Count("ActorBeforeSkill P1"));
        Assert.Equal(SurvivorStatus.Fall, s.Status);
        b.Run(2);
        Assert.Equal(SurvivorStatus.Lifted, s.Status);
        Assert.True(k.Catching);
        // The extra frames let the lift finish before the killer walks to the launcher.
        b.Run(10);

        var launcher = b.Game.Launchers[0];
        // Skill 6 from the launcher's lock area hangs the carried survivor.
        b.Place(k, launcher.GetOAByType("lock")).Click(1, 6).Run(2);
        Assert.Equal(SurvivorStatus.HangUp, s.Status);
        Assert.Same(s, launcher.Locked);
        Assert.False(k.Catching);

        // A teammate at the save area frees them, injured; hung again, they bleed out.
        var t = b.Survivor(1);
        // The teammate is ctrl 3 (Survivor(1)) and uses skill 12 from the save area.
        b.Run(10).Place(t, launcher.GetOAByType("save")).Click(3, 12).Run(31);
        Assert.Equal(SurvivorStatus.Injured, s.Status);
        Assert.Null(launcher.Locked);
        // The freed survivor is already injured, so one hit fells them, and 14 frames cover the
        // whole catch (2 + 2 + 10 above).
        FaceKiller(b, s);
        b.Press(1, 4).Run(22).Click(1, 5).Run(14);
        b.Place(k, launcher.GetOAByType("lock")).Click(1, 6).Run(2);
        Assert.Same(s, launcher.Locked);
        // Up to 300 frames for the second hang to kill.
        b.Run(300, () => s.Status == SurvivorStatus.Dead);
        Assert.Equal(SurvivorStatus.Dead, s.Status);
        Assert.Equal(1, k.KillNum);
        Assert.True(b.Game.IsRunning, "the other survivor still plays");

        // Renewed and empty, the launcher is broken by the teammate.
        b.Run(100, () => launcher.Status == LauncherStatus.Normal);
        b.Place(t, launcher.GetOAByType("lock")).Click(3, 11).Run(150, () => launcher.Status == LauncherStatus.Broken);
        Assert.Equal(LauncherStatus.Broken, launcher.Status);
        Assert.Equal(1, b.Count("LauncherBroken Launcher"));
    }

    [Fact]
    public void TeammateCuresTheInjuredThenItStrugglesFreeIsDroppedAndCuresItself()
    {
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv, Surv }, human: true);
        var k = b.Killer;
        var s = b.Survivor(0);
        var mate = b.Survivor(1);
        FaceKiller(b, s);
        b.Press(1, 4).Run(22);
        Assert.Equal(SurvivorStatus.Injured, s.Status);

        // About 1.13 from the injured survivor at (0, 0, -8): sqrt(0.8² + 0.8²).
        mate.SetPos(new V3(0.8, 0, -8.8));
        // The frame before the click lets the mate find the cure area at his new spot; skill 9 is
        // the cure, and 50 frames take it to about half.
        b.Run(1).Click(3, 9).Run(50);
        Assert.InRange(s.CureRatio, 0.4, 0.6);
        b.Run(60, () => s.Status == SurvivorStatus.Normal);
        Assert.Equal(SurvivorStatus.Normal, s.Status);
        Assert.Null(mate.CurAction);

        // The mate is sent far off so he plays no part in the catch that follows.
        mate.SetPos(new V3(10, 0, 10));
        b.Press(1, 4).Run(22).Press(1, 4).Run(22).Click(1, 5).Run(14);
        Assert.Equal(SurvivorStatus.Lifted, s.Status);
        // Skill 107 is the struggle, used by the carried survivor (ctrl 2).
        b.Click(2, 107).Run(60, () => s.Status != SurvivorStatus.Lifted);
        Assert.Equal(SurvivorStatus.Injured, s.Status);
        Assert.False(k.Catching);
        Assert.Equal(1, b.Count("ShakeOff P2"));
        // The struggle stuns the killer for ShakeOffStunTime (2 s): held, then he walks.
        Assert.Equal(20, FramesUntilTheKillerMoves(b, 1, 0));

        // The killer is put 1.5 behind the survivor along +z, the same offset FaceKiller uses.
        k.SetPos(new V3(s.Pos.x, 0, s.Pos.z + 1.5));
        // The survivor is still injured, so one hit fells them; after the catch, skill 7 drops
        // them.
        b.Run(5).Press(1, 4).Run(22).Click(1, 5).Run(14).Click(1, 7).Run(11);
        Assert.Equal(SurvivorStatus.Fall, s.Status);
        Assert.Equal(1, b.Count("ActorBeDropDown P2"));
        // The killer goes away so that nothing interrupts the self-cure.
        k.SetPos(new V3(10, 0, 0));
        // Skill 8 is the fallen survivor's own cure, and it brings them back to Injured, not to
        // Normal.
        b.Run(1).Click(2, 8).Run(110, () => s.Status != SurvivorStatus.Fall);
        Assert.Equal(SurvivorStatus.Injured, s.Status);
    }

    [Fact]
    public void SurvivorVaultsTheWindowAndTheDroppedBoardThenTheKillerBreaksItAndKicksAMachine()
    {
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv }, human: true);
        var s = b.Survivor(0);
        var k = b.Killer;
        // The window and the board are looked up by type within radius 99 of the origin.
        var window = (Window)b.Game.Physics.GetMapObjAround(V3.Zero, 99, SceneItemType.Window);
        var wood = (Wood)b.Game.Physics.GetMapObjAround(V3.Zero, 99, SceneItemType.Wood);

        // Skill 14 crosses the window from its first area, and 15 frames are enough to land within
        // 0.3 of the second area's point.
        b.Place(s, window.Areas[0]).Click(2, 14).Run(15);
        Assert.Equal(1, b.Count("ActorCrossWindow P2"));
        Assert.True((s.Pos - window.Areas[1].operatingPoint.pos).Magnitude() < 0.3, "landed on the far side");

        // Dropped on the killer close at its far side, the board stuns him for PutDownWoodStunTime
        // (2 s): he is held, then walks on.
        k.SetPos((wood.Pos + wood.Areas[1].operatingPoint.pos) / 2);
        // Skill 13 drops the board; the run stops once the stun is logged.
        b.Place(s, wood.Areas[0]).Click(2, 13).Run(10, () => b.Count("WoodStun") > 0);
        Assert.Equal(20, FramesUntilTheKillerMoves(b, 0, 1));
        Assert.Equal(BoardStatus.GroundDown, wood.Status);
        Assert.Equal(1, b.Count("WoodGroundDown Wood"));

        // Skill 17 vaults the lying board. Five frames in, the action is still going on.
        b.Click(2, 17).Run(5);
        Assert.NotNull(s.CurAction); // a vault takes its time
        b.Run(10);
        Assert.Equal(1, b.Count("ActorCrossWood P2"));
        Assert.True((s.Pos - wood.Areas[1].operatingPoint.pos).Magnitude() < 0.3, "vaulted the board");

        // The killer faces what he works on: the board from the side the survivor left, then a
        // machine the survivor has left part repaired (not an untouched one, nor while he repairs),
        // once the pause after the board (BreakWoodAfterTime) is over.
        k.SetRotate(wood.Areas[0].operatingPoint.dir.x, 0, wood.Areas[0].operatingPoint.dir.z);
        // Skill 15 breaks the board.
        b.Place(k, wood.Areas[0]).Click(1, 15).Run(35);
        Assert.Equal(BoardStatus.Destoryed, wood.Status);
        Assert.Equal(1, b.Count("WoodBreak Wood"));

        var machine = b.Game.FireworksList[0];
        var kickFrom = machine.Areas[1].operatingPoint;
        k.SetRotate(kickFrom.dir.x, 0, kickFrom.dir.z);
        // Skill 16 is the kick, tried here on a machine nobody has repaired.
        b.Place(k, machine.Areas[1]).Click(1, 16).Run(1);
        Assert.Equal(FireworksMachineStatus.Normal, machine.Status); // untouched: nothing to kick
        // The kick comes while the survivor is still repairing, and the machine stays Repairing.
        b.Place(s, machine.Areas[0]).Click(2, 10).Run(20).Click(1, 16).Run(1);
        Assert.Equal(FireworksMachineStatus.Repairing, machine.Status);
        // Leaving the machine mid-QTE fails the QTE; the run waits until the machine is back to
        // Normal.
        b.Input(2).SetMove(-machine.Areas[0].operatingPoint.dir.x, -machine.Areas[0].operatingPoint.dir.z);
        // A QTE under way fails as he moves off, and its stiffness holds him a second first.
        b.Run(15, () => machine.Status == FireworksMachineStatus.Normal).Input(2).SetMove(0, 0);
        Assert.Equal(FireworksMachineStatus.Normal, machine.Status);
        // Now the machine has partial repair and no one is at it, so the kick breaks it.
        b.Click(1, 16).Run(25);
        Assert.Equal(FireworksMachineStatus.Broken, machine.Status);
        Assert.Equal(1, b.Count("ActorBreakFireworksMachine P1"));
    }

    [Fact]
    public void RunAndCrouchButtonsSwitchTheGaitAndItsSpeed()
    {
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv }, human: true);
        var s = b.Survivor(0);
        var start = new V3(0, 0, -8);
        // Ten frames of the same stick input from the same spot; the distance covered on the ground.
        Func<double> stride = () =>
        {
            // Each stride starts from the same spot. It runs 10 frames with the stick held, then 2
            // more frames with it released so the survivor comes to rest, and measures the
            // distance in x and z only.
            s.SetPos(start);
            b.Input(2).SetMove(1, 0);
            b.Run(10);
            b.Input(2).SetMove(0, 0);
            b.Run(2);
            return Math.Sqrt((s.Pos.x - start.x) * (s.Pos.x - start.x) + (s.Pos.z - start.z) * (s.Pos.z - start.z));
        };

        double walk = stride();
        Assert.Equal(SurvivorMoveState.Walk, s.MoveState);
        // Skill 2 switches to running, and skill 3 to crouching.
        b.Click(2, 2);
        double run = stride();
        Assert.Equal(SurvivorMoveState.Run, s.MoveState);
        b.Click(2, 3);
        double crouch = stride();
        Assert.Equal(SurvivorMoveState.Crouch, s.MoveState);
        Assert.True(run > 1.5 * walk, "runs faster: " + run + " vs " + walk);
        Assert.InRange(crouch, 0.3 * walk, 0.7 * walk);
        // A second press of skill 3 ends the crouch and goes back to walking.
        b.Click(2, 3).Run(1);
        Assert.Equal(SurvivorMoveState.Walk, s.MoveState);
    }

    [Fact]
    public void AChasingKillerReachesAPursuitStageAndSpeedsUpThenDropsBackOutOfSight()
    {
        var b = new Battle("Classic_1", 1, new[] { Killer, Surv }, human: true);
        var k = b.Killer;
        var s = b.Survivor(0);
        FaceKiller(b, s);
        V3 start = k.Pos;
        // Ten frames of a sideways step from his place, the survivor kept in sight ahead.
        Func<double> stride = () =>
        {
            // The killer steps sideways along +x so the survivor, straight ahead along -z, stays
            // in sight; he is put back afterwards so the chase is not disturbed.
            k.SetPos(start);
            b.Input(1).SetMove(1, 0);
            b.Run(10);
            b.Input(1).SetMove(0, 0);
            double covered = (k.Pos - start).Magnitude();
            k.SetPos(start);
            return covered;
        };
        // A stage counts as reached while its row's BuffID is in the killer's buff list.
        Func<int, bool> inStage = stage => k.BuffList.Any(buff => buff.Cfg.Id == ConfigMgr.GetTextCfg<ConfigKillerPursuitBuff>()[stage].BuffID);

        double walk = stride();
        // The killer just keeps watching, for up to 100 frames, until the first stage starts.
        b.Run(100, () => inStage(1));
        Assert.True(inStage(1), "the first stage after its pursuit time");
        double chase = stride();
        Assert.True(chase > 1.05 * walk, "faster: " + chase + " vs " + walk);

        // Moved out of sight, the survivor no longer drives the pursuit; the stage buff falls off,
        // and the stride matches the first walk to three decimals.
        s.SetPos(new V3(10, 0, 10));
        b.Run(100, () => !inStage(1));
        Assert.False(inStage(1));
        Assert.Equal(walk, stride(), 3);
    }

    [Fact]
    public void LoaderRejectsAnUnknownMapAndAMissingFightMiscKey()
    {
        // There is no map 9999, so the game fails while starting, before any actor joins.
        Assert.Throws<KeyNotFoundException>(() => new Battle("Classic_1", 1, new int[0], map: "9999"));

        // Reload with the MatchTime row cut out of ConfigFightMisc; the next test's constructor
        // loads the unedited tables again.
        Battle.Load((key, text) => key == "ConfigFightMisc" ? text.Replace("MatchTime\t300\t0\n", "") : text);
        Assert.Throws<KeyNotFoundException>(() => new Battle("Classic_1", 1, new int[0]));
    }
}
