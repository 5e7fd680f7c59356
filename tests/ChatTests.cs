using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Chat from the hall's chat strip against the game server stand-in, with a second player at wire
/// level.
/// </summary>
public class ChatTests : ServerTests
{
    /// <summary>
    /// UI paths under the root canvas: Small is the chat popup, and Strip is the hall's one-line
    /// chat preview.
    /// </summary>
    const string Small = "popLayer/PanelChatSmall/frame_small/";
    const string Strip = "contentLayer/PanelMain/UnChange/viewChat/tips/";

    /// <summary>
    /// Clicking the hall's chat strip opens the popup; the wait holds until the panel reports it is
    /// open.
    /// </summary>
    static void OpenChat()
    {
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/UnChange/viewChat"));
        Assert.True(Until(() => UIManager.IsOpen<PanelChatSmall>()));
    }

    static void CloseChat()
    {
        EventSystem.SimulateClick(Client.Find(Small + "close"));
        Assert.True(Until(() => !UIManager.IsOpen<PanelChatSmall>()));
    }

    [Fact]
    public void APrivateMessageToAnOfflineRoleArrivesAtItsNextLogin()
    {
        var bob = FriendTests.OtherPlayer(mServer, "bob", "Bob");
        try
        {
            Role cara = CreateRoleAndEnter("cara", "Cara");
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
            // The stand-in sees the closed connection on its own thread.
            Assert.True(Until(() => { lock (mServer.Sync) return !mServer.Sessions.Any(s => s.Role == cara && s.Socket != null); }));
            // Bob follows Cara first and then writes on the friend channel while she is offline.
            bob.Send(new tos_friend_follow_player { playerId = cara.Id });
            bob.Send(new tos_player_chat { channel = (int)CHAT_CHANNEL.CC_FRIEND, playerid = cara.Id, msg = "see you", other_info = new ChatOtherInfo { vcode = "" } });
            Assert.True(Until(() => { lock (mServer.Sync) return cara.OfflineChat.Count == 1; }), "the message is kept");

            LogIn("cara");
            AssertHall();
            OpenChat();
            // The friend tab's bubble shows the number of unread messages.
            Assert.True(Until(() => Client.Text(Small + "grid/ToggleFriend/bubble/Text") == "1"), "the friend tab counts the message");
            EventSystem.SimulateClick(Client.Find(Small + "grid/ToggleFriend"));
            string item = Small + "chat/player/ScrollDataPlayer/content/ItemPlayerInfo(Clone)";
            Assert.True(Until(() => Client.Text(item + "/txt_name") == "Bob"));
            EventSystem.SimulateClick(Client.Find(item));
            // The message is shown wrapped in white colour markup.
            Assert.Equal("<color='#FFFFFF'>see you</color>", Client.Text(Small + "chat/chat_view/chat_info/content/ItemChat(Clone)/chat"));
            Assert.True(Until(() => { lock (mServer.Sync) return cara.OfflineChat.Count == 0; }), "the client confirms it read them");

            // The answer goes to Bob, online, with the filtered word masked.
            Assert.True(Until(() => Client.Find(Small + "input/InputField").GetComponent<InputField>().enabled));
            // The reply includes the word "gm", which is expected to come out masked as a single
            // asterisk.
            Client.Find(Small + "input/InputField").GetComponent<InputField>().SimulateTyping("gm, thanks");
            EventSystem.SimulateClick(Client.Find(Small + "input/send_back"));
            toc_player_chat_msg answer = null;
            // Recv may hand back other packets first; the `as` cast drops them, and `??` keeps the
            // first chat message once it has arrived.
            Assert.True(Until(() => (answer = answer ?? bob.Recv() as toc_player_chat_msg) != null), "Bob gets the answer");
            Assert.Equal("*, thanks", answer.msg);
            CloseChat();
        }
        finally
        {
            bob.Close();
        }
    }

    [Fact]
    public void WorldChatBelowTheLevelIsRefused()
    {
        var bob = FriendTests.OtherPlayer(mServer, "bob", "Bob");
        try
        {
            CreateRoleAndEnter("dora", "Dora");
            OpenChat();
            // Below level 2 the placeholder states the requirement and the input stays disabled.
            Assert.True(Until(() => Client.Text(Small + "input/InputField/Placeholder") == "Lv.2开启世界频道发言"));
            Assert.False(Client.Find(Small + "input/InputField").GetComponent<InputField>().enabled);
            // A send that gets past the window is refused by the server.
            NetChatData.SndChatInfo((int)CHAT_CHANNEL.CC_LOCALSERVER, 0, "hello", "", 0);
            Assert.True(Until(() => TipShown("Lv.2开启世界频道发言")));
            Assert.Empty(NetChatData.m_lstLocalServerChatRcds);
            CloseChat();

            // A role of the level speaks to every role online; the hall's strip shows it.
            lock (mServer.Sync)
                mServer.Game.Roles.Single(r => r.Data.name == "Bob").Data.level = 2;
            bob.Send(new tos_player_chat { channel = (int)CHAT_CHANNEL.CC_LOCALSERVER, msg = "hello all", other_info = new ChatOtherInfo { vcode = "" } });
            // The strip shows the latest world line as "name: text", and its channel label shows
            // the world channel.
            Assert.True(Until(() => Client.Text(Strip + "linetest") == "Bob: hello all"));
            Assert.Equal("世界", Client.Text(Strip + "channel/Text"));
        }
        finally
        {
            bob.Close();
        }
    }

    [Fact]
    public void ALinkInAChatMessageOpensItsPanel()
    {
        var bob = FriendTests.OtherPlayer(mServer, "bob", "Bob");
        try
        {
            CreateRoleAndEnter("eve", "Eve");
            lock (mServer.Sync)
                mServer.Game.Roles.Single(r => r.Data.name == "Bob").Data.level = 2;
            // The message carries a link tag, which the strip shows as raw text.
            bob.Send(new tos_player_chat { channel = (int)CHAT_CHANNEL.CC_LOCALSERVER, msg = "see <a=mall>商城</a>", other_info = new ChatOtherInfo { vcode = "" } });
            Assert.True(Until(() => Client.Text(Strip + "linetest") == "Bob: see <a=mall>商城</a>"));
            OpenChat();
            // The chat panel renders the tag as a clickable child object, link_0.
            string link = Small + "chat/chat_view/chat_info/content/ItemChat(Clone)/chat/link_0";
            Assert.True(Until(() => Client.Find(link) != null));
            EventSystem.SimulateClick(Client.Find(link));
            Assert.True(Until(() => UIManager.IsOpen<PanelMall>()));
            CloseChat();
            // Back from the mall to the hall, leaving the UI as the next test expects.
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelMall/UnChange/btnBack"));
            AssertHall();
        }
        finally
        {
            bob.Close();
        }
    }
}
