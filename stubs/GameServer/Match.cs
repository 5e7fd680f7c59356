// Stands in for the game server's matchmaker: teams (invite, apply, kick, leave, leader, camp), the
// queue of public matches, whose places no client takes are filled with AI players after a short
// wait, custom rooms, and a match from the confirm through hero pick and ready to loading; a role
// whose match runs is offered to rejoin it, and one that logs out or flees is out of its team and
// room. Teams, rooms, the queue and matches are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public partial class Role
{
    internal Team Team;
    internal CustomRoom Room;
    internal Match Match;
    /// <summary>Who invited this role to a team, with the camp and match type of the invite.</summary>
    internal readonly Dictionary<long, toc_player_be_invited> TeamInvites = new Dictionary<long, toc_player_be_invited>();
    /// <summary>The hosts who invited this role to their custom rooms.</summary>
    internal readonly HashSet<long> RoomInvites = new HashSet<long>();
}

class Team
{
    public int Id;
    public long LeaderId;
    public int Camp;
    public string MatchType;
    public readonly List<Role> Members = new List<Role>();

    /// <summary>The killer camp (1) takes 2 players, the survivor camp (2) 4, as TeamModel.IsFull counts.</summary>
    public int Max => Camp == 1 ? 2 : 4;
}

class CustomRoom
{
    public int Id;
    public long LeaderId;
    public string GameRule;
    public string MapIndex;
    /// <summary>Seated players (camp 1 or 2, pos from 1, killers after the survivors) and
    /// spectators (camp 3); AIs have negative ids.</summary>
    public readonly List<RoomPlayer> Players = new List<RoomPlayer>();
    public readonly Dictionary<long, Role> Roles = new Dictionary<long, Role>();
}

/// <summary>One team or solo role waiting for a public match.</summary>
class Queued
{
    public string MatchType;
    public int Camp;
    public List<Role> Roles;
}

enum MatchStage { Confirm, Ready, Locked, Loading, Battle }

class Seat
{
    public Role Role;
    public Player Player;
    public bool Confirmed, Ready, Loaded;
}

class Match
{
    public int Id;
    public string MatchType, GameRule, MapId;
    public MatchStage Stage;
    public readonly List<Seat> Seats = new List<Seat>();
    /// <summary>The queue entries the match was made from, for a return to the queue.</summary>
    public List<Queued> From = new List<Queued>();
    /// <summary>Custom-room spectators: they follow the match but take no place in it.</summary>
    public readonly List<Role> Spectators = new List<Role>();

    public Player[] Players => Seats.Select(s => s.Player).ToArray();
    public IEnumerable<Role> Humans => Seats.Where(s => s.Role != null).Select(s => s.Role).Concat(Spectators);
    public Seat SeatOf(Role r) => Seats.FirstOrDefault(s => s.Role == r);
}

public partial class Game
{
    readonly Dictionary<int, Team> mTeams = new Dictionary<int, Team>();
    readonly Dictionary<int, CustomRoom> mRooms = new Dictionary<int, CustomRoom>();
    readonly List<Queued> mQueue = new List<Queued>();
    readonly HashSet<Timer> mTimers = new HashSet<Timer>();
    int mNextTeamId = 1, mNextRoomId = 1, mNextMatchId = 1;
    long mNextAiId = -1;
    readonly Random mRandom = new Random();

    Role RoleById(long id) => Roles.FirstOrDefault(o => o.Id == id);

    void SendTo(Role r, toc_base msg)
    {
        foreach (Session s in mServer.Sessions.Where(o => o.Role == r).ToList())
            s.Send(msg);
    }

    void SendAll(IEnumerable<Role> roles, toc_base msg)
    {
        foreach (Role r in roles.ToList())
            SendTo(r, msg);
    }

    /// <summary>Runs action under the server's lock after the given seconds.</summary>
    void After(double seconds, Action action)
    {
        Timer timer = null;
        timer = new Timer(_ =>
        {
            lock (mServer.Sync)
            {
                mTimers.Remove(timer);
                action();
            }
        });
        mTimers.Add(timer);
        timer.Change((int)(seconds * 1000), Timeout.Infinite);
    }

    static void MatchError(Session s, string key, string msg) => Error(s, "player", key, msg, 1);

