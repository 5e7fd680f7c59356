// Stands in for the game server: the accounts and roles it keeps in memory, and the requests of
// the login path (verify, name, create, enter, player data, switches, and what login_success asks
// for: bag, abilities, buffs, mail, friends, missions, chat; the heartbeat and client values),
// each answered from that state and from the request.
using System;
using System.Collections.Generic;
using System.Linq;
using Thrift.Protocol;

public class Account
{
    public string Name;
    public readonly List<Role> Roles = new List<Role>();
}

public partial class Role
{
    public long Id;
    public RoleData Data;
    public int LogoutTime;
    public readonly List<ItemBag> Items = new List<ItemBag>();
    public readonly List<HeroData> Heroes = new List<HeroData>();
    public readonly List<int> Abilities = new List<int>();
    public readonly List<buff> Buffs = new List<buff>();
    public readonly List<Mail> Mails = new List<Mail>();
    /// <summary>Ids of the roles this role follows; two roles following each other are friends.</summary>
    public readonly List<long> Follows = new List<long>();
    public int DailyGiftsSent, DailyGiftsReceived;
    public readonly List<p_mission_data_toc> Missions = new List<p_mission_data_toc>();
    public readonly List<int> FinishedMissions = new List<int>();
    public readonly List<p_player_event> Events = new List<p_player_event>();
    /// <summary>Chat messages kept for the role while it was away.</summary>
    internal readonly List<toc_player_offline_chat_msg.OfflineMsg> OfflineChat = new List<toc_player_offline_chat_msg.OfflineMsg>();
    /// <summary>What the client saves with tos_player_client_value_update (guide progress).</summary>
    public readonly CDict ClientValue = new CDict();
}

public partial class Game
{
    /// <summary>Lists go out in pages of this size (the client's ConfigMisc *_page_size).</summary>
    public const int PageSize = 20;
    /// <summary>The longest role name, as PanelCreateRole counts it.</summary>
    public const int MaxNameLength = 12;

    public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    readonly GameServer mServer;
    long mNextRoleId = 10001;

    internal Game(GameServer server)
    {
        mServer = server;
    }

    public IEnumerable<Role> Roles => Accounts.Values.SelectMany(a => a.Roles);

    static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    bool Online(Role role) => mServer.Sessions.Any(s => s.Role == role && s.Socket != null);

    /// <summary>A role that logs out leaves its team, room and queue.</summary>
    internal void Left(Session s)
    {
        if (s.Role == null)
            return;
        s.Role.LogoutTime = Now;
        LeaveTeamAndRoom(s.Role);
    }

    /// <summary>A closed connection keeps its role's team, room and queue for the client's
    /// reconnect tries; a session not back by then has logged out, and its token is refused.</summary>
    internal void Dropped(Session s)
    {
        if (s.Role != null)
            s.Role.LogoutTime = Now;
        After(ServerData.ReconnectSeconds, () =>
        {
            if (s.Socket != null || !mServer.Sessions.Contains(s))
                return;
            Left(s);
            mServer.End(s);
        });
    }

    static void Error(Session s, string type, string key, string msg, int code)
    {
        s.Send(new toc_player_err_msg { proto_type = type, proto_key = key, err_msg = msg, err_code = code });
    }

