/*
 * Holds behaviour score rows keyed by Id, an enum stored under an int key. After loading, it
 * indexes the rows per GameType, mapping each TriggerId to the row's own Id. GetRealIdByTriggerId
 * reads that index, so OnLoaded must have run first.
 */
using System.Collections.Generic;
using Logic;

#region BehaviorScore.txt
class ConfigBehaviorScoreLine
{
    public BehaviourScore Id;
    public BehaviourScoreType Type;
    public double CD;
    public int Score;
    public int MaxScore;
    public double[] Param;
    public string Desc;
    public string Icon;
    public BehaviourScore TriggerId;
    public string GameType;

    /// <summary>
    /// CD counted in tenths and truncated: a CD of 1.25 gives 12.
    /// </summary>
    public int CDFrame
    {
        get { return (int)(CD * 10); }
    }
}

class ConfigBehaviorScore : ConfigTextKey<ConfigBehaviorScoreLine, int>
{
    //按玩法类型记录 触发Id -> 实际Id
    private Dictionary<string, Dictionary<BehaviourScore, BehaviourScore>> mAllTriggerId2RealIdDic;

    public ConfigBehaviorScore()
        : base("Id")
    {
    }

    /// <summary>
    /// Rebuilds the whole index from All. A later row with the same GameType and TriggerId
    /// overwrites the earlier mapping.
    /// </summary>
    public override void OnLoaded()
    {
        mAllTriggerId2RealIdDic = new Dictionary<string, Dictionary<BehaviourScore, BehaviourScore>>();
        for (int i = 0; i < All.Length; i++)
        {
            ConfigBehaviorScoreLine line = All[i];
            Dictionary<BehaviourScore, BehaviourScore> triggerDic;
            // An empty GameType cell leaves a null string, which Dictionary rejects as a key, so it is keyed as "".
            string gameType = line.GameType ?? string.Empty;
            if (!mAllTriggerId2RealIdDic.TryGetValue(gameType, out triggerDic))
            {
                triggerDic = new Dictionary<BehaviourScore, BehaviourScore>();
                mAllTriggerId2RealIdDic[gameType] = triggerDic;
            }
            triggerDic[line.TriggerId] = line.Id;
        }
    }

    /// <summary>
    /// Builds the fight-misc key from "Score", the enum's text form and "Max", then returns that
    /// entry's ValueInt. The indexer throws if no such key exists.
    /// </summary>
    public int GetTypeMaxScore(BehaviourScoreType type)
    {
        return ConfigMgr.GetTextCfg<ConfigFightMisc>()["Score" + type + "Max"].ValueInt;
    }

    /// <summary>
    /// An unknown gameType throws from the dictionary indexer, while an unknown triggerId returns
    /// the enum's default value.
    /// </summary>
    public BehaviourScore GetRealIdByTriggerId(string gameType, BehaviourScore triggerId)
    {
        Dictionary<BehaviourScore, BehaviourScore> triggerDic = mAllTriggerId2RealIdDic[gameType];
        BehaviourScore realId;
        triggerDic.TryGetValue(triggerId, out realId);
        return realId;
    }
}
#endregion
