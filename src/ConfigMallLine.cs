/*
 * Declares the mall row layout: item, sale type, prices, discounts, time windows and labels.
 */
using System;
using Logic;

#region Mall.txt

public class ConfigMallLine
{
    public int Id;
    public int ItemId;
    public int MallType;  //MALL_BUY                  = 0,      //1:立即购买
                          //MALL_FREE_TIME            = 1,      //2:限时免费
                          //MALL_TRY_SKIN_ONLY        = 2,      //3:只可试穿
                          //MALL_NOT_SALE             = 3,      //4:不可出售
    public string Type;
    public int SortOrder;
    /// <summary>
    /// The loader splits the cell on ';' and builds each element with ItemMallPrice's own
    /// Parse(string).
    /// </summary>
    public ItemMallPrice[] Price;         //数组，第一个值为【0：绑定点券；1：点券；2：货币】，第二个值是价格；（系列化上用“；”区分，首值为索引）
    public int SaleStartTime;
    public int SaleEndTime;
    public ItemMallPrice[] Discount;      //数组，第一个值为【0：绑定点券；1：点券；2：货币】，第二个值是价格；（系列化上用“；”区分，首值为索引）
    public int DiscountStartTime;
    public int DiscountEndTime;
    public string Tag;
    public string Label;
    public int LabelStartTime;
    public int LabelEndTime;
    /// <summary>
    /// A single value, so the whole cell goes to ItemMallLimit's Parse(string).
    /// </summary>
    public ItemMallLimit Limitation;
    public bool CanSend;
    public bool isNonSale;           //0:true 1:false
    public string GotoPanel;
    public string GetWay;
    public bool IsShow;
}
#endregion
