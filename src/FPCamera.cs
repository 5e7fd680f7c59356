using UnityEngine;

/// <summary>
/// The first-person camera: drawn over the scene camera, it shows only the FPCamera layer (the
/// killer's first-person body and effects). It sits HeightOffset above the target's body, follows
/// the scene camera's view a little behind, and turns the first-person body with it.
/// </summary>
class FPCamera
{
    /// <summary>
    /// Height of the camera above the target's feet.
    /// </summary>
    public float HeightOffset = 1.614f;

    /// <summary>
    /// How fast the view catches up with the scene camera, as a fraction per second.
    /// </summary>
    const float FollowSpeed = 20;

    private Camera mCamera;
    private ViewActor mTarget;
    private Vector3 mEulerAngles;
    private bool mEnable = true;

    // A view change with a tween switches the camera once the tween is over.
    private bool mPendingEnable;
    private float mPendingTime = -1;

    public bool Enable
    {
        get { return mEnable; }
        set
        {
            mEnable = value;
            mPendingTime = -1;
            if (mCamera != null)
                mCamera.gameObject.SetActive(value);
        }
    }

    public void InitCamera()
    {
        GameObject goCamera = new GameObject("FPCamera");
        mCamera = goCamera.AddComponent<Camera>();
        mCamera.clearFlags = CameraClearFlags.Depth;
        mCamera.cullingMask = Layer.Mask_FPCamera;
        mCamera.depth = 1;
    }

    public void SetTarget(ViewActor target)
    {
        mTarget = target;
    }

    public void ChangePersionView(PersionView pv, float tween)
    {
        bool enable = pv == PersionView.FP;
        if (tween > 0)
        {
            mPendingEnable = enable;
            mPendingTime = Time.time + tween;
        }
        else
            Enable = enable;
    }

    /// <summary>
    /// Turns the view at once, e.g. to the body's facing after the body was snapped to it.
    /// </summary>
    public void SetEulerAngles(Vector3 eulerAngles)
    {
        mEulerAngles = eulerAngles;
        if (mCamera != null)
            mCamera.transform.eulerAngles = eulerAngles;
    }

    public void Update()
    {
        if (mPendingTime >= 0 && Time.time >= mPendingTime)
            Enable = mPendingEnable;

        if (!mEnable || mCamera == null || mTarget == null || mTarget.Body == null)
            return;

        ViewGame game = Driver.singleton.mViewGame;
        if (game != null && game.SceneCamera != null)
        {
            Quaternion rot = Quaternion.Lerp(Quaternion.Euler(mEulerAngles), Quaternion.Euler(game.SceneCamera.EulerAngles), Mathf.Clamp01(FollowSpeed * Time.deltaTime));
            mEulerAngles = rot.eulerAngles;
        }

        Transform body = mTarget.Body;
        mCamera.transform.position = body.position + new Vector3(0, HeightOffset, 0);
        mCamera.transform.eulerAngles = mEulerAngles;
        body.eulerAngles = new Vector3(0, mEulerAngles.y, 0);
    }

    public void Dispose()
    {
        mTarget = null;
        if (mCamera != null)
            Object.Destroy(mCamera.gameObject);
        mCamera = null;
    }
}
