// Stands in for the game server's ranked play: each role's ranked results that its client has not
// read yet (toc_rank_last_result), kept until tos_rank_read_last_result names them.
using System.Collections.Generic;
using System.Linq;

public partial class Role
{
    /// <summary>Ranked match results not yet read by the role's client, oldest first.</summary>
    internal readonly List<toc_rank_result> UnreadRankResults = new List<toc_rank_result>();
}

public partial class Game
{
    void RankLastResult(Session s, Role r) => s.Send(new toc_rank_last_result { list = r.UnreadRankResults.ToArray() });
}
