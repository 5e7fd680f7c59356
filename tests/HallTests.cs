using Xunit;

/// <summary>
/// The hall's home against the game server stand-in: the goto actions, the operator's TV
/// notice and a new mail's red dot.
/// </summary>
public class HallTests : ServerTests
{
    [Fact]
    public void TheHallGoesWhereToldAndShowsWhatTheServerPushes()
    {
        Role role = CreateRoleAndEnter("hugo", "Hugo");
        Assert.True(UIManager.GotoPanel("ShowPanel#PanelBag"));
        Assert.True(Until(() => UIManager.IsOpen<PanelBag>()));
        Assert.False(UIManager.GotoPanel("nowhere"));
        UIManager.ShowPanel<PanelMain>();

        // The mail dot goes out once the mailbox is read and taken, and a new mail lights it again.
        lock (mServer.Sync)
            role.Mails.Clear();
        MailManager.RequestMailData();
        const string Dot = "rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnMail/bubble";
        Assert.True(Until(() => Client.Find(Dot) == null));
        lock (mServer.Sync)
        {
            mServer.Game.Operate("notice 今晚维护");
            mServer.Game.Operate("mail Hugo - 公告");
        }
        Assert.True(Until(() => Client.Text("tvLayer/PanelTv/bg/mask/txtMsg") == "今晚维护"), "the TV shows the notice");
        Assert.True(Until(() => Client.Find(Dot) != null), "the new mail lights the dot");
    }
}
