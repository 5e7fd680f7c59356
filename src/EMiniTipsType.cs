/// <summary>
/// Layout of a PanelMiniTip: skill tips use their own, every other tip the default one.
/// </summary>
public enum EMiniTipsType
{
    DEFAULT,
    SKILL,
}
