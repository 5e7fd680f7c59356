using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The hero screens and the mall from the hall's buttons against the game server stand-in: a skill
/// upgrade paid in skill points, a skin bought in the mall, and what the client and the stand-in
/// refuse (an upgrade without points, a purchase that vounch cannot make up).
/// </summary>
public class HeroMallTests : ServerTests
{
    /// <summary>
    /// Path prefixes into the scene's UI hierarchy; each is joined with child names, so a renamed
    /// object in the prefabs breaks every lookup that uses its prefix.
    /// </summary>
    const string Bar = "rootLayer/PanelHall/UnChange/gridGo/moneyGroup/";
    const string HeroList = "contentLayer/PanelHeroList/bg/heroList/content/heroItem(Clone)";
    const string Info = "popLayer/PanelHeroInfo/bg/Right/viewHeroInfo/heroSkill/skillList/content/";
    const string Skill = "popLayer/PanelHeroSkill/bg/";
    const string Mall = "contentLayer/PanelMall/bg/";
    const string Confirm = "popLayer/PanelConfirmTip/bg/";

    /// <summary>
    /// The path is resolved at the moment of the click, so a panel that has not opened yet gives
    /// Click nothing to find; that is why clicks on a newly opened panel mostly follow an Until.
    /// </summary>
    static void Click(string path) => EventSystem.SimulateClick(Client.Find(path));

    /// <summary>From the hall, the mall's props tab and its rename card (50 coin).</summary>
    static void OpenTheRenameCard()
    {
        Click("contentLayer/PanelMain/right/btnMall");
        // The mall opens over later frames, so the tab is waited for before it is clicked.
        Assert.True(Until(() => Client.Find(Mall + "ToggleList/content/tabPref") != null));
        Click(Mall + "ToggleList/content/tabPref");
        string card = Mall + "viewMallPref/prefList/content/ItemMallWareRender(Clone)/scaleGo/btnBuy";
        // Waiting for the price text both proves the card costs 50 coin and ensures the list is
        // filled before its buy button is clicked.
        Assert.True(Until(() => Client.Text(card + "/money") == "50"));
        Click(card);
    }

