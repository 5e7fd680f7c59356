using UnityEngine;

/// <summary>
/// The launcher's folders as the game uses them. Resources shipped with the app sit under
/// AppRootPath (the StreamingAssets folder); files downloaded later go under SdRootPath + ResDir
/// and take priority over the shipped copy. The ...Www forms are the same folders as URLs for
/// WWW.
/// </summary>
public static class UpdateWorker
{
    /// <summary>
    /// Sub-folder of SdRootPath that holds downloaded resources.
    /// </summary>
    public const string ResDir = "res/";

    /// <summary>
    /// Sub-folder holding the version files (FileList.txt and the like), under either root.
    /// </summary>
    public const string InfoDir = "VersionInfo/";

    /// <summary>
    /// Packaged data root, ending in "/".
    /// </summary>
    public static string AppRootPath
    {
        get { return Application.streamingAssetsPath + "/"; }
    }

    public static string AppRootPathWww
    {
        get { return ToUrl(AppRootPath); }
    }

    /// <summary>
    /// Writable data root, ending in "/".
    /// </summary>
    public static string SdRootPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    public static string SdRootPathWww
    {
        get { return ToUrl(SdRootPath); }
    }

    /// <summary>
    /// A folder as a URL: a path that already is a URL (as streamingAssetsPath is inside an
    /// Android package) is kept, any other becomes a file:// URL.
    /// </summary>
    static string ToUrl(string path)
    {
        if (path.Contains("://"))
        {
            return path;
        }
        return path.StartsWith("/") ? "file://" + path : "file:///" + path;
    }
}
