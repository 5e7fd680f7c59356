/// <summary>
/// Which of Skin's animator slots to drive; the value is the slot index (0 root, 2 weapon).
/// </summary>
public enum AnimCtrlPart
{
    Main = 0,
    WeaponRenderer = 2,
}
