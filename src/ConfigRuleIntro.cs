/// <summary>
/// Rule introduction texts keyed by RuleType, with a title, the content and flags for left
/// alignment and scrolling.
/// </summary>
class ConfigRuleIntroLine
{
    public string RuleType;
    public string Content;
    public string Title;
    public bool LeftAlign;
    public bool CanScroll;
}
class ConfigRuleIntro : Logic.ConfigTextKey<ConfigRuleIntroLine, string>
{
    public ConfigRuleIntro()
        : base("RuleType")
    {
    }
}
