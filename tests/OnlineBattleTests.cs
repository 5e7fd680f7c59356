using System;
using System.Linq;
using System.Reflection;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Internal;
using Xunit;

public class OnlineBattleTests : ServerTests
{
    static ViewGame View => Driver.singleton.mViewGame;

    /// <summary>Back to the hall; the GM panel goes with the test, and the UI gets its input back.</summary>
    void Leave()
    {
        Input.SetKey(KeyCode.W, false);
        Driver.singleton.ReturnToHall();
        if (GMPanel.singletion != null)
            UnityEngine.Object.Destroy(GMPanel.singletion);
        Client.Frames(2);
        GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
    }

    // A GM account's net test game from the GM panel (host "" and port 0) reaches the battle
    // server at the server list's address; the relay starts the room's fight, the views and the
    // first person camera come up, and W (the keyboard plays while the GM panel is on) moves the
    // killer through the relayed commands.
    [Fact]
    public void GmNetGamePlaysOnTheRelayAndTheKillerMovesWithKeys()
    {
        CreateRoleAndEnter("u_001", "Alice");
        try
        {
            Assert.True(Until(() => IMGUI.Has("GUI/GM")), "the GM panel is granted");
            Gui("GM");
            Gui("GM 面板/GM/...");
            Gui("GM 面板/网络模式/...");
            Gui("GM 面板/\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000开始战斗");
            Assert.True(Until(() => View?.MyViewActor?.Body != null && View.FrameCount > 5), "the fight runs");
            Assert.Equal(RunType.Net, View.GameType);
            Assert.True(View.MyViewActor.IsKiller);
            Assert.Equal(PersionView.FP, View.MyViewActor.CurPv);
            Assert.True(UIManager.IsOpen<PanelBattle>());
            Fight fight = mServer.Relay.Fights.Single();
            Assert.Equal(1002, fight.Fighters.Single().ActorId);
            Assert.InRange(View.FrameCount, fight.Frame - 3, fight.Frame);

            V3 start = View.MyViewActor.Actor.Pos;
            Input.SetKey(KeyCode.W, true);
            Assert.True(Until(() => (View.MyViewActor.Actor.Pos - start).Magnitude() > 1), "the killer walks");
        }
        finally
        {
            Leave();
        }
    }

    /// <summary>A matched fight of the role (a survivor) and an AI killer: the map is loaded, as
    /// the matching's loading screen does, then the server sends the role in.</summary>
    Fight EnterFight(Role role)
    {
        bool loaded = false;
        ResourceManager.LoadMap("1001", () => loaded = true);
        Assert.True(Until(() => loaded));
        Fight fight;
        lock (mServer.Sync)
        {
            fight = mServer.Relay.Start("1001", "Classic_1", new[]
            {
                new Fighter { PlayerId = role.Id, Name = role.Data.name, ActorId = 2001, Skills = BattleRelay.ActorSkills(2001) },
                new Fighter { PlayerId = -2, Name = "AI", ActorId = 1002, Skills = BattleRelay.ActorSkills(1002) },
            });
            mServer.Game.EnterBattle(role, fight);
        }
        Assert.True(Until(() => View?.MyViewActor?.Body != null && View.FrameCount > 5), "the fight runs");
        return fight;
    }

    static void Click(string path)
    {
        Assert.True(Until(() => Client.Find(path) != null), path);
        EventSystem.SimulateClick(Client.Find(path));
    }

