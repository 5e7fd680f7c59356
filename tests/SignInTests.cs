using System.Linq;
using Xunit;

/// <summary>
/// The sign-in (SignInManager, PanelNewbieSignIn, PanelMonthSign) against the game server stand-in.
/// </summary>
public class SignInTests : ServerTests
{
    const string Newbie = "tvLayer/PanelNewbieSignIn/bg/";

    [Fact]
    public void TheHallAsksTheSignInDataAndOpensTheNewbieSignInToSignDayOne()
    {
        Assert.Empty(Errors(() => CreateRoleAndEnter("sam", "Sam")));
        Assert.True(Until(() => UIManager.IsOpen<PanelNewbieSignIn>()), "the newbie sign-in opens on entering the hall");
        Assert.Equal("签到", Client.Text(Newbie + "btnSignIn/Text"));
        Assert.NotNull(Client.Find(Newbie + "rewardList/signIn_1/checkEffect/UI_xuanzhong(Clone)"));
        Assert.True(SignInManager.mDailySignIn.canSignin);
        Assert.Empty(SignInManager.mDailySignIn.days);
    }
}
