/*
 * Interpolates between two values over time. Start records the start time, the endpoints, the
 * easing method and the duration. Each read of CurValue recomputes progress from Time.time,
 * reshapes it with the easing curve and passes it to the subclass's LerpFunction; subclasses
 * handle Vector3, Quaternion and float. Progress advances only when it is read, so IsFinish turns
 * true only after a CurValue read has seen progress reach 1.
 */
using UnityEngine;
abstract class SimpleTween<T>
{
    /// <summary>
    /// -1 means "never started", so IsFinish is true before the first Start.
    /// </summary>
    protected float mTime = -1;
    protected float mStartTime;
    protected T mFrom;
    protected T mTo;
    protected float mTotalTime;
    protected SimpleTweenMethod mTweenMethod;
    protected abstract T LerpFunction(float factor);
    public T FromValue
    {
        get { return mFrom; }
    }
    public T ToValue
    {
        get { return mTo; }
    }
    public bool IsFinish
    {
        get { return mTime < 0 || mTime >= 1; }
    }
    //插值方式
    float GetTweenFactor(float factor)
    {
        switch (mTweenMethod)
        {
            case SimpleTweenMethod.Liner:
                return factor;
            case SimpleTweenMethod.EaseIn:
                // EaseIn starts slow: f = 0.5 gives 1 - sin(pi/4), about 0.29. EaseOut starts
                // fast: f = 0.5 gives sin(pi/4), about 0.71. Both map 0 to 0 and 1 to 1.
                return 1 - Mathf.Sin(Mathf.PI * 0.5f * (1 - factor));
            case SimpleTweenMethod.EaseOut:
                return Mathf.Sin(Mathf.PI * 0.5f * factor);
            default:
                return factor;
        }
    }
    public T CurValue
    {
        get
        {
            // Progress is not clamped. Past the duration the factor handed to the curve is capped
            // at 1, so EaseIn and EaseOut end on the target.
            mTime = (Time.time - mStartTime) / mTotalTime;
            float value = GetTweenFactor(Mathf.Min(mTime, 1f));
            return LerpFunction(value);
        }
    }
    public void Start(T from, T to, SimpleTweenMethod tweenMethod = SimpleTweenMethod.Liner, float totalTime = -1)
    {
        mStartTime = Time.time;
        mFrom = from;
        mTo = to;
        mTime = 0;
        mTweenMethod = tweenMethod;
        // Passing -1, the default, gives a duration of 0.1 s.
        mTotalTime = totalTime == -1 ? .1f : totalTime;
    }
}
class SimpleTweenPos : SimpleTween<Vector3>
{
    protected override Vector3 LerpFunction(float factor)
    {
        return Vector3.Lerp(mFrom, mTo, factor);
    }
}
class SimpleTweenRotation : SimpleTween<Quaternion>
{
    public SimpleTweenRotation()
    {
        mFrom = Quaternion.identity;
        mTo = Quaternion.identity;
    }
    protected override Quaternion LerpFunction(float factor)
    {
        return Quaternion.Lerp(mFrom, mTo, factor);
    }
    public Quaternion CurValueConstSpeed(float degreePerSec)
    {
        mTime = (Time.time - mStartTime) / mTotalTime;
        // The target is at most degreePerSec degrees from mFrom. Quaternion.Lerp clamps its
        // factor, so after the duration the rotation holds at that limited target rather than
        // reaching mTo.
        return Quaternion.Lerp(mFrom, Quaternion.RotateTowards(mFrom, mTo, degreePerSec), mTime);
    }
}
class SimpleTweenFloat : SimpleTween<float>
{
    protected override float LerpFunction(float factor)
    {
        return Mathf.Lerp(mFrom, mTo, factor);
    }
}
