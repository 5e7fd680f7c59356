/// <summary>
/// A step that finishes when the game_end event fires. The listener is added when the step starts
/// and removed when it is destroyed.
/// </summary>
internal class GuideWaitBattleEnd : Guide
{
    public GuideWaitBattleEnd(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        GameDispatcher.AddEventListener("game_end", OnGameEnd);
    }

    protected override void OnDestroyGuide()
    {
        GameDispatcher.RemoveEventListener("game_end", OnGameEnd);
    }

    private void OnGameEnd()
    {
        FinishGuide();
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
