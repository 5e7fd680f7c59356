using System.IO;
using UnityEngine;
using Xunit;

public class LoadingTimerTests
{
    // The map's table loads through its bundle path as Driver loads it (the text, then its bytes
    // from the cache); a copy downloaded under the writable root's res/ comes before the shipped one,
    // and a missing one is reported.
    [Fact]
    public void MapTableLoadsThroughItsBundlePathDownloadedCopyFirst()
    {
        Client.Start();
        const string path = "Scenes/Test/Test_config";
        byte[] Load()
        {
            byte[] bytes = null;
            ResourceManager.Clear(EResType.Scene);
            ResourceManager.Clear(EResType.Text);
            ResourceManager.LoadText(path, text => bytes = ResourceManager.LoadBytes(path));
            Assert.True(Client.RunUntil(() => bytes != null));
            return bytes;
        }
        Assert.Equal(File.ReadAllBytes(Path.Combine(Client.Data, path + ".assetbundle")), Load());

        string downloaded = Path.Combine(Application.persistentDataPath, "res", path + ".assetbundle");
        Directory.CreateDirectory(Path.GetDirectoryName(downloaded));
        File.WriteAllBytes(downloaded, new byte[] { 1, 2, 3 });
        try
        {
            Assert.Equal(new byte[] { 1, 2, 3 }, Load());
        }
        finally
        {
            File.Delete(downloaded);
        }

        // A table that does not ship is reported to the caller as no lines.
        string[] lines = new string[0];
        ResourceManager.LoadTextLine("Text/Nowhere", l => lines = l);
        Assert.True(Client.RunUntil(() => lines == null));
    }

    // A timeout fires once, on the first frame past its delay; one removed before then never
    // fires, nor does one that an earlier callback of the same frame removes.
    [Fact]
    public void TimeOutFiresOnceAfterItsDelayUnlessRemoved()
    {
        Client.Start();
        int fired = 0, dropped = 0, removed = 0, second = 0;
        TimerManager.SetTimeOut(0.5f, () => { fired++; TimerManager.RemoveTimeOut(second); });
        second = TimerManager.SetTimeOut(0.5f, () => dropped++);
        TimerManager.RemoveTimeOut(TimerManager.SetTimeOut(0.2f, () => removed++));
        Client.Frames(14);
        Assert.Equal(0, fired);
        Client.Frames(2);
        Assert.Equal(1, fired);
        Client.Frames(30);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { fired, dropped, removed });
    }
}
