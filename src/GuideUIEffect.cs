/*
 * Shows a UI effect on a target and can animate it between two positions. The step finishes on a
 * click of the target or of the effect body. The target is looked up every frame until found; then
 * the effect is created, click handlers are attached and TrySetTargetToMask is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

internal class GuideUIEffect : Guide
{
    private UIEffect mEffect;
    private Vector3 mOriginPos;
    private Vector3 mMoveOffset;
    private float mMoveTime;
    private float mStartTime;

    public GuideUIEffect(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
    }

    protected override void OnDestroyGuide()
    {
        if (mEffect != null)
        {
            mEffect.Destroy();
        }
        mEffect = null;
        if (mTarget)
        {
            if (mCfg.ClickTargetFinish)
            {
                UGUIClickHandler.Get(mTarget).onPointerClick -= OnFinish;
            }
            // After unsubscribing, the click handler is removed altogether only if no other
            // listeners remain on it.
            if (UGUIClickHandler.Get(mTarget).IsEmpty())
            {
                UGUIClickHandler.Get(mTarget).RemoveAllHandler();
            }
        }
    }

    protected override void OnUpdate()
    {
        if (mTarget == null)
        {
            mTarget = GetTarget();
            if (mTarget != null)
            {
                mOriginPos = mCfg.Position.ToVector3();
                mMoveOffset = mCfg.MoveToPos.ToVector3() - mOriginPos;
                mMoveTime = mCfg.MoveTime;
                // A zero or negative move time falls back to 1 second, so the ratio below never
                // divides by zero.
                if (mMoveTime <= 0)
                {
                    mMoveTime = 1;
                }
                // The effect's lifetime is TimeFinish clamped to at least 0.
                mEffect = UIEffect.ShowEffect(mTarget, mCfg.Body, Mathf.Max(0, mCfg.TimeFinish), mOriginPos);
                mStartTime = Time.time;
                if (mCfg.ClickTargetFinish)
                {
                    UGUIClickHandler.Get(mTarget).onPointerClick += OnFinish;
                }
                if (mCfg.ClickBodyFinish)
                {
                    mEffect.OnLoadedCallBack += delegate(GameObject go, object arg)
                    {
                        UGUIClickHandler.Get(go, true).onPointerClick += OnFinish;
                    };
                }
                TrySetTargetToMask();
            }
        }
        if (mEffect != null && mEffect.m_tranEffect != null && !mCfg.MoveToPos.IsZero)
        {
            // ratio is the elapsed time divided by the move time. Once it passes 1 the clock
            // restarts, so the motion repeats every move time.
            float ratio = Time.time - mStartTime;
            ratio /= mMoveTime;
            if (ratio > 1)
            {
                mStartTime = Time.time;
            }
            if (mCfg.MoveState)
            {
                // This is a ping-pong: (sin(2πr − π/2) + 1) / 2 is 0 at r=0, 1 at r=0.5 and 0
                // again at r=1. So the effect travels out and back each period.
                mEffect.m_tranEffect.localPosition = mOriginPos +
                                                     mMoveOffset * (Mathf.Sin(2 * Mathf.PI * ratio - Mathf.PI / 2) + 1)
                                                     / 2;
            }
            else
            {
                // This is one-way: sin(πr/2) eases from the origin at r=0 to the full offset at
                // r=1, then jumps back when the clock restarts.
                mEffect.m_tranEffect.localPosition = mOriginPos + mMoveOffset * Mathf.Sin(Mathf.PI * ratio / 2);
            }
        }
    }

    protected override void OnSlowUpdate()
    {
    }

    private void OnFinish(GameObject target, PointerEventData eventData)
    {
        // Clicks within ClickFinishDelay seconds of the effect appearing are ignored.
        if (Time.time > mStartTime + mCfg.ClickFinishDelay)
        {
            FinishGuide();
        }
    }
}