    static TeamPlayer TeamPlayer(Role r) => new TeamPlayer { playerid = r.Id, name = r.Data.name, icon = r.Data.icon, level = r.Data.level };

    static RoomPlayer RoomPlayer(Role r, int camp, int pos) => new RoomPlayer { playerid = r.Id, name = r.Data.name, icon = r.Data.icon, level = r.Data.level, camp = camp, pos = pos };

    /// <summary>Invites and applications go between friends only, whom the invite list shows and
    /// whose friend data the answer reads.</summary>
    static bool Friends(Role a, Role b) => a.Follows.Contains(b.Id) && b.Follows.Contains(a.Id);

    /// <summary>A role is busy when it is in a team, a room or a match already.</summary>
    static bool Busy(Role r) => r.Team != null || r.Room != null || r.Match != null;

    // ---------------------------------------------------------------- team

    /// <summary>The camp with fewer players waiting for its places (2 killers to 6 survivors), or
    /// none while nobody waits.</summary>
    void RecommendCamp(Session s, tos_player_get_recommand_camp m)
    {
        var waiting = mQueue.Where(q => q.MatchType == m.match_type).ToList();
        int killers = waiting.Where(q => q.Camp == 1).Sum(q => q.Roles.Count);
        int survivors = waiting.Where(q => q.Camp == 2).Sum(q => q.Roles.Count);
        int camp = killers + survivors == 0 ? 0 : killers * 3 < survivors ? 1 : 2;
        s.Send(new toc_player_get_recommand_camp { camp = camp });
    }

    void TeamInvite(Session s, Role r, tos_player_invite m)
    {
        Role guest = RoleById(m.guest_id);
        if (guest == null || !Friends(r, guest))
            MatchError(s, "invite", "对方不是您的好友");
        else if (!Online(guest))
            MatchError(s, "invite", "对方不在线");
        else if (Busy(guest))
            MatchError(s, "invite", "对方已在队伍中");
        else if (r.Team != null && r.Team.Members.Count >= r.Team.Max)
            MatchError(s, "invite", "队伍已满");
        else if (r.Team != null && r.Team.LeaderId != r.Id)
            MatchError(s, "invite", "只有队长可以邀请");
        else
        {
            var invite = new toc_player_be_invited { camp = m.camp, player = TeamPlayer(r), game_rule = m.game_rule };
            guest.TeamInvites[r.Id] = invite;
            SendTo(guest, invite);
        }
    }

    void TeamReplyInvite(Session s, Role r, tos_player_reply_invite m)
    {
        Role host = RoleById(m.host_id);
        toc_player_be_invited invite;
        if (host == null || !r.TeamInvites.TryGetValue(m.host_id, out invite))
            return;
        r.TeamInvites.Remove(m.host_id);
        SendTo(host, new toc_player_reply_invite { guest_id = r.Id, ret = m.ret, name = r.Data.name });
        if (m.ret != 1)
            return;
        Team team = host.Team;
        if (Busy(r))
            MatchError(s, "reply_invite", "当前已经有队伍");
        else if (team != null && team.Members.Count >= team.Max)
            MatchError(s, "reply_invite", "队伍已满");
        else if (team == null && Busy(host))
            MatchError(s, "reply_invite", "对方已不在队伍中");
        else
        {
            if (team == null)
            {
                team = new Team { Id = mNextTeamId++, LeaderId = host.Id, Camp = invite.camp, MatchType = invite.game_rule };
                team.Members.Add(host);
                host.Team = team;
                mTeams[team.Id] = team;
            }
            JoinTeam(team, r);
        }
    }

    void JoinTeam(Team team, Role r)
    {
        team.Members.Add(r);
        r.Team = team;
        SendAll(team.Members, new toc_player_join_team { team_id = team.Id, leader_id = team.LeaderId, player = TeamPlayer(r), camp = team.Camp, game_rule = team.MatchType });
        SendTeamInfo(team);
    }

    void SendTeamInfo(Team team)
    {
        SendAll(team.Members, new toc_player_team_info { leader_id = team.LeaderId, players = team.Members.Select(TeamPlayer).ToArray(), camp = team.Camp });
    }

