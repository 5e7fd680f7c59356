/// <summary>
/// Whether ViewGame runs the match locally (Alone) or follows the battle server's frames (Net).
/// </summary>
public enum RunType
{
    Alone,
    Net,
}
