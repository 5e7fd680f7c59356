using UnityEngine;

/// <summary>
/// The battle's scene camera. A slot follows the target actor at HeightOffset above its body and
/// turns by pitch and yaw; the camera sits on an arm FollowRadius behind the slot in third person
/// and on the slot in first person. Camera animations (CameraAni) move the camera under the arm.
/// </summary>
class SceneCamera
{
    /// <summary>
    /// Height of the slot above the target's feet.
    /// </summary>
    public float HeightOffset = 1.614f;

    /// <summary>
    /// Distance of the camera behind the slot in third person.
    /// </summary>
    public float FollowRadius = 3;

    /// <summary>
    /// How far the player may turn the view: x the most upward pitch, y the most downward pitch,
    /// in degrees.
    /// </summary>
    private Vector2 mUpDownAngleLimit = new Vector2(25, 30);

    private Transform mTranSlot;
    private Transform mTranArm;
    private Camera mCamera;
    private CameraAni mCameraAni;

    private ViewActor mTarget;
    private PersionView mPv = PersionView.TP;

    private float mPitch;
    private float mYaw;
    // What the entrance shot adds to the yaw while it runs.
    private float mBornYaw;

    private SimpleTweenRotation mLookTween = new SimpleTweenRotation();
    private SimpleTweenFloat mBornTween = new SimpleTweenFloat();
    private SimpleTweenFloat mArmTween = new SimpleTweenFloat();
    private float mArmLength;

    public Camera Camera
    {
        get { return mCamera; }
    }

    /// <summary>
    /// The slot the camera hangs on; null until the camera has a target.
    /// </summary>
    public Transform TranSlot
    {
        get { return mTarget == null ? null : mTranSlot; }
    }

    public Vector3 Position
    {
        get { return mCamera.transform.position; }
    }

    /// <summary>
    /// Pitch and yaw of the view, without what a camera animation adds.
    /// </summary>
    public Vector3 EulerAngles
    {
        get { return new Vector3(mPitch, mYaw + mBornYaw, 0); }
    }

    /// <summary>
    /// Vertical field of view in degrees.
    /// </summary>
    public float Fov
    {
        get { return mCamera.fieldOfView; }
    }

    public bool OcclusionCulling
    {
        get { return mCamera.useOcclusionCulling; }
        set { mCamera.useOcclusionCulling = value; }
    }

    /// <summary>
    /// True while the view is being turned by the code (LookTowardLerp, LookAtPosition,
    /// BornRotate) rather than by the player.
    /// </summary>
    public bool ForceRotating
    {
        get { return !mLookTween.IsFinish || !mBornTween.IsFinish; }
    }

    public void InitCamera()
    {
        mTranSlot = new GameObject("SceneCameraSlot").transform;
        mTranArm = new GameObject("SceneCameraArm").transform;
        mTranArm.SetParent(mTranSlot, false);

        GameObject goCamera = new GameObject("SceneCamera");
        goCamera.transform.SetParent(mTranArm, false);
        mCamera = goCamera.AddComponent<Camera>();
        // First-person bodies are drawn by FPCamera, the UI by the UI camera.
        mCamera.cullingMask = ~(Layer.Mask_FPCamera | Layer.Mask_UI);
        mCameraAni = goCamera.AddComponent<CameraAni>();
    }

    public void SetTarget(ViewActor target)
    {
        mTarget = target;
    }

    /// <summary>
    /// Moves the arm in (first person) or out (third person), over tween seconds when tween is
    /// above 0.
    /// </summary>
    public void ChangePersionView(PersionView pv, float tween)
    {
        mPv = pv;
        if (tween > 0)
            mArmTween.Start(mArmLength, ArmLength(pv), SimpleTweenMethod.Liner, tween);
    }

    private float ArmLength(PersionView pv)
    {
        return pv == PersionView.FP ? 0 : FollowRadius;
    }

