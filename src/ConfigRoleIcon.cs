/// <summary>
/// Role icon rows keyed by their integer ID, each naming an item, a sort order, an icon and whether
/// players may use it.
/// </summary>
class ConfigRoleIconLine
{
    public int ID;
    public int ItemId;
    public int SortOrder;
    public string Icon;
    public string Desc;
    public bool CanPlayerUse;
}
class ConfigRoleIcon : Logic.ConfigTextKey<ConfigRoleIconLine, int>
{
    public ConfigRoleIcon()
        : base("ID")
    {
    }
}
