/// <summary>
/// Easing of a SimpleTween: linear, or a sine curve that starts slow (EaseIn) or fast (EaseOut).
/// </summary>
public enum SimpleTweenMethod
{
    Liner,
    EaseIn,
    EaseOut,
}
