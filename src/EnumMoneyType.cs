/// <summary>
/// Currency of a mall price; the value is the currency's item id (the icon and the item row are
/// looked up by it), and the name is what the Mall table cells and tos_player_mall_buy_item carry.
/// </summary>
public enum EnumMoneyType
{
    coin = 6001,        // 金币
    diamond = 6002,     // 钻石
    vounch = 6003,      // 点券
}

/// <summary>
/// Purchase limit period of a mall item, as named in the Mall table's limit cells.
/// </summary>
public enum EnumLimitType
{
    Forever,
    Daily,
    Weekly,
    Monthly,
}