    void TeamApply(Session s, Role r, tos_player_apply_enter_team m)
    {
        Team team;
        if (!mTeams.TryGetValue(m.team_id, out team))
            MatchError(s, "apply_enter_team", "队伍不存在");
        else if (Busy(r))
            MatchError(s, "apply_enter_team", "当前已经有队伍");
        else if (team.Members.Count >= team.Max)
            MatchError(s, "apply_enter_team", "队伍已满");
        else if (!Friends(r, RoleById(team.LeaderId)))
            MatchError(s, "apply_enter_team", "对方不是您的好友");
        else
            SendTo(RoleById(team.LeaderId), new toc_player_apply_enter_team { player = TeamPlayer(r) });
    }

    void TeamReplyApply(Session s, Role r, tos_player_reply_apply m)
    {
        Role applicant = RoleById(m.playerid);
        Team team = r.Team;
        if (applicant == null || team == null || team.Id != m.team_id || team.LeaderId != r.Id)
            return;
        SendTo(applicant, new toc_player_reply_apply { playerid = r.Id, ret = m.ret, camp = team.Camp, name = r.Data.name });
        if (m.ret != 1)
            return;
        if (Busy(applicant))
            MatchError(s, "reply_apply", "对方已有队伍");
        else if (team.Members.Count >= team.Max)
            MatchError(s, "reply_apply", "队伍已满");
        else
            JoinTeam(team, applicant);
    }

    /// <summary>The role leaves its team; a leaving leader hands the lead to the next member, and a
    /// team that waits for a match leaves the queue.</summary>
    void LeaveTeam(Role r)
    {
        Team team = r.Team;
        if (team == null)
            return;
        mQueue.RemoveAll(q => q.Roles.Contains(r));
        SendAll(team.Members, new toc_player_leave_team { playerid = r.Id });
        team.Members.Remove(r);
        r.Team = null;
        if (team.Members.Count == 0)
            mTeams.Remove(team.Id);
        else if (team.LeaderId == r.Id)
        {
            team.LeaderId = team.Members[0].Id;
            SendAll(team.Members, new toc_player_transfer_leader { to_id = team.LeaderId });
        }
    }

    void TeamRemove(Session s, Role r, tos_player_remove_teammate m)
    {
        Team team = r.Team;
        Role mate = team?.Members.FirstOrDefault(o => o.Id == m.remove_id);
        if (team == null || team.LeaderId != r.Id)
            MatchError(s, "remove_teammate", "您现在不是队长,没权限移除队友");
        else if (mate != null && mate != r)
            LeaveTeam(mate);
    }

    void TeamTransferLeader(Session s, Role r, tos_player_transfer_leader m)
    {
        Team team = r.Team;
        if (team == null || team.LeaderId != r.Id)
            MatchError(s, "transfer_leader", "您现在不是队长,没权限转让队长");
        else if (team.Members.Any(o => o.Id == m.to_id))
        {
            team.LeaderId = m.to_id;
            SendAll(team.Members, new toc_player_transfer_leader { to_id = m.to_id });
        }
    }

    /// <summary>A role alone may take either camp; a team's leader moves the whole team, to the
    /// killers only while it fits there.</summary>
    void TeamChangeCamp(Session s, Role r, tos_player_change_camp m)
    {
        Team team = r.Team;
        if (team == null)
            s.Send(new toc_player_change_camp { new_camp = m.new_camp, ret = true });
        else if (team.LeaderId != r.Id || (m.new_camp == 1 && team.Members.Count > 2))
            s.Send(new toc_player_change_camp { new_camp = team.Camp, ret = false });
        else
        {
            team.Camp = m.new_camp;
            SendAll(team.Members, new toc_player_change_camp { new_camp = m.new_camp, ret = true });
        }
    }

    // ---------------------------------------------------------------- queue

    void StartMatch(Session s, Role r, tos_player_start_match m)
    {
        if (m.match_type == "custom")
        {
            StartRoom(s, r);
            return;
        }
        if (r.Team != null && r.Team.LeaderId != r.Id)
        {
            MatchError(s, "start_match", "只有队长可以开始匹配");
            return;
        }
        if (r.Match != null)
        {
            MatchError(s, "start_match", "已在比赛中");
            return;
        }
        var entry = new Queued { MatchType = m.match_type, Camp = m.match_type == "leisure" ? 0 : m.camp, Roles = r.Team != null ? r.Team.Members.ToList() : new List<Role> { r } };
        mQueue.RemoveAll(q => q.Roles.Intersect(entry.Roles).Any());
        mQueue.Add(entry);
        SendAll(entry.Roles, new toc_player_start_match());
        After(ServerData.MatchFillSeconds, () => FillMatch(entry));
    }

