using System;
using System.Linq;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The login path through the client's own code (Driver, PanelHall, NetLayer) against the game
/// server stand-in.
/// </summary>
public class LoginTests : ServerTests
{
    [Fact]
    public void NewAccountCreatesARoleAndReachesTheHall()
    {
        Role role = null;
        // Errors collects the errors logged while the action runs, so the whole path from login to
        // hall must log none.
        Assert.Empty(Errors(() => role = CreateRoleAndEnter("alice", "Alice")));
        Assert.Equal("Alice", role.Data.name);
        Assert.Equal(PlayerSystem.roleId, role.Id);
        Assert.False(UIManager.IsOpen<PanelCreateRole>());
    }

    [Fact]
    public void ARetryAfterTheServerListFailsToLoadGoesOnWithTheLogin()
    {
        // Deleting the shipped server list makes its load fail. The text is kept so the finally
        // block can restore the file even if an assert fails.
        string file = System.IO.Path.Combine(Client.Data, "serverlist.txt"), text = System.IO.File.ReadAllText(file);
        System.IO.File.Delete(file);
        try
        {
            LogIn("rhea");
            Assert.True(Until(() => Client.Text("tipLayer/PanelTip/bg/tipDesc/txtContent") == "服务器列表加载失败"));
            // The file is back before OK is clicked, so the retry finds the list and the login
            // goes on to role creation.
            System.IO.File.WriteAllText(file, text);
            EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
            Assert.True(Until(() => UIManager.IsOpen<PanelCreateRole>()), "the login goes on");
        }
        finally { System.IO.File.WriteAllText(file, text); }
    }

    [Fact]
    public void SdkLoginFromTheLoginButtonReachesTheHall()
    {
        // Logged out of the SDK (login-state code 5), the login button starts the SDK's login.
        SdkManager.Instance.Logout();
        // The login screen without an account field shows the SDK flow, which has no typed
        // account.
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
        // The role is created under the name the SDK reports first, so switching users must log in
        // as a different uid.
        CreateRoleAndEnter("u_001", "Una");
        SdkManager.Instance.SwitchUser();
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null), "the login screen is back");
        Assert.False(UIManager.IsOpen<PanelMain>());

        EventSystem.SimulateClick(Client.Find(Login + "btnLogin"));
        Assert.True(Until(() => UIManager.IsOpen<PanelCreateRole>()), "the other user has no role yet");
        // The second login comes from the SDK's switched user, and its account holds no role.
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
            // Returns null until the list content exists and holds a Text with that exact name, so
            // it can be polled in Until.
            Func<string, Text> item = name => Client.Find(list + "serverList/content")?.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text == name);
            Assert.True(Until(() => item("Local") != null));
            EventSystem.SimulateClick(Client.Find(list + "TabGroup/tabAll"));
            Assert.True(Until(() => item("Local 2") != null), "all servers are listed");
            // The click goes to the text's parent object, which holds the item's button.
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
            // Stopped in finally so that a failed assert does not leave the second server running.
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
        // None of the three refused names created a role for the account.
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
            // After the kick the client counts its login as no longer verified.
            Assert.False(ConnectToServer.LoginVerifySuccess);
        }
        finally
        {
            // Closed in finally so the extra connection does not outlive the test.
            other.Close();
        }
    }
}
