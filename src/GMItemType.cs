/// <summary>
/// How a GM menu entry is drawn and used.
/// </summary>
public enum GMItemType
{
    BUTTON,
    BUTTON_INPUT,
    TOGGLE,
    RADIO_BUTTON,
    SPLIT,
}
