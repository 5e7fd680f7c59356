/// <summary>
/// Whether the player owns an item, and for how long.
/// </summary>
public enum ITEM_STATE
{
    NOTHAVE,        // 未拥有
    FOREVER,        // 永久
    EXPERIENCE,     // 体验
}
