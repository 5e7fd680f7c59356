/// <summary>
/// Plain record for one ability entry: its id, camp, name, unlock level, icon and description.
/// </summary>
internal class ConfigAbilityLine
{
    public int Id;
    public Logic.CAMP Camp;
    public string Name;
    public int UnlockLevel;
    public string AbilityIcon;
    public string AbilityDesc;
}
