// Stands in for the game server's heroes: a new role's heroes, skill points and abilities (from
// ServerData and the client's tables), and the requests of the hero screens: choose a skin, upgrade
// a skill with skill points, choose an ability, equip an inherited skill; each checked against the
// role's state as the client checks it, and answered with the change.
using System.Linq;
using Logic;

public partial class Game
{
    /// <summary>A new role's heroes: every hero's data, the cards and skins it owns, its skill
    /// points and vounch, and the abilities its level unlocks; each hero starts with the first
    /// unlocked ability of its camp.</summary>
    void StartHeroes(Role r)
    {
        r.Data.skill_point = ServerData.StartSkillPoint;
        r.Data.vounch = ServerData.StartVounch;
        r.Heroes.AddRange(ServerData.HeroSkills.Keys.Select(NewHero));
        Grant(r, ServerData.StartItems.Select(id => new Attachment { item_id = id, item_cnt = 1 }).ToList(), false);
        r.Abilities.AddRange(ConfigMgr.GetTextCfg<ConfigAbility>().All.Where(a => a.UnlockLevel <= r.Data.level).Select(a => a.Id));
        foreach (HeroData hero in r.Heroes)
            hero.ability_id = ConfigMgr.GetTextCfg<ConfigAbility>().All.FirstOrDefault(a => (int)a.Camp == hero.camp && r.Abilities.Contains(a.Id))?.Id ?? 0;
    }

    /// <summary>A skill in its hero's slot, at the level of its ConfigActorSkill row.</summary>
    static HeroSkill NewSkill(int index, int skillId)
    {
        ConfigActorSkill table = ConfigMgr.GetTextCfg<ConfigActorSkill>();
        ConfigActorSkillLine line = table[skillId];
        return new HeroSkill { index = index, skillid = skillId, cur_level = line.SkillLevel, total_level = table.GetMaxSkillLevel(skillId), unlock_lvl = line.LevelLimit };
    }

    /// <summary>Whether the role holds the item for good or for a time not yet over.</summary>
    static bool Owns(Role r, int itemId) => r.Items.Any(i => i.item_id == itemId && (i.time_limit == 0 || i.time_limit >= Now));

    void ChooseSkin(Session s, Role r, tos_player_choose_skin m)
    {
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.hero_id);
        ConfigItemHeroSkinLine skin;
        if (hero == null || !ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().TryGet(m.skin_id, out skin) || skin.HeroId != m.hero_id || !Owns(r, m.skin_id))
        {
            Error(s, "player", "choose_skin", "未拥有该皮肤", 1);
            return;
        }
        hero.skin_id = m.skin_id;
        s.Send(new toc_player_choose_skin { hero_id = m.hero_id, skin_id = m.skin_id });
    }

    /// <summary>A skill goes up one level (to its row's NextId) for the current row's skill points
    /// and coin, as PanelHeroSkill offers it.</summary>
    void UpSkill(Session s, Role r, tos_player_hero_upskill m)
    {
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.heroid);
        HeroSkill skill = hero?.skill_list.FirstOrDefault(k => k.index == m.skill_index && k.skillid == m.cur_skillid);
        ConfigActorSkillLine line = null;
        string refusal = skill == null || !ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(skill.skillid, out line) ? "技能不存在"
            : skill.status == 1 ? "技能未解锁"
            : line.NextId == 0 || skill.cur_level >= skill.total_level ? "技能已满级"
            : hero.level < skill.unlock_lvl || hero.level < line.LevelLimit ? "英雄等级不足"
            : r.Data.skill_point < line.SkillPoint || r.Data.coin < line.Coin ? "消耗资源不足" : null;
        if (refusal != null)
        {
            Error(s, "player", "hero_upskill", refusal, 1);
            return;
        }
        AddMoney(r, "skill_point", -line.SkillPoint);
        AddMoney(r, "coin", -line.Coin);
        skill.skillid = line.NextId;
        skill.cur_level = ConfigMgr.GetTextCfg<ConfigActorSkill>()[line.NextId].SkillLevel;
        s.Send(new toc_player_hero_upskill { heroid = hero.heroid, skill = skill });
    }

    /// <summary>An unlocked ability of the hero's camp becomes the hero's.</summary>
    void ChooseAbility(Session s, Role r, tos_player_choose_ability m)
    {
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.hero_id);
        ConfigAbilityLine ability;
        if (hero == null || !r.Abilities.Contains(m.ability_id) || !ConfigMgr.GetTextCfg<ConfigAbility>().TryGet(m.ability_id, out ability) || (int)ability.Camp != hero.camp)
        {
            Error(s, "player", "choose_ability", "能力未解锁", 1);
            return;
        }
        hero.ability_id = m.ability_id;
        s.Send(new toc_player_choose_ability { hero_id = m.hero_id, ability_id = m.ability_id });
    }

    /// <summary>A hero inherits the unlocked inherit skill (type 3) of another owned hero of its
    /// camp, as PanelHeroInherit offers it.</summary>
    void EquipInherit(Session s, Role r, tos_player_hero_equip_inherit m)
    {
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.heroid);
        HeroData source = r.Heroes.FirstOrDefault(h => h != hero && h.skill_list.Any(k => k.skillid == m.skillid));
        HeroSkill skill = source?.skill_list.First(k => k.skillid == m.skillid);
        ConfigActorSkillLine line;
        if (hero == null || source == null || source.camp != hero.camp || !Owns(r, ItemDataManager.GetHeroItemId(source.heroid))
            || skill.status == 1 || skill.cur_level == 0 || !ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(m.skillid, out line) || line.SkillType != 3)
        {
            Error(s, "player", "hero_equip_inherit", "无法使用该技能", 1);
            return;
        }
        hero.inherit_skill = m.skillid;
        s.Send(new toc_player_hero_equip_inherit { heroid = m.heroid, skillid = m.skillid });
    }
}
