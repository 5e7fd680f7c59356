/*
 * Scene item rows keyed by Id, giving a name, a model, collider sizes and offsets, and a parameter
 * string.
 */
using Logic;

class ConfigSceneItemLine
{
    public string Id;
    public string Name;
    public string Model;
    public V3[] ColliderSizes;
    /// <summary>
    /// Only the first configured size is used; a row without sizes gets V3.Zero.
    /// </summary>
    public V3 ColliderSize
    {
        get
        {
            if (ColliderSizes == null)
                return V3.Zero;
            return ColliderSizes[0];
        }
    }
    public V3[] ColliderOffsets;
    /// <summary>
    /// Same rule as ColliderSize: the first offset, or V3.Zero when none is configured.
    /// </summary>
    public V3 ColliderOffset
    {
        get
        {
            if (ColliderOffsets == null)
                return V3.Zero;
            return ColliderOffsets[0];
        }
    }
    public string Param;
}
class ConfigSceneItem : Logic.ConfigTextKey<ConfigSceneItemLine, string>
{
    public ConfigSceneItem()
        : base("Id")
    {
    }
}
