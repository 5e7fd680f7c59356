using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Matching: teams and the public queue, custom rooms, the hero pick and loading, and
/// the rejoin, with the client and other players that speak the wire format.</summary>
public class MatchTests : ServerTests
{
    /// <summary>
    /// Room, Quick and Custom end with a slash so a child path can be appended; Invite names the
    /// invite list's content node itself, whose children are the friend rows.
    /// </summary>
    const string Room = "popLayer/PanelMatchRoom/";
    const string Invite = "popLayer/PanelInviteInfo/Right/memberList/content";
    const string Quick = "tvLayer/PanelQuickMatch/bg/";
    const string Custom = "contentLayer/PanelCustomRoom/";

    /// <summary>Another player: logs in with its own role and keeps every message it receives.</summary>
    sealed class WireClient : IDisposable
    {
        /// <summary>
        /// NetConnect's private static table from message id to decoder, read by reflection so this
        /// client decodes server messages with the same readers the game client uses.
        /// </summary>
        static readonly Dictionary<int, Func<BinaryReader, toc_base>> Readers = (Dictionary<int, Func<BinaryReader, toc_base>>)
            typeof(NetConnect).GetField("msReader", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        readonly Socket mSk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        readonly List<toc_base> mGot = new List<toc_base>();
        /// <summary>
        /// Per-direction sequence numbers handed to Wire.Frame and Wire.Unframe; each is
        /// pre-incremented, so the first frame each way is numbered 1.
        /// </summary>
        uint mSent, mRecv;
        public readonly long Id;

        public WireClient(GameServer server, string account, string name)
        {
            mSk.Connect(IPAddress.Loopback, server.Port);
            var input = new BinaryReader(new NetworkStream(mSk));
            // A fixed two-byte opening is sent and a ten-byte reply read and dropped before any
            // framed message flows.
            mSk.Send(new byte[] { 2, 0 });
            input.ReadBytes(10);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Each frame starts with a UInt16 length that counts its own two bytes, so
                        // a length of 50 leaves 48 bytes to read. Those are unframed with the next
                        // receive number and begin with an Int32 message id that picks the
                        // decoder.
                        var body = new BinaryReader(new MemoryStream(Wire.Unframe(input.ReadBytes(input.ReadUInt16() - 2), ++mRecv)));
                        toc_base msg = Readers[body.ReadInt32()](body);
                        // The list is shared with Get and All on the test thread, hence the lock.
                        lock (mGot)
                            mGot.Add(msg);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            // The verify request comes from Wire.Blank with only the account filled in. The login
            // steps run strictly in order, each waiting for its reply before the next request is
            // sent.
            var verify = (tos_login_verify)Wire.Blank(typeof(tos_login_verify));
            verify.account = account;
            Send(verify);
            Get<toc_login_verify>();
            Send(new tos_login_create { name = name });
            // This id addresses the role in enter_game and in every later message and server
            // lookup the tests make.
            Id = Get<toc_login_create>().id;
            Send(new tos_login_enter_game { id = Id });
            Get<toc_login_enter_game>();
        }

        /// <summary>
        /// Runs on the test thread only; each frame takes the next outgoing sequence number.
        /// </summary>
        public void Send(tos_base msg) => mSk.Send(Wire.Frame(Wire.WriteTos(msg), ++mSent));

        /// <summary>The last message of the type received, waited for while the client runs.</summary>
        public T Get<T>() where T : toc_base
        {
            // Messages are never consumed: once any T has arrived this returns at once with the
            // newest. Waiting for a later T of a type already seen therefore needs an Until over a
            // predicate, as with change_camp and transfer_leader below. If the wait gives up,
            // LastOrDefault yields null.
            Until(() => { lock (mGot) return mGot.OfType<T>().Any(); });
            lock (mGot)
                return mGot.OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// A copy in arrival order, taken under the lock, for counting or choosing among several
        /// messages of one type, as BobSawLoaded and the room-info wait do.
        /// </summary>
        public T[] All<T>() where T : toc_base
        {
            lock (mGot)
                return mGot.OfType<T>().ToArray();
        }

        /// <summary>
        /// Closing also ends the reader thread; the server then loses the session, which the
        /// offline-invite test waits for.
        /// </summary>
        public void Dispose() => mSk.Close();
    }

    static void Click(string path)
    {
        // Panels appear over several frames, so the object is waited for first; the path is the
        // assertion message, naming what never appeared.
        Assert.True(Until(() => Client.Find(path) != null), path);
        EventSystem.SimulateClick(Client.Find(path));
    }

    /// <summary>The invite list's row of the friend with this name.</summary>
    static Transform FriendRow(string name)
    {
        Transform row = null;
        // Inactive rows are skipped, and the ?. covers a list that does not exist yet. If no row
        // matches before the wait gives up, null is returned and the caller's Find fails.
        Until(() => (row = Client.Find(Invite)?.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Find("txtName").GetComponent<Text>().text == name)) != null);
        return row;
    }

