/*
 * UI model display settings keyed by Key, with two scale values and a position array.
 */
using Logic;

class ConfigUIModelLine
{
    public string Key;
    public float KScale;
    public float SScale;
    public float[] Position;
}
class ConfigUIModel : Logic.ConfigTextKey<ConfigUIModelLine, string>
{
    public ConfigUIModel()
        : base("Key")
    {
    }
}
