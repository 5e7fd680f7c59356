using System.Collections.Generic;

/// <summary>
/// Values the launcher hands to the game before the game assembly starts: the version strings
/// and a bag of named results of the update check (Dic). Dic entries read by the game, all
/// optional: "ServerVersionDic", "ServerFileSizeDic", "LocalVersionDic", "OutsideDic"
/// (Dictionary&lt;string, string&gt;, file to crc or size), "UpdateUrl" (string),
/// "VersionCheckDic" and "VersionCheckServerlistDic" (Dictionary&lt;string, string&gt;).
/// </summary>
public static class Global
{
    public static Dictionary<string, object> Dic = new Dictionary<string, object>();

    /// <summary>
    /// Version of the installed package.
    /// </summary>
    public static string appVersion;

    /// <summary>
    /// Version of the resources in use (after any update). It names the folder that updates are
    /// downloaded from (UpdateUrl + currentVersion + "/").
    /// </summary>
    public static string currentVersion;

    /// <summary>
    /// Load the test server list (serverlistTest.txt) instead of the released one.
    /// </summary>
    public static bool useDebugServerlistUrl;
}