    /// <summary>The two follow each other; the client asks for its follow list again.</summary>
    void Befriend(Role a, long b)
    {
        // The roles belong to the server, so both follow lists change under mServer.Sync; Single
        // throws unless exactly one role has id b.
        lock (mServer.Sync)
        {
            Role other = mServer.Game.Roles.Single(r => r.Id == b);
            a.Follows.Add(b);
            other.Follows.Add(a.Id);
        }
        // The client fetches its follow list again so that the new friend can show up in its
        // panels.
        FriendModel.RequestFollowList(true);
    }

    /// <summary>The client opens a custom room from the hall's battle button and invites its new
    /// friend Bob, who accepts and takes the room's second place.</summary>
    void InviteIntoCustomRoom(Role alice, WireClient bob)
    {
        // Bob becomes a friend before the room opens; seeing Alice in slot 0 confirms the room
        // exists before he is invited.
        Befriend(alice, bob.Id);
        Click("contentLayer/PanelMain/mid/Battle");
        Click("popLayer/PanelSelectCamp/UnChange/btnCustom");
        Assert.True(Until(() => Client.Text(Custom + "bg/TeammateList/content/teammateItem0/Text") == "Alice"));
        EventSystem.SimulateClick(FriendRow("Bob").Find("btnInvite").gameObject);
        Assert.Equal(alice.Id, bob.Get<toc_player_room_be_invited>().player.playerid);
        // ret = 1 accepts; Bob then takes slot 1.
        bob.Send(new tos_player_room_reply_invite { host_id = alice.Id, ret = 1 });
        Assert.True(Until(() => Client.Text(Custom + "bg/TeammateList/content/teammateItem1/Text") == "Bob"));
    }

    /// <summary>The client opens the team room of a camp from the hall's battle button.</summary>
    static void OpenMatchRoom(string campButton)
    {
        Click("contentLayer/PanelMain/mid/Battle");
        Click("popLayer/PanelSelectCamp/UnChange/" + campButton);
        // Both the team room and its invite panel must be open before a friend row can be clicked.
        Assert.True(Until(() => UIManager.IsOpen<PanelMatchRoom>() && UIManager.IsOpen<PanelInviteInfo>()));
    }

    /// <summary>The client opens the survivors' team room and invites its new friend Bob, who
    /// accepts and joins the team.</summary>
    void TeamUp(Role alice, WireClient bob)
    {
        Befriend(alice, bob.Id);
        OpenMatchRoom("btnSurvivor");
        EventSystem.SimulateClick(FriendRow("Bob").Find("btnInvite").gameObject);
        // Bob answers with the camp taken from his own invite, so he joins in the camp the client
        // chose.
        bob.Send(new tos_player_reply_invite { camp = bob.Get<toc_player_be_invited>().camp, host_id = alice.Id, ret = 1 });
        Assert.True(Until(() => Client.Text(Room + "bg/TeammateList/content/teammateItem(Clone)/Text") == "Bob"));
    }

