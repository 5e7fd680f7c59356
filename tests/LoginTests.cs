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
/// The login path through the client's own code (Driver, PanelHall, NetLayer) against the game
/// server stand-in, started for each test on a free loopback port that the server list names.
/// </summary>
public class LoginTests : IDisposable
{
    const string Login = "rootLayer/PanelHall/UnChange/simulateLogin/";
    const string CreateRole = "tipLayer/PanelCreateRole/";
    const string Head = "contentLayer/PanelMain/UnChange/top/Head/";
    readonly GameServer mServer = new GameServer(0);

    public LoginTests()
    {
        mServer.Start();
        Client.Start();
        WriteServerList(mServer);
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Until(() => Client.Find(Login + "btnLogin") != null);
    }

    /// <summary>The client's server list names these servers, with ids from 1.</summary>
    static void WriteServerList(params GameServer[] servers)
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
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Until(() => Client.Find(Login + "btnLogin") != null);
    }

    /// <summary>Runs frames until the condition holds, giving the server time to answer; at most ten
    /// seconds.</summary>
    static bool Until(Func<bool> done)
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
    static string[] Errors(Action run)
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
    static void LogIn(string account)
    {
        FNSDKApi<FNSDKClient>.invoke("login", new FNParam { ["uid"] = account });
    }

    static bool TipShown(string text)
    {
        GameObject tips = Client.Find("tipLayer/TipsManager");
        return tips != null && tips.GetComponentsInChildren<Text>().Any(t => t.text == text);
    }

    Role CreateRoleAndEnter(string account, string name)
    {
        LogIn(account);
        Assert.True(Until(() => (Client.Text(CreateRole + "inputWindow/InputField") ?? "").StartsWith("玩家")), "a name is suggested");
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().SimulateTyping(name);
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        AssertHall();
        lock (mServer.Sync)
            return mServer.Game.Accounts[account].Roles.Single();
    }

    void AssertHall()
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

    [Fact]
    public void NewAccountCreatesARoleAndReachesTheHall()
    {
        Role role = null;
        Assert.Empty(Errors(() => role = CreateRoleAndEnter("alice", "Alice")));
        Assert.Equal("Alice", role.Data.name);
        Assert.Equal(PlayerSystem.roleId, role.Id);
        Assert.False(UIManager.IsOpen<PanelCreateRole>());
    }

    [Fact]
    public void SdkLoginFromTheLoginButtonReachesTheHall()
    {
        // Logged out of the SDK (login-state code 5), the login button starts the SDK's login.
        SdkManager.Instance.Logout();
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
        Assert.False(SdkManager.Instance.IsFnLogin());
        Assert.Null(Client.Find(Login + "inputAccount"));

        EventSystem.SimulateClick(Client.Find(Login + "btnLogin"));
        Assert.True(Until(() => UIManager.IsOpen<PanelCreateRole>()), "the SDK's user is verified");
        Assert.True(SdkManager.Instance.IsFnLoginVerify(), "the server's sdk_ret reaches DoOauthResult");
        Assert.Equal("u_001", SdkManager.Instance.FnUser.uid);
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().SimulateTyping("Una");
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        AssertHall();
        lock (mServer.Sync)
            Assert.Equal("Una", mServer.Game.Accounts["u_001"].Roles.Single().Data.name);
    }

    [Fact]
    public void SwitchingUserBringsBackTheLoginScreenAndLogsInAsTheOther()
    {
        CreateRoleAndEnter("u_001", "Una");
        SdkManager.Instance.SwitchUser();
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null), "the login screen is back");
        Assert.False(UIManager.IsOpen<PanelMain>());

        EventSystem.SimulateClick(Client.Find(Login + "btnLogin"));
        Assert.True(Until(() => UIManager.IsOpen<PanelCreateRole>()), "the other user has no role yet");
        Assert.Equal("u_002", SdkManager.Instance.FnUser.uid);
        lock (mServer.Sync)
            Assert.Empty(mServer.Game.Accounts["u_002"].Roles);
    }

    [Fact]
    public void ServerListSwitchesServers()
    {
        var second = new GameServer(0);
        second.Start();
        try
        {
            WriteServerList(mServer, second);
            EventSystem.SimulateClick(Client.Find(Login + "btnServer"));
            const string list = "popLayer/PanelServerList/bg/";
            Func<string, Text> item = name => Client.Find(list + "serverList/content")?.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text == name);
            Assert.True(Until(() => item("Local") != null));
            EventSystem.SimulateClick(Client.Find(list + "TabGroup/tabAll"));
            Assert.True(Until(() => item("Local 2") != null), "all servers are listed");
            EventSystem.SimulateClick(item("Local 2").transform.parent.gameObject);
            Assert.True(Until(() => Client.Text(Login + "btnServer/serverItem/txtName") == "Local 2"));

            LogIn("gina");
            Assert.True(Until(() => UIManager.IsOpen<PanelCreateRole>()));
            lock (second.Sync)
                Assert.True(second.Game.Accounts.ContainsKey("gina"));
            Assert.Empty(mServer.Game.Accounts);
        }
        finally
        {
            second.Stop();
        }
    }

    [Fact]
    public void KnownAccountEntersWithItsRole()
    {
        Role role = CreateRoleAndEnter("bob", "Bob");
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
        lock (mServer.Sync)
            role.Data.coin = 4321;

        Assert.Empty(Errors(() =>
        {
            LogIn("bob");
            AssertHall();
        }));
        Assert.Equal("4321", Client.Text("rootLayer/PanelHall/UnChange/gridGo/moneyGroup/Coin/Num"));
        Assert.False(UIManager.IsOpen<PanelCreateRole>());
        Assert.Single(mServer.Game.Roles);
    }

    [Fact]
    public void EmptyFilteredOrTakenRoleNameIsRefused()
    {
        CreateRoleAndEnter("carol", "Carol");
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));

        LogIn("dave");
        Assert.True(Until(() => (Client.Text(CreateRole + "inputWindow/InputField") ?? "").StartsWith("玩家")));
        // The user clears the suggested name and confirms: the panel refuses it with a tip.
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().text = "";
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        Assert.True(Until(() => TipShown("名字不能为空")));
        // A name with a word of the shipped word filter is refused the same way.
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().text = "TheGM";
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        Assert.True(Until(() => TipShown("昵称包含敏感词")));

        // The server refuses a name in use with toc_player_err_msg, whose tip shows.
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().SimulateTyping("Carol");
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        Assert.True(Until(() => TipShown("名字已被使用")));
        Assert.True(UIManager.IsOpen<PanelCreateRole>());
        Assert.Empty(mServer.Game.Accounts["dave"].Roles);
    }

    [Fact]
    public void DroppedConnectionReconnectsAndTheNextRequestIsAnswered()
    {
        CreateRoleAndEnter("erin", "Erin");
        bool answered = false;
        EventCallback onMail = () => answered = true;
        GameDispatcher.AddEventListener("ui_mail_data_update", onMail);
        try
        {
            mServer.DropConnections();
            // Sent into the dropped connection: the server never gets it, so after the reconnect
            // it is not acknowledged and the client sends it again.
            MailManager.RequestMailData();
            Assert.True(Until(() => answered), "the request is answered after the reconnect");
            Assert.True(NetLayer.Connected);
            Assert.True(UIManager.IsOpen<PanelMain>());
        }
        finally
        {
            GameDispatcher.RemoveEventListener("ui_mail_data_update", onMail);
        }
    }

    [Fact]
    public void KickOutBringsBackTheLoginScreen()
    {
        CreateRoleAndEnter("frank", "Frank");
        // The same account logs in from elsewhere.
        var other = new NetConnect();
        Assert.True(other.Connect("127.0.0.1", mServer.Port));
        other.Send(new tos_login_verify { sdkplat = "none", ext_info = "", plat_uid = "", account = "frank", other_info = new CDict() });
        try
        {
            Assert.True(Until(() => Client.Find("tipLayer/PanelTip") != null), "the kick-out tip shows");
            Assert.Equal("您的账号已在别处登录", Client.Text("tipLayer/PanelTip/bg/tipDesc/txtContent"));
            EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
            Assert.True(Until(() => Client.Find(Login + "btnLogin") != null), "the login screen is back");
            Assert.False(UIManager.IsOpen<PanelMain>());
            Assert.False(ConnectToServer.LoginVerifySuccess);
        }
        finally
        {
            other.Close();
        }
    }
}
