/*
 * Defines battle tip rows keyed by the Type string; the loader splits GameRule and Lvl cells on
 * ';' into arrays.
 */
namespace Logic
{
    #region BattleTip.txt
    public class ConfigBattleTipLine
    {
        public string Type;
        public string[] GameRule;
        public int[] Lvl;
        public double Cd;
        public double Param;
        public string Desc;
        public double Time;
    }

    class ConfigBattleTip : ConfigTextKey<ConfigBattleTipLine, string>
    {
        public ConfigBattleTip()
            : base("Type")
        {
        }
    }
    #endregion
}
