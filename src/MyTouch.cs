using UnityEngine;

/// <summary>
/// One touch as TouchScreenInput reads it, copied from the engine's touches or faked from the
/// mouse. A new one starts Ended, so the first press can begin a touch.
/// </summary>
class MyTouch
{
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public TouchPhase phase = TouchPhase.Ended;
}
