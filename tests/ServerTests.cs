using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A test against the game server stand-in, started for each test on a free loopback port that the
/// server list names, with the client at its login screen; its helpers log in and enter the hall.
/// </summary>
public abstract class ServerTests : IDisposable
{
    protected const string Login = "rootLayer/PanelHall/UnChange/simulateLogin/";
    protected const string CreateRole = "tipLayer/PanelCreateRole/";
    protected const string Head = "contentLayer/PanelMain/UnChange/top/Head/";
    protected readonly GameServer mServer = new GameServer(0);

    protected ServerTests()
    {
        mServer.Start();
        Client.Start();
        WriteServerList(mServer);
        ReturnToLogin();
    }

    /// <summary>Back at the login screen with no pop-up still queued from the test before (UISystem
    /// shows one, e.g. an achievement, on the login screen, and it holds up the next test's).</summary>
    static void ReturnToLogin()
    {
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        ((System.Collections.Generic.Queue<System.Collections.Generic.KeyValuePair<EnumPanelType, object[]>>)typeof(UISystem)
            .GetField("PanelQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        AchievementDataMananger.singleton.doneList.Clear();
        Until(() => Client.Find(Login + "btnLogin") != null);
    }

    /// <summary>Clicks the GM panel's control at path and draws the next frame.</summary>
    protected static void Gui(string path)
    {
        UnityEngine.Internal.IMGUI.Click("GUI/" + path);
        Client.Frames(2);
    }

    /// <summary>A GM account's panel goes with its test: the next account gets its own, and the UI
    /// gets its input and the normal speed back.</summary>
    protected static void CloseGmPanel()
    {
        if (GMPanel.singletion != null)
            UnityEngine.Object.Destroy(GMPanel.singletion);
        Client.Frames(1);
        GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
        Time.timeScale = 1;
    }

    /// <summary>The client's server list names these servers, with ids from 1.</summary>
    protected static void WriteServerList(params GameServer[] servers)
    {
        File.WriteAllText(Path.Combine(Client.Data, "serverlist.txt"), "{\"defalutMsg\":\"closed\",\"defalutId\":[1],\"servers\":[" +
            string.Join(",", servers.Select((s, i) => "{\"id\":" + (i + 1) + ",\"name\":\"" + (i == 0 ? "Local" : "Local " + (i + 1)) +
                "\",\"host\":\"127.0.0.1\",\"port\":" + s.Port + ",\"open\":true,\"icon\":\"Normal\",\"recommend\":true}")) + "]}");
    }

    /// <summary>The client goes back to the login screen as the other tests expect it: the shipped
    /// server list, no recent server.</summary>
    public void Dispose()
    {
        mServer.Stop();
        File.Copy(Path.Combine(Battle.Assets, "serverlist.txt"), Path.Combine(Client.Data, "serverlist.txt"), true);
        PlayerPrefs.SetString("recentServerIdList", "");
        GlobalConfig.recentServerIdList = new string[0];
        ReturnToLogin();
    }

    /// <summary>Runs frames until the condition holds, giving the server time to answer; at most ten
    /// seconds.</summary>
    protected static bool Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            Client.Frames(1);
            Thread.Sleep(2);
        }
        return done();
    }

    /// <summary>The errors that the client logs while run runs, with its log switched on.</summary>
    protected static string[] Errors(Action run)
    {
        var text = new StringWriter();
        TextWriter output = TextWriter.Synchronized(text), stdout = Console.Out, stderr = Console.Error;
        bool showLog = Logger.IsShowLog;
        Logger.IsShowLog = true;
        Console.SetOut(output);
        Console.SetError(output);
        try
        {
            run();
        }
        finally
        {
            Logger.IsShowLog = showLog;
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
        return text.ToString().Split('\n').Where(line => line.StartsWith("Error")).ToArray();
    }

    /// <summary>The user logs in to the platform SDK as account (the editor client's login takes
    /// the uid); the SDK's login callback resumes the client's login.</summary>
    protected static void LogIn(string account)
    {
        FNSDKApi<FNSDKClient>.invoke("login", new FNParam { ["uid"] = account });
    }

    protected static bool TipShown(string text)
    {
        GameObject tips = Client.Find("tipLayer/TipsManager");
        return tips != null && tips.GetComponentsInChildren<Text>().Any(t => t.text == text);
    }

    protected Role CreateRoleAndEnter(string account, string name)
    {
        LogIn(account);
        Assert.True(Until(() => (Client.Text(CreateRole + "inputWindow/InputField") ?? "").StartsWith("玩家")), "a name is suggested");
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().SimulateTyping(name);
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        AssertHall();
        lock (mServer.Sync)
            return mServer.Game.Accounts[account].Roles.Single();
    }

    protected void AssertHall()
    {
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>() && Client.Find(Head + "name") != null), "the hall opens");
        Client.Frames(10);
        Role role;
        lock (mServer.Sync)
            role = mServer.Game.Roles.Single(r => r.Id == PlayerSystem.roleId);
        Assert.Equal(role.Data.name, Client.Text(Head + "name"));
        Assert.Equal(role.Data.level.ToString(), Client.Text(Head + "LevelIcon/levelbg/Text"));
        Assert.Equal(role.Data.coin.ToString(), Client.Text("rootLayer/PanelHall/UnChange/gridGo/moneyGroup/Coin/Num"));
        Assert.Null(Client.Find(Login + "btnLogin"));
    }
}
