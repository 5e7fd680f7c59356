/*
 * Base class for one tutorial step, bound by line number to a row of the ConfigGuide table.
 * DoGuide loads the row, marks the step Guiding and optionally shows a full-screen mask. It then
 * runs OnDoGuide and, if the row's Pass flag is set, asks GuideManager to start the next step at
 * once. Update handles time-outs, hides the row's ClosePanels on every call, and drives OnUpdate
 * plus an OnSlowUpdate that runs at most once per second. FinishGuide logs LogId when it is
 * non-zero; DestroyGuide then puts any reparented target back, destroys the mask and calls
 * OnDestroyGuide.
 */
using UnityEngine;
using Logic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

abstract class Guide
{
    public enum GuideStatus
    {
        None = 0,
        Guiding,        // 引导中
        Finish,     // 引导结束
    }

    protected ConfigGuideLine mCfg;

    protected GuideStatus mStatus = GuideStatus.None;

    private float mStartTime = 0f;
    private float mIntervalTime = 0f;

    private readonly int mLineNum;

    protected Image mImgMask;

    public bool IsImgMaskVisible { get { return mImgMask != null && mImgMask.gameObject.activeSelf; } }

    protected Transform mTarget;

    private int mTargetOriginSiblingIndex;
    private Transform mTargetOriginParent;

    public int LineNum { get { return mLineNum; } }
    public ConfigGuideLine Cfg { get { return mCfg; } }
    public GuideStatus Status { get { return mStatus; } }

    protected Guide(int lineNum)
    {
        mLineNum = lineNum;
    }

    public void DoGuide()
    {
        mCfg = ConfigMgr.GetTextCfg<ConfigGuide>().All[mLineNum];
        mStatus = GuideStatus.Guiding;
        // Both timers start here, so TimeFinish and ClickFinishDelay are measured from this
        // moment, and the first OnSlowUpdate comes about one second later.
        mStartTime = Time.time;
        mIntervalTime = Time.time;

        TryShowMask(mCfg.MaskClickFinish, mCfg.MaskAlpha);

        OnDoGuide();

        if (mCfg.Pass)
        {
            GuideManager.Instance.DoNextGuide(GetChapterName());
        }
    }

    protected abstract void OnDoGuide();

    public void DestroyGuide()
    {
        mStatus = GuideStatus.Finish;
        if (mImgMask != null)
        {
            // The target is restored only if it is still a child of the mask; it goes back under
            // its recorded parent at its recorded sibling index.
            if (mTarget != null && mTarget.parent == mImgMask.rectTransform && mTargetOriginParent != null)
            {
                mTarget.SetParent(mTargetOriginParent, true);
                mTarget.SetSiblingIndex(mTargetOriginSiblingIndex);
                SortingOrderRenderer target_sort = mTarget.GetComponentInChildren<SortingOrderRenderer>();
                if (target_sort)
                {
                    target_sort.ForceRebuildAll = true;
                }
            }
            MonoBehaviour.Destroy(mImgMask.gameObject);
        }
        OnDestroyGuide();
    }

    public void FinishGuide()
    {
        if (mCfg.LogId != 0)
        {
            GuideManager.Instance.SendLogEvent(mCfg.LogId);
        }
        DestroyGuide();
    }

    public void Update()
    {
        // A TimeFinish of 0 or less disables the time-out. With TimeFinish 3 and a start at 10.0,
        // the step finishes on the first Update after 13.0.
        if (mCfg.TimeFinish > 0 && Time.time > mStartTime + mCfg.TimeFinish)
        {
            FinishGuide();
        }
        if(mCfg.ClosePanels != null&&mCfg.ClosePanels.Length>0)
        for (int i = 0; i < mCfg.ClosePanels.Length; i++)
        {
            UIManager.HidePanel(mCfg.ClosePanels[i]);
        }
        OnUpdate();
        if (Time.time > mIntervalTime + 1)
        {
            mIntervalTime = Time.time;
            OnSlowUpdate();
        }
    }

    protected abstract void OnDestroyGuide();

    protected abstract void OnUpdate();

    protected abstract void OnSlowUpdate();

    protected Transform GetTarget()
    {
        GameObject go = GameObject.Find(mCfg.Target);
        Transform target = go != null ? go.transform : null;
        if (target != null && !target.gameObject.activeInHierarchy)
        {
            target = null;
        }
        return target;
    }

    protected void TrySetTargetToMask()
    {
        if (IsImgMaskVisible)
        {
            mTargetOriginSiblingIndex = mTarget.GetSiblingIndex();
            mTargetOriginParent = mTarget.parent;
            // As a child of the mask, the target is drawn after the mask and so appears above the
            // dimming. worldPositionStays keeps its screen position, and the origin saved above
            // lets DestroyGuide undo the move. mTarget must already be set.
            mTarget.SetParent(mImgMask.rectTransform, true);
            SortingOrderRenderer target_sort = mTarget.GetComponentInChildren<SortingOrderRenderer>();
            if (target_sort)
            {
                target_sort.ForceRebuildAll = true;
            }
        }
    }
    protected void TryShowMask(bool hasMask, float alpha = 0)
    {
        // With no click-to-finish and zero alpha, no mask is needed, so an existing one is only
        // hidden. Zero alpha combined with click-to-finish still gives an invisible mask that
        // receives the click.
        if (!hasMask && alpha == 0)
        {
            if (mImgMask != null)
            {
                mImgMask.gameObject.TrySetActive(false);
            }
            return;
        }
        if (mImgMask == null)
        {
            mImgMask = new GameObject("Guide_mask").AddComponent<Image>();
            mImgMask.rectTransform.SetParent(UIManager.m_guideLayer, false);
            mImgMask.gameObject.layer = Layer.UI;
            mImgMask.rectTransform.anchorMin = Vector2.zero;
            mImgMask.rectTransform.anchorMax = Vector2.one;
            mImgMask.rectTransform.anchoredPosition = Vector2.zero;
            mImgMask.rectTransform.sizeDelta = Vector2.zero;
            mImgMask.gameObject.AddComponent<SortingOrderRenderer>();
            if (mCfg.MaskClickFinish)
            {
                UGUIClickHandler.Get(mImgMask, true).onPointerClick += OnFinish;
            }
        }
        mImgMask.color = new Color(0, 0, 0, alpha);
        mImgMask.rectTransform.SetAsFirstSibling();
        mImgMask.gameObject.TrySetActive(true);
        SortingOrderRenderer.RebuildAll();
    }
    private void OnFinish(GameObject target, PointerEventData eventData)
    {        
        if (Time.time > mStartTime + mCfg.ClickFinishDelay)
        {
            // If GuideManager returns another guide for this mask, that guide is finished instead
            // of this one.
            Guide guide = GuideManager.Instance.GetTopMaskGuide(this);
            if (guide != null)
            {
                guide.FinishGuide();
            }
            else
            {
                FinishGuide();
            }
        }
    }

    /// <summary>
    /// 获取引导的所属章节
    /// </summary>
    public string GetChapterName()
    {
        ConfigGuideLine[] lines = ConfigMgr.GetTextCfg<ConfigGuide>().All;
        // Walks back from this row toward row 0 and returns the first non-empty ChapterName. For
        // example, if row 2 holds a name and rows 3 to 5 are empty, step 5 gets row 2's chapter.
        // Returns null when no row has a name.
        for (int i = mLineNum; i >= 0; --i)
        {
            if (!string.IsNullOrEmpty(lines[i].ChapterName))
            {
                return lines[i].ChapterName;
            }
        }
        return null;
    }
}
