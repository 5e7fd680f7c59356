/*
 * Mall item table keyed by Id, with linear scans over All that find rows by mall type or by item
 * id, plus Parse helpers that turn one price or limit cell into a typed value.
 */
using System;
using System.Collections.Generic;

using Logic;

// 本文件由KuaFuTool自动生成，请勿手动修改

/// 文本 商城信息
///=====
///Id;	MallType;	ItemId;	ShowName;	Price;	OriginPrice;	Limit;	Desc
///int;	int;	int;	string;	ItemMallPrice[];	ItemMallPrice[];	ItemMallLimit[];	string
///编号;	商城类型;	道具id;	商品名称;	价格;	原价;	限制;	描述
class ConfigMall : ConfigTextKey<ConfigMallLine, int>
{
    public ConfigMall() : base("Id") { }

    //根据商城类型获取商城信息列表
    public ConfigMallLine[] GetLinesByMallType(int _mallType)
    {
        List<ConfigMallLine> lines = new List<ConfigMallLine>();
        // Walks every row in table order, so the array keeps file order; with no match it is
        // empty, never null.
        for (int i = 0; i < All.Length; i++)
        {
            if(All[i].MallType == _mallType)
            {
                lines.Add(All[i]);
            }
        }

        return lines.ToArray();
    }

    //根据商城道具Id获取商城信息列表
    public ConfigMallLine GetLineByItemId(int _itemId)
    {
        // The first matching row wins, so a repeated ItemId hides later rows; null means no row
        // matched.
        for (int i = 0; i < All.Length; i++)
        {
            if (All[i].ItemId == _itemId)
            {
                return All[i];
            }
        }

        return null;
    }
}

public class ItemMallPrice
{
    public EnumMoneyType moneyType;
    public int price;
    public static ItemMallPrice Parse(string str)
    {
        // Cell form is 'moneyType#price'; the enum name must match exactly because ignoreCase is
        // false.
        string[] sAry = str.Split('#');
        ItemMallPrice info = new ItemMallPrice();
        info.moneyType = (EnumMoneyType)Enum.Parse(typeof(EnumMoneyType), sAry[0], false);
        info.price = int.Parse(sAry[1]);
        return info;
    }
}

public class ItemMallLimit
{
    public EnumLimitType limitType;
    public int num;
    public static ItemMallLimit Parse(string str)
    {
        // Limit cells split on ';' instead of '#', giving 'limitType;num'.
        string[] sAry = str.Split(';');
        ItemMallLimit info = new ItemMallLimit();
        info.limitType = (EnumLimitType)Enum.Parse(typeof(EnumLimitType), sAry[0], false);
        info.num = int.Parse(sAry[1]);
        return info;
    }
}
