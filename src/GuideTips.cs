/// <summary>
/// A step that opens the guide tips panel with itself as the argument. On destroy it hides that
/// panel only if the panel still shows this step.
/// </summary>
internal class GuideTips : Guide
{
    private PanelGuideTips mPanel;

    public GuideTips(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        mPanel = UIManager.PopPanel<PanelGuideTips>(new object[] { this });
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
