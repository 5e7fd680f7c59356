using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// Hot update and repair against an update host (a plain HTTP file host on loopback): the files
/// the host lists are fetched from UpdateUrl + currentVersion + "/" + file, checked against the
/// list's CRC, saved and written to FileList.txt.
/// </summary>
public class UpdateTests : ServerTests, IDisposable
{
    readonly HttpListener mHost = new HttpListener();
    readonly Dictionary<string, byte[]> mFiles = new Dictionary<string, byte[]>();
    readonly List<string> mRequests = new List<string>();
    readonly Dictionary<string, string> mServerList, mLocalList;
    readonly List<string> mProgress = new List<string>();

    public UpdateTests()
    {
        mServerList = (Dictionary<string, string>)Global.Dic["ServerVersionDic"];
        mLocalList = (Dictionary<string, string>)Global.Dic["LocalVersionDic"];
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        mHost.Prefixes.Add(url);
        mHost.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        ResourceManager.UpdateUrl = url;
        Global.currentVersion = "1.0.0";
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                HttpListenerContext c = mHost.GetContext();
                string path = c.Request.Url.AbsolutePath.TrimStart('/');
                byte[] body;
                lock (mRequests)
                    mRequests.Add(path);
                if (mFiles.TryGetValue(path, out body))
                    c.Response.OutputStream.Write(body, 0, body.Length);
                else
                    c.Response.StatusCode = 404;
                c.Response.Close();
            }
        }
        catch (HttpListenerException) { }
        catch (ObjectDisposedException) { }
    }

    public new void Dispose()
    {
        mHost.Close();
        ResourceManager.UpdateUrl = null;
        mServerList.Clear();
        mLocalList.Clear();
        Directory.Delete(UpdateWorker.SdRootPath + UpdateWorker.ResDir + "UI/Test", true);
        base.Dispose();
    }

    /// <summary>The host serves bytes for a file; the list names the CRC of good.</summary>
    void Host(string file, string good, string served)
    {
        mServerList[file] = Util.CRC32String(System.Text.Encoding.UTF8.GetBytes(good));
        mFiles["1.0.0/" + file] = System.Text.Encoding.UTF8.GetBytes(served);
    }

    static string Local(string file)
    {
        string path = UpdateWorker.SdRootPath + UpdateWorker.ResDir + file;
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    void OnProgress(string key, DownloadAssetsInfo info)
    {
        mProgress.Add(key + " " + info.loadedCount + "/" + info.maxCount);
    }

    // A local file damaged since its download is fetched again, checked, saved and listed with
    // its CRC in FileList.txt; a file that matches stays as it is.
    [Fact]
    public void RepairFetchesADamagedFileAndListsIt()
    {
        Host("UI/Test/Damaged.assetbundle", "good bytes", "good bytes");
        Host("UI/Test/Whole.assetbundle", "whole bytes", "whole bytes");
        Directory.CreateDirectory(UpdateWorker.SdRootPath + UpdateWorker.ResDir + "UI/Test");
        File.WriteAllText(UpdateWorker.SdRootPath + UpdateWorker.ResDir + "UI/Test/Damaged.assetbundle", "good bytez");
        File.WriteAllText(UpdateWorker.SdRootPath + UpdateWorker.ResDir + "UI/Test/Whole.assetbundle", "whole bytes");

        ResourceManager.FixAsset(OnProgress, "fix");
        Assert.True(Client.RunUntil(() => mProgress.Contains("fix 1/1")));
        Assert.Equal("good bytes", Local("UI/Test/Damaged.assetbundle"));
        Assert.Equal(new[] { "1.0.0/UI/Test/Damaged.assetbundle" }, mRequests);
        Client.Frames(100);
        Assert.Contains("UI/Test/Damaged.assetbundle=" + mServerList["UI/Test/Damaged.assetbundle"],
            File.ReadAllLines(UpdateWorker.SdRootPath + UpdateWorker.InfoDir + "FileList.txt"));
    }

    // Listed files that are missing are fetched with progress per file; one whose bytes keep
    // failing the CRC is tried three times, not saved, and ends in the error log.
    [Fact]
    public void DownloadReportsProgressAndRefusesAFileFailingItsCrc()
    {
        Host("UI/Test/New.assetbundle", "new bytes", "new bytes");
        Host("UI/Test/Bad.assetbundle", "bad bytes", "tampered bytes");
        string[] errors = Errors(() =>
        {
            ResourceManager.DownloadAsset(new[] { "UI/Test/Bad", "UI/Test/New" }, OnProgress, "dl");
            Assert.True(Client.RunUntil(() => mProgress.Count == 2));
            Client.Frames(1);
        });
        Assert.Equal(new[] { "dl 1/2", "dl 2/2" }, mProgress);
        Assert.Equal(3, mRequests.Count(r => r == "1.0.0/UI/Test/Bad.assetbundle"));
        Assert.Null(Local("UI/Test/Bad.assetbundle"));
        Assert.Equal("new bytes", Local("UI/Test/New.assetbundle"));
        Assert.Contains(errors, e => e.Contains("文件保存校验失败：" + Util.CRC32String(System.Text.Encoding.UTF8.GetBytes("tampered bytes"))));
    }
}
