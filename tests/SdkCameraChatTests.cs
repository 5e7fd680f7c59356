using System.Linq;
using FNSDK;
using UnityEngine;
using Xunit;

public class SdkCameraChatTests
{
    // An offline battle as the killer: the entrance is shot in third person, the camera FollowRadius
    // behind the slot over the body; then ViewGame switches to first person over 0.3 s: the arm draws
    // in step by step, and once in, the actor is in first person with the FP camera on.
    [Fact]
    public void KillerCameraGoesFromThirdToFirstPersonAfterTheEntrance()
    {
        Client.Start();
        Driver.singleton.StartGame("1001", 1002, "Classic_1");
        try
        {
            Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null));
            ViewGame game = Driver.singleton.mViewGame;
            ViewActor me = game.MyViewActor;
            SceneCamera cam = game.SceneCamera;
            Client.Frames(1);
            Assert.Equal(PersionView.TP, me.CurPv);
            Assert.False(game.FPCamera.Enable);
            Vector3 behind = Quaternion.Euler(cam.EulerAngles) * new Vector3(0, 0, -cam.FollowRadius);
            Assert.True(me.Body.position + new Vector3(0, cam.HeightOffset, 0) + behind == cam.Position);

            Assert.True(Client.RunUntil(() => Vector3.Distance(cam.Position, cam.TranSlot.position) < cam.FollowRadius - 0.01f));
            Assert.InRange(Vector3.Distance(cam.Position, cam.TranSlot.position), 0.5f, cam.FollowRadius);
            Assert.True(Client.RunUntil(() => me.CurPv == PersionView.FP));
            Assert.True(cam.TranSlot.position == cam.Position);
            Assert.True(game.FPCamera.Enable);
        }
        finally
        {
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Client.RunUntil(() => Client.Find("rootLayer/PanelHall/UnChange/simulateLogin/btnLogin") != null);
        }
    }

    static void Arrive(int channel, long from, string msg)
    {
        var proto = new toc_player_chat_msg { channel = channel, from = from, msg = msg, info = new ChatPlayerInfo { name = "P" + from } };
        PanelTests.Receive(proto);
    }

    // Chat messages from the server land in their channel's records, newest first, and as tips on
    // the strip of their channel (world and private on the hall's, the others on the room's), at
    // most 3; a private one from a stranger marks him unread; battle quick messages only go to the
    // battle views.
    [Fact]
    public void ReceivedChatLandsInItsChannelAndTips()
    {
        Client.Start();
        for (int i = 1; i <= 4; i++)
            Arrive((int)CHAT_CHANNEL.CC_LOCALSERVER, 7001, "world " + i);
        Assert.Equal("world 4", NetChatData.m_lstLocalServerChatRcds[0].m_strChatInfo);
        Assert.Equal("P7001", NetChatData.m_lstLocalServerChatRcds[0].m_strName);
        Assert.Equal(new[] { "world 2", "world 3", "world 4" }, NetChatData.GetChatMsgTips(CHAT_CHANNEL.CC_LOCALSERVER).Select(t => t.m_strChatMsg));

        Arrive((int)CHAT_CHANNEL.CC_ROOM, 7002, "room");
        Assert.Equal("room", NetChatData.m_lstRoomChatRcds[0].m_strChatInfo);
        Assert.Equal("room", NetChatData.GetChatMsgTips(CHAT_CHANNEL.CC_ROOM).Last().m_strChatMsg);
        Assert.Equal("world 4", NetChatData.GetChatMsgTips(CHAT_CHANNEL.CC_FRIEND).Last().m_strChatMsg);

        Arrive((int)CHAT_CHANNEL.CC_FRIEND, 7003, "psst");
        Assert.Equal("psst", NetChatData.GetPersonChatRcds(7003)[0].m_strChatInfo);
        Assert.Contains(7003L, NetChatData.m_lstHasMsgPlayerId);
        Assert.Equal("psst", NetChatData.m_lastMsg.m_strChatMsg);

        Arrive((int)CHAT_CHANNEL.CC_FIGHT_KILLER, 7004, "1");
        Assert.Equal("psst", NetChatData.m_lastMsg.m_strChatMsg);
        Assert.DoesNotContain(NetChatData.m_lstFightChatRcds, r => r.m_iPlayerId == 7004);
    }
}
