/*
 * Holds the state of one quick time event and its per-frame logic. StartQTE resets the timers and
 * result, picks aim-zone geometry and thresholds when needed, stores the per-type step in mAction
 * and opens PanelQTE with itself as parameter. Update runs that step on each call while the result
 * is pending. Once a widget or the step sets a result, the next call casts the matching skill,
 * plays a sound and clears mAction, which ends IsInQTE. PanelQTE widgets read CurPos, thresholds
 * and times from here and write results back through SetAimZoneResult and OnQTEBtnClick.
 */
using System;
using Logic;
using UnityEngine;

class ViewQTE
{
    public const int QTE_TYPE_AIMZONE = 1;
    public const int QTE_TYPE_HITBTN = 2;
    public const int QTE_TYPE_CONTROLLER_SHAKE = 3;

    public const int QTE_RESULT_PENDING = 0;
    public const int QTE_RESULT_FAIL = 1;
    public const int QTE_RESULT_SUCCESS = 2;
    public const int QTE_RESULT_PERFECT = 3;
    public const int QTE_RESULT_INTERUPT = 4;

    public const int ENABLE_SHANK_SKILL_ID = 107;
    public const int DISABLE_SHANK_SKILL_ID = 108;

    private ConfigQuickTimeEventLine mConfigQTE;
    private float mEndTime;
    public float mStartTime;

    private Action mAction;

    /// <summary>
    /// Holds one of the QTE_RESULT_* values; 0 (pending) keeps Update running the step.
    /// </summary>
    private int mResult;

    private float mProgress;
    public float Progress { get { return mProgress; } }

    private double mPerfectDis;
    public float PerfectDis { get { return (float)mPerfectDis; } }

    private double mSuccessDis;
    public float SuccessDis { get { return (float)mSuccessDis; } }
    
    private Bezier mBezier;

    private float mLastHitTime;
    private bool mIsIncreasingProgress;
    private int mLastControllerPos;

    public bool IsInQTE
    {
        get { return mAction != null; }
    }

    public int Result
    {
        get { return mResult; }
    }

    public ConfigQuickTimeEventLine ConfigQTE { get { return mConfigQTE; } }

    /// <summary>
    /// mTargetPosArr and mStartPosArr are paired by index, so a start in one corner pairs with a
    /// target in the opposite quadrant, e.g. (-250,-250) with (100,100).
    /// </summary>
    private Vector3[] mTargetPosArr = new Vector3[] {
                    new Vector3(100, 100, 0),
                    new Vector3(100, -100, 0),
                    new Vector3(-100, -100, 0),
                    new Vector3(-100, 100, 0)
                };

    private Vector3[] mStartPosArr = new Vector3[]
    {
                    new Vector3(-250, -250, 0),
                    new Vector3(-250, 250, 0),
                    new Vector3(250, 250, 0),
                    new Vector3(250, -250, 0)
    };

    private Vector3 mCurPos;
    public Vector3 CurPos { get { return mCurPos; } }

    private float mStartDis = 0;
    public float StartDis { get { return mStartDis; } }

    private Vector3 mStartPos;

    public Vector3 StartPos { get { return mStartPos; } }

    protected ViewObject mActionTarget;

    public ViewQTE()
    {
        mBezier = new Bezier();
    }

    #region 流程控制
    public void StartQTE(Actor.QuickTimeEventStruct qteStruct)
    {
        // When watching, the panel is hidden and the previous state, including mAction, is left
        // untouched.
        if (Driver.singleton.mViewGame.IsWatch)
        {
            UIManager.HidePanel<PanelQTE>();
            return;
        }

        mConfigQTE = qteStruct.Cfg;
        mActionTarget = qteStruct.MapObj == null ? null : qteStruct.MapObj.GetView();
        // The event ends DelayTime plus OperateTime after the start; e.g. delay 1 and operate 3
        // give an end 4 time units later.
        mEndTime = UnityEngine.Time.timeSinceLevelLoad + (float)mConfigQTE.DelayTime + (float)mConfigQTE.OperateTime;
        mStartTime = Time.timeSinceLevelLoad;
        mProgress = 0;
        mLastHitTime = 0;
        mLastControllerPos = 0;
        mResult = 0;
        mIsIncreasingProgress = false;

        if (mConfigQTE.QTEType == ViewQTE.QTE_TYPE_AIMZONE)
        {
            int randomIndex = UnityEngine.Random.Range(0, mStartPosArr.Length);
            var startPos = mStartPosArr[randomIndex];
            var targetPos = mTargetPosArr[randomIndex];
            mBezier.SetBezier(startPos, targetPos, Vector3.zero, Vector3.zero);

            var op = Driver.singleton.mViewGame.MyViewActor.MapObj.Actor;
            // The thresholds come from the player's properties by event Type: Cure and Save use
            // the cure values, BreakLauncher the break values, and every other type the repair
            // values.
            if (mConfigQTE.Type == "Cure" || mConfigQTE.Type == "Save")
            {
                mSuccessDis = op.Prop.CureTestPoint;
                mPerfectDis = op.Prop.CureTestPPoint;
            }
            else if (mConfigQTE.Type == "BreakLauncher")
            {
                mSuccessDis = op.Prop.BreakTestPoint;
                mPerfectDis = op.Prop.BreakTestPPoint;
            }
            else
            {
                mSuccessDis = op.Prop.RepairTestPoint;
                mPerfectDis = op.Prop.RepairTestPPoint;
            }
            mCurPos = startPos;

            // This is the distance from the centre to the start, about 353.6 for any of the four
            // starts; the aim-zone widget compares the marker's travel from its start against it.
            mStartDis = Vector3.Distance(Vector3.zero, startPos);
            mStartPos = startPos;
        }

        InitQTE(mConfigQTE);

        // The panel opens with this object as its only parameter, which PanelQTE.OnShow casts back
        // to ViewQTE.
        UIManager.PopPanel<PanelQTE>(new object[] { this }, false, null, false, LayerType.Tip, false, 0.5f);
    }

