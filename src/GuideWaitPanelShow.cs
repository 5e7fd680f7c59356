/// <summary>
/// A step that reads a panel name from its config body and finishes on the first update in which
/// the UI manager reports that panel open.
/// </summary>
internal class GuideWaitPanelShow : Guide
{
    private string waitPanelName;
    public GuideWaitPanelShow(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        waitPanelName = this.Cfg.Body;
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
        if (UIManager.IsOpen(waitPanelName))
        {
            this.FinishGuide();
        }
    }

    protected override void OnSlowUpdate()
    {
    }
}
