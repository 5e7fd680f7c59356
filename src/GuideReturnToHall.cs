/// <summary>
/// A step that schedules the return to the hall 0.2 seconds later and finishes at once, so the
/// chapter advances before the return happens.
/// </summary>
internal class GuideReturnToHall : Guide
{
    public GuideReturnToHall(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        TimerManager.SetTimeOut(0.2f, Driver.singleton.ReturnToHall);
        FinishGuide();
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