    void CancelMatch(Role r)
    {
        Queued entry = mQueue.FirstOrDefault(q => q.Roles.Contains(r));
        if (entry == null)
            return;
        mQueue.Remove(entry);
        SendAll(entry.Roles.Where(o => o != r), new toc_player_over_match { playerid = r.Id, name = r.Data.name, over_typ = 3 });
    }

    /// <summary>The entry, still waiting, gets its match: the entries of its match type that fit,
    /// in the order they came, and AIs in the places left (2 killers, 6 survivors).</summary>
    void FillMatch(Queued first)
    {
        if (!mQueue.Contains(first))
            return;
        var places = new Dictionary<int, int> { { 1, ServerData.Killers }, { 2, ServerData.Survivors } };
        var match = new Match { Id = mNextMatchId++, MatchType = first.MatchType, Stage = MatchStage.Confirm };
        match.GameRule = ServerData.MatchRules[match.MatchType];
        match.MapId = ServerData.Maps[match.GameRule][0];
        foreach (Queued q in mQueue.Where(o => o.MatchType == first.MatchType).ToList())
        {
            // A leisure match deals its camps out at random, by the places each has left.
            int camp = q.Camp != 0 ? q.Camp : places[1] >= q.Roles.Count && mRandom.Next(places[1] + places[2]) < places[1] ? 1 : 2;
            if (places[camp] < q.Roles.Count)
                continue;
            places[camp] -= q.Roles.Count;
            mQueue.Remove(q);
            match.From.Add(q);
            foreach (Role r in q.Roles)
                match.Seats.Add(new Seat { Role = r, Player = MatchPlayer(r, camp) });
        }
        foreach (var place in places)
            for (int i = 0; i < place.Value; i++)
                match.Seats.Add(AiSeat(place.Key));
        foreach (Seat seat in match.Seats.Where(o => o.Role != null))
            seat.Role.Match = match;
        SendAll(match.Humans, new toc_player_response_match { players = match.Players, roomid = match.Id });
        SendAll(match.Humans, new toc_player_sync_time { typ = 1, remain_time = ServerData.ConfirmSeconds });
        foreach (Seat ai in match.Seats.Where(o => o.Role == null))
            Confirm(match, ai);
        After(ServerData.ConfirmSeconds, () => ConfirmTimeOut(match));
    }

    /// <summary>A role's place in a match: its own data, with the first hero it owns of the camp
    /// (or the camp's hero) in the skin it chose.</summary>
    static Player MatchPlayer(Role r, int camp)
    {
        HeroData hero = r.Heroes.FirstOrDefault(h => h.camp == camp && Owns(r, ItemDataManager.GetHeroItemId(h.heroid)));
        int heroId = hero != null ? hero.heroid : ServerData.CampHero[camp];
        return new Player { playerid = r.Id, camp = camp, hero_id = heroId, skin_id = hero != null && hero.skin_id != 0 ? hero.skin_id : heroId, name = r.Data.name, level = r.Data.level, icon = r.Data.icon };
    }

    Seat AiSeat(int camp)
    {
        long id = mNextAiId--;
        int hero = ServerData.CampHero[camp];
        return new Seat { Player = new Player { playerid = id, camp = camp, hero_id = hero, skin_id = hero, name = "AI" + -id, level = 1 }, Ready = true, Loaded = true };
    }

    void MatchConfirm(Role r, tos_player_match_confirm m)
    {
        Match match = r.Match;
        Seat seat = match?.SeatOf(r);
        if (seat != null && match.Id == m.roomid && match.Stage == MatchStage.Confirm && !seat.Confirmed)
            Confirm(match, seat);
    }

    void Confirm(Match match, Seat seat)
    {
        seat.Confirmed = true;
        SendAll(match.Humans, new toc_player_match_confirm { playerid = seat.Player.playerid });
        if (match.Seats.All(o => o.Confirmed))
            EnterReady(match);
    }

