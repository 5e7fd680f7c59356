/*
 * Finishes when the player looks at a configured spot. Each slow update casts a ray from the scene
 * camera through the screen centre and tests it against a sphere.
 */
using UnityEngine;


internal class GuideWaitingSeenPosition : Guide
{
    private float mRadius;
    private Vector3 mCenter;

    public GuideWaitingSeenPosition(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        // The config body holds the sphere radius and Position holds its centre. A non-numeric
        // body makes float.Parse throw.
        mRadius = float.Parse(Cfg.Body);
        mCenter = Cfg.Position.ToVector3();
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
        // The check is skipped while there is no game view or scene camera.
        if (Driver.singleton.mViewGame == null || Driver.singleton.mViewGame.SceneCamera == null)
        {
            return;
        }
        // The ray goes through the screen centre, for example (960, 540) on a 1920×1080 screen.
        Ray ray = Driver.singleton.mViewGame.SceneCamera.Camera.ScreenPointToRay(new Vector3(Screen.width/2f, Screen.height/2f));
        if (Util.TestRaySphere(ray, mCenter, mRadius))
        {
            FinishGuide();
        }
    }
}
