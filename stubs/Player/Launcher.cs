// Stand-in for the launcher's part (the update check before the game starts): with the setting
// UPDATE_URL (the update host, e.g. http://127.0.0.1:9120/) it hands the game the host's file list
// (<UpdateUrl><currentVersion>/VersionInfo/FileList.txt, "name=crc" lines) and the local one that
// the game itself writes (<persistentDataPath>/VersionInfo/FileList.txt) in Global.Dic, and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;

static class Launcher
{
    /// <summary>The installed package's version; the update host keeps its files under it.</summary>
    const string AppVersion = "1.0.0";

    public static void Run()
    {
        string url = Environment.GetEnvironmentVariable("UPDATE_URL");
        if (string.IsNullOrEmpty(url))
            return;
        Global.appVersion = Global.currentVersion = AppVersion;
        Global.Dic["UpdateUrl"] = url;
        string serverList;
        using (var client = new WebClient { Proxy = null })
            serverList = client.DownloadString(url + Global.currentVersion + "/" + UpdateWorker.InfoDir + "FileList.txt");
        Global.Dic["ServerVersionDic"] = Parse(serverList).ToDictionary(f => f[0], f => f[1]);
        string localPath = UpdateWorker.SdRootPath + UpdateWorker.InfoDir + "FileList.txt";
        var local = Parse(File.Exists(localPath) ? File.ReadAllText(localPath) : "");
        Global.Dic["LocalVersionDic"] = local.ToDictionary(f => f[0], f => f[1]);
        Global.Dic["OutsideDic"] = local.Where(f => f.Length > 2 && f[2] == "outside").ToDictionary(f => f[0], f => f[1]);
    }

    static string[][] Parse(string fileList)
    {
        return fileList.Split('\n').Select(l => l.Trim().Split('=')).Where(f => f.Length >= 2).ToArray();
    }
}
