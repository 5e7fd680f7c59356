using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PanelTests
{
    const string Hall = "rootLayer/PanelHall/UnChange/simulateLogin/btnServer";
    const string List = "popLayer/PanelServerList/bg/";

    /// <summary>A received message, handed on as NetLayer.ProtoUpdate hands on what it reads.</summary>
    internal static void Receive(toc_base proto)
    {
        typeof(NetLayer).GetMethod("_HandleProto", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { proto });
    }

    // The camp picker pops on the POP layer over what is shown, with its mask right under it; its
    // handler for the server's recommended camp runs while it is open, not once it is closed, and
    // again when it is shown anew.
    [Fact]
    public void PopPanelHearsItsMessagesOnlyWhileOpen()
    {
        Client.Start();
        UIManager.PopPanel<PanelSelectCamp>(new string[] { "2v6" }, true);
        Assert.True(Client.RunUntil(() => UIManager.IsOpen<PanelSelectCamp>()));
        Transform panel = Client.Find("popLayer/PanelSelectCamp").transform, mask = null;
        void AssertOnTopOverItsMask()
        {
            Assert.Equal(panel.parent.childCount - 1, panel.GetSiblingIndex());
            mask = panel.parent.GetChild(panel.GetSiblingIndex() - 1);
            Assert.Equal("PanelSelectCamp_mask", mask.name);
            Assert.True(mask.gameObject.activeSelf);
        }
        AssertOnTopOverItsMask();

        Receive(new toc_player_get_recommand_camp { camp = (int)Logic.CAMP.Survivor });
        GameObject survivor = panel.Find("UnChange/btnSurvivor/Image").gameObject, killer = panel.Find("UnChange/btnKiller/Image").gameObject;
        Assert.True(survivor.activeSelf);

        EventSystem.SimulateClick(Client.Find("popLayer/PanelSelectCamp/UnChange"));
        Assert.False(UIManager.IsOpen<PanelSelectCamp>());
        Assert.False(panel.gameObject.activeSelf || mask.gameObject.activeSelf);
        Receive(new toc_player_get_recommand_camp { camp = (int)Logic.CAMP.Killer });
        Assert.True(survivor.activeSelf && !killer.activeSelf);

        UIManager.PopPanel<PanelSelectCamp>(new string[] { "2v6" }, true);
        AssertOnTopOverItsMask();
        Receive(new toc_player_get_recommand_camp { camp = (int)Logic.CAMP.Killer });
        Assert.True(killer.activeSelf && !survivor.activeSelf);
        UIManager.HidePanel<PanelSelectCamp>();
    }

    static string[] Servers()
    {
        Client.Frames(1);
        return Client.Find(List + "serverList/content").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.Find("txtServer").GetComponent<Text>().text).ToArray();
    }

    // The server picker's DataGrid shows one render per server of the tab, more or fewer as the
    // tab changes; clicking one selects it: the login screen shows it and the picker closes.
    [Fact]
    public void ServerListShowsOneItemPerServerAndReportsThePickedOne()
    {
        Client.Start();
        string file = Path.Combine(Client.Data, "serverlist.txt"), shipped = File.ReadAllText(file);
        File.WriteAllText(file, shipped.Replace("\"msg\":\"\"}", "\"msg\":\"\",\"recommend\":true},{\"id\":2,\"name\":\"Two\",\"recommend\":true},{\"id\":3,\"name\":\"Three\"}"));
        try
        {
            EventSystem.SimulateClick(Client.Find(Hall));
            Assert.True(Client.RunUntil(() => Servers().Length == 2));
            Assert.Equal(new[] { "Local", "Two" }, Servers());
            EventSystem.SimulateClick(Client.Find(List + "TabGroup/tabAll"));
            Assert.Equal(new[] { "Local", "Two", "Three" }, Servers());

            EventSystem.SimulateClick(Client.Find(List + "serverList/content").transform.GetChild(3).gameObject);
            Assert.Equal("Three", Client.Text(Hall + "/serverItem/txtName"));
            Assert.False(UIManager.IsOpen<PanelServerList>());
        }
        finally
        {
            File.WriteAllText(file, shipped);
        }
        EventSystem.SimulateClick(Client.Find(Hall));
        Assert.True(Client.RunUntil(() => Servers().Length == 0));
        EventSystem.SimulateClick(Client.Find(List + "TabGroup/tabAll"));
        Assert.Equal(new[] { "Local" }, Servers());
        EventSystem.SimulateClick(Client.Find(List + "serverList/content").transform.GetChild(1).gameObject);
        Assert.Equal("Local", Client.Text(Hall + "/serverItem/txtName"));
    }
}