    internal void Handle(Session s, tos_base request)
    {
        switch (request)
        {
            case tos_player_ping m:
                s.Send(new toc_player_ping { clientTime = m.clientTime, serverTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
                return;
            case tos_login_verify m:
                Verify(s, m);
                return;
        }
        if (s.Account == null)
        {
            GameServer.Log("not verified, dropped " + request.GetType().Name);
            return;
        }
        switch (request)
        {
            case tos_login_get_name _:
                s.Send(new toc_login_get_name { name = SuggestName() });
                return;
            case tos_login_create m:
                Create(s, m.name);
                return;
            case tos_login_enter_game m:
                Enter(s, m.id);
                return;
        }
        Role r = s.Role;
        if (r == null)
        {
            GameServer.Log("no role entered, dropped " + request.GetType().Name);
            return;
        }
        switch (request)
        {
            case tos_player_player_data _:
                s.Send(new toc_player_player_data { data = r.Data });
                break;
            case tos_player_system_open_state _:
                s.Send(new toc_player_system_open_state { dict = ServerData.Switches });
                break;
            case tos_player_item_data _:
                s.Send(new toc_player_item_data { item_bag = r.Items.ToArray() });
                break;
            case tos_player_ability_info _:
                s.Send(new toc_player_ability_info { abilitys = r.Abilities.ToArray() });
                break;
            case tos_player_buff_list _:
                s.Send(new toc_player_buff_list { list = r.Buffs.ToArray() });
                break;
            case tos_player_mail_list m:
                s.Send(new toc_player_mail_list { page = m.page, total_number = r.Mails.Count, list = Page(r.Mails, m.page) });
                break;
            case tos_friend_follow_list m:
            {
                var list = Roles.Where(o => r.Follows.Contains(o.Id)).ToList();
                s.Send(new toc_friend_follow_list { page = m.page, total_number = list.Count, follow_list = Page(list, m.page).Select(o => Friend(r, o)).ToArray() });
                break;
            }
            case tos_friend_fans_list m:
            {
                var list = Roles.Where(o => o.Follows.Contains(r.Id)).ToList();
                s.Send(new toc_friend_fans_list { page = m.page, total_number = list.Count, fans_list = Page(list, m.page).Select(o => Friend(r, o)).ToArray() });
                break;
            }
            case tos_friend_recommend_list m:
            {
                var list = Roles.Where(o => o != r && !r.Follows.Contains(o.Id)).ToList();
                s.Send(new toc_friend_recommend_list { page = m.page, total_number = list.Count, recommend_list = Page(list, m.page).Select(o => Friend(r, o)).ToArray() });
                break;
            }
            case tos_friend_daily_gift_info _:
                DailyGiftInfo(s, r);
                break;
            case tos_player_mission_data _:
                MissionData(s, r);
                break;
            case tos_player_view_chat_msg_cache _:
                s.Send(new toc_player_offline_chat_msg { list = r.OfflineChat.ToArray() });
                break;
            case tos_player_client_value_update m:
                foreach (var kv in m.dict)
                    r.ClientValue[kv.Key] = kv.Value;
                break;
            case tos_fight_settle m: Settle(s, r, m); break;
            case tos_fight_frame_rate m: r.FightFrameRate = m.frame_rate; break;
            case tos_player_get_recommand_camp m: RecommendCamp(s, m); break;
            case tos_player_invite m: TeamInvite(s, r, m); break;
            case tos_player_reply_invite m: TeamReplyInvite(s, r, m); break;
            case tos_player_apply_enter_team m: TeamApply(s, r, m); break;
            case tos_player_reply_apply m: TeamReplyApply(s, r, m); break;
            case tos_player_leave_team _: LeaveTeam(r); break;
            case tos_player_remove_teammate m: TeamRemove(s, r, m); break;
            case tos_player_transfer_leader m: TeamTransferLeader(s, r, m); break;
            case tos_player_change_camp m: TeamChangeCamp(s, r, m); break;
            case tos_player_start_match m: StartMatch(s, r, m); break;
            case tos_player_cancel_match _: CancelMatch(r); break;
            case tos_player_match_confirm m: MatchConfirm(r, m); break;
            case tos_player_choose_hero m: ChooseHero(s, r, m); break;
            case tos_player_get_ready m: GetReady(r, m.roomid, true); break;
            case tos_player_cancel_ready m: GetReady(r, m.roomid, false); break;
            case tos_player_loading_finish m: LoadingFinish(r, m); break;
            case tos_player_fight_reconnect m: FightReconnect(r, m); break;
            case tos_player_check_fight _: CheckFight(s, r); break;
            case tos_player_create_room m: CreateRoom(s, r, m); break;
            case tos_player_room_invite m: RoomInvite(s, r, m); break;
            case tos_player_room_reply_invite m: RoomReplyInvite(s, r, m); break;
            case tos_player_room_add_ai m: RoomAddAi(s, r, m.camp); break;
            case tos_player_room_all_ai _: RoomAllAi(s, r); break;
            case tos_player_room_choose_gamerule m: RoomChooseRule(s, r, m); break;
            case tos_player_room_change_camp m: RoomChangeCamp(s, r, m); break;
            case tos_player_remove_room_player m: RoomRemove(s, r, m); break;
            case tos_player_leave_room _: LeaveRoom(r); break;
            case tos_player_signin_data _: SignInData(s, r); break;
            case tos_rank_last_result _: RankLastResult(s, r); break;
            case tos_player_daily_mission_activity _: DailyActivity(s, r); break;
            case tos_ranklist_get_list m: RanklistPage(s, r, m); break;
            case tos_ranklist_get_player_rank m: RanklistPlayerRank(s, r, m); break;
            case tos_player_read_mail m: ReadMail(s, r, m.mail_id); break;
            case tos_player_take_mail m: TakeMail(s, r, m.mail_id); break;
            case tos_player_take_all_mail m: TakeAllMail(s, r, m.mail_type); break;
            case tos_player_del_mail m: DeleteMail(s, r, m.mail_id); break;
            case tos_player_del_all_mail m: DeleteAllMail(r, m.mail_type); break;
            case tos_player_choose_skin m: ChooseSkin(s, r, m); break;
            case tos_player_hero_upskill m: UpSkill(s, r, m); break;
            case tos_player_choose_ability m: ChooseAbility(s, r, m); break;
            case tos_player_hero_equip_inherit m: EquipInherit(s, r, m); break;
            case tos_player_mall_buy_item m: MallBuy(s, r, m); break;
            case tos_player_mall_send m: MallSend(s, r, m); break;
            case tos_friend_follow_player m: FollowPlayer(s, r, m.playerId); break;
            case tos_friend_unfollow_player m: UnfollowPlayer(s, r, m.playerId); break;
            case tos_friend_send_daily_gift m: SendDailyGift(s, r, m.playerId); break;
            case tos_player_view_player m: ViewPlayer(s, m.playerid); break;
            case tos_player_set_icon m: SetIcon(s, r, m.icon); break;
            case tos_player_rename m: Rename(s, r, m.name); break;
            case tos_player_chat m: Chat(s, r, m); break;
            case tos_player_comfirm_offline_msg m: ConfirmOfflineMsg(r, m.send_id); break;
            case tos_player_complain m: Complain(r, m); break;
            case tos_player_exe_lua m: LuaAnswer(s, m); break;
            case tos_player_sell_item m: SellItem(s, r, m.item_uid, m.item_cnt); break;
            case tos_player_use_item m: UseItem(s, r, m.item_uid, m.item_cnt); break;
            case tos_player_newbie_signin m: NewbieSignIn(s, r, m.index); break;
            case tos_player_daily_signin m: DailySignIn(s, r, m); break;
            case tos_player_daily_signin_reward m: MonthSignInReward(s, r, m.index); break;
            case tos_player_take_event_reward m: TakeEventReward(s, r, m.event_id); break;
            case tos_player_use_exchange_code m: UseExchangeCode(s, r, m.exchange_code); break;
            case tos_player_weekly_mission_activity _: WeeklyActivity(s, r); break;
            case tos_player_get_mission_reward m: MissionReward(s, r, m.mission_id); break;
            case tos_player_achievement_data _: AchievementData(s, r); break;
            case tos_player_achievement_point_status m: AchievementPointStatus(s, r, m.group_id); break;
            case tos_player_achievement_point_reward m: AchievementPointReward(s, r, (int)m.id); break;
            case tos_rank_season _: RankSeason(s, r); break;
            case tos_rank_upgrade_data_query m: RankUpgradeData(s, m); break;
            case tos_rank_read_last_result m: RankReadLastResult(r, m.fight_id); break;
            case tos_player_gm m: Gm(s, m); break;
            case tos_player_log_event m: LogEvent(s, m); break;
            default:
                GameServer.Log("not handled: " + request.GetType().Name);
                break;
        }
    }

    static T[] Page<T>(List<T> list, int page) => list.Skip((page - 1) * PageSize).Take(PageSize).ToArray();

    FriendData Friend(Role viewer, Role other) => new FriendData
    {
        playerId = other.Id, name = other.Data.name, level = other.Data.level, icon = other.Data.icon,
        logout_time = other.LogoutTime, handle = Online(other) ? 1 : 0,
        isFriend = viewer.Follows.Contains(other.Id) && other.Follows.Contains(viewer.Id),
        team_id = other.Team != null ? other.Team.Id : other.Room != null ? -other.Room.Id : 0, fight = other.Match != null,
        isSend = viewer.GiftDay == Today && viewer.GiftedToday.Contains(other.Id),
    };

    /// <summary>The account's roles; an account seen for the first time is made with none. The
    /// account's other sessions are kicked out.</summary>
    void Verify(Session s, tos_login_verify m)
    {
        if (string.IsNullOrEmpty(m.account))
        {
            Error(s, "login", "verify", "账号不能为空", 1);
            return;
        }
        // A platform SDK login ("fn") is checked as the SDK's login server would: the user data
        // that the SDK signed (its token is the MD5 of uid and name) names this uid and account.
        string sdkRet = "";
        if (m.sdkplat == "fn")
        {
            CDict ext = CJsonHelper.Load(m.ext_info ?? "") as CDict;
            bool valid = ext != null && ext.Str("uid") == m.plat_uid && ext.Str("name") == m.account && ext.Str("token") == Md5(m.plat_uid + m.account);
            sdkRet = CJsonHelper.Save(valid
                ? new CDict { { "code", 1 }, { "msg", "succ" }, { "content", new CDict { { "uid", m.plat_uid }, { "name", m.account } } } }
                : new CDict { { "code", -1 }, { "msg", "invalid login" } });
            if (!valid)
            {
                s.Send(new toc_login_verify { uid = "", list = new toc_login_verify.RoleInfo[0], sdk_ret = sdkRet });
                return;
            }
        }
        Account account;
        if (!Accounts.TryGetValue(m.account, out account))
            Accounts[m.account] = account = new Account { Name = m.account };
        foreach (Session other in mServer.Sessions.Where(o => o != s && o.Account == account).ToList())
        {
            other.Send(new toc_player_kickout { msg = "您的账号已在别处登录" });
            Left(other);
            mServer.End(other);
        }
        s.Account = account;
        s.Role = null;
        s.Send(new toc_login_verify
        {
            uid = account.Name,
            list = account.Roles.Select(r => new toc_login_verify.RoleInfo { id = r.Id, name = r.Data.name }).ToArray(),
            sdk_ret = sdkRet,
        });
    }

    static string Md5(string text) => string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));

