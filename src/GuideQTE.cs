/*
 * Pauses a QTE at a good moment to teach the hit. The step turns on QTE guiding mode and waits
 * each frame for an open QTE panel whose aim result at the current position is Perfect or Great.
 * It then freezes time and waits for a press on the hit button. The press restores time, hides the
 * tips and finishes the step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class GuideQTE : Guide
{
    private Image mImg;
    GameObject mGoBtnHit;

    public GuideQTE(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        PanelQTE.QteGuidingMode = true;
    }

    protected override void OnDestroyGuide()
    {
        if (mTarget != null)
        {
            UGUIUpDownHandler.Get(mTarget).onPointerDown -= OnFinish;
        }
        PanelQTE.QteGuidingMode = false;
    }

    protected override void OnUpdate()
    {
        if (mTarget != null)
        {
            // Once the hit button is targeted, the step only waits for the press.
            return;
        }
        PanelQTE panelQte = UIManager.GetPanel<PanelQTE>();
        if (panelQte == null || !panelQte.IsOpen() || panelQte.ViewQte == null)
        {
            return;
        }

        if (mGoBtnHit == null)
        {
            // The hit button is looked up once under the panel and cached.
            mGoBtnHit = panelQte.transform.Find("AimZone/btnHit").gameObject;
        }
        int result = panelQte.ViewQte.GetAimZoneResult(panelQte.ViewQte.CurPos);
        if (result == (int)AimResult.Perfect || result == (int)AimResult.Great)
        {
            // A time scale of 0 freezes the game until OnFinish sets it back to 1.
            Time.timeScale = 0f;
            mTarget = mGoBtnHit.transform;
            mGoBtnHit.TrySetActive(true);
            if (!string.IsNullOrEmpty(mCfg.Body))
            {
                // A tips panel is shown only when the config body has text.
                UIManager.PopPanel<PanelGuideTips>(new object[] { this });
            }
            UGUIUpDownHandler.Get(mTarget).onPointerDown += OnFinish;
        }
    }

    private void OnFinish(GameObject target, PointerEventData eventData)
    {
        Time.timeScale = 1f;
        UIManager.HidePanel<PanelGuideTips>();
        FinishGuide();
        PanelQTE.QteGuidingMode = false;
    }

    protected override void OnSlowUpdate()
    {
    }
}
