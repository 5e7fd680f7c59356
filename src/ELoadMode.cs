/// <summary>
/// Where ResourceManager loads from: Unity's built-in Resources folder, or asset bundles under
/// the app and data roots of UpdateWorker.
/// </summary>
public enum ELoadMode
{
    Resources,
    AssetBundle,
}
