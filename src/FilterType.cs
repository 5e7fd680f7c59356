/// <summary>
/// Bag filter; PanelBag's toggles are named after the members.
/// </summary>
public enum FilterType
{
    All,
    Recent,
}
