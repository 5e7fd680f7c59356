/*
 * Moves the scene camera to the row's Position and finishes once the tween time has passed.
 */
using UnityEngine;
/// <summary>
/// 移动摄像机
/// </summary>
class GuideLookAtPosition : Guide
{
    private float mStartTime;
    private float mTweenTime;

    public GuideLookAtPosition(int lineNum)
        : base(lineNum)
    {
    }
    protected override void OnDoGuide()
    {
        mStartTime = Time.time;
        // Body holds the tween time in seconds: "1.2" finishes after 1.2 s, and anything that does
        // not parse falls back to 0.5.
        if (!float.TryParse(Cfg.Body, out mTweenTime))
        {
            mTweenTime = 0.5f;
        }

        Driver.singleton.mViewGame.SceneCamera.LookAtPosition(Cfg.Position.ToVector3(), mTweenTime);
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
        if (Time.time - mStartTime > mTweenTime)
        {
            FinishGuide();
        }
    }

    protected override void OnSlowUpdate()
    {
    }
}
