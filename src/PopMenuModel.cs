/*
 * Static state shared by all menus: parent panel, menu cache and action registry.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PopMenu
{
    public static RectTransform GlobalPanel;
    private static Dictionary<string, PopMenu>  m_menuDic;
    private static Dictionary<string, PopMenuItem> m_menuItemDic;
}
