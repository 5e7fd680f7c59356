/*
 * Defines guide step rows loaded into a table with no key. Rows can be reached only through All or
 * Count, in file order; there is no lookup, and any column may hold duplicate values.
 */
using Logic;

#region Guide.txt
class ConfigGuideLine
{
    public string ChapterName;
    public string ChapterProp;
    public GuideType Type;
    public bool Pass;
    public int LineFinish;
    public float TimeFinish;
    public int LogId;
    public float MaskAlpha;
    public string Body;
    public string Target;
    public V3 Position;
    public V3 Rotation;
    public V3 Scale;
    public V2 AnchorMin;
    public V2 AnchorMax;
    public bool MaskClickFinish;
    public bool ClickTargetFinish;
    public bool ClickBodyFinish;
    public float ClickFinishDelay;
    public V3 MoveToPos;
    public bool MoveState;
    public float MoveTime;
    public string[] ClosePanels;
}

class ConfigGuide : ConfigText<ConfigGuideLine>
{
}
#endregion