    public int GetAimZoneResult(Vector3 moveTargetPos)
    {
        // The comparisons are strict, so a distance exactly equal to PerfectDis is not perfect and
        // falls to the success test; perfect is tested first, so it wins when both hold.
        if (Vector3.Distance(moveTargetPos, Vector3.zero) < mPerfectDis)
        {
            return ViewQTE.QTE_RESULT_PERFECT;
        }
        else if (Vector3.Distance(moveTargetPos, Vector3.zero) < mSuccessDis)
        {
            return ViewQTE.QTE_RESULT_SUCCESS;
        }
        return ViewQTE.QTE_RESULT_FAIL;
    }

    public float GetQTERemainTime()
    {
        return mEndTime - Time.timeSinceLevelLoad;
    }

    public void Interupt()
    {
        mResult = ViewQTE.QTE_RESULT_INTERUPT;
        // Clearing mAction here stops Update at once, so HandleResult does not run for an
        // interruption that comes through this method.
        mAction = null;
    }

    public void Update()
    {
        if (mAction != null)
        {
            if (mResult == ViewQTE.QTE_RESULT_PENDING)
            {
                // 继续执行QTE玩法
                mAction();
            }
            else
            {
                // A result is handled on the call after it is set, and mAction is cleared right
                // after, so it is handled only once.
                HandleResult(mResult);
                // 停止执行QTE玩法
                mAction = null;
            }
        }
    }

    private void HandleResult(int result)
    {
        // 处理QTE结果后续技能释放
        var po = Driver.singleton.mViewGame.PlayerOp;
        if (po != null)
        {
            // Fail and interrupt both cast FailedCastSkill; pending or any other value casts
            // nothing.
            switch (result)
            {
                case QTE_RESULT_FAIL:
                    {
                        po.SkillButton(mConfigQTE.FailedCastSkill, true);
                    }
                    break;
                case QTE_RESULT_SUCCESS:
                    {
                        po.SkillButton(mConfigQTE.SuccessCastSkill, true);
                    }
                    break;
                case QTE_RESULT_PERFECT:
                    {
                        po.SkillButton(mConfigQTE.PerfectCastSkill, true);
                    }
                    break;
                case QTE_RESULT_INTERUPT:
                    {
                        po.SkillButton(mConfigQTE.FailedCastSkill, true);
                    }
                    break;
            }
        }

        HandleQTEActionViewObj(result);
    }
    #endregion

    #region 表现控制
    protected void HandleQTEActionViewObj(int result)
    {
        // Sounds play only when the event has a map-object target: failure plays a positioned
        // sound on its body, success and perfect share a UI sound, and interrupt plays none.
        if(mActionTarget != null)
        {
            switch (result)
            {
                case QTE_RESULT_FAIL:
                    SoundManager.Instance.PlayFxSound(mActionTarget.Body.gameObject, "Battle/Common/aud_qteFailure", false);
                    break;
                case QTE_RESULT_SUCCESS:
                    SoundManager.Instance.PlayUISound("Battle/Common/aud_qteSuccess");
                    break;
                case QTE_RESULT_PERFECT:
                    SoundManager.Instance.PlayUISound("Battle/Common/aud_qteSuccess");
                    break;
            }
        }
    }
    #endregion

    #region QTE DETAIL

    private void InitQTE(ConfigQuickTimeEventLine cfg)
    {
        // Types with no case leave mAction null, so IsInQTE is false and Update does nothing.
        switch (cfg.QTEType)
        {
            case QTE_TYPE_AIMZONE:
                mAction = AimZone;
                break;
            case QTE_TYPE_CONTROLLER_SHAKE:
                mAction = ControllerShake;
                break;
            case QTE_TYPE_HITBTN:
                mAction = HitBtn;
                break;
            default:
                mAction = null;
                break;
        }
    }

