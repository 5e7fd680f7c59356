/// <summary>
/// How Effect places a shown effect: Parent attaches it under the given transform with an offset,
/// World puts it at a position and rotation under the effect root, NORMAL leaves the loaded
/// object where it is apart from the offset.
/// </summary>
public enum EffectShowType
{
    NORMAL,
    Parent,
    World,
}
