/// <summary>
/// Where UIEffect puts an effect: under the target, or next to it (drawn just over or just under
/// it).
/// </summary>
public enum UIEffectShowType
{
    Parent,
    SiblingBefore,
    SiblingAfter,
}