    private void AimZone()
    {
        var resTime = GetQTERemainTime();
        if (GetQTERemainTime() < 0)
        {
            mResult = ViewQTE.QTE_RESULT_FAIL;
            return;
        }

        // During the delay phase the remaining time exceeds OperateTime, so the ratio clamps to 0
        // and the marker holds at the start; e.g. OperateTime 2 with 1 left gives 0.5, halfway
        // along the curve.
        var posRatio = 1 - Mathf.Clamp01(resTime / (float)mConfigQTE.OperateTime);
        Vector3 position = mBezier.GetPointAtTime(posRatio);
        mCurPos = position;
    }

    public void SetAimZoneResult(Vector3 moveTargetPos)
    {
        mResult = GetAimZoneResult(moveTargetPos);
    }

    private void ControllerShake()
    {
        if (GetQTERemainTime() < 0)
        {
            mResult = ViewQTE.QTE_RESULT_FAIL;
            return;
        }

        var x = Driver.singleton.mViewGame.Input.mLookDeltaX;
        var y = Driver.singleton.mViewGame.Input.mLookDeltaY;

        var isShankRight = x > 0;
        var isShankFront = y > 0;

        var lastPos = mLastControllerPos;
        // The conditional binds before the addition: right gives 1000, otherwise 100 or 110
        // depending on forward tilt, so only changes between these three codes count as a swing.
        mLastControllerPos = isShankRight ? 1000 : 100 + (isShankFront ? 10 : 0);

        // mLastControllerPos starts at 0, so the first frame always counts as a swing. A swing
        // within Param1 of the previous one keeps progress rising, and holding one position for
        // Param1 or longer stops it.
        if (lastPos != mLastControllerPos)
        {
            // 如果两次摇杆位置不同
            mIsIncreasingProgress = ((UnityEngine.Time.timeSinceLevelLoad - mLastHitTime) < mConfigQTE.Param1);
            mLastHitTime = UnityEngine.Time.timeSinceLevelLoad;
        }
        else if ((UnityEngine.Time.timeSinceLevelLoad - mLastHitTime) >= mConfigQTE.Param1)
        {
            mIsIncreasingProgress = false;
        }

        if (mIsIncreasingProgress)
        {
            // Progress grows by Param2 per time unit while shaking; e.g. Param2 0.5 needs 2 units
            // of steady shaking to reach 1 and succeed.
            mProgress += (float)mConfigQTE.Param2 * UnityEngine.Time.deltaTime;
            mProgress = Mathf.Clamp01(mProgress);
            if(mProgress >= 1)
            {
                mResult = ViewQTE.QTE_RESULT_SUCCESS;
            }
        }
    }

    private void HitBtn()
    {
        // Each frame checks whether the player has stopped clicking; clicks themselves go through
        // OnQTEBtnClick.
        CheckIncreasingProgressFailureStatus();
    }

    public void OnQTEBtnClick()
    {
        // The check runs before mLastHitTime is updated, so it measures the gap since the previous
        // click.
        CheckIncreasingProgressSuccessStatus();
        mLastHitTime = UnityEngine.Time.timeSinceLevelLoad;
    }
    #endregion

    #region ButtonHit

    public void CheckIncreasingProgressSuccessStatus()
    {
        var wasIncreasingProgress = mIsIncreasingProgress;

        // 当间隔满足条件认为是混子点击
        var intervalDurationSatisfied = ((UnityEngine.Time.timeSinceLevelLoad - mLastHitTime) < mConfigQTE.Param1);
        if (intervalDurationSatisfied)
        {
            mIsIncreasingProgress = true;
            // The enable skill is cast only on the change from not increasing to increasing, not
            // on every fast click.
            if (wasIncreasingProgress != mIsIncreasingProgress)
            {
                Driver.singleton.mViewGame.PlayerOp.SkillButton(ENABLE_SHANK_SKILL_ID, true);
            }
        }
    }

    private void CheckIncreasingProgressFailureStatus()
    {
        var wasIncreasingProgress = mIsIncreasingProgress;

        // 当间隔小于条件认为点击结束
        var intervalDurationSatisfied = ((UnityEngine.Time.timeSinceLevelLoad - mLastHitTime) > mConfigQTE.Param1);

        // Strict greater-than here and strict less-than in the success check mean a gap of exactly
        // Param1 changes neither state.
        if (intervalDurationSatisfied)
        {
            mIsIncreasingProgress = false;
            if (wasIncreasingProgress != mIsIncreasingProgress)
            {
                Driver.singleton.mViewGame.PlayerOp.SkillButton(DISABLE_SHANK_SKILL_ID, true);
            }
        }
    }
    #endregion
}
