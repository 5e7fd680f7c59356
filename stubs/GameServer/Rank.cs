// Stands in for the game server's ranked play and leaderboards: each role's ranked results that its
// client has not read yet (toc_rank_last_result); the season of ConfigRankSeason in force, announced
// once to each role (toc_rank_season); the promotion series (none until ranked results make one);
// and the leaderboards of ConfigRanklist, ordered from the stand-in's roles.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Role
{
    /// <summary>Ranked match results not yet read by the role's client, oldest first.</summary>
    internal readonly List<toc_rank_result> UnreadRankResults = new List<toc_rank_result>();
    /// <summary>The last season announced to the role (0: none).</summary>
    public int SeenSeason;
}

public partial class Game
{
    void RankLastResult(Session s, Role r) => s.Send(new toc_rank_last_result { list = r.UnreadRankResults.ToArray() });

    /// <summary>The client has shown a ranked result (PanelRankMatchScore): it is no longer unread.</summary>
    void RankReadLastResult(Role r, uint fightId) => r.UnreadRankResults.RemoveAll(x => x.fight_id == fightId);

    /// <summary>Announces the season in force to a role that has not seen it (the client shows it in
    /// PanelRankSeason); a role that played no earlier season has no last scores (-1).</summary>
    void RankSeason(Session s, Role r)
    {
        ConfigRankSeasonLine season = MatchRankModel.GetNowSeason(Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().All);
        if (season == null || r.SeenSeason == season.Season)
            return;
        bool played = r.SeenSeason != 0;
        r.SeenSeason = season.Season;
        s.Send(new toc_rank_season
        {
            cur_season = (uint)season.Season, cur_score_killer = (uint)r.Data.grade_killer, cur_score_survivor = (uint)r.Data.grade_survivor,
            last_score_killer = played ? r.Data.grade_killer : -1, last_score_survivor = played ? r.Data.grade_survivor : -1,
        });
    }

    /// <summary>The camp's promotion series: none (id 0) until ranked results start one.</summary>
    void RankUpgradeData(Session s, tos_rank_upgrade_data_query m) =>
        s.Send(new toc_rank_upgrade_data_query { camp = m.camp, id = 0, result = new uint[0] });
}

public partial class Game
{
    /// <summary>A role's value on a leaderboard (ConfigRanklist Name, "_friend" taken off): its level,
    /// or its survivor or killer grade.</summary>
    static int BoardValue(string board, Role o) =>
        board == "level" ? o.Data.level : board == "rank_survivor" ? o.Data.grade_survivor : board == "rank_killer" ? o.Data.grade_killer : 0;

    /// <summary>The board's rows, best first (a tie goes to the older role), at most the table's Max;
    /// a "_friend" board holds the role and its friends only. Null for a board the table lacks.</summary>
    List<p_ranklist_data> Board(string name, Role r)
    {
        bool friends = name.EndsWith("_friend");
        string board = friends ? name.Substring(0, name.Length - "_friend".Length) : name;
        ConfigRanklistLine line = Logic.ConfigMgr.GetTextCfg<ConfigRanklist>().GetLine(name);
        if (line == null)
            return null;
        return Roles.Where(o => !friends || o == r || (r.Follows.Contains(o.Id) && o.Follows.Contains(r.Id)))
            .OrderByDescending(o => BoardValue(board, o)).ThenBy(o => o.Id).Take(line.Max)
            .Select((o, i) => new p_ranklist_data
            {
                rank = (uint)i + 1, val = BoardValue(board, o), id = o.Id, name = o.Data.name, icon = o.Data.icon,
                rank_killer_king = (uint)o.Data.rank_killer_king, rank_survivor_king = (uint)o.Data.rank_survivor_king,
            }).ToList();
    }

    void RanklistPage(Session s, Role r, tos_ranklist_get_list m)
    {
        List<p_ranklist_data> board = Board(m.name ?? "", r);
        if (board == null)
        {
            Error(s, "ranklist", "get_list", "排行榜不存在", 1);
            return;
        }
        int size = Logic.ConfigMgr.GetTextCfg<ConfigRanklist>().GetLine(m.name).PageSize;
        uint page = Math.Max(1, m.page);
        s.Send(new toc_ranklist_get_list { name = m.name, page = page, total = (uint)board.Count, list = board.Skip((int)(page - 1) * size).Take(size).ToArray() });
    }

    void RanklistPlayerRank(Session s, Role r, tos_ranklist_get_player_rank m)
    {
        List<p_ranklist_data> board = Board(m.name ?? "", r);
        p_ranklist_data own = board?.FirstOrDefault(d => d.id == r.Id);
        string name = m.name ?? "";
        s.Send(new toc_ranklist_get_player_rank { name = m.name, rank = own?.rank ?? 0, val = BoardValue(name.EndsWith("_friend") ? name.Substring(0, name.Length - 7) : name, r) });
    }
}