    // A public match from the hall's battle button: once the player is ready and everyone has
    // loaded, the match's fight starts on the relay with the player and seven AIs (negative ids),
    // and the client plays it with its views and HUD, quick chat included.
    [Fact]
    public void AMatchFromTheHallPlaysOnTheRelayWithAis()
    {
        Role role = CreateRoleAndEnter("u_match", "Match");
        try
        {
            Click("contentLayer/PanelMain/mid/Battle");
            Click("popLayer/PanelSelectCamp/UnChange/btnSurvivor");
            Click("popLayer/PanelMatchRoom/bg/btnStartMatch");
            Click("tvLayer/PanelQuickMatch/bg/Success/btnConfirm");
            Click("tvLayer/PanelBattleRoom/bg/Right/btnReady");
            Assert.True(Until(() => View?.MyViewActor?.Body != null && View.FrameCount > 5), "the fight runs");
            Fight fight = mServer.Relay.Fights.Single();
            Assert.Equal(new[] { role.Id }, fight.Fighters.Where(f => f.PlayerId > 0).Select(f => f.PlayerId));
            Assert.Equal(7, fight.Fighters.Count(f => f.PlayerId < 0));
            Assert.Equal(8, View.Game.Actors.Count);
            Assert.Equal(role.Id, View.MyViewActor.Actor.Player.PlayerId);
            Assert.True(UIManager.IsOpen<PanelBattle>());
            Assert.Equal("Match", Client.Text("contentLayer/PanelBattle/Players/player(Clone)/Text"));

            // The rule turns quick chat on: a survivor's line comes back on the camp's fight
            // channel as the player's bubble, and the button cools down (a click then opens nothing).
            Click("contentLayer/PanelBattle/QuiteChatInfo/Image");
            Assert.True(Until(() => UIManager.IsOpen<PanelBattleQuickInput>()));
            Click("popLayer/PanelBattleQuickInput/bg/inputList/content/item(Clone)");
            Assert.True(Until(() => Client.Text("contentLayer/PanelBattle/QuiteChatInfo/Text") == "5"), "the button cools down");
            Assert.True(Until(() => Client.Text("contentLayer/PanelBattle/Players/player(Clone)/bg/Text") == "我来修机"), "the line comes back");
            Assert.False(UIManager.IsOpen<PanelBattleQuickInput>());
            Click("contentLayer/PanelBattle/QuiteChatInfo/Image");
            Client.Frames(2);
            Assert.False(UIManager.IsOpen<PanelBattleQuickInput>(), "no line while it cools down");
        }
        finally
        {
            Leave();
            if (TeamModel.Instance.IsInTeam())
                TeamModel.Instance.LeaveTeam();
            Until(() => !TeamModel.Instance.IsInTeam());
        }
    }