    /// <summary>The confirm time is up with places unconfirmed: who did not confirm leaves the
    /// queue (1), the others wait for the next match (2).</summary>
    void ConfirmTimeOut(Match match)
    {
        if (match.Stage != MatchStage.Confirm)
            return;
        foreach (Seat seat in match.Seats.Where(o => o.Role != null))
            seat.Role.Match = null;
        foreach (Queued q in match.From)
        {
            bool confirmed = q.Roles.All(r => match.SeatOf(r).Confirmed);
            SendAll(q.Roles, new toc_player_over_match { over_typ = confirmed ? 2 : 1 });
            if (confirmed)
            {
                mQueue.Add(q);
                After(ServerData.MatchFillSeconds, () => FillMatch(q));
            }
        }
    }

    // ---------------------------------------------------------------- hero pick and loading

    void EnterReady(Match match)
    {
        match.Stage = MatchStage.Ready;
        SendAll(match.Humans, new toc_player_enter_ready { players = match.Players, roomid = match.Id, sync_time = ServerData.ReadySeconds, typ = 1, room_type = match.MatchType });
        After(ServerData.ReadySeconds, () => Lock(match));
    }

    Seat PickSeat(Role r, int roomId)
    {
        Match match = r.Match;
        return match != null && match.Id == roomId && match.Stage == MatchStage.Ready ? match.SeatOf(r) : null;
    }