    /// <summary>Leaves the team the client is in, so that the next test starts without one.</summary>
    static void LeaveTeam()
    {
        // The team is left only if there is one, then the client waits until TeamModel reports
        // none.
        if (TeamModel.Instance.IsInTeam())
            TeamModel.Instance.LeaveTeam();
        Assert.True(Until(() => !TeamModel.Instance.IsInTeam()));
    }

    [Fact]
    public void TwoPlayersInATeamStartAMatchAndBothPickHeroesWithAisInTheRest()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            TeamUp(alice, bob);
            Assert.Equal("Alice", bob.Get<toc_player_be_invited>().player.name);
            Assert.Equal(2, bob.Get<toc_player_team_info>().players.Length);

            Click(Room + "bg/btnStartMatch");
            Assert.NotNull(bob.Get<toc_player_start_match>());
            Assert.True(Until(() => Client.Find(Quick + "Success/btnConfirm") != null), "the match is found");
            toc_player_response_match found = bob.Get<toc_player_response_match>();
            // Every AI in the match carries a negative player id; here six of them fill the match
            // around the two humans.
            Assert.Equal(6, found.players.Count(p => p.playerid < 0));
            Click(Quick + "Success/btnConfirm");
            // Each human confirms separately: the client with its button, Bob with a confirm
            // message carrying the found room id.
            bob.Send(new tos_player_match_confirm { playerid = bob.Id, roomid = found.roomid });