    // A matched fight: the server sends the role in (enter_battle), the client plays it on the
    // relay with the AIs; its repair scores; when its actor's match ends the result panel shows
    // the score and the settle goes
    // out once; its coins and experience reach the role, the panel and, after Return, the hall's
    // bar; a settle sent again is not paid. The role's coin and exp cards (+50%) raise both, and
    // the match counts on them: the coin card has one match left, the used up exp card goes. The
    // match is ranked: the loss takes from the survivor grade, and Return first shows the rank score.
    // The settle ends the role's match: its next match starts at once.
    [Fact]
    public void ASettlesRewardsReachTheRoleOnce()
    {
        Role role = CreateRoleAndEnter("u_settle", "Settle");
        int coin = role.Data.coin;
        lock (mServer.Sync)
        {
            role.Match = new Match { Id = 9, MatchType = "rank" };
            role.Data.grade_survivor = 50;
            role.Buffs.Add(new buff { buff_id = 1, left_num = 2 });
            role.Buffs.Add(new buff { buff_id = 2, left_num = 1 });
        }
        int paid = ServerData.SettleLoseCoin * 3 / 2;
        EnterFight(role);
        try
        {
            Assert.Equal(2, View.Game.Actors.Count);
            // The survivor repairs the last tenth of the machine farthest from the killer: its
            // share scores (Target) when the machine is done or the repair stops.
            var me = (Survivor)View.MyViewActor.MapObj.Actor;
            FireworksMachine machine = ((LogicGame)View.Game).FireworksList.OrderBy(m => m.Pos.DistanceSquare(View.Game.Killers[0].Pos)).Last();
            me.SetPos(machine.Areas[0].operatingPoint.pos);
            int placed = View.FrameCount;
            Assert.True(Until(() => View.FrameCount > placed + 2));
            View.Dbg_SkillButton(10, true);
            Assert.True(Until(() => machine.Status == FireworksMachineStatus.Repairing), "the repair starts");
            machine.GM_SetProgress(0.9);
            Assert.True(Until(() => me.TypeScore[1] > 0), "the repair scores");
            // The result panel is open before the server answers (its first load takes frames).
            lock (mServer.Sync)
            {
                View.ShowGameResult(View.MyViewActor);
                Assert.True(Until(() => UIManager.IsOpen<PanelBalance>()));
            }
            Assert.True(Until(() => ViewGame.SettleData != null), "the result comes back");
            Client.Frames(2);
            Assert.Equal(paid.ToString(), Client.Text("popLayer/PanelBalance/Center/PersonDataView/rewardView/Gold/Num"));
            Assert.Equal("+50%", Client.Text("popLayer/PanelBalance/Center/PersonDataView/rewardView/Gold/Num/Buff/txtBuff"));
            const string Person = "popLayer/PanelBalance/Center/PersonDataView/survivorView/";
            Assert.Equal(me.TypeScore[1].ToString(), Client.Text(Person + "Target/Text"));
            Assert.Equal(me.TotalScore.ToString(), Client.Text(Person + "totalScore"));
            lock (mServer.Sync)
            {
                Assert.Equal(coin + paid, role.Data.coin);
                Assert.Equal(ServerData.SettleLoseExp * 3 / 2, role.Data.exp);
                Assert.Null(role.Fight);
            }
            Assert.True(Until(() => PlayerSystem.buffData.Count == 1), "the used up exp card goes");
            Assert.Equal(1, PlayerSystem.buffData[0].left_num);

            View.RequestSettle();
            Assert.True(Until(() => TipShown("没有要结算的战斗")), "a second settle is refused");
            lock (mServer.Sync)
                Assert.Equal(coin + paid, role.Data.coin);

            // The overall tab lists both players; the other one is reported from its row.
            const string Overall = "popLayer/PanelBalance/Center/OverallDataView/";
            EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Center/TabGroup/tabOverall"));
            Assert.True(Until(() => Client.Find(Overall + "playerList/content") != null), "the overall tab shows");
            Assert.Equal(2, Client.Find(Overall + "playerList/content").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name != "playerItem"));
            EventSystem.SimulateClick(Client.Find(Overall + "btnReport"));
            Client.Frames(2);
            EventSystem.SimulateClick(Client.Find(Overall + "playerList/content").transform.Cast<Transform>()
                .Select(t => t.Find("btnGroupReport/btnReport").gameObject).Single(b => b.activeInHierarchy));
            Assert.True(Until(() => UIManager.IsOpen<PanelReport>()));
            UIManager.HidePanel<PanelReport>();

            Assert.Equal(50 - ServerData.RankLoseScore, PlayerSystem.roleData.grade_survivor);
            EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Top/btnReturn"));
            Assert.True(Until(() => UIManager.IsOpen<PanelRankMatchScore>()), "the rank score shows first");
            Assert.Equal("-" + ServerData.RankLoseScore, Client.Text("tipLayer/PanelRankMatchScore/scoreObj/allScoreTxt"));
            EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Top/btnReturn"));
            AssertHall();

            Click("contentLayer/PanelMain/mid/Battle");
            Click("popLayer/PanelSelectCamp/UnChange/btnSurvivor");
            Click("popLayer/PanelMatchRoom/bg/btnStartMatch");
            Assert.True(Until(() => UIManager.IsOpen<PanelQuickMatch>()), "the queue opens");
            Assert.False(TipShown("已在比赛中"));
        }
        finally
        {
            Leave();
        }
    }

    // A settled match counts in the hall at once: the missions of a finished match and the
    // survivors' first achievement are done (not the killers'), and the achievement pops up back in
    // the hall; the hero played gains mastery on the result and in its data; the profile's career
    // counts a survivor's game of the season.
    [Fact]
    public void ASettledMatchMovesTheMissionsTheHeroAndTheCareer()
    {
        Role role = CreateRoleAndEnter("u_hall", "Hall");
        EnterFight(role);
        try
        {
            View.ShowGameResult(View.MyViewActor);
            Assert.True(Until(() => ViewGame.SettleData != null), "the result comes back");
            Assert.True(Until(() => Client.Text("popLayer/PanelBalance/Center/PersonDataView/rewardView/Pro/txtIncrease") == "+" + ServerData.SettleLoseDegree));
            Assert.Equal(ServerData.SettleLoseDegree, PlayerSystem.heroData[2001].exp);
            Assert.Equal(ServerData.SettleLoseDegree + "/100", Client.Text("popLayer/PanelBalance/Center/PersonDataView/rewardView/Pro/txtProgress"));
            // Daily 102 and growth 402 (one match), the survivors' 501 are done, 103 (three) moves,
            // the killers' 502 does not.
            var done = SyncMission.MISSION_STATE.DONE;
            lock (mServer.Sync)
                Assert.Equal(new[] { done, done, done, SyncMission.MISSION_STATE.DOING, SyncMission.MISSION_STATE.ACCEPT },
                    new[] { 102, 402, 501, 103, 502 }.Select(id => (SyncMission.MISSION_STATE)role.Missions.Single(m => m.id == id).status).ToArray());

            EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Top/btnReturn"));
            Assert.True(Until(() => Client.Text("tipLayer/PanelAchievementGet/badge/name") == "初次逃脱"), "the achievement pops up");
            EventSystem.SimulateClick(Client.Find(Head + "headPortrait"));
            Assert.True(Until(() => Client.Text("popLayer/PanelPlayerInfo/bg/PanelCareerOverall/Right/SSeasonGame/txtTimes") == "1"), "the career counts the game");
            Assert.Equal("0", Client.Text("popLayer/PanelPlayerInfo/bg/PanelCareerOverall/Right/KSeasonGame/txtTimes"));
            EventSystem.SimulateClick(Client.Find("popLayer/PanelPlayerInfo/bg/btnClose"));
        }
        finally
        {
            Leave();
        }
    }

    // A player who is no GM (its keyboard is not read) moves by touch: a finger held on the left
    // half of the screen drives the move stick from its centre, through TouchScreenInput, the
    // relay's frames and the logic; lifted, the actor stops. The HUD's skill list opens.
    // The relay packs several commands to a datagram; one that the client's 4 KB command ring
    // takes in its last 1472 bytes is read whole, and the commands after the ring wraps too.
    [Fact]
    public void CommandsAtTheRingsEndAreReadAndTheRingWraps()
    {
        MethodInfo pack = typeof(BattleRelay).GetMethod("Pack", BindingFlags.NonPublic | BindingFlags.Static);
        int id = 0;
        Func<int, byte[]> cmd = size => (byte[])pack.Invoke(null, new object[] { LogicNet.Proto.CtrlCmd, 0, ++id, new byte[] { 0, 1 }.Concat(new byte[size]).ToArray() });
        var relay = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
        relay.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
        var net = new LogicNet(4096);
        try
        {
            net.Connect("127.0.0.1", ((System.Net.IPEndPoint)relay.LocalEndPoint).Port, 0);
            net.BeginPack(LogicNet.Proto.GMCmd);
            net.EndPack();
            System.Net.EndPoint client = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            relay.ReceiveFrom(new byte[2000], ref client);
            Func<byte[][], int> read = packets =>
            {
                relay.SendTo(packets.SelectMany(p => p).ToArray(), client);
                System.Threading.Thread.Sleep(100);
                int count = 0;
                var reader = new System.Threading.Thread(() => { while (net.RecvCmd() != null) count++; }) { IsBackground = true };
                reader.Start();
                return reader.Join(1000) ? count : -1;
            };
            Assert.Equal(2, read(new[] { cmd(480), cmd(480) }));
            Assert.Equal(1, read(new[] { cmd(1380) }));
            Assert.Equal(3, read(new[] { cmd(385), cmd(385), cmd(385) }));
            Assert.Equal(1, read(new[] { cmd(100) }));
        }
        finally
        {
            net.Close();
            relay.Close();
        }
    }

    [Fact]
    public void ANonGmSurvivorMovesByTouch()
    {
        Role role = CreateRoleAndEnter("u_touch", "Touch");
        EnterFight(role);
        try
        {
            Assert.False(GMPanel.IsActive);
            Vector2 center = View.Input.TouchInput.MoveCenterPoint;
            V3 start = View.MyViewActor.Actor.Pos;
            Input.SetTouch(1, new Vector2(Mathf.Min(center.x, Screen.width * 0.25f), center.y + 100), true);
            Assert.True(Until(() => (View.MyViewActor.Actor.Pos - start).Magnitude() > 1), "the survivor walks");
            Input.SetTouch(1, Vector2.zero, false);
            Client.Frames(10);
            V3 stop = View.MyViewActor.Actor.Pos;
            Client.Frames(10);
            Assert.Equal(stop, View.MyViewActor.Actor.Pos);

            // The HUD's skill list opens the skill info, which tells the logic (skill cast 992).
            Assert.Empty(Errors(() => Click("contentLayer/PanelBattle/SkillList")));
            Assert.NotNull(Client.Find("contentLayer/PanelBattle/SkillInfo/ClickArea"));
        }
        finally
        {
            Leave();
        }
    }

    // The client hears nothing on UDP for 10 s (the GM's simulated delay stalls its receiver while
    // the relay's frames and its own moves go by): it reconnects with its token, the new receiver
    // does not wait again, gets the commands it lacks and runs on to the relay's frame with its
    // move in them.
    [Fact]
    public void TenSecondsWithoutUdpReconnectsAndGetsTheMissedCommands()
    {
        Role role = CreateRoleAndEnter("u_001", "Udp");
        Fight fight = EnterFight(role);
        try
        {
            LogicNet net = View.Net;
            const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;
            object socket = typeof(LogicNet).GetField("mSk", Field).GetValue(net);
            net.mSimulateUdpDelayTime = 60000;
            V3 start = View.MyViewActor.Actor.Pos;
            Input.SetKey(KeyCode.W, true);
            int frame = fight.Frame;
            Assert.True(Until(() => fight.Frame > frame + 20 && fight.Commands.Count > 2 + 1));
            int stalled = View.FrameCount;
            Assert.True(stalled < frame + 5, "no frames reach the client");
            Input.SetKey(KeyCode.W, false);

            typeof(LogicNet).GetField("mLastSocketRecvTime", Field).SetValue(net, DateTime.Now.AddSeconds(-11));
            Client.Frames(1);
            Assert.NotSame(socket, typeof(LogicNet).GetField("mSk", Field).GetValue(net));
            Assert.True(Until(() => View.FrameCount >= fight.Frame - 2), "the client catches up");
            Assert.True((View.MyViewActor.Actor.Pos - start).Magnitude() > 2, "the missed move is played");
        }
        finally
        {
            Leave();
        }
    }

    /// <summary>A wire-level player: LogicNet and its own LogicGame, run as ViewGame runs a net
    /// game, up to a frame.</summary>
    class NetPlayer
    {
        public readonly LogicNet Net = new LogicNet();
        public readonly LogicGame Game = (LogicGame)LogicGame.CreateGame();
        public readonly PlayerOperationNet Op;
        CtrlCmd mPending;

        public NetPlayer(int port, Fighter f)
        {
            Game.SetMyCtrlId(f.CtrlId);
            Assert.True(Net.Connect("127.0.0.1", port, f.Token));
            Op = new PlayerOperationNet(Net);
        }

        public void Run(int upTo)
        {
            while (true)
            {
                CtrlCmd cmd = mPending ?? Net.RecvCmd();
                mPending = null;
                Net.TrySendReqCmd();
                while (Game.IsRunning && Game.FrameCount < Math.Min(Net.RecvFrame, upTo))
                {
                    Game.Update();
                    Op.SendCmd();
                }
                if (cmd == null)
                    return;
                if (cmd.frame > Game.FrameCount)
                {
                    mPending = cmd;
                    return;
                }
                Game.DoCmd(cmd);
            }
        }

        public string State => string.Join(" ", Game.Actors.Select(a => a.Player.PlayerName + ":" + a.Pos.x.ToString("R") + "," + a.Pos.z.ToString("R")))
            + " " + string.Join(" ", Game.FireworksList.Select(m => m.RepairRatio.ToString("R")));
    }

    // Two players on the relay with two AIs: the same InitGame and joins reach both, each one's
    // moves reach the other through the frames, the AIs run from their trees on both, and after 60
    // frames the two logic games agree to the last bit.
    [Fact]
    public void TwoPlayersGetTheSameFramesAndTheirGamesAgree()
    {
        Fight fight = mServer.Relay.Start("1001", "Classic_1", new[]
        {
            new Fighter { PlayerId = 1, Name = "K", ActorId = 1002, Skills = BattleRelay.ActorSkills(1002) },
            new Fighter { PlayerId = 2, Name = "S", ActorId = 2001, Skills = BattleRelay.ActorSkills(2001) },
            new Fighter { PlayerId = -3, Name = "AI3", ActorId = 2001, Skills = BattleRelay.ActorSkills(2001) },
            new Fighter { PlayerId = -4, Name = "AI4", ActorId = 2001, Skills = BattleRelay.ActorSkills(2001) },
        });
        var a = new NetPlayer(mServer.Port, fight.Fighters[0]);
        var b = new NetPlayer(mServer.Port, fight.Fighters[1]);
        try
        {
            Assert.True(Until(() => { a.Run(1); b.Run(1); return a.Game.FrameCount == 1 && b.Game.FrameCount == 1; }));
            V3 killer = a.Game.Killers[0].Pos, survivor = a.Game.Survivors[0].Pos;
            // Each is ready at once, as its view's ready cast lifts the hold at the start.
            a.Op.SkillButton(ConfigMgr.FightMisc["RemoveBornFixBuffSkillId"].ValueInt);
            b.Op.SkillButton(ConfigMgr.FightMisc["RemoveBornFixBuffSkillId"].ValueInt);
            a.Op.SetMove(1, 0);
            b.Op.SetMove(0, 1);
            Assert.True(Until(() => { a.Run(60); b.Run(60); return a.Game.FrameCount == 60 && b.Game.FrameCount == 60; }), "both run 60 frames");
            Assert.Equal(4, a.Game.Actors.Count);
            Assert.Equal(a.State, b.State);
            Assert.True(b.Game.Killers[0].Pos.x - killer.x > 3, "the killer's move reached the other game: " + a.State);
            Assert.True(a.Game.Survivors[0].Pos.z - survivor.z > 3, "the survivor's move reached the other game: " + b.State);
        }
        finally
        {
            a.Net.Close();
            b.Net.Close();
            mServer.Relay.End(fight);
        }
    }
}
