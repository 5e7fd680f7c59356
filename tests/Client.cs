using System;
using System.IO;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.UI;

/// <summary>
/// The game client as the player runs it: the boot scene's Driver, started once per test run on a
/// copy of the shipped data, and frames of 1/30 s.
/// </summary>
static class Client
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "client-data-" + System.Diagnostics.Process.GetCurrentProcess().Id);

    /// <summary>Starts the client once; with no server list, the data copy lacks serverlist.txt.</summary>
    public static void Start(bool withServerList = true)
    {
        if (Driver.singleton != null)
            return;
        Copy(Battle.Assets, Data);
        if (!withServerList)
            File.Delete(Path.Combine(Data, "serverlist.txt"));
        PlayerLoop.Reset();
        Application.streamingAssetsPath = Data;
        Application.persistentDataPath = Data + "-persistent";
        // The launcher's file lists, empty: no update host (UpdateTests names one).
        foreach (string list in new[] { "ServerVersionDic", "LocalVersionDic", "OutsideDic" })
            Global.Dic[list] = new System.Collections.Generic.Dictionary<string, string>();
        new GameObject("Driver").AddComponent<Driver>();
        RunUntil(() => UIManager.IsOpen<PanelHall>());
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to), true);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame(1f / 30);
    }

    /// <summary>Runs frames until the condition holds, at most ten seconds of game time.</summary>
    public static bool RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
            Frames(1);
        return done();
    }

    public static GameObject Find(string path)
    {
        return GameObject.Find("/UGUIRootCanvas/" + path);
    }

    public static string Text(string path)
    {
        GameObject go = Find(path);
        return go == null ? null : go.GetComponents<Text>().Length > 0 ? go.GetComponent<Text>().text : go.GetComponent<InputField>().text;
    }
}
