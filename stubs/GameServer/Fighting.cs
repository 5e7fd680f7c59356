// Stands in for the game server's side of a match on the battle server: when a match's players
// have loaded it starts the match's fight on the relay and sends each role in
// (toc_player_enter_battle with the relay's address and the role's token), takes the frame rate
// the client reports, pays a match's result once when the client settles it (coins and experience
// by win or loss, raised by the role's boost cards, applied to the role; a ranked match's grade
// through toc_rank_result) and ends the role's match with it, and ends the match for the others
// when the relay ends its fight.
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>The fight the role plays and has not settled yet, or null.</summary>
    internal Fight Fight;
    /// <summary>The frame rate the client last reported in a fight.</summary>
    public int FightFrameRate;
}

public partial class Game
{
    /// <summary>Sends the role into the fight where it plays (its fighter's PlayerId is the role's
    /// id), at the battle server on this machine.</summary>
    internal void EnterBattle(Role r, Fight fight)
    {
        Fighter f = fight.Fighters.Single(p => p.PlayerId == r.Id);
        r.Fight = fight;
        Push(r, new toc_player_enter_battle { ip = "127.0.0.1", port = mServer.Port, token = f.Token });
    }

    /// <summary>The fight of each match in battle.</summary>
    readonly Dictionary<Match, Fight> mMatchFights = new Dictionary<Match, Fight>();

    /// <summary>The match's battle: its fight starts on the relay when the first of its players
    /// enters (every seat a fighter in seat order, an AI by its negative id, each with its hero's
    /// table skills); a player who rejoins enters the running fight.</summary>
    partial void EnterBattle(Match match, Role r)
    {
        Fight fight;
        if (!mMatchFights.TryGetValue(match, out fight))
            mMatchFights[match] = fight = mServer.Relay.Start(match.MapId, match.GameRule, match.Players.Select(p => new Fighter
            {
                PlayerId = p.playerid, Name = p.name, ActorId = p.hero_id, Skills = BattleRelay.ActorSkills(p.hero_id),
                PlayerLevel = p.level, RoleIcon = p.icon,
                HeroLevel = RoleById(p.playerid)?.Heroes.FirstOrDefault(h => h.heroid == p.hero_id)?.level ?? 1,
            }));
        EnterBattle(r, fight);
    }

    /// <summary>The relay has ended a fight (no player heard from for a while): its match is over
    /// for its players.</summary>
    internal void FightEnded(Fight fight)
    {
        lock (mServer.Sync)
        {
            foreach (Match match in mMatchFights.Where(kv => kv.Value == fight).Select(kv => kv.Key).ToList())
            {
                mMatchFights.Remove(match);
                foreach (Role r in match.Humans.Where(o => o.Match == match).ToList())
                    r.Match = null;
            }
            foreach (Role r in Roles.Where(o => o.Fight == fight))
                r.Fight = null;
        }
    }

