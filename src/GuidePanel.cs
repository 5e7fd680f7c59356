/// <summary>
/// A step that opens the guide panel with itself as the argument. On destroy it hides that panel
/// only if the panel still shows this step, since another step may have reopened it.
/// </summary>
internal class GuidePanel : Guide
{
    private PanelGuide mPanel;

    public GuidePanel(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        mPanel = UIManager.PopPanel<PanelGuide>(new object[] { this });
    }

    protected override void OnDestroyGuide()
    {
        if (mPanel != null && mPanel.Guide == this)
        {
            mPanel.HidePanel();
        }
        mPanel = null;
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
