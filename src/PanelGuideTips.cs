/*
 * Shows a positioned tutorial tip for the Guide passed as the first show parameter. The config
 * sets the background's anchors, position and text, and the background is then sized to fit the
 * text. A background click finishes the guide when the config allows it and the delay since
 * showing has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelGuideTips : BasePanel
{
    Text mText;
    Image mBackgroud;
    private Guide mGuide;
    internal Guide Guide
    {
        get { return mGuide; }
    }

    private float mStartTime;

    public PanelGuideTips()
    {
        SetPanelPrefabPath("UI/Guide/PanelGuideTips");
        AddPreLoadRes("UI/Guide/PanelGuideTips", EResType.UI);
    }

    public override void Init()
    {
        mBackgroud = m_tran.Find("background").GetComponent<Image>();
        mText = m_tran.Find("background/txtContent").GetComponent<Text>();
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
        if(!HasParams(1))
        {
            return;
        }
        mGuide = m_params[0] as Guide;
        if(mGuide == null)
        {
            return;
        }
        mStartTime = Time.time;
        // Anchors are set before anchoredPosition, because that position is measured relative to
        // the anchors.
        mBackgroud.rectTransform.anchorMin = mGuide.Cfg.AnchorMin.ToVector2();
        mBackgroud.rectTransform.anchorMax = mGuide.Cfg.AnchorMax.ToVector2();
        mBackgroud.rectTransform.anchoredPosition = new Vector2((float)mGuide.Cfg.Position.x, (float)mGuide.Cfg.Position.y);
        mText.text = mGuide.Cfg.Body.Replace("\\n","\n");
        // Width is the text's preferred width plus 75, and height is fixed at 70. For example,
        // text 200 wide gives a 275 by 70 background. This must run after the text is assigned so
        // that preferredWidth measures the new text.
        mBackgroud.rectTransform.sizeDelta = new Vector2(mText.preferredWidth + 75, 70);
        // Clearing old handlers keeps repeated shows from stacking OnFinish calls.
        UGUIClickHandler.Get(m_tran.Find("background")).RemoveAllHandler();
        if(mGuide.Cfg.ClickBodyFinish)
        {
            UGUIClickHandler.Get(m_tran.Find("background")).onPointerClick += OnFinish;
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void OnFinish(GameObject target, PointerEventData eventData)
    {
        // Clicks at or before the show time plus ClickFinishDelay are ignored.
        if(Time.time > mStartTime + mGuide.Cfg.ClickFinishDelay)
        {
            mGuide.FinishGuide();
        }
    }
}
