/*
 * Shows a tutorial text panel for the Guide passed as the first show parameter. OnShow records the
 * show time and rewires the background click. OnFinish finishes the guide only after the
 * configured delay has passed. Showing and hiding also call SkillButton with fixed ids when a game
 * view exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelGuide : BasePanel
{
    Text mText;
    private Guide mGuide;
    internal Guide Guide
    {
        get { return mGuide; }
    }

    private float mStartTime;

    public PanelGuide()
    {
        SetPanelPrefabPath("UI/Guide/PanelGuide");
        AddPreLoadRes("UI/Guide/PanelGuide", EResType.UI);
    }

    public override void Init()
    {
        mText = m_tran.Find("background/txtContent").GetComponent<Text>();
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
        if (Driver.singleton.mViewGame != null)
        {
            Driver.singleton.mViewGame.PlayerOp.SkillButton(993, true);
            Driver.singleton.mViewGame.PlayerOp.SkillButton(992, true);
        }
        if(!HasParams(1))
        {
            return;
        }
        // Without a Guide parameter, the panel keeps its previous text and handlers.
        mGuide = m_params[0] as Guide;
        if(mGuide == null)
        {
            return;
        }
        mStartTime = Time.time;
        // Config text stores line breaks as a backslash followed by n, and these are turned into
        // real newlines.
        mText.text = mGuide.Cfg.Body.Replace("\\n","\n");
        // Clearing old handlers keeps repeated shows from attaching OnFinish more than once. When
        // ClickBodyFinish is false, clicks do nothing.
        UGUIClickHandler.Get(m_tran.Find("background")).RemoveAllHandler();
        if(mGuide.Cfg.ClickBodyFinish)
        {
            UGUIClickHandler.Get(m_tran.Find("background")).onPointerClick += OnFinish;
        }
    }

    public override void OnHide()
    {
        if (Driver.singleton.mViewGame != null)
        {
            Driver.singleton.mViewGame.PlayerOp.SkillButton(991, true);
            Driver.singleton.mViewGame.PlayerOp.SkillButton(990, true);
        }
    }

    public override void OnDestroy()
    {
    }

    private void OnFinish(GameObject target, PointerEventData eventData)
    {
        // The comparison is strictly greater than. Shown at t=10 with a delay of 1.5, clicks up to
        // t=11.5 are ignored.
        if(Time.time > mStartTime + mGuide.Cfg.ClickFinishDelay)
        {
            mGuide.FinishGuide();
        }
    }

}