    /// <summary>The client's result of its match, paid once: coins, experience and the hero's
    /// mastery by win or loss (ServerData), each raised by the ratio of the role's buffs in force
    /// (the match counts on them), levels by ConfigRoleLevel's NeedExp and the hero's by
    /// ConfigLevelSurvivor/ConfigLevelKiller; the match counts in the career and the missions, and
    /// the role is out of it (its next start_match is taken, no rejoin is offered).</summary>
    void Settle(Session s, Role r, tos_fight_settle m)
    {
        Fight fight = r.Fight;
        if (fight == null)
        {
            Error(s, "fight", "settle", "没有要结算的战斗", 1);
            return;
        }
        r.Fight = null;
        bool win = m.win_lose == 1;
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.heroid);
        float buffCoin = BuffRatio(r, "coin"), buffExp = BuffRatio(r, "exp"), buffDegree = BuffRatio(r, "pro");
        var reply = new toc_fight_settle
        {
            playerid = r.Id, heroid = m.heroid,
            coin = Boosted(win ? ServerData.SettleWinCoin : ServerData.SettleLoseCoin, buffCoin),
            exp = Boosted(win ? ServerData.SettleWinExp : ServerData.SettleLoseExp, buffExp),
            degree = hero != null ? Boosted(win ? ServerData.SettleWinDegree : ServerData.SettleLoseDegree, buffDegree) : 0,
            buffCoin = buffCoin, buffExp = buffExp, buffDegree = buffDegree,
            old_level = r.Data.level, old_exp = r.Data.exp,
            hero_old_level = hero?.level ?? 0, hero_old_degree = hero?.exp ?? 0,
        };
        Grant(r, new[] { new Attachment { item_id = (int)EnumMoneyType.coin, item_cnt = reply.coin } }, false);
        r.Data.exp += reply.exp;
        var levels = ConfigMgr.GetTextCfg<ConfigRoleLevel>();
        while (levels.Has(r.Data.level) && levels.Has(r.Data.level + 1) && r.Data.exp >= levels[r.Data.level].NeedExp)
        {
            r.Data.exp -= levels[r.Data.level].NeedExp;
            r.Data.level++;
            Push(r, new toc_player_player_attribute { key = "level_up", val = r.Data.level });
            MissionProgress(r, "level_up", r.Data.level, true);
        }
        Push(r, new toc_player_player_attribute { key = "add_exp", val = r.Data.exp });
        reply.new_level = r.Data.level;
        reply.new_exp = r.Data.exp;
        if (hero != null)
            HeroMastery(r, hero, reply.degree);
        reply.hero_new_level = hero?.level ?? 0;
        reply.hero_new_degree = hero?.exp ?? 0;
        s.Send(reply);
        CountBuffs(r);
        if (r.Match != null && r.Match.MatchType == "rank")
            RankScore(r, r.Match, m.heroid, win);
        r.Match = null;
        int camp = ConfigMgr.GetTextCfg<ConfigActor>()[m.heroid].Camp;
        AddCareer(r, camp, m.behavior_score);
        MissionProgress(r, "finish_match", 1, camp: camp);
        GameServer.Log("settled " + r.Data.name + ": " + (win ? "win" : "loss") + ", coin " + reply.coin + ", exp " + reply.exp);
    }

    /// <summary>The buff's ConfigBuffItem row while it is in force as PlayerSystem counts it (a
    /// Type 1 with matches left, a Type 2 before its time limit), else null.</summary>
    static ConfigBuffItemLine InForce(buff b)
    {
        ConfigBuffItemLine line = ConfigMgr.GetTextCfg<ConfigBuffItem>().GetLine(b.buff_id);
        return line != null && (line.Type == 1 ? b.left_num > 0 : line.Type == 2 && b.time_limit > Now) ? line : null;
    }

    /// <summary>The summed Ratio of the role's buffs in force of an AddType (coin, exp, pro), 0 for
    /// none.</summary>
    static float BuffRatio(Role r, string addType) => r.Buffs.Select(InForce).Where(l => l?.AddType == addType).Sum(l => l.Ratio);

    static int Boosted(int amount, float ratio) => (int)System.Math.Round(amount * (1 + ratio));

    /// <summary>A settled match counts on the role's buffs: a match card has one match fewer, and
    /// one used up or run out leaves the list, which goes to the client.</summary>
    void CountBuffs(Role r)
    {
        foreach (buff b in r.Buffs.Where(b => InForce(b)?.Type == 1))
            b.left_num--;
        r.Buffs.RemoveAll(b => InForce(b) == null);
        Push(r, new toc_player_buff_list { list = r.Buffs.ToArray() });
    }

    /// <summary>The NeedExp of a hero's level in its camp's table, or null without a row.</summary>
    static int? HeroNeedExp(HeroData hero, int level) => hero.camp == 1
        ? ConfigMgr.GetTextCfg<ConfigLevelKiller>().GetLine(hero.heroid, level)?.NeedExp
        : ConfigMgr.GetTextCfg<ConfigLevelSurvivor>().GetLine(hero.heroid, level)?.NeedExp;

    /// <summary>The hero gains mastery (its exp), and a level for each NeedExp while the table has
    /// the next level; each change goes to the client (toc_player_hero_attribute).</summary>
    void HeroMastery(Role r, HeroData hero, int degree)
    {
        hero.exp += degree;
        while (HeroNeedExp(hero, hero.level + 1) != null && hero.exp >= HeroNeedExp(hero, hero.level))
        {
            hero.exp -= HeroNeedExp(hero, hero.level).Value;
            hero.level++;
            Push(r, new toc_player_hero_attribute { heroid = hero.heroid, key = "level_up", val = hero.level });
        }
        Push(r, new toc_player_hero_attribute { heroid = hero.heroid, key = "add_exp", val = hero.exp });
    }

    /// <summary>The match counts in the role's career of the season in force ("match" mode, as the
    /// profile reads it): a game of the camp played, and the behaviour scores by
    /// BehaviourScoreType (Order 1 ... Sacrifice 8).</summary>
    static void AddCareer(Role r, int camp, int[] scores)
    {
        int season = MatchRankModel.GetNowSeason(ConfigMgr.GetTextCfg<ConfigRankSeason>().All)?.Season ?? 0;
        CareerData c = r.Careers.FirstOrDefault(o => o.game_mode == "match" && o.game_season == season);
        if (c == null)
            r.Careers.Add(c = new CareerData { game_mode = "match", game_season = season });
        if (camp == 1)
            c.killer_count++;
        else
            c.survivor_count++;
        int Score(BehaviourScoreType type) => scores.ElementAtOrDefault((int)type);
        c.Target += Score(BehaviourScoreType.Order);
        c.Explore += Score(BehaviourScoreType.Exploration);
        c.Cooperation += Score(BehaviourScoreType.Assistance);
        c.Brave += Score(BehaviourScoreType.Courage);
        c.Cruel += Score(BehaviourScoreType.Brutaity);
        c.Break += Score(BehaviourScoreType.Break);
        c.Hunt += Score(BehaviourScoreType.Hunter);
        c.Kill += Score(BehaviourScoreType.Sacrifice);
    }

    /// <summary>A ranked match moves the role's grade of the camp it played (a win adds, a loss
    /// takes, not below 0): the new grade as player_attribute, then the match's rank result.</summary>
    void RankScore(Role r, Match match, int heroId, bool win)
    {
        bool killer = ConfigMgr.GetTextCfg<ConfigActor>()[heroId].Camp == 1;
        int old = killer ? r.Data.grade_killer : r.Data.grade_survivor;
        int grade = System.Math.Max(0, old + (win ? ServerData.RankWinScore : -ServerData.RankLoseScore));
        if (killer)
            r.Data.grade_killer = grade;
        else
            r.Data.grade_survivor = grade;
        Push(r, new toc_player_player_attribute { key = killer ? "grade_killer" : "grade_survivor", val = grade });
        Push(r, new toc_rank_result { score_old = (uint)old, score_add = grade - old, list = new p_result_data[0], fight_id = (uint)match.Id });
    }
}
