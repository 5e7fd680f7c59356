/*
 * Emulates a single touch with the left mouse button; ViewInput uses it in the editor. Update
 * moves the fake touch through Began on press, Moved or Stationary while held, and Ended on
 * release, then lets the base update read it through GetTouchs. Mouse input is ignored while the
 * cursor is hidden or outside the screen.
 */
using UnityEngine;
class TouchScreenFakeInput : TouchScreenInput
{
    MyTouch mFakeTouch;
    public TouchScreenFakeInput(ViewInput input) : base(input)
    {
        mFakeTouch = new MyTouch();
    }
    public override void Update()
    {
        if (!Cursor.visible || !new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition))
            return;
        if (Input.GetMouseButtonDown(0))
        {
            // A press starts a new touch only after the previous one has ended or been cancelled,
            // so a duplicate down event does not restart a live touch.
            if (mFakeTouch.phase == TouchPhase.Ended || mFakeTouch.phase == TouchPhase.Canceled)
            {
                mFakeTouch.fingerId = 100;
                mFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                mFakeTouch.phase = TouchPhase.Began;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (mFakeTouch.phase != TouchPhase.Ended && mFakeTouch.phase != TouchPhase.Canceled)
            {
                mFakeTouch.deltaPosition = Vector2.zero;
                mFakeTouch.phase = TouchPhase.Ended;
            }
        }
        else if (mFakeTouch.phase == TouchPhase.Began || mFakeTouch.phase == TouchPhase.Moved || mFakeTouch.phase == TouchPhase.Stationary)
        {
            if (Input.GetMouseButton(0))
            {
                Vector2 curPos = Input.mousePosition;
                mFakeTouch.deltaPosition = curPos - mFakeTouch.position;
                mFakeTouch.position = curPos;
                // A frame with no mouse movement reports Stationary rather than Moved.
                mFakeTouch.phase = mFakeTouch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            else
            {
                mFakeTouch.deltaPosition = Vector2.zero;
                mFakeTouch.phase = TouchPhase.Ended;
            }
        }
        base.Update();
    }
    protected override MyTouch[] GetTouchs()
    {
        MyTouch[] fakes;
        // A cached one-element array is reused if the base cache has one; either way, slot 0 is
        // refreshed with the fake touch every call.
        mMyTouchsCacheDic.TryGetValue(1, out fakes);
        if (fakes == null)
            fakes = new MyTouch[1];
        fakes[0] = mFakeTouch;
        return fakes;
    }
}
