/// <summary>
/// Where a sprite's pivot sits (Util.GetPivotValue); Custom is a pivot given by hand.
/// </summary>
public enum SpriteAlignment
{
    Center,
    TopLeft,
    TopCenter,
    TopRight,
    LeftCenter,
    RightCenter,
    BottomLeft,
    BottomCenter,
    BottomRight,
    Custom,
}
