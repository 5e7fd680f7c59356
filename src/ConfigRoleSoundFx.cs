/*
 * Sound effect names per role keyed by Key, with a list of hit sounds, single sounds for other
 * events and an Interval value.
 */
using Logic;

class ConfigRoleSoundFxLine
{
    public string Key;
    public string[] Behit;
    public string Injured;
    public string RunItem;
    public string DropWood;
    public string Closet;
    public float Interval;
}
class ConfigRoleSoundFx : Logic.ConfigTextKey<ConfigRoleSoundFxLine, string>
{
    public ConfigRoleSoundFx()
        : base("Key")
    {
    }
}
