// Stands in for the game server's own data: what a new role starts with and what an operator sets
// (feature switches, and so on). Every job's starting and operator data stands here, in one place;
// the requests read it from here.
using System.Collections.Generic;
using Thrift.Protocol;

public static class ServerData
{
    /// <summary>A new role starts at level 1 with this much coin.</summary>
    public const int StartCoin = 1000;

    /// <summary>The feature switches (GlobalConfig.TSwitch names), 1 = on.</summary>
    public static readonly CDict Switches = new CDict
    {
        { "btn_acc", 1 }, { "btn_contactus", 1 }, { "voice", 1 }, { "voice_translate", 1 }, { "ActivityButton", 1 }, { "Sales", 1 },
    };

    /// <summary>What a match's result pays: coins and experience for a win and for a loss, and the
    /// mastery the hero played gains.</summary>
    public const int SettleWinCoin = 100, SettleLoseCoin = 40, SettleWinExp = 60, SettleLoseExp = 30;
    public const int SettleWinDegree = 40, SettleLoseDegree = 20;

    /// <summary>What a ranked match adds to the grade of the camp played for a win, and takes for a
    /// loss.</summary>
    public const int RankWinScore = 20, RankLoseScore = 10;

    /// <summary>A fight none of whose players the battle server has heard from for this long has
    /// ended (a client in a fight sends its input at least every 10 s).</summary>
    public const int FightIdleSeconds = 30;

    /// <summary>A dropped connection keeps its session this long for the client's token reconnect
    /// (NetLayer tries at once, then three times 3 s apart, and gives up about 9 s on).</summary>
    public const double ReconnectSeconds = 12;

    /// <summary>The rule of the GM's net test game (the GM's offline game plays it too).</summary>
    public const string GmFightRule = "Classic_1";

    /// <summary>The matchmaker: a public match waits this long for players before AIs fill its
    /// places, gives this long to confirm it, this long to pick heroes, and counts down this long
    /// once the picks are locked (seconds).</summary>
    public const double MatchFillSeconds = 5;
    public const int ConfirmSeconds = 15, ReadySeconds = 30, LockSeconds = 3;

    /// <summary>A public match's places: killers (camp 1) and survivors (camp 2).</summary>
    public const int Killers = 2, Survivors = 6;

    /// <summary>The game rule of each public match type.</summary>
    public static readonly Dictionary<string, string> MatchRules = new Dictionary<string, string>
    {
        { "2v6", "Classic_1" }, { "rank", "Classic_1" }, { "leisure", "Hide_1" },
    };

    /// <summary>The maps of each game rule; a custom room names one by its index here.</summary>
    public static readonly Dictionary<string, string[]> Maps = new Dictionary<string, string[]>
    {
        { "Classic_1", new[] { "1001" } }, { "Hide_1", new[] { "1001" } },
    };

    /// <summary>A custom room's seats under each rule: killers, survivors (ConfigCustomRoom's
    /// PlayerMax), and how many may watch.</summary>
    public static readonly Dictionary<string, int[]> RoomPlaces = new Dictionary<string, int[]>
    {
        { "Classic_1", new[] { 2, 6 } }, { "Hide_1", new[] { 4, 4 } },
    };
    public const int RoomSpectators = 10;

    /// <summary>The hero an AI, or a role without a hero of the camp, plays in each camp.</summary>
    public static readonly Dictionary<int, int> CampHero = new Dictionary<int, int> { { 1, 1002 }, { 2, 2001 } };
    /// <summary>How many days a role's newbie sign-in stays open, from its first sign-in request.</summary>
    public const int NewbieSignInWindowDays = 14;
    /// <summary>The item id that grants skill points (the client names coin, diamond and vounch in
    /// EnumMoneyType, 6001-6003, and no item for skill points: this is the stand-in's).</summary>
    public const int SkillPointItemId = 6004;

    /// <summary>The mail a new role finds in its mailbox, with its attachment.</summary>
    public static Mail WelcomeMail() => new Mail
    {
        from_name = "系统", title = "欢迎来到游戏", content = "欢迎！请收下新手礼物。", reason = 1,
        attachment = new[] { new Attachment { item_id = 6001, item_cnt = 500 }, new Attachment { item_id = 7001, item_cnt = 2 }, new Attachment { item_id = 8001, item_cnt = 2 } },
    };

    /// <summary>The heroes, each with its skills (ConfigActorSkill ids at level 1, in slot order).
    /// Every hero's data goes to a new role, owned or not, as the hero screens read it.</summary>
    public static readonly Dictionary<int, int[]> HeroSkills = new Dictionary<int, int[]>
    {
        { 1002, new[] { 10021, 10031 } }, { 2001, new[] { 20011, 20021 } }, { 2003, new[] { 20031 } },
    };

    /// <summary>What a new role owns for good: the two survivors' hero cards and default skins (the
    /// killer is for sale in the mall), and the items of the role icons 1 and 2.</summary>
    public static readonly int[] StartItems = { 3002, 2001, 3003, 2003, 7101, 7102 };

    /// <summary>A new role's skill points and vounch.</summary>
    public const int StartSkillPoint = 3, StartVounch = 20;
    /// <summary>The coin in a friend's daily gift mail.</summary>
    public const int DailyGiftCoin = 100;

    /// <summary>A new role starts with the icon of ConfigRoleIcon 1.</summary>
    public const int StartIcon = 1;
    /// <summary>The operator's Lua fix code, run by every client as it enters (the console's "fix" sets it).</summary>
    public static string FixCode = "";
    /// <summary>The redeem codes an operator handed out, each with the gift it sends by mail.</summary>
    public static readonly System.Collections.Generic.Dictionary<string, Attachment[]> RedeemCodes = new System.Collections.Generic.Dictionary<string, Attachment[]>
    {
        { "WELCOME", new[] { new Attachment { item_id = 6002, item_cnt = 50 } } },
        { "COIN500", new[] { new Attachment { item_id = 6001, item_cnt = 500 } } },
    };
    /// <summary>The accounts that the GM panel opens for (toc_player_gm when their role enters).</summary>
    public static readonly string[] GmAccounts = { "u_001" };
}
