using System;
using System.IO;
using System.Linq;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Internal;
using Xunit;

/// <summary>
/// The GM panel (the immediate-mode GUI on the Driver) as a GM account reaches it, and what it runs.
/// </summary>
public class GmTests : ServerTests, IDisposable
{
    const string Win = "GM 面板/";

    /// <summary>The panel goes with the test: the next account gets its own, and the UI its input.</summary>
    public new void Dispose()
    {
        CloseGmPanel();
        base.Dispose();
    }

    // A GM account's single game: the classic rule on the test map, as the killer, sped up, to the
    // result screen, and its return button back to the hall.
    [Fact]
    public void GmSingleGameRunsToTheResultAndReturnsToTheHall()
    {
        CreateRoleAndEnter("u_001", "Alice");
        Assert.True(Until(() => IMGUI.Has("GUI/GM")), "the server's GM list puts up the GM button");
        Gui("GM");
        Gui(Win + "GM/...");
        Gui(Win + "单人模式/...");
        Gui(Win + "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000开始战斗");
        Assert.True(Client.RunUntil(() => Driver.singleton.InBattle() && UIManager.IsOpen<PanelBattle>()));
        Assert.Equal("1001", Driver.singleton.mViewGame.MapId);
        Gui("GM");
        Gui(Win + "向上");
        Gui(Win + "向上");
        Gui(Win + "录像/...");
        Gui(Win + "16倍速");
        Gui(Win + "X");

        for (int i = 0; i < 3000 && !UIManager.IsOpen<PanelBalance>(); i++)
            Client.Frames(1);
        Assert.False(Driver.singleton.mViewGame.Game.IsRunning);
        Assert.True(UIManager.IsOpen<PanelBalance>(), "the result shows");
        EventSystem.SimulateClick(Client.Find("popLayer/PanelBalance/Top/btnReturn"));
        AssertHall();
        Assert.False(Driver.singleton.InBattle());
    }

    // Ten clicks in settings put up the GM panel's keypad for an account the server does not name;
    // a wrong password leaves the keypad up and the panel shut.
    [Fact]
    public void WrongGmPasswordKeepsThePanelShut()
    {
        CreateRoleAndEnter("bob", "Bob");
        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnSetting"));
        Assert.True(Until(() => Client.Find("popLayer/PanelSetting/bg/GM") != null));
        for (int i = 0; i < 9; i++)
            EventSystem.SimulateClick(Client.Find("popLayer/PanelSetting/bg/GM"));
        Client.Frames(2);
        Assert.False(IMGUI.Has("GUI/Enter"));
        EventSystem.SimulateClick(Client.Find("popLayer/PanelSetting/bg/GM"));
        Client.Frames(2);
        Assert.True(IMGUI.Has("GUI/Enter"), "the keypad shows");

        foreach (string key in new[] { "1", "2", "3", "Enter" })
            Gui(key);
        Assert.True(IMGUI.Has("GUI/Enter"));
        Assert.False(IMGUI.Has("GUI/GM"));
        Assert.False(IMGUI.Has("GUI/" + Win + "X"));
    }

    const string StartSingle = Win + "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000开始战斗";

    // The GM's record of a single game (saved under the persistent folder's Rec/) plays back to its
    // last recorded frame with the same state: the survivor walked forward, stopped and last used
    // an item, and the replay walks him to the same place and uses it up as the game did; a
    // damaged record is refused with the code's error.
    [Fact]
    public void RecordedGameReplaysToTheSameFinalState()
    {
        CreateRoleAndEnter("u_001", "Alice");
        Assert.True(Until(() => IMGUI.Has("GUI/GM")));
        Gui("GM");
        Gui(Win + "GM/...");
        Gui(Win + "单人模式/...");
        Gui(Win + "2001");
        Gui(StartSingle);
        Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null));
        // The hold at the start lasts until the view's ready cast, once the entrance has played.
        Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame.MyViewActor.Actor.CanMove));
        V3 born = Driver.singleton.mViewGame.MyViewActor.Actor.Pos;
        Input.SetKey(KeyCode.W, true);
        Client.Frames(30);
        Input.SetKey(KeyCode.W, false);
        Client.Frames(30);
        IActor me = Driver.singleton.mViewGame.MyViewActor.Actor;
        V3 stop = me.Pos;
        Assert.True((stop - born).Magnitude() > 1, "the survivor walked");
        const string count = "contentLayer/PanelBattle/Skill/Item/imgCount/Text";
        Assert.Equal("3", Client.Text(count));
        Input.SetKey(KeyCode.C, true);
        Client.Frames(1);
        Input.SetKey(KeyCode.C, false);
        Assert.True(Client.RunUntil(() => Client.Text(count) == "2"), "the item is used");

        string rec = Path.Combine(Application.persistentDataPath, "Rec");
        if (Directory.Exists(rec))
            Directory.Delete(rec, true);
        Gui("GM");
        Gui(Win + "向上");
        Gui(Win + "向上");
        Gui(Win + "录像/...");
        Gui(Win + "保存录像");
        Assert.True(Client.RunUntil(() => Directory.Exists(rec) && Directory.GetFiles(rec, "*.rec").Length == 1));
        string file = Directory.GetFiles(rec, "*.rec").Single();
        Client.Frames(2);

        Gui(Win + Path.GetFileNameWithoutExtension(file));
        Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.IsRecord == true));
        ViewGame replay = Driver.singleton.mViewGame;
        for (int i = 0; i < 3000 && replay.IsRecord; i++)
            Client.Frames(1);
        Assert.False(replay.IsRecord, "the replay reaches its last command");
        Assert.Equal(stop, replay.MyViewActor.Actor.Pos);
        Client.Frames(30);
        Assert.Equal("2", Client.Text(count));

        // A damaged record: its first command's length runs past the file.
        File.WriteAllBytes(file, File.ReadAllBytes(file).Take(9).ToArray());
        Assert.Contains(Errors(() => Gui(Win + Path.GetFileNameWithoutExtension(file))), e => e.Contains("Exception"));
        Assert.Same(replay, Driver.singleton.mViewGame);
    }

    // The GM's logic debugger finds the live-config tool on loopback; the tool reads the tables and
    // sends one back, and the logic reads the new one.
    [Fact]
    public void LiveConfigToolReplacesATable()
    {
        var tool = new LogicConfigTool();
        tool.Start();
        try
        {
            CreateRoleAndEnter("u_001", "Alice");
            Assert.True(Until(() => IMGUI.Has("GUI/GM")));
            Gui("GM");
            Gui(Win + "测试/...");
            IMGUI.Type("GUI/" + Win + "连接逻辑调试/IP地址 127.0.0.1");
            Client.Frames(1);
            Gui(Win + "连接逻辑调试");
            Assert.Contains(IMGUI.Lines, l => l.EndsWith("成功连接调试！"));
            Assert.True(tool.WaitConnected(5000));

            string skills = tool.GetCfg()["ConfigSkillCast"];
            Assert.False(ConfigMgr.GetTextCfg<ConfigSkillCast>().Has(99));
            tool.SetCfg("ConfigSkillCast", skills + "99\tCastSelfBuff\tSkill\n");
            Assert.True(Until(() => ConfigMgr.GetTextCfg<ConfigSkillCast>().Has(99)), "the table is reloaded");
            tool.SetCfg("ConfigSkillCast", skills);
            Assert.True(Until(() => !ConfigMgr.GetTextCfg<ConfigSkillCast>().Has(99)));
        }
        finally
        {
            tool.Stop();
        }
    }
}
