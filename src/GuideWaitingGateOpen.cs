/// <summary>
/// A step that finishes when the exitGate_open event fires. It subscribes FinishGuide directly on
/// start and unsubscribes on destroy.
/// </summary>
internal class GuideWaitingGateOpen : Guide
{
    public GuideWaitingGateOpen(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        GameDispatcher.AddEventListener("exitGate_open", FinishGuide );
    }

    protected override void OnDestroyGuide()
    {
        GameDispatcher.RemoveEventListener("exitGate_open", FinishGuide);
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
