/*
 * Builds resource path strings from a name and a format, and caches them per kind. Each getter
 * passes a group key and a format into GetPath. GetPath keeps one nested dictionary per group, so
 * repeat requests for the same name return the stored string instead of formatting it again.
 * Entries are never removed, so the cache grows with each distinct name.
 */
using System.Collections.Generic;

internal static class StringMapping
{
    private static Dictionary<string, Dictionary<string, string>> mDic = new Dictionary<string, Dictionary<string, string>>();

    private static string GetPath(string groupName, string name, string valueFormat)
    {
        Dictionary<string, string> dicGroup;
        // A group's inner dictionary is created on its first request. Separate groups keep the
        // same name under different kinds from colliding.
        if (!mDic.TryGetValue(groupName, out dicGroup))
        {
            dicGroup = new Dictionary<string, string>();
            mDic.Add(groupName, dicGroup);
        }

        string result;
        if (!dicGroup.TryGetValue(name, out result))
        {
            // Example: GetAlphaAtlasPath("ui") stores and returns "AtlasAlpha/ui_a". Later calls
            // return that stored string. A null name throws, because Dictionary rejects null keys.
            result = string.Format(valueFormat, name);
            dicGroup.Add(name, result);
        }

        return result;
    }

    public static string GetAtlasPath(string name)
    {
        return GetPath("AtlasPath", name, "Atlas/{0}");
    }

    public static string GetAlphaAtlasPath(string name)
    {
        return GetPath("AlphaAtlasPath", name, "AtlasAlpha/{0}_a");
    }

    public static string GetFontPath(string name)
    {
        return GetPath("FontPath", name, "Font/{0}");
    }

    public static string GetShaderPath(string name)
    {
        return GetPath("ShaderPath", name, "Shader/{0}");
    }

    public static string GetMaterialPath(string name)
    {
        return GetPath("MaterialPath", name, "Materials/{0}");
    }

    public static string GetTexturePath(string name)
    {
        return GetPath("TexturePath", name, "Textures/{0}");
    }

    public static string GetCameraAniPath(string name)
    {
        return GetPath("CameraAniPath", name, "CameraAni/{0}");
    }

    public static string GetEffectPath(string name)
    {
        return GetPath("EffectPath", name, "Effect/{0}");
    }

    public static string GetSoundFxPath(string name)
    {
        return GetPath("SoundFx", name, "SoundFx/{0}");
    }

    public static string GetSceneConfigPath(string modelName)
    {
        // {0} appears twice in this format, so "Town" yields "Scenes/Town/Town_config".
        return GetPath("SceneConfig", modelName, "Scenes/{0}/{0}_config");
    }

    public static string GetSceneTileMapPath(string modelName)
    {
        return GetPath("SceneTileMap", modelName, "Scenes/{0}/{0}_tiledMap");
    }

    public static string GetScenePath(string modelName)
    {
        return GetPath("Scenes", modelName, "Scenes/{0}/{0}");
    }

    public static string GetSceneCfgName(string name)
    {
        return GetPath("SceneCfgName", name, "{0}_config");
    }

    public static string GetSceneTiledMapName(string name)
    {
        return GetPath("SceneTiledMapName", name, "{0}_tiledMap");
    }
}
