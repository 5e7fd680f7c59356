/// <summary>
/// Pop-ups that UISystem queues and shows one at a time in the hall.
/// </summary>
public enum EnumPanelType
{
    Reward,
    RoleLvlUp,
    Achievement,
}
