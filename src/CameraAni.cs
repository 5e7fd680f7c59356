/*
 * Plays a named camera animation clip on this object and keeps its local rotation mirrored while
 * the clip runs. StartAnim loads the clip and adds it. A coroutine then plays the clip and calls
 * Stop when playback ends or is cancelled. Stop resets the local pose to zero.
 */
using UnityEngine;

/// <summary>
/// 动画相机
/// </summary>
class CameraAni : MonoBehaviour
{
    private Animation mAnim;
    private Transform mTran;
    private bool mPlaying;
    public bool Playing { get { return mPlaying; } }

    private string mAnimName;

    void Awake()
    {
        mTran = transform;
        mAnim = gameObject.AddMissingComponent<Animation>();
    }

    public void StartAnim(string animName)
    {
        mAnimName = animName;
        mPlaying = true;

        // If Stop runs before the load finishes, mPlaying is already false, so the clip is still
        // added but never played.
        ResourceManager.LoadAnimation(StringMapping.GetCameraAniPath(animName), (animationClip) =>
        {
            mAnim.AddClip(animationClip, animName);
            if (mPlaying)
            {
                StartCoroutine(WaitForAnimation());
            }
        }, EResType.Battle, false);
    }

    System.Collections.IEnumerator WaitForAnimation()
    {
        mAnim.Play(mAnimName);
        while (mAnim.isPlaying && mPlaying) yield return null;
        Stop();
    }

    void LateUpdate()
    {
        if (!string.IsNullOrEmpty(mAnimName) && mPlaying && mAnim.isPlaying)
        {
            // Turns the sampled pose half a turn and mirrors it, so local angles (10, 30, 5)
            // become (-10, 210, -5).
            var euler = mTran.localEulerAngles;
            euler.y += 180;
            euler.x = -euler.x;
            euler.z = -euler.z;
            mTran.localEulerAngles = euler;
        }
    }

    public void Stop()
    {
        mAnim.Stop();
        mTran.localPosition = Vector3.zero;
        mTran.localEulerAngles = Vector3.zero;
        mAnimName = string.Empty;
        mPlaying = false;
    }
}
