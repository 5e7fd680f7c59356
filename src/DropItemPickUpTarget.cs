/// <summary>
/// Who may pick a dropped item up (ConfigDropItemLine).
/// </summary>
public enum DropItemPickUpTarget
{
    All,
    Self,
    Killer,
    Survivor,
}
