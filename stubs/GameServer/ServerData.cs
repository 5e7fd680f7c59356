// Stands in for the game server's own data: what a new role starts with and what an operator sets
// (feature switches, and so on). Every job's starting and operator data stands here, in one place;
// the requests read it from here.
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

    /// <summary>What a match's result pays: coins and experience for a win and for a loss.</summary>
    public const int SettleWinCoin = 100, SettleLoseCoin = 40, SettleWinExp = 60, SettleLoseExp = 30;

    /// <summary>The rule of the GM's net test game (the GM's offline game plays it too).</summary>
    public const string GmFightRule = "Classic_1";

    /// <summary>The item id that grants skill points (the client names coin, diamond and vounch in
    /// EnumMoneyType, 6001-6003, and no item for skill points: this is the stand-in's).</summary>
    public const int SkillPointItemId = 6004;

    /// <summary>The mail a new role finds in its mailbox, with its attachment.</summary>
    public static Mail WelcomeMail() => new Mail
    {
        from_name = "系统", title = "欢迎来到游戏", content = "欢迎！请收下新手礼物。", reason = 1,
        attachment = new[] { new Attachment { item_id = 6001, item_cnt = 500 }, new Attachment { item_id = 7001, item_cnt = 2 } },
    };
}
