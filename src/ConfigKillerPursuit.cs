/*
 * Holds killer pursuit stages keyed by Stage. Each row converts its two times into tenths,
 * truncated: a PursuitTime of 2.57 gives 25.
 */
using Logic;

class ConfigKillerPursuitBuffLine
{
    public int Stage;
    public double PursuitTime;
    public int PursuitFrame
    {
        get { return (int)(PursuitTime * 10); }
    }
    public int BuffID;
    public double BuffTime;
    public int BuffFrame
    {
        get { return (int)(BuffTime * 10); }
    }
}

class ConfigKillerPursuitBuff : ConfigTextKey<ConfigKillerPursuitBuffLine, int>
{
    public ConfigKillerPursuitBuff()
        : base("Stage")
    {
    }
}