    /// <summary>
    /// Puts the camera on the target at once. With resetRot the view also turns to the target's
    /// facing, level.
    /// </summary>
    public void InitPosAndRot(bool resetRot)
    {
        if (mTarget == null)
            return;
        if (resetRot)
        {
            // A new tween counts as finished, which stops a turn in progress.
            mLookTween = new SimpleTweenRotation();
            mPitch = 0;
            mYaw = Quaternion.LookRotation(mTarget.MapObj.CurDir.ToVector3()).eulerAngles.y;
        }
        UpdateTransform();
    }

    /// <summary>
    /// Turns the view by the player's input, in degrees; pitch stays within mUpDownAngleLimit.
    /// </summary>
    public void LookDelta(float deltaX, float deltaY)
    {
        if (ForceRotating)
            return;
        mYaw = Mathf.Repeat(mYaw + deltaX, 360);
        mPitch = Mathf.Clamp(mPitch - deltaY, -mUpDownAngleLimit.x, mUpDownAngleLimit.y);
    }

    /// <summary>
    /// Turns the view to the given euler angles over tweenTime seconds; -1 gives SimpleTween's
    /// default time.
    /// </summary>
    public void LookTowardLerp(Vector3 eulerAngles, float tweenTime)
    {
        if (tweenTime == 0)
        {
            // A new tween counts as finished, which stops a turn in progress.
            mLookTween = new SimpleTweenRotation();
            SetLook(Quaternion.Euler(eulerAngles.x, eulerAngles.y, 0));
            return;
        }
        mLookTween.Start(Quaternion.Euler(mPitch, mYaw, 0), Quaternion.Euler(eulerAngles.x, eulerAngles.y, 0), SimpleTweenMethod.Liner, tweenTime);
    }

    /// <summary>
    /// Turns the view toward a point in the scene over tweenTime seconds.
    /// </summary>
    public void LookAtPosition(Vector3 position, float tweenTime)
    {
        Vector3 dir = position - mTranSlot.position;
        if (dir == Vector3.zero)
            return;
        LookTowardLerp(Quaternion.LookRotation(dir).eulerAngles, tweenTime);
    }

    /// <summary>
    /// The entrance shot: the view starts facing the actor and swings round behind it over time
    /// seconds.
    /// </summary>
    public void BornRotate(float time)
    {
        mBornTween.Start(180, 0, SimpleTweenMethod.EaseOut, time);
        mBornYaw = 180;
    }

    public void StartCameraAnim(string animName)
    {
        mCameraAni.StartAnim(animName);
    }

    public bool IsCameraAnimPlaying()
    {
        return mCameraAni.Playing;
    }

    public void StopCameraAnim()
    {
        mCameraAni.Stop();
    }

    public void Update()
    {
        if (!mLookTween.IsFinish)
        {
            Quaternion rot = mLookTween.CurValue;
            SetLook(mLookTween.IsFinish ? mLookTween.ToValue : rot);
        }

        if (!mBornTween.IsFinish)
        {
            float yaw = mBornTween.CurValue;
            mBornYaw = mBornTween.IsFinish ? 0 : yaw;
        }

        UpdateTransform();
    }

    private void SetLook(Quaternion rot)
    {
        Vector3 euler = rot.eulerAngles;
        mYaw = euler.y;
        // eulerAngles gives 0..360; pitch is kept signed, up negative.
        mPitch = euler.x > 180 ? euler.x - 360 : euler.x;
    }

    private void UpdateTransform()
    {
        // The arm follows FollowRadius except while it is moving between the views.
        float armLength = ArmLength(mPv);
        if (!mArmTween.IsFinish)
        {
            float length = mArmTween.CurValue;
            if (!mArmTween.IsFinish)
                armLength = length;
        }
        mArmLength = armLength;

        if (mTarget == null || mTarget.Body == null)
            return;
        mTranSlot.position = mTarget.Body.position + new Vector3(0, HeightOffset, 0);
        mTranSlot.rotation = Quaternion.Euler(EulerAngles);
        mTranArm.localPosition = new Vector3(0, 0, -mArmLength);
    }

    public void Dispose()
    {
        mTarget = null;
        if (mTranSlot != null)
            Object.Destroy(mTranSlot.gameObject);
        mTranSlot = null;
        mTranArm = null;
        mCamera = null;
        mCameraAni = null;
    }
}
