/*
 * Shows a configured sprite attached to a UI target, optionally animated, and finishes on a click.
 * OnDoGuide starts an asynchronous sprite load, and OnLoaded builds the image hidden under the
 * root canvas. OnUpdate then polls for the target, attaches the image to it, hooks the click
 * handlers and lifts the target above the mask. OnDestroyGuide destroys the image, unhooks the
 * handler and restores the target parent's layout components.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 显示图片
/// </summary>
class GuideImage : Guide
{
    private Image mImg;
    private Vector2 mOriginPos;
    private Vector2 mMoveOffset;
    private float mMoveTime;
    private float mStartTime;
    
    /// <summary>
    /// These hold the enabled states saved before the parent's layout components are turned off;
    /// OnDestroyGuide restores them.
    /// </summary>
    private bool m_oldTargetParentGridLayoutGroupEnable;

    private bool m_oldTargetParentContentSizeFitterEnable;

    private GridLayoutGroup m_targetParentGridLayoutGroup;
    private ContentSizeFitter m_targetParentContentSizeFitter;

    public GuideImage(int lineNum)
        : base(lineNum)
    {
    }
    protected override void OnDoGuide()
    {
        string[] param = mCfg.Body.Split(',');
        ResourceManager.LoadSprite(param[0], param[1], OnLoaded);
    }
    private void OnLoaded(Sprite sprite)
    {
        if (mStatus == GuideStatus.Finish)
        {
            // 引导已结束，完成异步
            return;
        }
        mOriginPos = new Vector2((float)mCfg.Position.x, (float)mCfg.Position.y);
        mMoveOffset = new Vector2((float)mCfg.MoveToPos.x, (float)mCfg.MoveToPos.y) - mOriginPos;
        mMoveTime = mCfg.MoveTime;
        // A MoveTime of 0 or less becomes 1 second, so the progress division in OnUpdate never
        // divides by zero.
        if (mMoveTime <= 0)
        {
            mMoveTime = 1;
        }
        mImg = new GameObject("imgGuide_" + LineNum).AddComponent<Image>();
        mImg.SetSprite(sprite, "");
        mImg.SetNativeSize();
        mImg.rectTransform.anchorMin = mCfg.AnchorMin.ToVector2();
        mImg.rectTransform.anchorMax = mCfg.AnchorMax.ToVector2();
        mImg.rectTransform.anchoredPosition = mOriginPos;
        mImg.rectTransform.localEulerAngles = mCfg.Rotation.ToVector3();
        mImg.rectTransform.localScale = mCfg.Scale.ToVector3();
        mImg.rectTransform.SetParent(UIManager.m_rootCanvas, false);
        // The image stays hidden until OnUpdate finds the target and moves the image under it.
        mImg.gameObject.TrySetActive(false);
    }

    protected override void OnDestroyGuide()
    {
        if (mImg != null)
        {
            MonoBehaviour.Destroy(mImg.gameObject);
        }
        if (mTarget)
        {
            if (mCfg.ClickTargetFinish)
            {
                UGUIClickHandler.Get(mTarget).onPointerClick -= OnFinish;
            }
            if (UGUIClickHandler.Get(mTarget).IsEmpty())
            {
                UGUIClickHandler.Get(mTarget).RemoveAllHandler();
            }
        }
        if (m_targetParentGridLayoutGroup != null)
        {
            m_targetParentGridLayoutGroup.enabled = m_oldTargetParentGridLayoutGroupEnable;
        }
        if (m_targetParentContentSizeFitter != null)
        {
            m_targetParentContentSizeFitter.enabled = m_oldTargetParentContentSizeFitterEnable;
        }
    }

    protected override void OnUpdate()
    {
        if (mImg == null)
        {
            // Unity's overloaded == reports a destroyed object as null while the reference is
            // still set. In that case the image was destroyed elsewhere, so the sprite is reloaded
            // and the image rebuilt. A truly null mImg just waits for the load to finish.
            if (!object.ReferenceEquals(mImg, null))
            {
                mImg = null;
                OnDoGuide();
            }
            return;
        }
        if (mTarget == null)
        {
            mTarget = GetTarget();
            if (mTarget != null)
            {
                // Layout components are turned off only when the parent has a GridLayoutGroup; the
                // ContentSizeFitter is handled only inside this branch.
                if (mTarget.parent.GetComponent<GridLayoutGroup>())
                {
                    m_targetParentGridLayoutGroup = mTarget.parent.GetComponent<GridLayoutGroup>();
                    if (m_targetParentGridLayoutGroup != null)
                    {
                        m_oldTargetParentGridLayoutGroupEnable = m_targetParentGridLayoutGroup.enabled;
                        m_targetParentGridLayoutGroup.enabled = false;
                    }

                    m_targetParentContentSizeFitter = mTarget.parent.GetComponent<ContentSizeFitter>();
                    if (m_targetParentContentSizeFitter != null)
                    {
                        m_oldTargetParentContentSizeFitterEnable = m_targetParentContentSizeFitter.enabled;
                        m_targetParentContentSizeFitter.enabled = false;
                    }
                }
                mImg.rectTransform.SetParent(mTarget, false);
                mImg.gameObject.TrySetActive(true);
                // This class's own start time restarts here, so ClickFinishDelay and the movement
                // cycle count from when the target is found.
                mStartTime = Time.time;
                if (mCfg.ClickTargetFinish)
                {
                    UGUIClickHandler.Get(mTarget).onPointerClick += OnFinish;
                }
                if (mCfg.ClickBodyFinish)
                {
                    UGUIClickHandler.Get(mImg, true).onPointerClick += OnFinish;
                }
                TrySetTargetToMask();
            }
        }
        if (mImg.gameObject.activeSelf && !mCfg.MoveToPos.IsZero)
        {
            // percent is elapsed time divided by MoveTime; once it exceeds 1, the cycle restarts
            // from the current time.
            float percent = Time.time - mStartTime;
            percent /= mMoveTime;
            if (percent > 1)
            {
                mStartTime = Time.time;
            }
            if (mCfg.MoveState)
            {
                // In oscillating mode, percent 0 gives the factor (sin(-π/2)+1)/2 = 0, percent 0.5
                // gives 1, and percent 1 gives 0 again. The image therefore moves to MoveToPos and
                // back in each cycle.
                mImg.rectTransform.anchoredPosition = mOriginPos + (mMoveOffset * (Mathf.Sin(Mathf.PI * 2 * percent - Mathf.PI / 2) + 1) / 2);
            }
            else
            {
                // Otherwise the factor is sin(π/2·percent). It rises from 0 to 1, easing into
                // MoveToPos, then jumps back to the origin when the cycle restarts.
                mImg.rectTransform.anchoredPosition = mOriginPos + mMoveOffset * Mathf.Sin(Mathf.PI / 2 * percent);
            }
        }
    }

    protected override void OnSlowUpdate()
    {
    }

    private void OnFinish(GameObject target, PointerEventData eventData)
    {
        if (Time.time > mStartTime + mCfg.ClickFinishDelay)
        {
            FinishGuide();
        }
    }
}
