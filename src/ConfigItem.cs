/*
 * Defines item rows that share ConfigItemLine's columns, with one Id-keyed table each for gift
 * bags, heroes, hero skins and other items. KV holds key;value pair cells. The loader finds
 * inherited public fields by name, so each table also reads the shared columns. Hero skin rows can
 * be listed per hero or found by skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic;

public class KV
{
    public int Key;
    public int Val;

    /// <summary>
    /// Splits on ';' and parses the first two parts as ints, so "3;100" gives Key 3 and Val 100.
    /// Any further parts are ignored. Fewer than two parts, or text that is not a number, throws;
    /// the loader then reports the file, row and column.
    /// </summary>
    public static KV Parse(string str)
    {
        var pair = str.Split(';');
        var kv = new KV {Key = Int32.Parse(pair[0]), Val = Int32.Parse(pair[1]) };
        return kv;
    }
}

public class ConfigItemLine
{
    public int Id;
    public string Name;
    public string Descript;
    public string Type;
    public string SubType;
    public int AddType;

    /// <summary>
    /// 道具使用规则切换
    /// 0：使用Id带入 
    /// 1.使用Id的倍数带入
    /// 2.只使用Id的第一个奖励
    /// 3.使用Id的倍数带入并直接提示领取 //与1的区别是无闹钟播放动画
    /// </summary>
    public string UseType;
    public string Icon;
    public string BigIcon;
    public bool IsVisible;
    public int ShowType;
    public bool AotoUse;
    /// <summary>
    /// This field is not an array, so the whole cell reaches KV.Parse without being split.
    /// </summary>
    public KV Price;
    public int Grade;
}
#region Item.txt
class ConfigItemGiftbagLine : ConfigItemLine
{
    public string RewardId;

}

class ConfigItemGiftbag : ConfigTextKey<ConfigItemGiftbagLine, int>
{
    public ConfigItemGiftbag()
            : base("Id")
    {
    }
}
#endregion
#region ItemHero.txt
public class ConfigItemHeroLine : ConfigItemLine
{
    public int HeroId;

}

class ConfigItemHero : ConfigTextKey<ConfigItemHeroLine, int>
{
    public ConfigItemHero()
            : base("Id")
    {
    }
}
#endregion
#region ItemHeroSkin.txt
public class ConfigItemHeroSkinLine : ConfigItemLine
{
    public int HeroId;
    public int SkillId;
    public string HeadIcon;
    public string BattleIcon;
    public string Title;
    public string[] Model;
    public string[] Skins;
    public string[] HighSkins;
    public string[] WeaponModel;
    public int SortOrder;
}

class ConfigItemHeroSkin : ConfigTextKey<ConfigItemHeroSkinLine, int>
{
    public ConfigItemHeroSkin()
            : base("Id")
    {
    }
    /// <summary>
    /// Returns an empty array, not null, when no skin has that HeroId.
    /// </summary>
    public ConfigItemHeroSkinLine[] GetLinesByHeroId(int _heroId)
    {
        List<ConfigItemHeroSkinLine> retList = new List<ConfigItemHeroSkinLine>();
        for (int i = 0; i < All.Length; i++)
        {
            if (All[i].HeroId == _heroId)
            {
                retList.Add(All[i]);
            }
        }
        return retList.ToArray();
    }

    /// <summary>
    /// Linear scan that returns the first row in file order with that SkillId, or null.
    /// </summary>
    public ConfigItemHeroSkinLine GetLineBySkillId(int _skillId)
    {
        for (int i = 0; i < All.Length; i++)
        {
            if (All[i].SkillId == _skillId)
            {
                return All[i];
            }
        }
        return null;
    }
}
#endregion
#region ItemOther.txt
class ConfigItemOtherLine : ConfigItemLine
{
    public int Overlay;
    public int HoldTime;

}

class ConfigItemOther : ConfigTextKey<ConfigItemOtherLine, int>
{
    public ConfigItemOther()
            : base("Id")
    {
    }
}
#endregion
