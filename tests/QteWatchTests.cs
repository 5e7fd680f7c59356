using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Logic;
using Xunit;

/// <summary>
/// The battle HUD's QTE during a repair (PanelQTE from QTETrigger) and spectating after an escape.
/// </summary>
public class QteWatchTests : ServerTests
{
    static bool RunUntilLong(Func<bool> done) { for (int i = 0; i < 5 && !done(); i++) Client.RunUntil(done); return done(); }

    // A repair rolls its ConfigQuickTimeEvent row; the trigger opens PanelQTE, a tap on its button
    // while the mark is in the ring casts the success skill and the logic counts it and adds
    // progress; the GM's QTE成功 answers the next one through the same row; an unanswered QTE
    // fails, which breaks the repair, freezes the machine and stiffens the survivor, shown in the
    // HUD's buff list while it lasts.
    [Fact]
    public void ARepairQteOpensThePanelAndItsHitOrMissReachesTheLogic()
    {
        CreateRoleAndEnter("u_001", "Alice");
        Driver.singleton.StartGame("1001", 2001, "Classic_1");
        try
        {
            Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null), "body");
            ViewGame game = Driver.singleton.mViewGame;
            var me = (Survivor)game.MyViewActor.MapObj.Actor;
            FireworksMachine machine = ((LogicGame)game.Game).FireworksList[0];
            me.SetPos(machine.Areas[0].operatingPoint.pos);
            Client.Frames(5);
            game.Dbg_SkillButton(10, true);
            Assert.True(RunUntilLong(() => UIManager.IsOpen<PanelQTE>()), "panel");
            Assert.Equal(FireworksMachineStatus.Repairing, machine.Status);
            machine.GM_SetProgress(0);
            var move = Client.Find("tipLayer/PanelQTE").GetComponentsInChildren<RectTransform>(true).First(t => t.name == "move");
            Assert.True(Client.RunUntil(() => move.anchoredPosition.magnitude < 20), "mark " + move.anchoredPosition);
            double before = machine.RepairRatio;
            EventSystem.SimulateClick(move.parent.Find("btnHit").gameObject);
            Assert.True(Client.RunUntil(() => me.QteNum == 1), "counted");
            Assert.Equal(1, me.QteSuccessNum);
            Assert.True(machine.RepairRatio > before + 0.05, before + " " + machine.RepairRatio);

            machine.GM_SetProgress(0);
            Assert.True(RunUntilLong(() => me.CurQTE.Active && UIManager.IsOpen<PanelQTE>()), "second");
            Gui("GM");
            Gui("GM 面板/测试/...");
            Gui("GM 面板/逃生者/...");
            Client.Frames(15); // past the row's DelayTime
            Gui("GM 面板/QTE成功");
            Assert.True(Client.RunUntil(() => me.QteNum == 2), "the GM's answer");
            Assert.Equal(2, me.QteSuccessNum);
            Gui("GM 面板/X");
            Assert.True(Client.RunUntil(() => !UIManager.IsOpen<PanelQTE>()), "closed");
            Assert.False(machine.IsFreezeRepair(), "the panel's own run-out is no second answer");

            machine.GM_SetProgress(0);
            // A QTE that triggers while the last panel waits out its closing second has its panel
            // hidden by that panel's timer, so the third is awaited in the logic.
            Assert.True(RunUntilLong(() => me.CurQTE?.Active == true), "third");
            Assert.True(Client.RunUntil(() => machine.IsFreezeRepair()), "frozen");
            Assert.Equal(2, me.QteSuccessNum);
            Func<bool> stiffShown = () => Client.Find("contentLayer/PanelBattle/BuffList").GetComponentsInChildren<UnityEngine.UI.Text>()
                .Any(t => t.text == ConfigMgr.GetTextCfg<ConfigBuff>()[4].BuffDescribe);
            Assert.True(Client.RunUntil(stiffShown), "the stiffness shows in the buff list");
            Assert.True(Client.RunUntil(() => !stiffShown()), "and leaves when it ends");
        }
        finally
        {
            CloseGmPanel();
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Client.RunUntil(() => Client.Find("rootLayer/PanelHall/UnChange/simulateLogin/btnLogin") != null);
        }
    }

    // A dead survivor's result panel offers Top/btnWatch while the match runs; it enters
    // spectating on the first survivor still playing, and PanelBattle's Watch/next and Watch/prev
    // move the camera's actor between the two living teammates.
    [Fact]
    public void AfterDeathTheResultPanelWatchesTheOthersNextAndPrevious()
    {
        Driver.singleton.StartGame("1001", 2001, "Classic_1");
        try
        {
            Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null));
            ViewGame game = Driver.singleton.mViewGame;
            var me = game.MyViewActor;
            game.Dbg_AddPlayer("killer", 2, 2L, 1002);
            game.Dbg_AddPlayer("Amy", 3, 3L, 2001);
            game.Dbg_AddPlayer("Ben", 4, 4L, 2001);
            Assert.True(Client.RunUntil(() => game.Game.Survivors.Count == 3));
            ((Survivor)me.MapObj.Actor).SetDie();
            Assert.True(Client.RunUntil(() => Client.Find("popLayer/PanelBalance/Top/btnWatch")?.activeInHierarchy == true));
            EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Top/btnWatch"));
            Client.Frames(2);
            Assert.True(game.IsWatch);
            Assert.Equal("Amy", game.MyViewActor.Actor.Player.PlayerName);
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelBattle/Watch/next"));
            Assert.Equal("Ben", game.MyViewActor.Actor.Player.PlayerName);
            Assert.Equal("Ben", Client.Text("contentLayer/PanelBattle/Watch/watch_player/name"));
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelBattle/Watch/prev"));
            Assert.Equal("Amy", game.MyViewActor.Actor.Player.PlayerName);
        }
        finally
        {
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Client.RunUntil(() => Client.Find("rootLayer/PanelHall/UnChange/simulateLogin/btnLogin") != null);
        }
    }
}
