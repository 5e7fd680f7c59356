/// <summary>
/// Tip text lists keyed by ID, with a lookup that returns the content of the first row whose match
/// type and game rule both equal the given ones.
/// </summary>
public class ConfigTipsLine
{
    public int ID;
    public string MatchType;
    public string GameRule;
    public string[] Content;
}
class ConfigTips : Logic.ConfigTextKey<ConfigTipsLine, int>
{
    public ConfigTips()
        : base("ID")
    {
    }

    /// <summary>
    /// No match gives a fresh empty array; a match returns the row's own Content array.
    /// </summary>
    public string[] GetContent(string _MatchType, string _GameRule)
    {
        string[] content = new string[0];
        for (int i=0; i<All.Length; ++i)
        {
            if (All[i].MatchType == _MatchType && All[i].GameRule == _GameRule)
            {
                content = All[i].Content;
                break;
            }
        }
        return content;
    }
}
