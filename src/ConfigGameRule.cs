/*
 * Defines game rule rows keyed by the Type string. Each row holds player limits, AI names and
 * actor property sets, which the loader parses by each field's type.
 */
using Logic;
using System;

class ConfigGameRuleLine
{
    public string Type;
    public string Name;
    public string GameType;
    public string GameTypeParam1;
    public string GameTypeParam2;
    public string GameTypeParam3;
    public int[] PlayerMax;
    public int[] HeroLimit;
    public string KillerAI;
    public string SurvivorAI;
    public double[] OpenGatePrecondition;
    public bool QuickInputOn;
    public bool AfkOn;
    public Actor.PropSetDef[] Props;

    public string ReplaceSkill;

}

class ConfigGameRule : ConfigTextKey<ConfigGameRuleLine, string>
{
    public ConfigGameRule()
        : base("Type")
    {
    }
}