    [Fact]
    public void UpgradingASkillTakesItsPointsAndRaisesItsLevelAndWithoutPointsIsRefused()
    {
        Role role = CreateRoleAndEnter("hana", "Hana");
        Click("contentLayer/PanelMain/bottom/bg/btnGroup/btnHero");
        Assert.True(Until(() => Client.Text(HeroList + "/scaleGo/btnBuy/Text") == "逃生者"));
        Click(HeroList);
        Assert.True(Until(() => Client.Text(Info + "skillItem_0/bg/levelbg/Text") == "1/3"));
        Click(Info + "skillItem_0");
        Assert.True(Until(() => Client.Text(Skill + "Right/Title/txtLevel") == "等级：1/3"));

        Click(Skill + "Right/imgUpgrade");
        Assert.True(Until(() => Client.Text(Skill + "Right/Title/txtLevel") == "等级：2/3"), "the skill goes up a level");
        // The first upgrade costs one skill point and 100 coin; both show on the hall's money bar.
        Assert.Equal((ServerData.StartSkillPoint - 1).ToString(), Client.Text(Bar + "SkillPoint/Num"));
        Assert.Equal((ServerData.StartCoin - 100).ToString(), Client.Text(Bar + "Coin/Num"));
        lock (mServer.Sync)
            Assert.Equal(20012, role.Heroes.Single(h => h.heroid == 2001).skill_list[0].skillid);

        // The next level costs the last 2 points; then the other skill's point is missing.
        Click(Skill + "Right/imgUpgrade");
        // With the level at 3/3 and the bar at 0, the asserts imply three starting points: one for
        // level 2 and two for level 3.
        Assert.True(Until(() => Client.Text(Skill + "Right/Title/txtLevel") == "等级：3/3"));
        Assert.Equal("0", Client.Text(Bar + "SkillPoint/Num"));
        Click(Skill + "skillList/content/skillInfo_1");
        Assert.True(Until(() => Client.Text(Skill + "Right/Title/txtName") == "坚韧"));
        Click(Skill + "Right/imgUpgrade");
        Assert.True(Until(() => TipShown("消耗资源不足")), "the client refuses the upgrade");
        // The tip alone could appear before a late reply; the extra frames let any such reply land
        // before the unchanged level is checked.
        Client.Frames(10);
        Assert.Equal("等级：1/2", Client.Text(Skill + "Right/Title/txtLevel"));
        lock (mServer.Sync)
            Assert.Equal(1, role.Heroes.Single(h => h.heroid == 2001).skill_list[1].cur_level);

        // Backing out through each panel in turn returns to the hall, where the test ends.
        Click("popLayer/PanelHeroSkill/UnChange/btnBack");
        Click("popLayer/PanelHeroInfo/UnChange/btnBack");
        Click("contentLayer/PanelHeroList/UnChange/btnBack");
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    [Fact]
    public void ABoughtSkinTakesItsPriceAndShowsOwnedAndVounchThatCannotMakeUpTheShortfallIsRefused()
    {
        Role role = CreateRoleAndEnter("sven", "Sven");
        Click("contentLayer/PanelMain/right/btnMall");
        Assert.True(Until(() => Client.Find(Mall + "ToggleList/content/tabSkin") != null));
        Click(Mall + "ToggleList/content/tabSkin");
        string skin = Mall + "viewMallSkin/skinList/content/ItemMallHeroRender(Clone)/scaleGo/";
        Assert.True(Until(() => Client.Text(skin + "Top/Price/moneyGrid/money1/Num") == "200"));
        Click(skin + "Buttom/btnBuy");
        Assert.True(Until(() => Client.Find("popLayer/PanelBuySkin/bg/btnGroup/btnCash") != null));
        Click("popLayer/PanelBuySkin/bg/btnGroup/btnCash");
        // The confirm text may be null before the panel fills in, so it is replaced by an empty
        // string before Contains.
        Assert.True(Until(() => (Client.Text(Confirm + "txtNormal") ?? "").Contains("夜行-夜行者")));
        Click(Confirm + "btnGroup/btnOK");

        // The confirm panel must close and the coin must drop by exactly the skin's 200, both in
        // one condition.
        Assert.True(Until(() => Client.Find(Confirm) == null && Client.Text(Bar + "Coin/Num") == (ServerData.StartCoin - 200).ToString()), "the price is taken");
        Assert.True(Until(() => UIManager.IsOpen<PanelRewardHeroTip>()), "the skin card shows");
        Click("tipLayer/PanelRewardHeroTip/bg/btnGroup/btnEquip");
        Assert.True(Until(() => PlayerSystem.heroData[2001].skin_id == 2002), "the card equips the skin");
        Click("tipLayer/PanelRewardHeroTip/bg/btnGroup/btnOK");
        Click(Mall + "viewMallSkin/skinFilter");
        Assert.True(Until(() => Client.Find(skin + "Buttom/Have") != null), "the skin shows as owned");
        lock (mServer.Sync)
        {
            Assert.Contains(role.Items, i => i.item_id == 2002 && i.time_limit == 0);
            Assert.Equal(1, role.MallRecords.Single(r => r.mall_id == 203).buy_cnt);
            Assert.Equal(2002, role.Heroes.Single(h => h.heroid == 2001).skin_id);
        }
        // A skin is bought once: the stand-in refuses a second purchase and takes nothing.
        NetLayer.Send(new tos_player_mall_buy_item { mall_id = 203, cnt = 1, money_type = "coin" });
        Assert.True(Until(() => TipShown("已拥有该商品")));
        lock (mServer.Sync)
            Assert.Equal(ServerData.StartCoin - 200, role.Data.coin);

        // The killer costs 30 diamonds: with none, 20 vounch cannot make up 30.
        Click(Mall + "ToggleList/content/tabHero");
        string hero = Mall + "viewMallHero/heroList/content/ItemMallHeroRender(Clone)/scaleGo/";
        // The money2 slot carries the diamond price of 30, against 20 vounch and no diamonds.
        Assert.True(Until(() => Client.Text(hero + "Top/Price/moneyGrid/money2/Num") == "30"));
        Click(hero + "Buttom/btnBuy");
        Assert.True(Until(() => Client.Find("popLayer/PanelBuyHero/bg/btnGroup/btnCash") != null));
        Click("popLayer/PanelBuyHero/bg/btnGroup/btnCash");
        Assert.True(Until(() => TipShown("您的钻石和可替代支付的点券不足")));
        // The refusal comes before any confirm panel, so nothing is offered to accept.
        Assert.Null(Client.Find(Confirm));
        Click("contentLayer/PanelMall/UnChange/btnBack");
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    /// <summary>
    /// Buying 21 rename cards at 50 coin each comes to 21 × 50 = 1050. Since the coin bar ends at
    /// 0, the role had 1000 coin and is 50 short, which at 10 coin per vounch is 50 / 10 = 5
    /// vounch.
    /// </summary>
    [Fact]
    public void AShortfallIsMadeUpInVounchAtTheExchangeRatio()
    {
        Role role = CreateRoleAndEnter("vera", "Vera");
        OpenTheRenameCard();
        Assert.True(Until(() => Client.Find("tvLayer/PanelItemInfo/bg/CntSlider/Slider") != null));
        // 21 rename cards cost 1050 coin: the missing 50 is 5 vounch at coin#10.
        Client.Find("tvLayer/PanelItemInfo/bg/CntSlider/Slider").GetComponent<UnityEngine.UI.Slider>().value = 21;
        Click("tvLayer/PanelItemInfo/bg/btnBuy");
        // Matching ">5<" finds the 5 as a whole value between tags, so a text showing 50 or 15
        // would not pass.
        Assert.True(Until(() => (Client.Text(Confirm + "txtReplace") ?? "").Contains(">5<")), "the confirm offers 5 vounch");
        Click(Confirm + "btnGroup/btnOK");

        // Both bar values must hold at once: the coin is fully spent and exactly 5 vounch are
        // taken.
        Assert.True(Until(() => Client.Text(Bar + "Vounch/Num") == (ServerData.StartVounch - 5).ToString() && Client.Text(Bar + "Coin/Num") == "0"));
        // The client's bag must hold the 21 cards as one stack of item 7001.
        Assert.True(Until(() => BagModel.Bag.Any(i => i.item_id == 7001 && i.item_cnt == 21)));
        lock (mServer.Sync)
            Assert.Equal(ServerData.StartVounch - 5, role.Data.vounch);
        Assert.True(Until(() => UIManager.IsOpen<PanelRewardItemTip>()));
        Click("tipLayer/PanelRewardItemTip/bg/btnOK");
        Click("contentLayer/PanelMall/UnChange/btnBack");
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    /// <summary>
    /// Two quick taps on the confirm's OK button must buy only one rename card.
    /// </summary>
    [Fact]
    public void ASecondTapOnTheConfirmBuysNothingMore()
    {
        Role role = CreateRoleAndEnter("otto", "Otto");
        OpenTheRenameCard();
        Assert.True(Until(() => Client.Find("tvLayer/PanelItemInfo/bg/btnBuy") != null));
        Click("tvLayer/PanelItemInfo/bg/btnBuy");
        Assert.True(Until(() => Client.Find(Confirm + "btnGroup/btnOK") != null));
        Click(Confirm + "btnGroup/btnOK");
        Click(Confirm + "btnGroup/btnOK");
        Assert.True(Until(() => UIManager.IsOpen<PanelRewardItemTip>()));
        System.Threading.Thread.Sleep(300);
        Client.Frames(10);
        lock (mServer.Sync)
            Assert.Equal(ServerData.StartCoin - 50, role.Data.coin);
    }

    /// <summary>
    /// Ada buys the skin as a gift for Gus. The 200 coin comes off Ada's bar, and the skin arrives
    /// as an attachment in Gus's mail rather than among Ada's items.
    /// </summary>
    [Fact]
    public void ASkinSentToAFriendIsPaidByTheSenderAndArrivesInTheFriendsMail()
    {
        Role sender = CreateRoleAndEnter("ada", "Ada");
        // Returning to login after each role lets the next role be created and the follows be set
        // while no client is in the game.
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
        Role friend = CreateRoleAndEnter("gus", "Gus");
        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
        lock (mServer.Sync)
        {
            sender.Follows.Add(friend.Id);
            friend.Follows.Add(sender.Id);
        }
        LogIn("ada");
        AssertHall();

        Click("contentLayer/PanelMain/right/btnMall");
        Assert.True(Until(() => Client.Find(Mall + "ToggleList/content/tabSkin") != null));
        Click(Mall + "ToggleList/content/tabSkin");
        string skin = Mall + "viewMallSkin/skinList/content/ItemMallHeroRender(Clone)/scaleGo/Buttom/btnBuy";
        Assert.True(Until(() => Client.Find(skin) != null));
        Click(skin);
        Assert.True(Until(() => Client.Find("popLayer/PanelBuySkin/bg/btnGroup/btnGift") != null));
        Click("popLayer/PanelBuySkin/bg/btnGroup/btnGift");
        string row = "popLayer/PanelSendSkin/bg/friendList/content/friendItem(Clone)/";
        Assert.True(Until(() => Client.Text(row + "txtName") == "Gus"));
        Click(row + "btnSend");
        // This confirm opens on tvLayer, not popLayer, so the Confirm prefix does not reach it.
        Assert.True(Until(() => (Client.Text("tvLayer/PanelConfirmTip/bg/txtNormal") ?? "").Contains("购买并赠送")));
        Click("tvLayer/PanelConfirmTip/bg/btnGroup/btnOK");

        Assert.True(Until(() => Client.Text(Bar + "Coin/Num") == (ServerData.StartCoin - 200).ToString()), "the sender pays");
        Assert.True(Until(() => Client.Find("tvLayer/PanelConfirmTip") == null));
        lock (mServer.Sync)
        {
            Mail gift = friend.Mails.Single(m => m.reason == MailManager.MallGift);
            Assert.Equal(sender.Id, gift.from_id);
            Assert.Equal(2002, gift.attachment.Single().item_id);
            // The gift goes only to the friend's mail; the sender's items stay without the skin.
            Assert.DoesNotContain(sender.Items, i => i.item_id == 2002);
        }
        Click("contentLayer/PanelMall/UnChange/btnBack");
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    [Fact]
    public void AHeroInheritsAnotherOwnedHerosSkillAndChoosesOnlyUnlockedAbilities()
    {
        Role role = CreateRoleAndEnter("ines", "Ines");
        Click("contentLayer/PanelMain/bottom/bg/btnGroup/btnHero");
        Assert.True(Until(() => Client.Find(HeroList) != null));
        Click(HeroList);
        string tabs = "popLayer/PanelHeroInfo/bg/tabbar/";
        Assert.True(Until(() => Client.Find(tabs + "heroAbility/bg/imgSkill") != null), "the hero starts with an ability");

        // The inherit list puts the other survivor's skill first; its own one is forbidden.
        Click(tabs + "heroInherit");
        Assert.True(Until(() => Client.Text("popLayer/PanelHeroInherit/bg/Right/txtSource") == "技能来源：侦察兵"));
        Click("popLayer/PanelHeroInherit/bg/Right/btnOK");
        // The inherit panel must close and the inherit tab must now show a skill icon.
        Assert.True(Until(() => Client.Find("popLayer/PanelHeroInherit") == null && Client.Find(tabs + "heroInherit/bg/imgSkill") != null));
        lock (mServer.Sync)
            Assert.Equal(20031, role.Heroes.Single(h => h.heroid == 2001).inherit_skill);

        Click(tabs + "heroAbility");
        string panel = "popLayer/PanelHeroAbility/bg/";
        Assert.True(Until(() => Client.Text(panel + "Right/txtName") == "冲刺"));
        DataGrid abilities = Client.Find(panel + "skillList/content").GetComponent<DataGrid>();
        // Entry 2 is locked until level 5, so the panel offers no OK button. Entry 1 is chosen and
        // hero 2001 records ability 2.
        abilities.Select(2);
        Assert.Equal("5级解锁", Client.Text(panel + "Right/txtStatus"));
        Assert.Null(Client.Find(panel + "Right/btnOK"));
        abilities.Select(1);
        Click(panel + "Right/btnOK");
        Assert.True(Until(() => Client.Find("popLayer/PanelHeroAbility") == null), "the choice closes the panel");
        Assert.Equal(2, PlayerSystem.heroData[2001].ability_id);

        // The stand-in refuses what the client does not offer: a locked ability, the hero's own
        // inherit skill; a later request shows that both were handled and changed nothing.
        NetLayer.Send(new tos_player_choose_ability { hero_id = 2001, ability_id = 3 });
        NetLayer.Send(new tos_player_hero_equip_inherit { heroid = 2001, skillid = 20021 });
        NetLayer.Send(new tos_player_choose_ability { hero_id = 2003, ability_id = 2 });
        Assert.True(Until(() => PlayerSystem.heroData[2003].ability_id == 2));
        lock (mServer.Sync)
        {
            Assert.Equal(2, role.Heroes.Single(h => h.heroid == 2001).ability_id);
            Assert.Equal(20031, role.Heroes.Single(h => h.heroid == 2001).inherit_skill);
        }
        Click("popLayer/PanelHeroInfo/UnChange/btnBack");
        Click("contentLayer/PanelHeroList/UnChange/btnBack");
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }
}