    void ChooseHero(Session s, Role r, tos_player_choose_hero m)
    {
        Seat seat = PickSeat(r, m.room_id);
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.hero_id);
        if (seat == null || seat.Ready)
            return;
        if (hero == null || hero.camp != seat.Player.camp || !Owns(r, ItemDataManager.GetHeroItemId(m.hero_id)) || (m.skin_id != 0 && !Owns(r, m.skin_id)))
        {
            MatchError(s, "choose_hero", "未拥有该英雄");
            return;
        }
        seat.Player.hero_id = m.hero_id;
        seat.Player.skin_id = m.skin_id != 0 ? m.skin_id : m.hero_id;
        SendAll(r.Match.Humans, new toc_player_choose_hero { player_id = r.Id, hero_id = m.hero_id, skin_id = seat.Player.skin_id });
    }

    void GetReady(Role r, int roomId, bool ready)
    {
        Seat seat = PickSeat(r, roomId);
        if (seat == null || seat.Ready == ready)
            return;
        seat.Ready = ready;
        if (ready)
            SendAll(r.Match.Humans, new toc_player_get_ready { playerid = r.Id });
        else
            SendAll(r.Match.Humans, new toc_player_cancel_ready { playerid = r.Id });
        if (r.Match.Seats.All(o => o.Ready))
            Lock(r.Match);
    }

    /// <summary>Everyone ready, or the pick time up: the picks are locked, and loading starts
    /// after a short count.</summary>
    void Lock(Match match)
    {
        if (match.Stage != MatchStage.Ready)
            return;
        match.Stage = MatchStage.Locked;
        SendAll(match.Humans, new toc_player_sync_time { typ = 3, remain_time = ServerData.LockSeconds });
        After(ServerData.LockSeconds, () => StartLoading(match, match.Humans));
    }

    void StartLoading(Match match, IEnumerable<Role> roles)
    {
        if (match.Stage == MatchStage.Locked)
            match.Stage = MatchStage.Loading;
        SendAll(roles, new toc_player_start_loading { players = match.Players, roomid = match.Id, map_id = match.MapId, match_type = match.MatchType, game_rule = match.GameRule });
        foreach (Seat ai in match.Seats.Where(o => o.Role == null))
            SendAll(roles, new toc_player_loading_finish { playerid = ai.Player.playerid });
    }

    /// <summary>A player has loaded: the others see it; when every player has, the battle starts
    /// (a role that rejoins a running battle enters it).</summary>
    void LoadingFinish(Role r, tos_player_loading_finish m)
    {
        Match match = r.Match;
        if (match == null || match.Id != m.roomid || match.Stage < MatchStage.Loading)
            return;
        Seat seat = match.SeatOf(r);
        if (seat != null)
            seat.Loaded = true;
        SendAll(match.Humans, new toc_player_loading_finish { playerid = r.Id });
        if (match.Stage == MatchStage.Battle)
            EnterBattle(match, r);
        else
            StartBattleWhenLoaded(match);
    }

    void StartBattleWhenLoaded(Match match)
    {
        if (match.Stage != MatchStage.Loading || !match.Seats.All(o => o.Loaded))
            return;
        match.Stage = MatchStage.Battle;
        GameServer.Log("match " + match.Id + " loaded, the battle starts");
        foreach (Role human in match.Humans)
            EnterBattle(match, human);
    }

    /// <summary>The battle of the match starts for the role (toc_player_enter_battle): the online
    /// battle's part.</summary>
    partial void EnterBattle(Match match, Role r);

    /// <summary>Chat: the team (or, in a custom room, whose chat is the team's, the room), the
    /// hero pick's room (or the custom room), the match, and a camp of the match.</summary>
    partial void ChannelRoles(Role r, CHAT_CHANNEL channel, List<Role> roles)
    {
        IEnumerable<Role> room = r.Room?.Roles.Values ?? Enumerable.Empty<Role>();
        switch (channel)
        {
            case CHAT_CHANNEL.CC_TEAM:
                roles.AddRange(r.Team?.Members ?? room);
                break;
            case CHAT_CHANNEL.CC_ROOM:
                roles.AddRange(r.Match?.Humans ?? room);
                break;
            case CHAT_CHANNEL.CC_FIGHT:
                roles.AddRange(r.Match?.Humans ?? Enumerable.Empty<Role>());
                break;
            case CHAT_CHANNEL.CC_FIGHT_KILLER:
            case CHAT_CHANNEL.CC_FIGHT_SURVIVOR:
                int camp = channel == CHAT_CHANNEL.CC_FIGHT_KILLER ? 1 : 2;
                if (r.Match != null)
                    roles.AddRange(r.Match.Seats.Where(o => o.Role != null && o.Player.camp == camp).Select(o => o.Role));
                break;
        }
    }

    // ---------------------------------------------------------------- rejoin

    /// <summary>At login a role whose match still runs is asked to rejoin.</summary>
    void OfferRejoin(Session s, Role r)
    {
        if (r.Match != null && r.Match.Stage >= MatchStage.Loading)
            s.Send(new toc_player_in_fight { fight = true, roomid = r.Match.Id });
    }

    /// <summary>Yes loads the match again; no leaves it, as fleeing, and the team with it.</summary>
    void FightReconnect(Role r, tos_player_fight_reconnect m)
    {
        Match match = r.Match;
        if (match == null)
            return;
        if (m.reconnect)
        {
            Seat seat = match.SeatOf(r);
            if (seat != null)
                seat.Loaded = false;
            StartLoading(match, new[] { r });
        }
        else
        {
            GameServer.Log("fled: " + r.Data.name + " from match " + match.Id);
            match.Spectators.Remove(r);
            Seat seat = match.SeatOf(r);
            if (seat != null)
            {
                // The place no longer waits for its player's loading.
                seat.Role = null;
                seat.Loaded = true;
            }
            r.Match = null;
            LeaveTeamAndRoom(r);
            StartBattleWhenLoaded(match);
        }
    }

    /// <summary>A role that logs out or flees its match is out of the queue, its team and its room.</summary>
    void LeaveTeamAndRoom(Role r)
    {
        CancelMatch(r);
        LeaveTeam(r);
        LeaveRoom(r);
    }

    void CheckFight(Session s, Role r)
    {
        s.Send(new toc_player_check_fight { fight_over = r.Match == null || r.Match.Stage != MatchStage.Battle });
    }

    // ---------------------------------------------------------------- custom room

    static int[] Places(string rule) => ServerData.RoomPlaces[rule];

    /// <summary>The first free seat of the camp (pos from 1, killers after the survivors), or 0.</summary>
    static int FreePos(CustomRoom room, int camp)
    {
        int[] places = Places(room.GameRule);
        int from = camp == 2 ? 1 : places[1] + 1, count = camp == 2 ? places[1] : places[0];
        for (int pos = from; pos < from + count; pos++)
            if (!room.Players.Any(p => p.camp == camp && p.pos == pos))
                return pos;
        return 0;
    }

    void SendRoomInfo(CustomRoom room, IEnumerable<Role> roles)
    {
        SendAll(roles, new toc_player_room_info { leader_id = room.LeaderId, players = room.Players.ToArray(), gamerule = room.GameRule, map_id = room.MapIndex });
    }

    /// <summary>The room's leader, or nobody (with an error to the session).</summary>
    CustomRoom LeaderRoom(Session s, Role r, string key)
    {
        if (r.Room != null && r.Room.LeaderId == r.Id)
            return r.Room;
        MatchError(s, key, "只有房主可以操作");
        return null;
    }

    void CreateRoom(Session s, Role r, tos_player_create_room m)
    {
        if (Busy(r))
        {
            MatchError(s, "create_room", "当前已经有队伍");
            return;
        }
        var room = new CustomRoom { Id = mNextRoomId++, LeaderId = r.Id, GameRule = m.gamerule, MapIndex = m.map_id };
        mRooms[room.Id] = room;
        s.Send(new toc_player_create_room { room_id = room.Id });
        JoinRoom(room, r);
    }

    /// <summary>The role takes the first free survivor seat, else a killer seat, else watches.</summary>
    void JoinRoom(CustomRoom room, Role r)
    {
        int camp = FreePos(room, 2) != 0 ? 2 : FreePos(room, 1) != 0 ? 1 : 3;
        var player = RoomPlayer(r, camp, camp == 3 ? 0 : FreePos(room, camp));
        room.Players.Add(player);
        room.Roles[r.Id] = r;
        r.Room = room;
        SendAll(room.Roles.Values, new toc_player_room_join_player { room_id = room.Id, leader_id = room.LeaderId, player = player, gamerule = room.GameRule, map_id = room.MapIndex });
        SendRoomInfo(room, new[] { r });
    }

    void RoomInvite(Session s, Role r, tos_player_room_invite m)
    {
        Role guest = RoleById(m.guest_id);
        if (r.Room == null)
            return;
        if (guest == null || !Friends(r, guest))
            MatchError(s, "room_invite", "对方不是您的好友");
        else if (!Online(guest))
            MatchError(s, "room_invite", "对方不在线");
        else if (Busy(guest))
            MatchError(s, "room_invite", "对方已在队伍中");
        else if (r.Room.Players.Count(p => p.camp == 3) >= ServerData.RoomSpectators && FreePos(r.Room, 1) == 0 && FreePos(r.Room, 2) == 0)
            MatchError(s, "room_invite", "房间已满");
        else
        {
            guest.RoomInvites.Add(r.Id);
            SendTo(guest, new toc_player_room_be_invited { player = r.Room.Players.First(p => p.playerid == r.Id) });
        }
    }

    void RoomReplyInvite(Session s, Role r, tos_player_room_reply_invite m)
    {
        Role host = RoleById(m.host_id);
        if (host == null || !r.RoomInvites.Remove(m.host_id) || m.ret != 1)
            return;
        if (host.Room == null)
            MatchError(s, "room_reply_invite", "房间已解散");
        else if (Busy(r))
            MatchError(s, "room_reply_invite", "当前已经有队伍");
        else
            JoinRoom(host.Room, r);
    }

    void RoomAddAi(Session s, Role r, int camp)
    {
        CustomRoom room = LeaderRoom(s, r, "room_add_ai");
        if (room == null)
            return;
        int pos = FreePos(room, camp);
        if (pos == 0)
        {
            MatchError(s, "room_add_ai", "该阵营已满");
            return;
        }
        long id = mNextAiId--;
        var ai = new RoomPlayer { playerid = id, name = "AI" + -id, level = 1, camp = camp, pos = pos };
        room.Players.Add(ai);
        SendAll(room.Roles.Values, new toc_player_room_join_player { room_id = room.Id, leader_id = room.LeaderId, player = ai, gamerule = room.GameRule, map_id = room.MapIndex });
    }

    void RoomAllAi(Session s, Role r)
    {
        CustomRoom room = LeaderRoom(s, r, "room_all_ai");
        if (room == null)
            return;
        foreach (int camp in new[] { 2, 1 })
            for (int pos = FreePos(room, camp); pos != 0; pos = FreePos(room, camp))
            {
                long id = mNextAiId--;
                room.Players.Add(new RoomPlayer { playerid = id, name = "AI" + -id, level = 1, camp = camp, pos = pos });
            }
        SendRoomInfo(room, room.Roles.Values);
    }

    /// <summary>A new rule reseats everyone in order; who finds no seat watches, and AIs without a
    /// seat go.</summary>
    void RoomChooseRule(Session s, Role r, tos_player_room_choose_gamerule m)
    {
        CustomRoom room = LeaderRoom(s, r, "room_choose_gamerule");
        if (room == null || !ServerData.RoomPlaces.ContainsKey(m.gamerule))
            return;
        room.GameRule = m.gamerule;
        room.MapIndex = m.map_id;
        var seated = room.Players.Where(p => p.camp != 3).OrderBy(p => p.pos).ToList();
        room.Players.RemoveAll(p => p.camp != 3);
        foreach (RoomPlayer p in seated)
        {
            int pos = FreePos(room, p.camp);
            p.pos = pos;
            if (pos == 0)
                p.camp = 3;
            if (pos != 0 || p.playerid > 0)
                room.Players.Add(p);
        }
        SendRoomInfo(room, room.Roles.Values);
    }

    void RoomChangeCamp(Session s, Role r, tos_player_room_change_camp m)
    {
        CustomRoom room = r.Room;
        RoomPlayer me = room?.Players.FirstOrDefault(p => p.playerid == r.Id);
        if (me == null)
            return;
        int[] places = Places(room.GameRule);
        bool valid = m.camp == 3 ? room.Players.Count(p => p.camp == 3) < ServerData.RoomSpectators
            : m.camp == 2 ? m.pos >= 1 && m.pos <= places[1] : m.camp == 1 && m.pos > places[1] && m.pos <= places[1] + places[0];
        if (!valid || (m.camp != 3 && room.Players.Any(p => p.camp == m.camp && p.pos == m.pos)))
        {
            MatchError(s, "room_change_camp", "该位置不可用");
            return;
        }
        me.camp = m.camp;
        me.pos = m.camp == 3 ? 0 : m.pos;
        SendAll(room.Roles.Values, new toc_player_room_change_camp { playerid = r.Id, camp = me.camp, pos = me.pos });
    }

    /// <summary>The leader removes an AI or a player; a player removed leaves the room.</summary>
    void RoomRemove(Session s, Role r, tos_player_remove_room_player m)
    {
        CustomRoom room = LeaderRoom(s, r, "remove_room_player");
        if (room == null || m.playerid == r.Id)
            return;
        Role mate;
        if (room.Roles.TryGetValue(m.playerid, out mate))
            LeaveRoom(mate);
        else if (room.Players.RemoveAll(p => p.playerid == m.playerid) > 0)
            SendAll(room.Roles.Values, new toc_player_leave_room { playerid = m.playerid });
    }

    /// <summary>A player leaves the room; when the leader leaves, the room is dismissed.</summary>
    void LeaveRoom(Role r)
    {
        CustomRoom room = r.Room;
        if (room == null)
            return;
        if (room.LeaderId == r.Id)
        {
            mRooms.Remove(room.Id);
            foreach (Role mate in room.Roles.Values.ToList())
                mate.Room = null;
            SendAll(room.Roles.Values.Where(o => o != r), new toc_player_dismiss_room { room_id = room.Id });
            return;
        }
        SendAll(room.Roles.Values, new toc_player_leave_room { playerid = r.Id });
        room.Players.RemoveAll(p => p.playerid == r.Id);
        room.Roles.Remove(r.Id);
        r.Room = null;
    }

    /// <summary>The leader starts the room's match: its seats, with AIs as they stand, go straight
    /// to the hero pick; spectators follow it.</summary>
    void StartRoom(Session s, Role r)
    {
        CustomRoom room = LeaderRoom(s, r, "start_match");
        if (room == null)
            return;
        var match = new Match { Id = mNextMatchId++, MatchType = "custom", GameRule = room.GameRule, Stage = MatchStage.Confirm };
        match.MapId = ServerData.Maps[room.GameRule][int.Parse(room.MapIndex)];
        foreach (RoomPlayer p in room.Players.OrderBy(o => o.pos))
        {
            Role role;
            room.Roles.TryGetValue(p.playerid, out role);
            if (p.camp == 3)
                match.Spectators.Add(role);
            else if (role != null)
                match.Seats.Add(new Seat { Role = role, Player = MatchPlayer(role, p.camp) });
            else
            {
                Seat ai = AiSeat(p.camp);
                ai.Player.playerid = p.playerid;
                ai.Player.name = p.name;
                match.Seats.Add(ai);
            }
        }
        mRooms.Remove(room.Id);
        foreach (Role role in room.Roles.Values)
        {
            role.Room = null;
            role.Match = match;
        }
        EnterReady(match);
    }
}
