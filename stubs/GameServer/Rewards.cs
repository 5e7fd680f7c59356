// Stands in for the game server's grant of rewards: items, money, heroes and skins given to a role
// by (item id, count, days), kept in the role's state and pushed to its client in the messages that
// the client's handlers read (PlayerSystem, BagModel, ItemDataManager, UISystem).
using System;
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>The last bag uid handed out to this role.</summary>
    public int LastItemUid;
}

public partial class Game
{
    /// <summary>
    /// Grants items to a role as the client's tables classify them, and pushes each change to the
    /// role's sessions:
    /// <list type="bullet">
    /// <item>money, the ids of EnumMoneyType (coin, diamond, vounch) and ServerData.SkillPointItemId
    /// (skill_point): added to RoleData, pushed as <c>toc_player_player_attribute</c> with the key
    /// PlayerSystem reads and the new total;</item>
    /// <item>a hero card (ConfigItemHero) or skin card (ConfigItemHeroSkin): one bag entry, permanent
    /// when days is 0, else its time limit extended by days; a hero card also gives the hero
    /// (<c>toc_player_hero_data</c>) when the role has none. A card the role already holds for good
    /// is converted into its table Price (<c>toc_player_hero_auto_convert</c>, then the money);</item>
    /// <item>any other item (ConfigItemOther, ConfigItemGiftbag): added to the role's entry of that id
    /// and kind (permanent or timed) as <c>toc_player_update_item</c>, or a new entry as
    /// <c>toc_player_new_item</c>.</item>
    /// </list>
    /// With notice, <c>toc_player_notice_obtain_items</c> then lists what was given, for the client's
    /// reward pop-up (UISystem). An id found in no item table is refused: nothing is given and the
    /// result is false.
    /// </summary>
    /// <example>Grant(role, new[] { new Attachment { item_id = 6001, item_cnt = 100 } })</example>
    internal bool Grant(Role r, IList<Attachment> items, bool notice = true)
    {
        if (items.Any(a => MoneyKey(a.item_id) == null && ItemDataManager.GetItem(a.item_id) == null))
        {
            GameServer.Log("grant refused, unknown item in " + string.Join(",", items.Select(a => a.item_id)));
            return false;
        }
        foreach (Attachment a in items)
            GrantOne(r, a);
        if (notice && items.Count > 0)
            Push(r, new toc_player_notice_obtain_items { item_list = items.ToArray() });
        return true;
    }

    /// <summary>Sends a message to every session of the role (one waiting for a reconnect gets it
    /// when it resumes).</summary>
    internal void Push(Role r, toc_base msg)
    {
        foreach (Session s in mServer.Sessions.Where(s => s.Role == r).ToList())
            s.Send(msg);
    }

    /// <summary>The player_attribute key of a money item id, or null.</summary>
    static string MoneyKey(int itemId) =>
        itemId == ServerData.SkillPointItemId ? "skill_point" : Enum.IsDefined(typeof(EnumMoneyType), itemId) ? Enum.GetName(typeof(EnumMoneyType), itemId) : null;

    void GrantOne(Role r, Attachment a)
    {
        string money = MoneyKey(a.item_id);
        if (money != null)
        {
            AddMoney(r, money, a.item_cnt);
            return;
        }
        ConfigItemLine line = ItemDataManager.GetItem(a.item_id);
        bool card = line is ConfigItemHeroLine || line is ConfigItemHeroSkinLine;
        ItemBag held = r.Items.FirstOrDefault(i => i.item_id == a.item_id && (card || (i.time_limit == 0) == (a.days == 0)));
        if (card && held != null && held.time_limit == 0)
        {
            var price = new Attachment { item_id = line.Price.Key, item_cnt = line.Price.Val * a.item_cnt };
            Push(r, new toc_player_hero_auto_convert { item_id = a.item_id, item_list = new[] { price } });
            GrantOne(r, price);
            return;
        }
        uint now = (uint)Now;
        if (held == null)
        {
            held = new ItemBag { item_uid = ++r.LastItemUid, item_id = a.item_id, item_cnt = card ? 1 : a.item_cnt, create_time = now, time_limit = a.days == 0 ? 0 : now + (uint)(a.days * 86400) };
            r.Items.Add(held);
            Push(r, new toc_player_new_item { item_uid = held.item_uid, item_id = held.item_id, item_cnt = held.item_cnt, create_time = held.create_time, time_limit = held.time_limit });
        }
        else
        {
            if (!card)
                held.item_cnt += a.item_cnt;
            held.time_limit = a.days == 0 ? 0 : Math.Max(held.time_limit, now) + (uint)(a.days * 86400);
            PushItem(r, held);
        }
        var hero = line as ConfigItemHeroLine;
        if (hero != null && !r.Heroes.Any(h => h.heroid == hero.HeroId))
        {
            HeroData data = NewHero(hero.HeroId);
            r.Heroes.Add(data);
            Push(r, new toc_player_hero_data { list = new[] { data } });
        }
    }

    /// <summary>A bag entry's new count and time, as BagModel reads them (a count of 0 removes it).</summary>
    internal void PushItem(Role r, ItemBag item) =>
        Push(r, new toc_player_update_item { item_uid = item.item_uid, item_id = item.item_id, item_cnt = item.item_cnt, create_time = item.create_time, time_limit = item.time_limit });

    /// <summary>Adds (or with a negative amount takes) money by its player_attribute key and pushes
    /// the new total.</summary>
    internal void AddMoney(Role r, string key, int amount)
    {
        RoleData d = r.Data;
        int total = key == "coin" ? d.coin += amount : key == "diamond" ? d.diamond += amount : key == "vounch" ? d.vounch += amount : d.skill_point += amount;
        Push(r, new toc_player_player_attribute { key = key, val = total });
    }

    /// <summary>A hero as a new role gets it: level 1, in the camp and skin of its ConfigActor row,
    /// with its skills of ServerData.</summary>
    static HeroData NewHero(int heroId)
    {
        ConfigActorLine actor = ConfigMgr.GetTextCfg<ConfigActor>()[heroId];
        int[] skills;
        return new HeroData { heroid = heroId, camp = actor.Camp, level = 1, skin_id = actor.SkinId,
            skill_list = ServerData.HeroSkills.TryGetValue(heroId, out skills) ? skills.Select((id, i) => NewSkill(i, id)).ToArray() : new HeroSkill[0] };
    }
}