    string SuggestName()
    {
        for (long n = mNextRoleId; ; n++)
        {
            string name = "玩家" + n;
            if (!Roles.Any(r => r.Data.name == name))
                return name;
        }
    }

    void Create(Session s, string name)
    {
        name = (name ?? "").Trim();
        string refusal = name.Length == 0 ? "名字不能为空"
            : name.Length > MaxNameLength ? "名字不能多于12个字"
            : Roles.Any(r => r.Data.name == name) ? "名字已被使用"
            : s.Account.Roles.Count > 0 ? "已有角色" : null;
        if (refusal != null)
        {
            Error(s, "login", "create", refusal, 1);
            return;
        }
        var role = new Role { Id = mNextRoleId++, Data = new RoleData { name = name, level = 1, coin = ServerData.StartCoin, icon = ServerData.StartIcon } };
        s.Account.Roles.Add(role);
        SendMail(role, ServerData.WelcomeMail());
        StartHeroes(role);
        GameServer.Log("role created: " + s.Account.Name + "/" + name + " id " + role.Id);
        s.Send(new toc_login_create { id = role.Id, name = name });
    }

    /// <summary>Enters the game with one of the account's roles; what the client keeps about the
    /// role (client values, heroes, events) follows at once.</summary>
    void Enter(Session s, long roleId)
    {
        Role role = s.Account.Roles.FirstOrDefault(r => r.Id == roleId);
        if (role == null)
        {
            Error(s, "login", "enter_game", "角色不存在", 2);
            return;
        }
        s.Role = role;
        s.Send(new toc_login_enter_game { playerid = role.Id, server_time = Now });
        s.Send(new toc_player_client_value { dict = role.ClientValue });
        s.Send(ServerValue());
        s.Send(new toc_player_hero_data { list = role.Heroes.ToArray() });
        s.Send(new toc_player_mall_record { list = role.MallRecords.ToArray() });
        CountLogin(role);
        s.Send(new toc_player_event_list { list = role.Events.ToArray() });
        OfferRejoin(s, role);
        SendGmList(s);
        GameServer.Log("entered: " + s);
    }
}
