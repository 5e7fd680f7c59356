/*
 * Holds named tuning values keyed by Key, each with int, double and double-array columns.
 */
using Logic;

class ConfigFightMiscLine
{
    public string Key;
    public int ValueInt;
    public double ValueDouble;
    /// <summary>
    /// Narrows ValueDouble; ValueInt is a separate column.
    /// </summary>
    public float ValueFloat
    {
        get { return (float)ValueDouble; }
    }
    public double[] ValueArray;

}

class ConfigFightMisc : ConfigTextKey<ConfigFightMiscLine, string>
{
    public ConfigFightMisc()
        : base("Key")
    {
    }
}
