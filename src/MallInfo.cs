/// <summary>
/// One mall entry as the shop lists show it: the Mall row and the item it sells.
/// </summary>
public class MallInfo
{
    public ConfigMallLine mallData;
    public ConfigItemLine itemData;
    /// <summary>
    /// Name of the view that listed the entry, or null.
    /// </summary>
    public string panelName;
}
