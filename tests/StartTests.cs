using System.IO;
using UnityEngine.EventSystems;
using Xunit;

public class StartTests
{
    const string Login = "rootLayer/PanelHall/UnChange/simulateLogin/";

    // The client starts from its Driver up to the login screen; with the shipped server list
    // unreadable it says so and offers a retry, which then shows the list's server.
    [Fact]
    public void DriverStartsTheClientToTheLoginScreen()
    {
        bool fresh = Driver.singleton == null;
        Client.Start(withServerList: false);
        if (fresh)
        {
            Assert.True(Client.RunUntil(() => Client.Find("tipLayer/PanelTip") != null));
            Assert.Equal("服务器列表加载失败", Client.Text("tipLayer/PanelTip/bg/tipDesc/txtContent"));
            Assert.NotEqual("Local", Client.Text(Login + "btnServer/serverItem/txtName"));

            File.Copy(Path.Combine(Battle.Assets, "serverlist.txt"), Path.Combine(Client.Data, "serverlist.txt"));
            EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
        }
        Assert.True(Client.RunUntil(() => Client.Text(Login + "btnServer/serverItem/txtName") == "Local"));
        // The platform SDK is on: its login takes the account, so the screen has no account box.
        Assert.Null(Client.Find(Login + "inputAccount"));
        Assert.NotNull(Client.Find(Login + "btnLogin"));
        Assert.NotNull(Client.Find(Login + "btnNotice"));
    }
}
