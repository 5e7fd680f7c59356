// Stands in for the game server's mall: a purchase of a ConfigMall row in the money the buyer
// chose (a shortfall made up in vounch at ConfigMisc vounch_exchange, as PanelConfirmTip offers it),
// a gift of a mall row to a friend (it arrives as a mall-gift mail), and the role's purchase record.
// A refusal is an err_msg of key buy_item, the one the client shows as a tip.
using System;
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>How many of each mall row the role has bought.</summary>
    public readonly List<MallRecord> MallRecords = new List<MallRecord>();
}

public partial class Game
{
    /// <summary>The row on sale, or null after refusing it: unknown, not for sale now, a count below
    /// one, a hero or skin bought more than once, a skin whose hero the buyer lacks.</summary>
    ConfigMallLine OnSale(Session s, Role owner, int mallId, int cnt)
    {
        ConfigMallLine line;
        string refusal = !ConfigMgr.GetTextCfg<ConfigMall>().TryGet(mallId, out line) || line.isNonSale || !PanelMall.IsSale(line) || cnt < 1 ? "商品不存在" : null;
        ConfigItemLine item = refusal == null ? ItemDataManager.GetItem(line.ItemId) : null;
        if (refusal == null && (item is ConfigItemHeroLine || item is ConfigItemHeroSkinLine))
            refusal = cnt > 1 || owner.Items.Any(i => i.item_id == item.Id && i.time_limit == 0) ? "已拥有该商品"
                : item is ConfigItemHeroSkinLine skin && !Owns(owner, ItemDataManager.GetHeroItemId(skin.HeroId)) ? "需要先获得英雄" : null;
        if (refusal != null)
            Error(s, "player", "buy_item", refusal, 1);
        return refusal == null ? line : null;
    }

    /// <summary>The price of one in the money type: the discount while it runs, else the price.</summary>
    static ItemMallPrice PriceIn(ConfigMallLine line, EnumMoneyType type) =>
        (PanelMall.IsDiscount(line) ? line.Discount?.FirstOrDefault(p => p.moneyType == type) : null) ?? line.Price.FirstOrDefault(p => p.moneyType == type);

    static int MoneyOf(Role r, EnumMoneyType type) => type == EnumMoneyType.coin ? r.Data.coin : type == EnumMoneyType.diamond ? r.Data.diamond : r.Data.vounch;

    /// <summary>What the row gives: its item, and with a hero the hero's default skin.</summary>
    static List<Attachment> Goods(Role r, ConfigMallLine line, int cnt)
    {
        var goods = new List<Attachment> { new Attachment { item_id = line.ItemId, item_cnt = cnt } };
        if (ItemDataManager.GetItem(line.ItemId) is ConfigItemHeroLine hero)
        {
            int skin = ConfigMgr.GetTextCfg<ConfigActor>()[hero.HeroId].SkinId;
            if (!Owns(r, skin))
                goods.Add(new Attachment { item_id = skin, item_cnt = 1 });
        }
        return goods;
    }

    void MallBuy(Session s, Role r, tos_player_mall_buy_item m)
    {
        ConfigMallLine line = OnSale(s, r, m.mall_id, m.cnt);
        if (line == null)
            return;
        EnumMoneyType type;
        ItemMallPrice price = Enum.TryParse(m.money_type, out type) ? PriceIn(line, type) : null;
        if (price == null)
        {
            Error(s, "player", "buy_item", "不能用该货币购买", 1);
            return;
        }
        int total = price.price * m.cnt, held = MoneyOf(r, type);
        int vounch = held >= total ? 0 : (int)Math.Ceiling((double)(total - held) / PlayerSystem.GetExchangeRatio(type));
        if (vounch > 0 && (type == EnumMoneyType.vounch || r.Data.vounch < vounch))
        {
            Error(s, "player", "buy_item", string.Format("您的{0}和可替代支付的点券不足", PlayerSystem.GetMoneyName(type)), 1);
            return;
        }
        AddMoney(r, type.ToString(), -Math.Min(total, held));
        if (vounch > 0)
            AddMoney(r, "vounch", -vounch);
        Grant(r, Goods(r, line, m.cnt));
        MallRecord record = r.MallRecords.FirstOrDefault(x => x.mall_id == line.Id);
        if (record == null)
            r.MallRecords.Add(record = new MallRecord { mall_id = line.Id });
        record.buy_cnt += m.cnt;
        s.Send(new toc_player_mall_record { list = r.MallRecords.ToArray() });
        s.Send(new toc_player_mall_buy_item());
    }

    /// <summary>A friend (both follow each other) gets the row by mail; the sender pays its first
    /// price, with no vounch to make up a shortfall (PanelConfirmTip offers none for a gift).</summary>
    void MallSend(Session s, Role r, tos_player_mall_send m)
    {
        Role friend = Roles.FirstOrDefault(o => o.Id == m.friend_id && o != r && o.Follows.Contains(r.Id) && r.Follows.Contains(o.Id));
        if (friend == null)
        {
            Error(s, "player", "buy_item", "只能赠送给好友", 1);
            return;
        }
        ConfigMallLine line = OnSale(s, friend, m.mall_id, m.cnt);
        if (line == null)
            return;
        if (!line.CanSend)
        {
            Error(s, "player", "buy_item", "该商品不能赠送", 1);
            return;
        }
        ItemMallPrice price = PriceIn(line, line.Price[0].moneyType);
        if (MoneyOf(r, price.moneyType) < price.price * m.cnt)
        {
            Error(s, "player", "buy_item", string.Format("您的{0}不足", PlayerSystem.GetMoneyName(price.moneyType)), 1);
            return;
        }
        AddMoney(r, price.moneyType.ToString(), -price.price * m.cnt);
        SendMail(friend, new Mail
        {
            from_id = r.Id, from_name = r.Data.name, reason = MailManager.MallGift, title = "好友赠送",
            content = string.Format("{0}赠送给你{1}", r.Data.name, ItemDataManager.GetItem(line.ItemId).Name), attachment = Goods(friend, line, m.cnt).ToArray(),
        });
        s.Send(new toc_player_mall_send());
    }
}
