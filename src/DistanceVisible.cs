using UnityEngine;

/// <summary>
/// Marks a scene object for distance culling: ViewGame compares CachePos with the camera on the
/// XZ plane against the radius of the object's Group and sets IsRender, which turns the renderers
/// under it on or off.
/// </summary>
class DistanceVisible : MonoBehaviour
{
    /// <summary>
    /// Index into ViewGame.mDistanceVisibleGroup (the FightMisc DistanceVisibleGroup radii).
    /// </summary>
    public int Group;

    private bool mPosCached;
    private Vector3 mCachePos;
    private bool mIsRender = true;

    /// <summary>
    /// The object's position when culling first reads it; these objects do not move.
    /// </summary>
    public Vector3 CachePos
    {
        get
        {
            if (!mPosCached)
            {
                mCachePos = transform.position;
                mPosCached = true;
            }
            return mCachePos;
        }
    }

    public bool IsRender
    {
        get { return mIsRender; }
        set
        {
            if (mIsRender == value)
                return;
            mIsRender = value;
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; ++i)
                renderers[i].enabled = value;
        }
    }
}
