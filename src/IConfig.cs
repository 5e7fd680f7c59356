/// <summary>
/// What a ScriptableObject-based config table (ConfigBase) is, beside Logic's text tables.
/// </summary>
public interface IConfig
{
}
