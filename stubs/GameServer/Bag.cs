// Stands in for the game server's bag: selling an item (its count down, the table's price up) and
// using one (a gift bag gives its reward, a boost card its buff), each checked against what the
// role holds.
using System.Linq;
using Logic;

public partial class Game
{
    /// <summary>Takes count of a bag entry; an entry that runs out leaves the bag (the client drops
    /// it on a count of 0).</summary>
    void TakeItem(Role r, ItemBag item, int count)
    {
        item.item_cnt -= count;
        if (item.item_cnt == 0)
            r.Items.Remove(item);
        PushItem(r, item);
    }

    /// <summary>The held entry of uid with at least count, or null after an error to the client.</summary>
    ItemBag HeldItem(Session s, Role r, int uid, int count, string key)
    {
        ItemBag item = r.Items.FirstOrDefault(i => i.item_uid == uid);
        if (item == null || count < 1 || count > item.item_cnt)
        {
            Error(s, "player", key, "道具数量不足", 1);
            return null;
        }
        return item;
    }

    void SellItem(Session s, Role r, int uid, int count)
    {
        ItemBag item = HeldItem(s, r, uid, count, "sell_item");
        if (item == null)
            return;
        KV price = ItemDataManager.GetItem(item.item_id).Price;
        if (price == null)
        {
            Error(s, "player", "sell_item", "该道具不能出售", 2);
            return;
        }
        TakeItem(r, item, count);
        Grant(r, new[] { new Attachment { item_id = price.Key, item_cnt = price.Val * count } }, false);
    }

    void UseItem(Session s, Role r, int uid, int count)
    {
        ItemBag item = HeldItem(s, r, uid, count, "use_item");
        if (item == null)
            return;
        ConfigItemLine line = ItemDataManager.GetItem(item.item_id);
        var gift = line as ConfigItemGiftbagLine;
        var card = line.Type == "ITEM" && line.SubType == "BUFFCARD" ? line as ConfigItemOtherLine : null;
        ConfigRewardLine reward = null;
        ConfigBuffItemLine boost = null;
        if (card != null ? !ConfigMgr.GetTextCfg<ConfigBuffItem>().TryGet(card.AddType, out boost)
            : gift == null || !ConfigMgr.GetTextCfg<ConfigReward>().TryGet(gift.RewardId, out reward))
        {
            Error(s, "player", "use_item", "该道具不能直接使用", 3);
            return;
        }
        TakeItem(r, item, count);
        s.Send(new toc_player_use_item { item_id = item.item_id, item_cnt = count });
        if (card != null)
        {
            AddBuff(r, boost, card.HoldTime * count);
            return;
        }
        Grant(r, Enumerable.Repeat(reward.ItemList, count).SelectMany(l => l).Select(i => new Attachment { item_id = i.ID, item_cnt = i.cnt, days = (int)i.day }).ToList());
    }

    /// <summary>A boost card's buff (its ConfigItemOther AddType names the ConfigBuffItem row): a
    /// Type 1 buff gains the card's HoldTime in matches, a Type 2 its HoldTime in seconds from now
    /// or from the end of the time left; the new list goes to the client (toc_player_buff_list).</summary>
    void AddBuff(Role r, ConfigBuffItemLine boost, int holdTime)
    {
        buff b = r.Buffs.FirstOrDefault(o => o.buff_id == boost.Id);
        if (b == null)
            r.Buffs.Add(b = new buff { buff_id = boost.Id });
        if (boost.Type == 1)
            b.left_num += holdTime;
        else
            b.time_limit = System.Math.Max(b.time_limit, Now) + holdTime;
        Push(r, new toc_player_buff_list { list = r.Buffs.ToArray() });
    }
}
