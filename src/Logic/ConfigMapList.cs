/*
 * Map list rows keyed by the string Id, with a Parse helper that reads one born-point spec cell
 * into group name, item id and count.
 */
using System;

namespace Logic
{
    class ConfigMapListLine
    {
        public string Id;
        public string Name;
        public string Model;
        public string[] GameRule;
        public double FogExponentialAdd;
        public CfgBornPointGroup[] Killer;
        public CfgBornPointGroup[] Survivor;
        public CfgBornPointGroup[] FireworksMachine;
        public CfgBornPointGroup[] Launcher;
        public CfgBornPointGroup[] Wood;
        public CfgBornPointGroup[] Chest;
        public CfgBornPointGroup[] Totem;
        public CfgBornPointGroup[] Closet;
        public CfgBornPointGroup[] Window;
        public CfgBornPointGroup[] ExitGate;
        public CfgBornPointGroup[] ExitHole;
        public CfgBornPointGroup[] ExitGate2;
        public CfgBornPointGroup[] Rocket;
        public string[] ShapeShiftList;
    }

    class ConfigMapList : ConfigTextKey<ConfigMapListLine, string>
    {
        public ConfigMapList() : base("Id") { }
    }

    class CfgBornPointGroup
    {
        public string groupName;
        public string itemId;
        /// <summary>
        /// Stays 1 when a spec gives no count.
        /// </summary>
        public int num = 1;

        public static CfgBornPointGroup Parse(string str)
        {
            // 'grp#item' yields num 1 and 'grp#item#3' yields 3; parts past the third are ignored,
            // fewer than two parts make sAry[1] throw, and a non-numeric count makes int.Parse
            // throw.
            string[] sAry = str.Split('#');
            CfgBornPointGroup info = new CfgBornPointGroup();
            info.groupName = sAry[0];
            info.itemId = sAry[1];
            if (sAry.Length >= 3)
            {
                info.num = int.Parse(sAry[2]);
            }
            else
            {
                info.num = 1;
            }
            return info;
        }
    }
}
