/// <summary>
/// Names for the battle screen's QTE states ("qte_btn_show_change" carries ViewQTE's QTE type, 0
/// when no QTE is up).
/// </summary>
public static class PanelBattleView
{
    public enum QTE_TYPE
    {
        /// <summary>
        /// The shake QTE is played by dragging on the screen, so the move stick is taken away
        /// while it is up.
        /// </summary>
        JOY_STICK_INVALID_TYPE = ViewQTE.QTE_TYPE_CONTROLLER_SHAKE,
    }
}
