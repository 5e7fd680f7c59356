/*
 * Sign-in rows keyed by Id, each with a type, an ordering Param, a time window and reward strings;
 * GetLineByType gathers the rows of one type in Param order.
 */
using System.Collections.Generic;
using Logic;

class ConfigSignInLine
{
    public int Id;
    public string Type;
    public int Param;
    public int TimeStart;
    public int TimeEnd;
    public string Reward;
    public int Vip;
    public string VipReward;
    public ItemMallPrice PaySignIn;            // 付费补签
    public int BigReward;                   //大奖项控制
}
class ConfigSignIn : Logic.ConfigTextKey<ConfigSignInLine, int>
{
    public ConfigSignIn()
        : base("Id")
    {
    }

    /// <summary>
    /// Keeps the rows whose Type equals the argument exactly and returns them by ascending Param,
    /// so Params 3, 1, 2 come back as 1, 2, 3; no match gives an empty array.
    /// </summary>
    public ConfigSignInLine[] GetLineByType(string type)
    {
        List<ConfigSignInLine> lines = new List<ConfigSignInLine>();
        for (int i = 0; i < All.Length; ++i)
        {
            if (All[i].Type == type)
            {
                lines.Add(All[i]);
            }
        }
        // Rows with equal Param have no guaranteed order, since List.Sort is not stable.
        lines.Sort((ConfigSignInLine a, ConfigSignInLine b) => { return a.Param - b.Param; });
        return lines.ToArray();
    }
}
