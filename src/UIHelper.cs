using UnityEngine;

/// <summary>
/// UI helpers around prefab copies and ETC atlases. ETC-compressed textures (used on Android)
/// carry no alpha, so each atlas "Atlas/X" then has its alpha in a second bundle
/// "AtlasAlpha/X_a" that is loaded with it.
/// </summary>
public static class UIHelper
{
    /// <summary>
    /// A copy of a UI prefab.
    /// </summary>
    public static GameObject Instantiate(Object original)
    {
        return Object.Instantiate(original) as GameObject;
    }

    /// <summary>
    /// Whether atlases come as ETC textures with a separate alpha bundle (Android).
    /// </summary>
    public static bool IsEnableEtcAtlas()
    {
        return Driver.m_platform == EnumPlatform.android;
    }

    /// <summary>
    /// The alpha bundle of an atlas path ("Atlas/Common" gives "AtlasAlpha/Common_a"); null for
    /// a path that is no atlas.
    /// </summary>
    public static string TryGetAtlasAlphaPath(string path)
    {
        const string ATLAS_PREFIX = "Atlas/";
        if (string.IsNullOrEmpty(path) || !path.StartsWith(ATLAS_PREFIX) || path.Length == ATLAS_PREFIX.Length)
        {
            return null;
        }
        return StringMapping.GetAlphaAtlasPath(path.Substring(ATLAS_PREFIX.Length));
    }
}
