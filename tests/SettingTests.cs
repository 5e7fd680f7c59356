using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Internal;
using Xunit;

/// <summary>
/// PanelSetting from the hall's settings button: what the user sets goes to PlayerPrefs and to disk
/// when the application quits, and reset to default brings the table's defaults back.
/// </summary>
public class SettingTests : ServerTests
{
    const string Setting = "popLayer/PanelSetting/bg/";

    [Fact]
    public void ASettingIsWrittenOnQuitAndResetToDefaultRestoresIt()
    {
        CreateRoleAndEnter("sam", "Sam");
        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnSetting"));
        Assert.True(Until(() => Client.Find(Setting + "Volumn/Slider") != null));
        EventSystem.SimulateClick(Client.Find(Setting + "btnDefault"));
        EventSystem.SimulateDrag(Client.Find(Setting + "Volumn/Slider"), new Vector2(-30, 0));
        EventSystem.SimulateClick(Client.Find(Setting + "GraphicSetting/2"));
        Assert.Equal("0.5", Client.Text(Setting + "Volumn/Value"));

        // The application quits: the settings reach the file that the next start reads.
        PlayerLoop.Quit();
        string[] saved = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
        Assert.Contains("Volumn\tf\t0.5", saved);
        Assert.Contains("GraphicSetting\tf\t2", saved);

        EventSystem.SimulateClick(Client.Find(Setting + "btnDefault"));
        Assert.Equal("0.8", Client.Text(Setting + "Volumn/Value"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("GraphicSetting"));
        EventSystem.SimulateClick(Client.Find(Setting + "btnClose"));
    }
}
