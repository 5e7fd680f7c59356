/*
 * Static coordinator of the lobby UI flow. Init must run first: it creates the popup queue and
 * subscribes to the login and sign-in events. Enqueue stores pending reward, level-up and
 * achievement popups, and each Update call shows at most one of them once nothing blocks it. The
 * protocol handlers react to server errors, matching, loading, battle entry, reconnect checks and
 * item grants. The start_loading handler stores the map id that enter_battle later starts the game
 * with. GetPreLoadRes builds the battle preload list from configuration, and ShowReward merges
 * items before sending them to a tip panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 界面系统：管理界面队列.
/// </summary>
public static class UISystem
{
    /// <summary>
    /// 界面队列.
    /// </summary>
    private static Queue<KeyValuePair<EnumPanelType, object[]>> PanelQueue;

    /// <summary>
    /// These three values are set by each start_loading message. mapId keeps this starting value
    /// until the first such message, and enter_battle starts its game on whatever map id is stored
    /// here.
    /// </summary>
    private static string mapId = "1001";
    private static string matchType = "";
    private static string gameRule = "";
    private static Action onReconnectHall;
    private static Action onBalanceApearCountdown;

    /// <summary>
    /// Set by a successful login and cleared by the next sign-in data update. Only the first update
    /// after a login can open the sign-in or event popup.
    /// </summary>
    private static bool isLogin = false;

    public static void Init()
    {
        // The queue must exist before Enqueue or Update runs, because both use it without a null
        // check.
        PanelQueue = new Queue<KeyValuePair<EnumPanelType, object[]>>();

        // The handlers are registered here, so neither login nor sign-in events reach this class
        // before Init.
        GameDispatcher.AddEventListener("login_success", OnLoginSuccess);
        GameDispatcher.AddEventListener("ui_signin_data_update", OnNewbieSignIn);
    }

    /// <summary>
    /// 将界面加入显示队列.
    /// </summary>
    /// <param name="_panelType">界面编号.</param>
    /// <param name="_params">界面参数.</param>
	public static void Enqueue(EnumPanelType _panelType, object[] _params = null)
    {
        switch (_panelType)
        {
            case EnumPanelType.RoleLvlUp:               // 此项为升级界面，只提示一次，故队列中不允许出现重复此界面，_param参数已经作废！
                // KeyValuePair equality compares the key and the params array reference. A second
                // RoleLvlUp queued with null params therefore matches the first one and is not
                // added.
                if (!PanelQueue.Contains(new KeyValuePair<EnumPanelType, object[]>(_panelType, _params)))
                {
                    PanelQueue.Enqueue(new KeyValuePair<EnumPanelType, object[]>(_panelType, _params));
                }

                break;
            // Reward and Achievement share the default path: the entry is queued as given, and
            // duplicates are allowed.
            case EnumPanelType.Reward:
            case EnumPanelType.Achievement:
            default:
                PanelQueue.Enqueue(new KeyValuePair<EnumPanelType, object[]>(_panelType, _params));
                break;
        }
    }

    /// <summary>
    /// 拿到登录成功后的数据包，初始化游戏数据
    /// </summary>
    private static void OnLoginSuccess()
    {
        // 初始化游戏数据
        BagModel.Init();
        // Each of these starts its own data load. The sign-in popup handler later relies on the
        // isLogin flag set below.
        EventDataManger.Init();
        PlayerSystem.RequestPlayerData();
        MailManager.RequestMailData();
        FriendModel.RequestFriendData();
        PlayerMissionData.RequestPlayerMissionData();
        NetChatData.ReqChatData();

        isLogin = true;
    }

    /// <summary>
    /// 新手签到 or 活动
    /// 优先级：新手签到界面 高于 活动中的新手签到 
    /// </summary>
    private static void OnNewbieSignIn()
    {
        // The popups below are held back while the battle room or the loading screen is open.
        bool isBattleOpen = UIManager.IsOpen<PanelBattleRoom>();
        bool isLoading = UIManager.IsOpen<PanelLoadingWithProBar>();

        // With the activity switch on, the event panel opens when newbie sign-in is unavailable
        // but login and panel conditions hold. With the switch off, only newbie sign-in can open.
        bool isSwitchOpen = GlobalConfig.tSwitch.ActivityButton;

        if (isSwitchOpen)
        {
            if (SignInManager.mNewbieSignIn.canSignin == true && !SignInManager.IsNewbieOver() &&
                isLogin && !isBattleOpen && !isLoading)
            {
                SignInManager.OpenNewbieSignIn();
            }
            else if (isLogin && !isBattleOpen && !isLoading)
            {
                EventDataManger.OpenEvent(null);
            }
        }
        else
        {
            if (SignInManager.mNewbieSignIn.canSignin == true && !SignInManager.IsNewbieOver() &&
                isLogin && !isBattleOpen && !isLoading)
            {
                SignInManager.OpenNewbieSignIn();
            }
        }

        // The flag is cleared whether or not a panel opened, so later sign-in updates in the same
        // session open nothing.
        isLogin = false;
    }

    public static void Update()
    {
        // No queued popup is shown during battle or while a result panel is open; entries just
        // wait in the queue.
        if (Driver.singleton.InBattle() ||
            UIManager.IsOpen<PanelBalance>() ||
            UIManager.IsOpen<PanelBalanceHide>())
        {
            return;
        }

        if (PanelQueue.Count == 0)
        {
            return;
        }

        // If a panel that this queue opens is still showing, Update waits for it to close. This
        // keeps these popups from stacking.
        if (UIManager.IsOpen<PanelRewardHeroTip>() ||
            UIManager.IsOpen<PanelRewardItemTip>() ||
            UIManager.IsOpen<PanelRoleLvlUp>() ||
            UIManager.IsOpen<PanelAchievementGet>()
            )
        {
            return;
        }

        // One entry leaves the queue per call, so queued popups appear in order, each after the
        // previous one closes.
        var tmpEle = PanelQueue.Dequeue();
        switch (tmpEle.Key)
        {
            case EnumPanelType.Reward:
                // Reward entries carry an ItemInfo array in Value[0]. While any listed panel is
                // open the reward opens with showItemTip false; otherwise it opens with true.
                if (UIManager.IsOpen<PanelNewbieSignIn>() ||
                    UIManager.IsOpen<PanelMonthSign>() ||
                    UIManager.IsOpen<PanelMall>() || UIManager.IsOpen<PanelMail>() || UIManager.IsOpen<PanelHeroInfo>() || UIManager.IsOpen<PanelEvent>())
                {
                    ShowReward(tmpEle.Value[0] as ItemInfo[], false, true, LayerType.Tip);
                }
                else
                {
                    ShowReward(tmpEle.Value[0] as ItemInfo[], true, true, LayerType.Tip);
                }

                break;
            case EnumPanelType.RoleLvlUp:
                UIManager.PopPanel<PanelRoleLvlUp>(null, false, null, true, LayerType.Tip);
                break;
            case EnumPanelType.Achievement:
                // An achievement entry carries no data of its own. It shows the oldest item in the
                // manager's done list and removes it, and does nothing if that list is empty.
                if (AchievementDataMananger.singleton.doneList.Count > 0)
                {
                    UIManager.PopPanel<PanelAchievementGet>(new object[] { AchievementDataMananger.singleton.doneList[0] }, true, null, false, LayerType.Tip);

                    AchievementDataMananger.singleton.doneList.RemoveAt(0);
                }

                break;
            default:
                break;
        }
    }

    #region 战斗相关

    /// <summary>
    /// 获取战斗预加载资源列表.
    /// </summary>
    public static List<ResourceItem> GetPreLoadRes(string _mapId, Player[] players)
    {
        // The list is built in this order: three scene resources for the map model, scene item
        // models, then skins and weapons for each player. Fixed effects and the battle panel's own
        // resources come last.
        List<ResourceItem> resList = new List<ResourceItem>();
        // _mapId must be a key in the map list config, since the indexer is used directly.
        resList.Add(new ResourceItem(StringMapping.GetSceneConfigPath(Logic.ConfigMgr.GetTextCfg<Logic.ConfigMapList>()[_mapId].Model), EResType.Scene));
        resList.Add(new ResourceItem(StringMapping.GetSceneTileMapPath(Logic.ConfigMgr.GetTextCfg<Logic.ConfigMapList>()[_mapId].Model), EResType.Scene));
        //强制加载地图资源
        resList.Add(new ResourceItem(StringMapping.GetScenePath(Logic.ConfigMgr.GetTextCfg<Logic.ConfigMapList>()[_mapId].Model), true));

        //添加相关场景交互物资源
        var mapConfig = Logic.ConfigMgr.GetTextCfg<Logic.ConfigMapList>()[_mapId];
        // The set loads each model once, even when it is shared by several item groups or read
        // from the same group twice, as ExitGate is.
        HashSet<string> preload = new HashSet<string>();
        AddSceneItemModelPreloadHashSet(mapConfig.FireworksMachine, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Launcher, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Wood, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Chest, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Totem, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Closet, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Window, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.ExitGate, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.ExitHole, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.ExitGate2, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.Rocket, ref preload);
        AddSceneItemModelPreloadHashSet(mapConfig.ExitGate, ref preload);
        foreach (var value in preload)
        {
            resList.Add(new ResourceItem(value, EResType.Battle));
        }

        // Each player's skin_id must exist in the skin config, and the local player's hero_id must
        // exist in the actor config.
        for (int i = 0; i < players.Length; i++)
        {
            var body = players[i];
            var skin_id = players[i].skin_id;
            ConfigItemHeroSkinLine heroSkinLine = Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>()[skin_id];

            // The local player's resources depend on camp. Camp 1 loads the first two Skins
            // entries and the chasing music; any other camp loads the first HighSkins entry and
            // the battle music. Every other player loads only their first Skins entry.
            if (players[i].playerid == PlayerSystem.roleId)
            {
                var camp = Logic.ConfigMgr.GetTextCfg<ConfigActor>()[body.hero_id].Camp;
                if (camp == 1)
                {
                    resList.Add(new ResourceItem(heroSkinLine.Skins[0], EResType.Battle));
                    resList.Add(new ResourceItem(heroSkinLine.Skins[1], EResType.Battle));
                    resList.Add(new ResourceItem("SoundFx/BGM/aud_chasing", EResType.Audio));
                }
                else
                {
                    resList.Add(new ResourceItem(heroSkinLine.HighSkins[0], EResType.Battle));
                    resList.Add(new ResourceItem("SoundFx/BGM/aud_battleBGM", EResType.Audio));
                }
            }
            else
            {
                resList.Add(new ResourceItem(heroSkinLine.Skins[0], EResType.Battle));
            }

            //资源id: Logic.ConfigItemHeroSkinLine 下面的 Logic.ConfigItemHeroSkinLine.Skins
            if (heroSkinLine.WeaponModel != null)
            {
                // Null or empty weapon names are skipped. Weapon entries are added to the list
                // directly, without the set used for scene items.
                for (int j = 0; j < heroSkinLine.WeaponModel.Length; j++)
                {
                    if (string.IsNullOrEmpty(heroSkinLine.WeaponModel[j]))
                    {
                        continue;
                    }

                    resList.Add(new ResourceItem(heroSkinLine.WeaponModel[j], EResType.Battle));
                }
            }
        }

        //下列为不依赖表格的特效资源，可精确指定
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_appear"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_disappear"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_disappear2"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_behit"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_starLight"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_breakWood"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_windowBlock"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_progress"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_machineBreak"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_deviceExplode"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_complete"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_topLight"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_topLight2"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_topFlash"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_topFlash2"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_rocketBreak"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_rocketFly"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_exitHole"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("ballon"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("ballonBreak"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_block"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_daylight_body"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_daylight_hit"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("effect_daylight_weapon1"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("UI_status"), EResType.Battle));
        resList.Add(new ResourceItem(StringMapping.GetEffectPath("UI_daylight"), EResType.Battle));

        //以防活动界面没有进入过，没有预加载，在其中再加预加载代码
        resList.AddRange(new PanelBattle().GetPreloadRes());

        return resList;
    }

    /// <summary>
    /// A null group array adds nothing. Each group's itemId must exist in the scene item config,
    /// and items with an empty model add nothing.
    /// </summary>
    private static void AddSceneItemModelPreloadHashSet(Logic.CfgBornPointGroup[] itemGroups, ref HashSet<string> preload)
    {
        if (itemGroups != null)
        {
            for (int i = 0; i < itemGroups.Length; i++)
            {
                ConfigSceneItemLine itemLine = Logic.ConfigMgr.GetTextCfg<ConfigSceneItem>()[itemGroups[i].itemId];
                if (!string.IsNullOrEmpty(itemLine.Model))
                {
                    preload.Add(itemLine.Model);
                }
            }
        }
    }

    #endregion

    #region 客户端协议处理

    /// <summary>
    /// 处理错误消息.
    /// </summary>
    private static void HandleProto(toc_player_err_msg proto)
    {
        // Errors are routed by proto_type and proto_key. Purchase and character-creation errors
        // show a brief tip, and a failed game entry shows a tip panel. Creation and entry errors
        // also send a log entry, each with its own code.
        if (proto.proto_type == "player" && proto.proto_key == "buy_item")
        {
            TipsManager.Instance.showTips(proto.err_msg);
        }
        else if (proto.proto_type == "login" && proto.proto_key == "create")
        {
            TipsManager.Instance.showTips(proto.err_msg);

            Driver.SendLogServer(1100, "code:{0} msg:{1}", proto.err_code, proto.err_msg);
        }
        else if (proto.proto_type == "login" && proto.proto_key == "select")
        {
            //进入游戏失败
            UIManager.ShowTipPanel(proto.err_msg, null);

            Driver.SendLogServer(1110, "code:{0} msg:{1}", proto.err_code, proto.err_msg);
        }
        else if (proto.proto_type == "login" && (proto.proto_key == "verify" || proto.proto_key == "enter_game"))
        {
            // Code 100002 on verify or enter_game shows a panel whose confirm action quits the
            // application. Any other code shows the message, logs only when the code is nonzero,
            // and dispatches login_error.
            if (proto.err_code == 100002)
            {
                Driver.SendLogServer(1108, "code:{0} msg:{1}", proto.err_code, proto.err_msg);
                UIManager.ShowTipPanel("登录信息过期，请重新启动游戏", Application.Quit).DontDestroyOnLoad = true;
            }
            else
            {
                if (proto.err_code != 0)
                {
                    Driver.SendLogServer(1107, "code:{0} msg:{1}", proto.err_code, proto.err_msg);
                }
                var panel = UIManager.ShowTipPanel(proto.err_msg);
                // The returned panel is checked for null before its flag is set.
                if (panel != null) panel.DontDestroyOnLoad = true;

                GameDispatcher.Dispatch("login_error");
            }
        }
        else
        {
            // For any other error, code -1 uses a tip panel and every other code uses the brief
            // tip.
            if (proto.err_code == -1)
            {
                UIManager.ShowTipPanel(proto.err_msg);
            }
            else
            {
                TipsManager.Instance.showTips(proto.err_msg);
            }
        }
    }

    /// <summary>
    /// 收到服务器匹配响应.
    /// </summary>
    private static void HandleProto(toc_player_enter_ready proto)
    {
        // Rooms that are not custom must report exactly 8 players. Otherwise the handler throws
        // before any panel changes.
        if (!proto.room_type.Equals("custom") && proto.players.Length != 8)
        {
            throw new Exception("toc_player_enter_ready返回匹配人数不符");
        }

        UIManager.HidePanel<PanelMatchRoom>();
        UIManager.HidePanel<PanelHeroInfo>();
        UIManager.HidePanel<PanelCustomRoom>();

        // The matching, hero info and custom room panels are hidden first. The battle room then
        // receives the players, room id, type and sync time.
        UIManager.PopPanel<PanelBattleRoom>(new object[] { proto.players, proto.roomid, proto.typ, proto.sync_time }, false, null, false, LayerType.TV);
    }

    /// <summary>
    /// 收到服务器资源预加载处理.
    /// </summary>
    private static void HandleProto(toc_player_start_loading proto)
    {
        // These values are stored because enter_battle arrives later and starts the game on mapId.
        mapId = proto.map_id;
        matchType = proto.match_type;
        gameRule = proto.game_rule;

        // The preload list goes to the loading panel together with a callback. The callback tells
        // the server that this player finished loading in the given room.
        UIManager.ShowLoadingWithProBar(GetPreLoadRes(mapId, proto.players), () =>
        {
            NetLayer.Send(new tos_player_loading_finish() { playerid = PlayerSystem.roleId, roomid = proto.roomid });
        }, mapId, matchType, gameRule, proto.players);
    }

    /// <summary>
    /// 收到服务器进入战斗响应.
    /// </summary>
    private static void HandleProto(toc_player_enter_battle proto)
    {
        NetChatData.ClearFightChat();
        Logic.LogicNet.Token = proto.token; // 登录到DS的token
        // Any running game is stopped before the new one starts on the stored map. The network
        // game then connects to the ip, port and token the server sent.
        Driver.singleton.StopGame();        // 先清除之前的game
        Driver.singleton.StartGameCommon(mapId);
        Driver.singleton.mViewGame.Dbg_StartNetGame(mapId, "", proto.ip, proto.port, proto.token);
    }

    /// <summary>
    /// 进入战斗检查.
    /// </summary>
    private static void HandleProto(toc_player_check_fight proto)
    {
        // The check is ignored while a result panel is open.
        if (UIManager.IsOpen<PanelBalance>() ||
            UIManager.IsOpen<PanelBalanceHide>())
        {
            return;
        }

        UIManager.DestroyLoadingWithProBar();

        // The loading screen is removed and the client returns to the hall before either message
        // appears.
        Driver.singleton.ReturnToHall();

        string content;
        // A finished match shows a notice with no reconnect choice. A match still running offers
        // two buttons, which send reconnect true or false.
        if (proto.fight_over)
        {
            // 改成不需要确认
            content = "上一局比赛已经结束，由于您中途退出，\n已被系统标记为逃跑，且无法获得比赛奖励";
            UIManager.ShowTipPanel(content, null);

            return;
        }

        content = "上一局比赛仍在进行中，是否重新连接？\n<size='20'>（放弃比赛会被视为逃跑并遭到禁赛处罚）</size>";
        UIManager.ShowTipPanel(content,
            () =>
            {
                NetLayer.Send(new tos_player_fight_reconnect()
                {
                    reconnect = true
                });
            },
            () =>
            {
                NetLayer.Send(new tos_player_fight_reconnect()
                {
                    reconnect = false
                });
            },
            false, true, "重新连接", "放弃比赛");
    }

    /// <summary>
    /// 通知获得道具.
    /// </summary>
    private static void HandleProto(toc_player_notice_obtain_items proto)
    {
        // Each server item is copied into an ItemInfo. The whole array is then queued as one
        // Reward entry, which Update shows later.
        var items = new ItemInfo[proto.item_list.Length];

        for (int i = 0; i < items.Length; i++)
        {
            ItemInfo tmpInfo = new ItemInfo();

            tmpInfo.ID = proto.item_list[i].item_id;
            tmpInfo.cnt = proto.item_list[i].item_cnt;
            tmpInfo.day = proto.item_list[i].days;

            items[i] = tmpInfo;
        }

        Enqueue(EnumPanelType.Reward, new object[] { items });
    }

    /// <summary>
    /// 响应勾选心愿（购买/赠送）
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_player_mall_buy_item proto)
    {
        // Both mall responses only broadcast an update event, so open mall views can refresh
        // themselves.
        GameDispatcher.Dispatch("ui_mall_data_update");
    }

    /// <summary>
    /// 响应 赠送物品
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_player_mall_send proto)
    {
        GameDispatcher.Dispatch("ui_mall_data_update");
    }

    #endregion

    #region 奖励处理

    /// <summary>
    /// 显示获得奖励提示.
    /// </summary>
    /// <param name="items">获得的道具数据.</param>
    public static void ShowReward(ItemInfo[] items, bool showItemTip = true, bool addMask = true, LayerType layerType = LayerType.Tip)
    {
        // Items are merged first, so hero detection and both panels see one entry per ID with
        // summed counts.
        ItemInfo[] integratedItems = IntegrateItem(items);
        ItemInfo[] heroItems = GetHeroItems(integratedItems);

        // If any hero or skin card is present, the hero tip panel gets a queue of those cards plus
        // all merged items and the flags. Otherwise the item tip panel opens, and showItemTip is
        // not passed to it.
        if (heroItems.Length > 0)
        {
            Queue<ItemInfo> queue = new Queue<ItemInfo>(heroItems);
            PanelRewardHeroTip.ItemQueue = queue;

            UIManager.PopPanel<PanelRewardHeroTip>(new object[] { integratedItems, showItemTip, addMask, layerType }, false, null, false, layerType);
        }
        else
        {
            UIManager.PopPanel<PanelRewardItemTip>(new object[] { integratedItems }, addMask, null, false, layerType);
        }
    }

    /// <summary>
    /// 整合各类道具.
    /// </summary>
    /// <returns>整合项.</returns>
    /// <param name="_items">整合前道具.</param>
    private static ItemInfo[] IntegrateItem(ItemInfo[] _items)
    {
        // Duplicate IDs are merged in place. For IDs [5,7,5] with counts [2,1,3], the third count
        // is added to the first and that entry removed, giving 5:5 and 7:1. The j-- re-checks the
        // index that shifted after RemoveAt. The first entry's object is modified, so the caller's
        // array sees the new count.
        List<ItemInfo> tmpList = new List<ItemInfo>(_items);
        for (int i = 0; i < tmpList.Count; i++)
        {
            int tmpid = tmpList[i].ID;

            for (int j = i + 1; j < tmpList.Count; j++)
            {
                if (tmpid == tmpList[j].ID)
                {
                    tmpList[i].cnt += tmpList[j].cnt;
                    tmpList.RemoveAt(j);
                    j--;
                }
            }
        }

        return tmpList.ToArray();
    }

    /// <summary>
    /// 得到所有英雄道具.
    /// </summary>
    /// <returns>英雄道具.</returns>
    /// <param name="_items">所有道具集合.</param>
    private static ItemInfo[] GetHeroItems(ItemInfo[] _items)
    {
        List<ItemInfo> tmpList = new List<ItemInfo>();
        for (int i = 0; i < _items.Length; i++)
        {
            // Hero cards and skin cards both count as hero items, and they keep their input order.
            if (Logic.ConfigMgr.GetTextCfg<ConfigItemHero>().Has(_items[i].ID))      //英雄卡
            {
                tmpList.Add(_items[i]);
            }
            else if (Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().Has(_items[i].ID))            //皮肤卡
            {
                tmpList.Add(_items[i]);
            }
        }
        return tmpList.ToArray();
    }

    #endregion
}