            Assert.True(Until(() => UIManager.IsOpen<PanelBattleRoom>()));
            toc_player_enter_ready ready = bob.Get<toc_player_enter_ready>();
            // Ids are sorted, so the expected array holds when Alice's id is lower than Bob's.
            Assert.Equal(new[] { alice.Id, bob.Id }, ready.players.Where(p => p.playerid > 0).Select(p => p.playerid).OrderBy(id => id));
            // Camp 2 is the survivors' camp, the one Bob queues with in EnterBattleRoom, and holds
            // six players.
            Assert.Equal(6, ready.players.Count(p => p.camp == 2));
            // An AI is shown as "AI" plus its negated id: a killer with id -3 shows as AI3.
            Assert.Equal("AI" + -ready.players.First(p => p.camp == 1).playerid, Client.Text("tvLayer/PanelBattleRoom/bg/Killer/killerList/killerItem(Clone)/bg/txtName"));
            LeaveTeam();
        }
    }

    [Fact]
    public void TheInviteeAnswersInPanelTeamInviteAndTheLeaderHandsOverSwitchesKicksTakesAnApplicationAndLeaves()
    {
        // This Invite shadows the class constant; PanelTeamInvite shows both Bob's invites and,
        // later, his application.
        const string Invite = "tipLayer/PanelTeamInvite/bg/";
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        using (var carol = new WireClient(mServer, "m_carol", "Carol"))
        {
            Befriend(alice, bob.Id);
            // The first invite is turned down with the cancel button, which reaches Bob as ret 2;
            // a second invite is then shown.
            bob.Send(new tos_player_invite { camp = 2, guest_id = alice.Id, game_rule = "2v6" });
            Assert.True(Until(() => Client.Text(Invite + "name") == "Bob"));
            Click(Invite + "btnGroup/btnCancel");
            Assert.Equal(2, bob.Get<toc_player_reply_invite>().ret);
            bob.Send(new tos_player_invite { camp = 2, guest_id = alice.Id, game_rule = "2v6" });
            Assert.True(Until(() => UIManager.IsOpen<PanelTeamInvite>()));
            // A room invite that comes while the team invite is shown waits in the queue; taking
            // the team invite still joins the team.
            Befriend(alice, carol.Id);
            carol.Send(new tos_player_create_room { gamerule = "Classic_1", map_id = "0" });
            carol.Get<toc_player_create_room>();
            carol.Send(new tos_player_room_invite { guest_id = alice.Id });
            Assert.True(Until(() => TeamModel.Instance.InviteList.Any(i => i.IType == "room_invite")));
            Click(Invite + "btnGroup/btnOK");
            Assert.True(Until(() => UIManager.IsOpen<PanelMatchRoom>() && Client.Text(Room + "bg/TeammateList/content/teammateItem(Clone)/Text") == "Bob"));
            // Alice joined Bob's team, so she is not its leader and gets no start button until Bob
            // hands the lead over.
            Assert.Null(Client.Find(Room + "bg/btnStartMatch"));

            // The team id from Bob's join message is needed for the transfer and for his later
            // application.
            int team = bob.Get<toc_player_join_team>().team_id;
            bob.Send(new tos_player_transfer_leader { team_id = team, to_id = alice.Id });
            Assert.True(Until(() => Client.Find(Room + "bg/btnStartMatch") != null && Client.Find(Room + "bg/teammateItem/headPortrait/isLeader") != null));
            Click(Room + "bg/btnSwitchCamp");
            // The camp change must arrive on both sides: new_camp 1 in Bob's message and camp 1 in
            // the client's TeamModel.
            Assert.True(Until(() => bob.Get<toc_player_change_camp>()?.new_camp == 1 && TeamModel.Instance.Camp == 1));

            // The kick goes straight through TeamModel; Bob is told of his own leaving.
            TeamModel.Instance.RemoveTeamMate(bob.Id);
            Assert.Equal(bob.Id, bob.Get<toc_player_leave_team>().playerid);
            Assert.True(Until(() => TeamModel.Instance.TeamMateList.Count == 1));
            // Bob applies to come back; the same panel shows the application, and on acceptance he
            // rejoins in camp 1, the camp switched to above.
            bob.Send(new tos_player_apply_enter_team { team_id = team, playerid = alice.Id, game_rule = "2v6" });
            Assert.True(Until(() => Client.Text(Invite + "name") == "Bob"));
            Click(Invite + "btnGroup/btnOK");
            Assert.True(Until(() => TeamModel.Instance.TeamMateList.Count == 2));
            Assert.Equal(1, bob.Get<toc_player_reply_apply>().camp);

            Click(Room + "UnChange/btnBack");
            // Bob already holds a transfer_leader naming Alice, so the wait is for a newer one
            // naming Bob: the client's leaving hands the lead to the remaining member.
            Assert.True(Until(() => bob.Get<toc_player_transfer_leader>()?.to_id == bob.Id && !TeamModel.Instance.IsInTeam()));
        }
    }

    [Fact]
    public void OnlyTheLeaderStartsAndNeitherAFullTeamNorAnOfflineFriendTakesAnInvite()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        using (var carol = new WireClient(mServer, "m_carol", "Carol"))
        {
            // Dave is outside the using blocks because he is disposed partway through, to go
            // offline while his row is still listed.
            var dave = new WireClient(mServer, "m_dave", "Dave");
            foreach (long id in new[] { bob.Id, carol.Id, dave.Id })
                Befriend(alice, id);
            OpenMatchRoom("btnKiller");
            // His row is taken while he is online; its invite is clicked only after no session for
            // him has a socket, so the server treats him as offline.
            Transform daveRow = FriendRow("Dave");
            dave.Dispose();
            Until(() => { lock (mServer.Sync) return !mServer.Sessions.Any(s => s.Role?.Id == dave.Id && s.Socket != null); });
            EventSystem.SimulateClick(daveRow.Find("btnInvite").gameObject);
            Assert.True(Until(() => TipShown("对方不在线")));

            EventSystem.SimulateClick(FriendRow("Bob").Find("btnInvite").gameObject);
            // Camp 1 is the killers' camp opened with btnKiller; two killers fill a team.
            Assert.Equal(1, bob.Get<toc_player_be_invited>().camp);
            bob.Send(new tos_player_reply_invite { camp = 1, host_id = alice.Id, ret = 1 });
            Assert.True(Until(() => TeamModel.IsFull()), "two killers make a full team");
            // In a full team the other friends' invite buttons are hidden, and Carol's direct
            // application is refused by the server.
            Assert.False(FriendRow("Carol").Find("btnInvite").gameObject.activeSelf);
            carol.Send(new tos_player_apply_enter_team { team_id = TeamModel.Instance.TeamId, playerid = alice.Id, game_rule = "2v6" });
            Assert.Equal("队伍已满", carol.Get<toc_player_err_msg>().err_msg);

            // Bob is a member, not the leader, so his start request fails and no match is made for
            // Alice.
            bob.Send(new tos_player_start_match { match_type = "2v6", camp = 1 });
            Assert.Equal("只有队长可以开始匹配", bob.Get<toc_player_err_msg>().err_msg);
            lock (mServer.Sync)
                Assert.Null(alice.Match);
            LeaveTeam();
        }
    }

    [Fact]
    public void ACustomRoomTakesAnInvitedFriendChangesItsRuleFillsWithAisAndStarts()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            InviteIntoCustomRoom(alice, bob);

            Click(Custom + "bg/modelBtn/btnModel");
            // If the first click left the rule list without items, a second click opens it; the
            // list's third entry is then picked.
            if (Client.Find(Custom + "bg/model/content/item(Clone)") == null)
                Click(Custom + "bg/modelBtn/btnModel");
            EventSystem.SimulateClick(Client.Find(Custom + "bg/model/content").transform.GetChild(2).gameObject);
            // The change is done when the button shows the new rule and a fourth killer slot
            // exists.
            Assert.True(Until(() => Client.Text(Custom + "bg/modelBtn/btnModel/Text") == "躲猫猫" && Client.Find(Custom + "bg/KillerList/content/teammateItem3") != null));
            // The room info reaches Bob on the stand-in's thread: the one with the new rule is waited for.
            Assert.True(Until(() => bob.All<toc_player_room_info>().LastOrDefault()?.gamerule == "Hide_1"));

            Click(Custom + "bg/iconAddAI");
            // The add-AI menu gets the same second click if the first left it closed.
            if (Client.Find(Custom + "bg/addAIButton/btnAddAll") == null)
                Click(Custom + "bg/iconAddAI");
            Click(Custom + "bg/addAIButton/btnAddAll");
            // An AI in killer slot 3 means the add-all filled the killer side.
            Assert.True(Until(() => Client.Text(Custom + "bg/KillerList/content/teammateItem3/Text")?.StartsWith("AI") == true));
            Click(Custom + "bg/btnStartMatch");
            Assert.True(Until(() => UIManager.IsOpen<PanelBattleRoom>()));
            toc_player_enter_ready ready = bob.Get<toc_player_enter_ready>();
            Assert.Equal("custom", ready.room_type);
            // Four per camp; with Alice and Bob among the eight, six players are AIs.
            Assert.Equal(new[] { 4, 4 }, new[] { ready.players.Count(p => p.camp == 1), ready.players.Count(p => p.camp == 2) });
            Assert.Equal(6, ready.players.Count(p => p.playerid < 0));
        }
    }

    [Fact]
    public void OnlyTheRoomsLeaderAddsAisAndItsLeavingDismissesTheRoom()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            InviteIntoCustomRoom(alice, bob);
            // The room id from Bob's join message lets him address the room; as a guest his AI
            // request is refused.
            int room = bob.Get<toc_player_room_join_player>().room_id;
            bob.Send(new tos_player_room_all_ai { room_id = room });
            Assert.Equal("只有房主可以操作", bob.Get<toc_player_err_msg>().err_msg);

            // The host leaving dismisses the whole room: Bob is told its id, and afterwards
            // neither role has a room on the server.
            Click(Custom + "UnChange/btnBack");
            Assert.Equal(room, bob.Get<toc_player_dismiss_room>().room_id);
            Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
            lock (mServer.Sync)
                Assert.True(alice.Room == null && mServer.Game.Roles.Single(r => r.Id == bob.Id).Room == null);
        }
    }

    /// <summary>The client and the other player, each alone or (with the client's role) as the
    /// client's team, queue for the same public match and confirm it: the hero pick opens.</summary>
    int EnterBattleRoom(WireClient bob, Role team = null)
    {
        // With a team role, Bob joins the client's team and only the leader starts. Alone, Bob
        // queues first as a survivor in 2v6, so the client's start puts both in the same match.
        if (team != null)
            TeamUp(team, bob);
        else
        {
            bob.Send(new tos_player_start_match { match_type = "2v6", camp = 2 });
            OpenMatchRoom("btnSurvivor");
        }
        Click(Room + "bg/btnStartMatch");
        Assert.True(Until(() => Client.Find(Quick + "Success/btnConfirm") != null), "the match is found");
        toc_player_response_match found = bob.Get<toc_player_response_match>();
        Click(Quick + "Success/btnConfirm");
        bob.Send(new tos_player_match_confirm { playerid = bob.Id, roomid = found.roomid });
        Assert.True(Until(() => UIManager.IsOpen<PanelBattleRoom>()));
        // The room id from Bob's match message is what LoadBattle puts in his ready and loading
        // messages.
        return found.roomid;
    }

    /// <summary>Both get ready; the picks lock, both load, and the other player finishes.</summary>
    void LoadBattle(Role alice, WireClient bob, int room)
    {
        // The client readies first, and Bob sees its ready before he sends his own.
        Click("tvLayer/PanelBattleRoom/bg/Right/btnReady");
        Assert.Equal(alice.Id, bob.Get<toc_player_get_ready>().playerid);
        bob.Send(new tos_player_get_ready { playerid = bob.Id, roomid = room });
        // A sync_time of type 3 marks the locked picks; the client then loads by itself and
        // announces loading_finish, which Bob receives.
        Assert.True(Until(() => bob.Get<toc_player_sync_time>().typ == 3), "the picks lock");
        Assert.True(Until(() => bob.Get<toc_player_loading_finish>()?.playerid == alice.Id), "the client loads and tells the others");
        // The match stays in Loading while Bob has not loaded and moves to Battle only after his
        // loading_finish.
        lock (mServer.Sync)
            Assert.Equal(MatchStage.Loading, alice.Match.Stage);
        bob.Send(new tos_player_loading_finish { playerid = bob.Id, roomid = room });
        Assert.True(Until(() => { lock (mServer.Sync) return alice.Match.Stage == MatchStage.Battle; }), "every player has loaded: the battle starts");
    }

    [Fact]
    public void HeroesArePickedFromTheOwnedOnesAndEveryPlayersLoadingStartsTheBattle()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            int room = EnterBattleRoom(bob);
            // Hero rows render ConfigActorLine data; the row of hero 2003 is found by its config
            // id and clicked, and Bob sees the pick.
            ItemRender scout = Client.Find("tvLayer/PanelBattleRoom/bg/Right/heroList/content").GetComponentsInChildren<ItemRender>()
                .Single(r => (r.m_renderData as ConfigActorLine)?.Id == 2003);
            EventSystem.SimulateClick(scout.gameObject);
            Assert.True(Until(() => bob.Get<toc_player_choose_hero>()?.hero_id == 2003));
            // Bob's role does not own hero 1002, so his pick is refused with an error message.
            bob.Send(new tos_player_choose_hero { room_id = room, hero_id = 1002, skin_id = 1002 });
            Assert.Equal("未拥有该英雄", bob.Get<toc_player_err_msg>().err_msg);

            LoadBattle(alice, bob, room);
            toc_player_start_loading loading = bob.Get<toc_player_start_loading>();
            // The public match runs map 1001 under Classic_1, and Alice loads with the hero she
            // picked.
            Assert.Equal(new[] { "1001", "Classic_1" }, new[] { loading.map_id, loading.game_rule });
            Assert.Equal(2003, loading.players.Single(p => p.playerid == alice.Id).hero_id);
            Assert.Equal(1, Client.Find("loadingLayer/PanelLoadingWithProBar/Slider").GetComponent<Slider>().value);
        }
    }

    [Fact]
    public void ARunningMatchIsRejoinedAtLoginAndLeftWhenTheCheckIsRefused()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            LoadBattle(alice, bob, EnterBattleRoom(bob));
            // Going back to login and entering again while the match runs makes the hall offer to
            // rejoin.
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
            LogIn("m_alice");
            Assert.True(Until(() => Client.Text("tipLayer/PanelTip/bg/btnGroup/btnOK/Text") == "重新连接"), "the hall offers to rejoin");
            Click("tipLayer/PanelTip/bg/btnGroup/btnOK");
            // Two loading_finish messages from Alice: one from LoadBattle and one from the rejoin.
            Assert.True(Until(() => BobSawLoaded(bob, alice) == 2), "the client loads the match again");

            // check_fight is sent directly to make the hall ask again; this time the cancel button
            // gives up the match.
            NetLayer.Send(new tos_player_check_fight());
            Assert.True(Until(() => Client.Text("tipLayer/PanelTip/bg/btnGroup/btnCancel/Text") == "放弃比赛"), "a lost battle asks again");
            Click("tipLayer/PanelTip/bg/btnGroup/btnCancel");
            Assert.True(Until(() => { lock (mServer.Sync) return alice.Match == null; }), "giving up leaves the match");
        }
    }

    // A role that logs out of its running match is out of its team (the teammate hears it leave),
    // and once it gives up the rejoin its next login opens a custom room, which it keeps across a
    // dropped connection that comes back by its token: as the leader it still adds an AI.
    [Fact]
    public void AFledRoleIsOutOfItsTeamAndItsNextLoginOpensARoom()
    {
        Role alice = CreateRoleAndEnter("m_alice", "Alice");
        using (var bob = new WireClient(mServer, "m_bob", "Bob"))
        {
            // This time the two are a team, so giving up the rejoin also takes Alice out of it,
            // which Bob hears.
            LoadBattle(alice, bob, EnterBattleRoom(bob, alice));
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
            LogIn("m_alice");
            Click("tipLayer/PanelTip/bg/btnGroup/btnCancel");
            Assert.True(Until(() => { lock (mServer.Sync) return alice.Match == null; }), "giving up leaves the match");
            Assert.Equal(alice.Id, bob.Get<toc_player_leave_team>().playerid);

            Click("contentLayer/PanelMain/mid/Battle");
            Click("popLayer/PanelSelectCamp/UnChange/btnCustom");
            Assert.True(Until(() => Client.Text(Custom + "bg/TeammateList/content/teammateItem0/Text") == "Alice"), "a room opens");

            // All connections drop; the client returns by itself, seen as a session that holds
            // Alice's role with a socket again.
            mServer.DropConnections();
            Assert.True(Until(() => { lock (mServer.Sync) return mServer.Sessions.Any(s => s.Role == alice && s.Socket != null); }), "the client reconnects");
            Click(Custom + "bg/iconAddAI");
            if (Client.Find(Custom + "bg/addAIButton/btnAddAISurvivor") == null)
                Click(Custom + "bg/iconAddAI");
            Click(Custom + "bg/addAIButton/btnAddAISurvivor");
            // An AI in the second slot shows the room outlived the reconnect, with Alice still
            // able to add AIs as its leader.
            Assert.True(Until(() => Client.Text(Custom + "bg/TeammateList/content/teammateItem1/Text")?.StartsWith("AI") == true), "the room is kept");
            Click(Custom + "UnChange/btnBack");
        }
    }

    /// <summary>
    /// Counts Alice's loading_finish messages as seen by Bob, since she may load more than once in
    /// a test.
    /// </summary>
    static int BobSawLoaded(WireClient bob, Role alice) => bob.All<toc_player_loading_finish>().Count(m => m.playerid == alice.Id);
}
