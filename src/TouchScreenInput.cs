using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the screen's touches into ViewInput's move and look values each frame. A finger that
/// goes down on the left half of the screen drives the move stick, measured from MoveCenterPoint;
/// a finger that goes down on the right half turns the camera.
/// </summary>
class TouchScreenInput
{
    protected ViewInput mInput;

    /// <summary>
    /// Screen position of the move stick's centre; PanelBattle sets it from the stick's rest
    /// position.
    /// </summary>
    public Vector2 MoveCenterPoint;

    /// <summary>
    /// Touch arrays reused from frame to frame, keyed by the number of touches.
    /// </summary>
    protected Dictionary<int, MyTouch[]> mMyTouchsCacheDic = new Dictionary<int, MyTouch[]>();

    // Horizontal look: a finger moving beginScreenPercent of the screen width in one frame turns
    // at minSensitivity, rising to maxSensitivity at beginScreenPercent +
    // sensitivityRangeInScreenPercent. The GM panel reads and writes these by name.
    float minSensitivity = 1;
    float maxSensitivity = 3;
    float beginScreenPercent = 0.05f;
    float sensitivityRangeInScreenPercent = 0.35f;
    // Vertical look, a fixed factor.
    float ySensitivity = 0.5f;

    /// <summary>
    /// Degrees turned by a finger crossing the whole screen at sensitivity 1.
    /// </summary>
    const float DegreesPerScreen = 180;

    int mMoveFingerId = -1;
    int mLookFingerId = -1;

    public TouchScreenInput(ViewInput input)
    {
        mInput = input;
    }

    /// <summary>
    /// The settings give the two ends of the horizontal look sensitivity.
    /// </summary>
    public void UpdateSensitivity(float min, float max)
    {
        minSensitivity = min;
        maxSensitivity = max;
    }

    public virtual void Update()
    {
        MyTouch[] touchs = GetTouchs();
        for (int i = 0; i < touchs.Length; ++i)
        {
            MyTouch touch = touchs[i];
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    if (mMoveFingerId == -1 && touch.position.x < Screen.width * 0.5f)
                    {
                        mMoveFingerId = touch.fingerId;
                        UpdateMove(touch);
                    }
                    else if (mLookFingerId == -1 && touch.fingerId != mMoveFingerId)
                    {
                        mLookFingerId = touch.fingerId;
                    }
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    if (touch.fingerId == mMoveFingerId)
                        UpdateMove(touch);
                    else if (touch.fingerId == mLookFingerId)
                        UpdateLook(touch);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (touch.fingerId == mMoveFingerId)
                    {
                        mMoveFingerId = -1;
                        // The stick goes back to its rest position.
                        GameDispatcher.Dispatch("touch_move_pos_change", MoveCenterPoint, MoveCenterPoint);
                    }
                    else if (touch.fingerId == mLookFingerId)
                    {
                        mLookFingerId = -1;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Only the direction from the stick's centre counts; ViewInput snaps it to its move
    /// directions.
    /// </summary>
    void UpdateMove(MyTouch touch)
    {
        Vector2 dir = (touch.position - MoveCenterPoint).normalized;
        mInput.mMoveDirX += dir.x;
        mInput.mMoveDirY += dir.y;
        GameDispatcher.Dispatch("touch_move_pos_change", MoveCenterPoint, touch.position);
    }

    void UpdateLook(MyTouch touch)
    {
        float percentX = touch.deltaPosition.x / Screen.width;
        float factor = Mathf.Lerp(minSensitivity, maxSensitivity, (Mathf.Abs(percentX) - beginScreenPercent) / sensitivityRangeInScreenPercent);
        mInput.mLookDeltaX += percentX * DegreesPerScreen * factor;
        mInput.mLookDeltaY += touch.deltaPosition.y / Screen.height * DegreesPerScreen * ySensitivity;
    }

    /// <summary>
    /// Copies the engine's touches into the cached array for this touch count.
    /// </summary>
    protected virtual MyTouch[] GetTouchs()
    {
        int count = Input.touchCount;
        MyTouch[] touchs;
        if (!mMyTouchsCacheDic.TryGetValue(count, out touchs))
        {
            touchs = new MyTouch[count];
            for (int i = 0; i < count; ++i)
                touchs[i] = new MyTouch();
            mMyTouchsCacheDic[count] = touchs;
        }
        for (int i = 0; i < count; ++i)
        {
            Touch touch = Input.GetTouch(i);
            touchs[i].fingerId = touch.fingerId;
            touchs[i].position = touch.position;
            touchs[i].deltaPosition = touch.deltaPosition;
            touchs[i].phase = touch.phase;
        }
        return touchs;
    }
}
