/*
 * Runs the on-screen part of a quick time event, driven by a ViewQTE passed as the panel's first
 * parameter. On show it hides all three widgets, then enables the one matching the event type: the
 * button-hit widget, the aim-zone widget, or the shake indicator for any other type. It also
 * broadcasts the type with qte_btn_show_change, sending 0 on hide. Each frame the panel forwards
 * Update to the active widget until the ViewQTE holds a result, then schedules a single hide.
 * QTEUIBase holds the shared ViewQTE and root object that both widgets read and write.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;


public class PanelQTE : BasePanel
{
    private QTESwapBtnHit m_qteSwapBtnHit;
    private QTEAimZone m_qteAimZone;
    private GameObject m_qteControllerShake;

    private ViewQTE mViewQte;
    internal ViewQTE ViewQte { get { return mViewQte; } }

    /// <summary>
    /// Zero means no close timer is pending; it is reset only when the panel is shown with a
    /// ViewQTE.
    /// </summary>
    private int mCloseTimer;

    public PanelQTE()
    {
        SetPanelPrefabPath("UI/Battle/PanelQTE");
        AddPreLoadRes("UI/Battle/PanelQTE", EResType.Battle); 
        AddPreLoadRes("Atlas/Battle", EResType.Atlas);
    }

    public override void Init()
    {
        m_qteSwapBtnHit = new QTESwapBtnHit(m_tran.Find("SwapBtnHit").gameObject);
        m_qteAimZone = new QTEAimZone(m_tran.Find("AimZone").gameObject);

        m_qteControllerShake = m_tran.Find("ControllerShake").gameObject;
    }

    public override void InitEvent()
    {
    }

    private QTEUIBase mCurrentUI;
    public override void OnShow()
    {
        if (HasParams(1))
        {
            var viewQte = m_params[0] as ViewQTE;
            mViewQte = viewQte;
            mCloseTimer = 0;

            m_qteSwapBtnHit.Init(viewQte);
            m_qteAimZone.Init(viewQte);

            m_qteSwapBtnHit.SetActive(false);
            m_qteAimZone.SetActive(false);
            m_qteControllerShake.TrySetActive(false);

            GameDispatcher.Dispatch("qte_btn_show_change", viewQte.ConfigQTE.QTEType);

            if (viewQte.ConfigQTE.QTEType == ViewQTE.QTE_TYPE_HITBTN)
            {
                mCurrentUI = m_qteSwapBtnHit;
            }
            else if (viewQte.ConfigQTE.QTEType == ViewQTE.QTE_TYPE_AIMZONE)
            {
                mCurrentUI = m_qteAimZone;
            }
            else
            {
                mCurrentUI = null;
                m_qteControllerShake.TrySetActive(true);
            }

            if (mCurrentUI != null)
                mCurrentUI.SetActive(true);
        }
    }

    public override void OnHide()
    {
        GameDispatcher.Dispatch("qte_btn_show_change", 0);
    }

    public override void OnDestroy()
    {
        
    }

    public static bool QteGuidingMode;

    public override void Update()
    {
        base.Update();

        if (mViewQte != null && mViewQte.Result != ViewQTE.QTE_RESULT_PENDING)
        {
            // The zero check schedules the hide only once; after that, frames just return, so the
            // widget stops updating and its last state stays visible until the panel hides.
            if (mCloseTimer == 0)
                mCloseTimer = TimerManager.SetTimeOut(1, HidePanel);
            return;
        }

        if(mCurrentUI != null)
            mCurrentUI.Update();
    }
};

internal class QTEUIBase
{
    protected ViewQTE m_viewQte;

    protected GameObject m_go;

    public QTEUIBase(GameObject go)
    {
        m_go = go;
    }

    public virtual void Init(ViewQTE viewQTE)
    {
        m_viewQte = viewQTE;
    }

    public void SetActive(bool active)
    {
        m_go.TrySetActive(active);
    }
    public virtual void Update()
    {

    }
    public virtual void OnHide()
    {

    }
}

internal class QTEAimZone : QTEUIBase
{
    private Button mQTEBtn;

    GameObject mTips;
    GameObject mTipsFinger;
    CanvasGroup mTipsCanvas;

    GameObject mBg;

    RectTransform mHitPerfect;
    RectTransform mHitSuccess;

    float BaseMoveImgRadius;
    RectTransform mImgMove;

    public QTEAimZone(GameObject go) : base(go)
    {
        var t = go.transform;

        mQTEBtn = t.Find("btnHit").GetComponent<Button>();
        mTips = t.Find("btnHit").gameObject;
        mTipsCanvas = t.Find("btnHit/btn").GetComponent<CanvasGroup>();
        mTipsFinger = t.Find("btnHit/tip").gameObject;

        mImgMove = t.Find("move").GetComponent<RectTransform>();
        // The trail effect is attached once here, using PanelQTE's sorting order, so it draws at
        // the panel's depth.
        UIEffect.ShowEffect(mImgMove, UIEffectShowType.Parent, "UI_trail", -1, false, new Vector3(0, 0, 1), true, true, null, null, UIManager.GetPanel<PanelQTE>().SortingOrder);

        mHitPerfect = t.Find("bg2/target/center/Image").GetComponent<RectTransform>();
        mHitSuccess = t.Find("bg2/target/center").GetComponent<RectTransform>();

        // This is the moving image's radius less 4, e.g. a 60-wide image gives 26; Init sizes both
        // target rings from it.
        BaseMoveImgRadius = mImgMove.sizeDelta.x / 2 - 4;

        UGUIUpDownHandler.Get(mTips).onPointerDown += OnQTEBtnClick;

        if (PanelQTE.QteGuidingMode)
            mTips.TrySetActive(false);
    }

    public override void Init(ViewQTE viewQTE)
    {
        base.Init(viewQTE);

        mQTEBtn.enabled = true;
        mTipsFinger.TrySetActive(false);

        mImgMove.anchoredPosition = viewQTE.CurPos;

        // With radius 26 and PerfectDis 10 the perfect ring radius is 16, so 32 across; the
        // success ring uses SuccessDis plus 30, e.g. SuccessDis 20 gives 50, so 100 across.
        float r = BaseMoveImgRadius - viewQTE.PerfectDis;
        mHitPerfect.sizeDelta = new Vector2(r * 2, r * 2);

        float rs = viewQTE.SuccessDis + BaseMoveImgRadius + 4;
        mHitSuccess.sizeDelta = new Vector2(rs * 2, rs * 2);
    }

    public void OnQTEBtnClick(GameObject go, PointerEventData pvd)
    {
        // Disabling the button after the first press keeps later presses from overwriting the
        // result.
        if (mQTEBtn.enabled)
        {
            // 按下按钮锁定当前位置，结束QTE计算
            m_viewQte.SetAimZoneResult(mImgMove.anchoredPosition);
            if (m_viewQte.Result == ViewQTE.QTE_RESULT_PERFECT)
            {
                UIEffect.ShowEffect(mImgMove, "UI_qtePerfect", 1, Vector3.zero, true);
            }
            else if (m_viewQte.Result == ViewQTE.QTE_RESULT_SUCCESS)
            {
                UIEffect.ShowEffect(mImgMove, "UI_qteWin", 1, Vector3.zero, true);
            }
            mQTEBtn.enabled = false;
        }
    }

    public override void Update()
    {
        base.Update();
        
        // 等待闪烁计时
        float tempStartTime = (float)(m_viewQte.GetQTERemainTime() - m_viewQte.ConfigQTE.OperateTime);
        // Remaining time minus OperateTime is positive only during the delay phase, before the
        // marker starts moving.
        if(tempStartTime > 0)
        {
            // 显示提示引导按键操作
            float delayTime = (float)m_viewQte.ConfigQTE.DelayTime / 2;
            // With DelayTime 2 the half delay is 1: at the start t is 2 and alpha is 1, at t 1 it
            // is 0, and near t 0 it returns toward 1, so the hint fades out and back in once.
            mTipsCanvas.alpha = Mathf.Abs((delayTime - tempStartTime) / delayTime);
        }
        else
        {
            // 通过往复运动让玩家按下按键
            mTipsFinger.TrySetActive(true);

            Vector3 targetPos = m_viewQte.CurPos;
            mImgMove.anchoredPosition = targetPos;

            // 防止点击就成功，需要加入间隔dis
            float dis1 = Vector3.Distance(m_viewQte.StartPos, targetPos);
            float dis2 = Vector3.Distance(Vector3.zero, targetPos);
            // Once the marker lies farther from its start point than the start lies from the
            // centre, and is outside the success radius, its position is recorded as the result,
            // ending the event if the player never pressed.
            if (m_viewQte.StartDis < dis1 && dis2 > m_viewQte.SuccessDis)
            {
                m_viewQte.SetAimZoneResult(targetPos);
            }
        }
    }
}

internal class QTESwapBtnHit : QTEUIBase
{
    GameObject mRightBtn;

    Slider mSlider;

    RectTransform mImgSliderTop;
    CanvasGroup mHandCanvasGroup;

    public QTESwapBtnHit(GameObject go) : base(go)
    {
        var t = go.transform;

        mRightBtn = t.Find("click/rightBtn").gameObject;
        mSlider = t.Find("Slider").GetComponent<Slider>();

        mImgSliderTop = t.Find("Slider/Image").GetComponent<RectTransform>();
        mHandCanvasGroup = t.Find("hand").GetComponent<CanvasGroup>();

        UGUIClickHandler.Get(mRightBtn, false).onPointerClick += OnBtnRightClick;
    }

    private void OnBtnRightClick(GameObject go, PointerEventData pointerEventData)
    {
        m_viewQte.OnQTEBtnClick();
    }

    public override void Update()
    {
        var actor = Driver.singleton.mViewGame.MyViewActor.Actor;
        if (actor != null)
        {
            // mStartTime is the time StartQTE ran, so the hand hint pulses for the first 2 time
            // units and then stays fully shown.
            float timeSince = Time.timeSinceLevelLoad - m_viewQte.mStartTime;
            if (timeSince <= 2)
            {
                float a = (timeSince % 1);
                // This is a triangle pulse over each unit: a at 0.25 gives 0.5, at 0.5 gives 1,
                // and at 0.75 gives 0.5.
                mHandCanvasGroup.alpha = (a > 0.5f ? 1f - a : a) / 0.5f;
            }
            else
            {
                mHandCanvasGroup.alpha = 1;
            }

            float value = (float)actor.CurOpProgress.ProgressRatio;

            mSlider.value = value;

            // leg runs from 0 to 3600 as progress goes from 0 to 1; even blocks of 40 move y from
            // 0 down to -39, and odd blocks move it from -40 up to -1. For example, 0.01 gives leg
            // 36 and y -36, and 0.02 gives leg 72 and y -8.
            int leg = (int)(value * 40 * 90);
            float y = (leg / 40) % 2 == 0 ? -(leg % 40) : ((leg % 40) - 40);
            var v = mImgSliderTop.anchoredPosition;
            v.y = y;
            mImgSliderTop.anchoredPosition = v;
        }
    }
}
