/*
 * Finishes when the player's actor comes within a configured radius of the configured position.
 * The check runs on the slow update and is skipped while no game view or player actor exists.
 */
using UnityEngine;

internal class GuideWaitingArrived : Guide
{
    private float mRadiusSquare;

    public GuideWaitingArrived(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        // The config body holds the radius as a number. A non-numeric body makes float.Parse throw
        // here.
        mRadiusSquare = float.Parse(mCfg.Body);
        // The radius is squared once so the check can compare squared distances. For example, a
        // body of "3" gives 9, so the step ends inside 3 units.
        mRadiusSquare *= mRadiusSquare;
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
        if (Driver.singleton.mViewGame == null || Driver.singleton.mViewGame.MyViewActor == null)
        {
            return;
        }
        if (Driver.singleton.mViewGame.MyViewActor.MapObj.Pos.DistanceSquare(mCfg.Position) < mRadiusSquare)
        {
            FinishGuide();
        }
    }
}
