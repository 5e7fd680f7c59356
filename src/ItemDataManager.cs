/*
 * Answers ownership and lookup questions about items from the local bag and the item config
 * tables. Bag queries scan BagModel.Bag linearly, and config queries scan or index ConfigMgr text
 * tables. The have* helpers combine GetHeroItemId with GetState, which turns a bag entry's
 * time_limit into owned forever, time-limited or not owned. ConvertDic is a static cache of
 * conversion item lists keyed by item id, filled by HandleProto.
 */
using System;
using System.Collections.Generic;
using Logic;

public static class ItemDataManager
{
    /// <summary>
    /// Maps an item id to the items listed for it in the latest matching proto; a later proto for
    /// the same id replaces the whole array.
    /// </summary>
    public static Dictionary<int, ItemInfo[]> ConvertDic = new Dictionary<int, ItemInfo[]>();

    private static void HandleProto(toc_player_hero_auto_convert proto)//缓存物品更换过期转换
    {
        // Copies id, count and days from each proto entry into new ItemInfo objects, keeping the
        // proto's order.
        ItemInfo[] infos = new ItemInfo[proto.item_list.Length];
        for (int i = 0; i < proto.item_list.Length; i++)
        {
            ItemInfo info = new ItemInfo();
            info.ID = proto.item_list[i].item_id;
            info.cnt = proto.item_list[i].item_cnt;
            info.day = proto.item_list[i].days;
            infos[i] = info;
        }
        if (ConvertDic.ContainsKey(proto.item_id))
        {
            ConvertDic[proto.item_id] = infos;
        }
        else
        {
            ConvertDic.Add(proto.item_id, infos);
        }
    }

    /// <summary>
    /// 通过heroId获取itemId
    /// </summary>
    public static int GetHeroItemId(int heroId)
    {
        var items = Logic.ConfigMgr.GetTextCfg<ConfigItemHero>();
        // Linear scan that returns the first row with this HeroId, or 0 when none matches.
        for (int i = 0; i < items.All.Length; i++)
        {
            if (items.All[i].HeroId == heroId)
            {
                return items.All[i].Id;
            }
        }
        return 0;
    }
    /// <summary>
    /// 通过heroId获取ItemLine
    /// </summary>
    public static ConfigItemHeroLine GetHeroItemLine(int heroId)
    {
        var items = Logic.ConfigMgr.GetTextCfg<ConfigItemHero>();
        for (int i = 0; i < items.All.Length; i++)
        {
            if (items.All[i].HeroId == heroId)
            {
                return items.All[i];
            }
        }
        // null when no row has this HeroId.
        return null;
    }
    public static List<ItemBag> GetBagItemsByType(string _Type, string _SubType)
    {
        List<ItemBag> bagItem = new List<ItemBag>();

        for (int i = 0; i < BagModel.Bag.Count; i++)
        {
            ConfigItemLine bag1 = GetItem(BagModel.Bag[i].item_id);

            // Type and SubType must both match exactly.
            if (bag1.Type == _Type && bag1.SubType == _SubType)
            {
                bagItem.Add(BagModel.Bag[i]);
            }
        }
        return bagItem;
    }

    public static ItemBag GetBagItem(int itemId)
    {
        for (int i = 0; i < BagModel.Bag.Count; i++)
        {
            // Returns the first bag entry with this id, or null.
            if (itemId == BagModel.Bag[i].item_id)
            {
                return BagModel.Bag[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 通过itemId获取拥有状态
    /// </summary>
    public static ITEM_STATE GetState(int itemId)
    {
        // Only the first bag entry with this id is judged; a later duplicate is never looked at.
        for (int i = 0; i < BagModel.Bag.Count; i++)
        {
            if (itemId == BagModel.Bag[i].item_id)
            {
                uint time = BagModel.Bag[i].time_limit;
                // A time_limit of 0 means permanent ownership.
                if (time == 0)
                {
                    return ITEM_STATE.FOREVER;
                }
                else if (time < 0 || time < TimeUtil.GetNowTimeStamp())
                {
                    return ITEM_STATE.NOTHAVE;
                }
                else if (time >= TimeUtil.GetNowTimeStamp())
                {
                    // A limit at or after now counts as a trial: with now 1000, a limit of 1500
                    // gives EXPERIENCE while 900 gave NOTHAVE above.
                    return ITEM_STATE.EXPERIENCE;
                }
            }
        }
        // Items absent from the bag count as not owned.
        return ITEM_STATE.NOTHAVE;
    }

    /// <summary>
    /// 通过ID获取itemLine，可以是ConfigItemHeroSkin、ConfigItemHero、ConfigItemOther、ConfigItemGiftbag中某一个
    /// </summary>
    public static ConfigItemLine GetItem(int itemId)
    {
        ConfigItemLine itemLine = null;
        // Tables are tried in the order Other, Hero, HeroSkin, Giftbag; the first table containing
        // the id wins.
        if (Logic.ConfigMgr.GetTextCfg<ConfigItemOther>().Has(itemId))
        {
            itemLine = Logic.ConfigMgr.GetTextCfg<ConfigItemOther>()[itemId];
        }
        if (itemLine == null && Logic.ConfigMgr.GetTextCfg<ConfigItemHero>().Has(itemId))
        {
            itemLine = Logic.ConfigMgr.GetTextCfg<ConfigItemHero>()[itemId];
        }
        if (itemLine == null && Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().Has(itemId))
        {
            itemLine = Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>()[itemId];

        }
        if (itemLine == null && Logic.ConfigMgr.GetTextCfg<ConfigItemGiftbag>().Has(itemId))
        {
            itemLine = Logic.ConfigMgr.GetTextCfg<ConfigItemGiftbag>()[itemId];

        }
        // id 0 returns null without logging.
        if (itemLine == null && itemId != 0)
        {
            //当道具不存在的时候
            Logger.Error("道具不存在：" + itemId);
        }
        return itemLine;
    }

    /// <summary>
    /// 通过heroId判断是否拥有该英雄
    /// </summary>
    public static bool haveHero(int heroId)
    {
        // The hero id is first mapped to its item id; a hero with no item row yields 0, which
        // GetState then looks up in the bag.
        int itemId = GetHeroItemId(heroId);
        ITEM_STATE state = GetState(itemId);
        if (state != ITEM_STATE.NOTHAVE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 通过skinId判断是否拥有该皮肤
    /// </summary>
    public static bool haveSkin(int skinId)
    {
        // Skin ids are used directly as item ids.
        ITEM_STATE state = GetState(skinId);
        if (state != ITEM_STATE.NOTHAVE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 通过heroId判断是否永久拥有该英雄
    /// </summary>
    public static bool haveHeroForever(int heroId)
    {
        int itemId = GetHeroItemId(heroId);
        return haveItemForever(itemId);
    }

    /// <summary>
    /// 通过itemId判断是否永久拥有该道具
    /// </summary>
    public static bool haveItemForever(int itemId)
    {
        ITEM_STATE state = GetState(itemId);
        // Time-limited EXPERIENCE ownership does not count here.
        if (state == ITEM_STATE.FOREVER)
        {
            return true;
        }
        return false;
    }

}
