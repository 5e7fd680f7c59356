/// <summary>
/// A step that finishes when the fireworksMachine_repaired event fires. It subscribes FinishGuide
/// directly on start and unsubscribes on destroy.
/// </summary>
internal class GuideWaitingRepaired : Guide
{
    public GuideWaitingRepaired(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        GameDispatcher.AddEventListener("fireworksMachine_repaired", FinishGuide);
    }

    protected override void OnDestroyGuide()
    {
        GameDispatcher.RemoveEventListener("fireworksMachine_repaired", FinishGuide);
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
