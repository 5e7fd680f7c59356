/*
 * Quick-input rows keyed by ID, read one at a time with a logged miss or filtered by camp type.
 */
using System.Collections.Generic;

using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 快捷输入表
///=====
///ID;	CampType;	Text;	Icon;	Duration;	CD
///int;	int;	string;	string;	int;	int
///文本ID;	阵营类型;	标记文本;	标记图片;	标记持续时间;	标志CD
public class ConfigQuickInputLine
{
    public int ID;
    public int CampType;
    public string Text;
    public string Icon;
    public int Duration;
    public int CD;
}
class ConfigQuickInput : ConfigTextKey<ConfigQuickInputLine, int>
{
    public ConfigQuickInput() : base("ID") { }

    public ConfigQuickInputLine GetLine(int id)
    {
        ConfigQuickInputLine line = null;
        // A miss logs only when LogicUtil.IsShowLog is on, then returns whatever TryGet stored in
        // line.
        if (TryGet(id, out line))
        {
            return line;
       }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("QuickInputLine [{0}] not found!", id);
        }
        return line;
    }

    public ConfigQuickInputLine[] GetLinesByCamp(int camp)
    {
        // Rows come back in table order; no match gives an empty array.
        List<ConfigQuickInputLine> lines = new List<ConfigQuickInputLine>();
        for (int i = 0; i < All.Length; i++)
        {
            if (All[i].CampType == camp)
            {
                lines.Add(All[i]);
            }
        }
        return lines.ToArray();
    }
}
