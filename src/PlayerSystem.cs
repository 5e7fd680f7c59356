/*
 * Keeps the client's copy of player state in static fields: role, heroes, unlocked abilities,
 * buffs, mall records and role id. It updates that state from server messages, with one
 * HandleProto overload per message type. Most handlers write into the cache and then dispatch a
 * GameDispatcher event name so views can refresh. The money helpers read roleData and a config
 * exchange table to decide whether a price can be paid, falling back to vounch. The buff helpers
 * join buffData with ConfigBuffItem rows to report active bonuses. RequestPlayerData only sends
 * the ability and buff requests; the cache fills as the replies arrive.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

internal static class PlayerSystem
{
    /// <summary>
    /// Starts as an empty object rather than null; the player_data handler replaces it wholesale.
    /// </summary>
    public static RoleData roleData = new RoleData();
    /// <summary>
    /// Keyed by hero id. The hero_data handler adds or replaces entries; the skill, ability, skin
    /// and attribute handlers edit entries in place.
    /// </summary>
    public static Dictionary<int, HeroData> heroData = new Dictionary<int, HeroData>();
    public static List<int> UnlockAbilityIdList = new List<int> ();
    public static List<buff> buffData = new List<buff>();
    /// <summary>
    /// An empty array, not null, until a mall record message arrives.
    /// </summary>
    public static MallRecord[] mallRecord = new MallRecord[0];
    public static long roleId;

    public static void RequestPlayerData()
    {
        NetLayer.Send(new tos_player_ability_info());
        NetLayer.Send(new tos_player_buff_list());
    }

    /// <summary>
    /// Rebuilds the unlocked list from scratch, so any ability missing from the message is dropped.
    /// </summary>
    static void HandleProto(toc_player_ability_info proto)
    {
        UnlockAbilityIdList.Clear();
        for(var i = 0;i < proto.abilitys.Length;i++) {
            UnlockAbilityIdList.Add(proto.abilitys[i]);
        }
        GameDispatcher.Dispatch("UI_ABILITY_ALL_REFRESH");
    }

    /// <summary>
    /// Assumes hero_id is already a key of heroData; otherwise the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    static void HandleProto(toc_player_choose_ability proto)
    {
        heroData[proto.hero_id].ability_id = proto.ability_id;
        GameDispatcher.Dispatch<int>("UI_ABILITY_SELECT", proto.ability_id);
    }

    /// <summary>
    /// Appends without checking for ids already present, so a repeated id appears twice in the
    /// list.
    /// </summary>
    static void HandleProto(toc_player_unlock_ability proto)
    {
        for(var i = 0;i < proto.unlock_abilitys.Length;i++) {
            UnlockAbilityIdList.Add(proto.unlock_abilitys[i]);
        }
        GameDispatcher.Dispatch("UI_ABILITY_ALL_REFRESH");

        BubbleManager.SetBubble("Ability", 1, true);
    }

    static void HandleProto(toc_player_choose_skin proto) {
        if(heroData.ContainsKey(proto.hero_id)) {
            heroData[proto.hero_id].skin_id = proto.skin_id;
            GameDispatcher.Dispatch("ui_skin_data_update");
        }
    }

    static void HandleProto(toc_player_set_icon proto) {
        if(roleData != null) {
            roleData.icon = proto.icon;
            GameDispatcher.Dispatch("role_info_update");
        }
    }

    /// <summary>
    /// A failed rename changes nothing and shows no tip.
    /// </summary>
    static void HandleProto(toc_player_rename proto) {
        if(roleData != null && proto.success) {
            roleData.name = proto.name;
            GameDispatcher.Dispatch("role_info_update");
            UIManager.ShowTipPanel("<size='23'>改名成功</size>", null);
        }
    }

    /// <summary>
    /// Keeps the player id from login; no event is dispatched.
    /// </summary>
    static void HandleProto(toc_login_enter_game proto) {
        roleId = proto.playerid;
    }

    /// <summary>
    /// Replaces the whole RoleData object, so references held to the previous instance no longer
    /// see updates; the views showing the role refresh, also when login_success reached them first.
    /// </summary>
    static void HandleProto(toc_player_player_data proto)
    {
        roleData = proto.data;
        GameDispatcher.Dispatch("role_info_update");
    }

    /// <summary>
    /// Merges rather than replaces: a hero absent from the message keeps its previous entry.
    /// </summary>
    static void HandleProto(toc_player_hero_data proto) {
        for(var i = 0;i < proto.list.Length;i++) {
            if(heroData.ContainsKey(proto.list[i].heroid)) {
                heroData[proto.list[i].heroid] = proto.list[i];
            } else {
                heroData.Add(proto.list[i].heroid, proto.list[i]);
            }
        }
    }

    static void HandleProto(toc_player_hero_upskill proto) {
        if(heroData.ContainsKey(proto.heroid)) {
            // skill_list is the same array the hero entry holds, so writing through either
            // reference updates the hero.
            HeroSkill[] skill_list = heroData[proto.heroid].skill_list;
            // Only the first skill with a matching index is replaced. With no match nothing
            // changes, but hero_skill_update is still dispatched.
            for(var i = 0;i < skill_list.Length;i++) {
                if(skill_list[i].index == proto.skill.index) {
                    heroData[proto.heroid].skill_list[i] = proto.skill;
                    break;
                }
            }
        }
        GameDispatcher.Dispatch("hero_skill_update");
    }

    static void HandleProto(toc_player_hero_equip_inherit proto) {
        if(heroData.ContainsKey(proto.heroid)) {
            heroData[proto.heroid].inherit_skill = proto.skillid;
        }
        GameDispatcher.Dispatch("hero_inherit_update");
    }

    static void HandleProto(toc_player_buff_list proto) {
        PlayerSystem.buffData = DataHelper.ToList(proto.list);
        // Sorts ascending by buff_id, so ids 5, 2, 9 become 2, 5, 9.
        PlayerSystem.buffData.Sort((a, b) => {
            return a.buff_id - b.buff_id;
        });
        GameDispatcher.Dispatch("UI_BUFF_DATA_UPDATE");
    }

    static void HandleProto(toc_player_mall_record proto) {
        PlayerSystem.mallRecord = proto.list;
    }

    /// <summary>
    /// Each key writes one roleData field from val. An unknown key changes nothing but still
    /// dispatches role_info_update.
    /// </summary>
    private static void HandleProto(toc_player_player_attribute proto) {
        switch(proto.key) {
            case "add_exp":
                PlayerSystem.roleData.exp = proto.val;
                break;
            case "level_up":
                PlayerSystem.roleData.level = proto.val;
                FNSDK.Platform.FLog.LogRoleLevel(PlayerSystem.roleData.level.ToString(), ConnectToServer.serverId);
                UISystem.Enqueue(EnumPanelType.RoleLvlUp);
                // In the editor, the guide trigger is skipped unless ForceContinueGuide is set.
                // The level write, log call and panel queue above still happen.
                if(UnityEngine.Application.isEditor && !Driver.singleton.ForceContinueGuide) {
                    break;
                }
                Singleton<GuideManager>.Instance.AutoTriggerLevel(PlayerSystem.roleData.level);
                break;
            case "skill_point":
                PlayerSystem.roleData.skill_point = proto.val;
                break;
            case "coin":
                PlayerSystem.roleData.coin = proto.val;
                break;
            case "diamond":
                PlayerSystem.roleData.diamond = proto.val;
                break;
            case "vounch":
                PlayerSystem.roleData.vounch = proto.val;
                break;
            case "grade_survivor":
                PlayerSystem.roleData.grade_survivor = proto.val;
                break;
            case "grade_killer":
                PlayerSystem.roleData.grade_killer = proto.val;
                break;
            case "grade_killer_top":
                PlayerSystem.roleData.grade_killer_top = proto.val;
                break;
            case "grade_survivor_top":
                PlayerSystem.roleData.grade_survivor_top = proto.val;
                break;
            case "rank_survivor_king":
                PlayerSystem.roleData.rank_survivor_king = proto.val;
                break;
            case "rank_killer_king":
                PlayerSystem.roleData.rank_killer_king = proto.val;
                break;
        }

        GameDispatcher.Dispatch("role_info_update");
    }

    /// <summary>
    /// Unknown hero ids and unknown keys are ignored, and hero_info_update is dispatched in every
    /// case.
    /// </summary>
    private static void HandleProto(toc_player_hero_attribute proto) {
        switch(proto.key) {
            case "add_exp":
                if(PlayerSystem.heroData.ContainsKey(proto.heroid)) {
                    PlayerSystem.heroData[proto.heroid].exp = proto.val;
                }
                break;
            case "level_up":
                if(PlayerSystem.heroData.ContainsKey(proto.heroid)) {
                    PlayerSystem.heroData[proto.heroid].level = proto.val;
                }
                break;
        }

        GameDispatcher.Dispatch("hero_info_update");
    }

    /// <summary>
    /// Returns false when roleData is null or moneyType is none of the three currencies. With
    /// showTips, an empty msg is replaced by that currency's default text; for any other type, msg
    /// stays as passed.
    /// </summary>
    static public bool CheckMoney(int value, EnumMoneyType moneyType, bool showTips = false, string msg = null) {
        bool isEnough = false;
        if(null != PlayerSystem.roleData) {
            isEnough = ((moneyType == EnumMoneyType.coin && PlayerSystem.roleData.coin >= value) || (moneyType == EnumMoneyType.diamond && PlayerSystem.roleData.diamond >= value) || (moneyType == EnumMoneyType.vounch && PlayerSystem.roleData.vounch >= value));
        }

        if(!isEnough) {
            if(showTips) {
                if(string.IsNullOrEmpty(msg)) {
                    if(moneyType == EnumMoneyType.coin) {
                        msg = "您的金币不足";
                    } else if(moneyType == EnumMoneyType.diamond) {
                        msg = "您的钻石不足";
                    } else if(moneyType == EnumMoneyType.vounch) {
                        msg = "您的点券不足";
                    }
                }
                TipsManager.Instance.showTips(msg, new Vector4(0, 0, 0, 0), new Vector2(0, 0));
            }
        }

        return isEnough;
    }

    /// <summary>
    /// Calls onOk when the currency itself is enough, or when vounch covers the shortfall at the
    /// exchange ratio. Nothing is deducted here; what onOk does decides the purchase.
    /// </summary>
    static public void OnMoneyCheck(int value, EnumMoneyType moneyType, Action onOk) {
        bool isEnough = PlayerSystem.CheckMoney(value, moneyType);
        if(isEnough) {
            onOk();
            return;
        }
        // The shortfall is divided by the ratio and rounded up. For example, price 250 coin with
        // 100 coin held and a ratio of 40 gives 150 / 40 = 3.75, so 4 vounch.
        int vounchCost = Mathf.CeilToInt((float)(value - PlayerSystem.GetMoneyNum(moneyType)) / PlayerSystem.GetExchangeRatio(moneyType));
        if(PlayerSystem.CheckMoney(vounchCost, EnumMoneyType.vounch)) {
            onOk();
            return;
        }

        TipsManager.Instance.showTips(string.Format("您的{0}和可替代支付的点券不足", PlayerSystem.GetMoneyName(moneyType)), new Vector4(0, 0, 0, 0), new Vector2(0, 0));
    }

    /// <summary>
    /// Splits the vounch_exchange config value on ';' into name#ratio entries, then returns the
    /// ratio of the first entry whose name equals the enum name. With "coin#40;diamond#2", coin
    /// gives 40, and a currency not listed gives 1. int.Parse throws on a ratio that is not a
    /// number.
    /// </summary>
    static public int GetExchangeRatio(EnumMoneyType moneyType) {
        var ratio = 1;
        var ratioStr = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["vounch_exchange"].ValueStr;
        foreach(var line in ratioStr.Split(';')) {
            var temp = line.Split('#');
            if(temp[0] == moneyType.ToString()) {
                ratio = int.Parse(temp[1]);
                break;
            }
        }  
        return ratio;
    }

    /// <summary>
    /// Reads roleData directly; any other type gives 0.
    /// </summary>
    static public int GetMoneyNum(EnumMoneyType moneyType) {
        switch(moneyType) {
            case EnumMoneyType.coin:
                return PlayerSystem.roleData.coin;
            case EnumMoneyType.diamond:
                return PlayerSystem.roleData.diamond;
            case EnumMoneyType.vounch:
                return PlayerSystem.roleData.vounch;
        }
        return 0;
    }

    /// <summary>
    /// Any type other than the three currencies gets the generic fallback name.
    /// </summary>
    static public string GetMoneyName(EnumMoneyType moneyType) {
        switch(moneyType) {
            case EnumMoneyType.coin:
                return "金币";
            case EnumMoneyType.diamond:
                return "钻石";
            case EnumMoneyType.vounch:
                return "点券";
        }
        return "未定义货币";
    }

    /// <summary>
    /// A buff counts only if its config row's AddType matches and it is still active. Type 1 rows
    /// are active while left_num &gt; 0, and Type 2 rows while time_limit is later than now. The
    /// search stops at the first active buff, and other Type values never count.
    /// </summary>
    static public bool HaveBuff(string _addType) {
        bool isHave = false;
        int now = TimeUtil.GetNowTimeStamp();
        ConfigBuffItem cfg = Logic.ConfigMgr.GetTextCfg<ConfigBuffItem>();
        for(int i = 0; i < PlayerSystem.buffData.Count; i++) {
            var line = cfg.GetLine(PlayerSystem.buffData[i].buff_id);
            if(line.AddType == _addType) {
                if(line.Type == 1 && PlayerSystem.buffData[i].left_num > 0) {
                    isHave = true;
                    break;
                } else if(line.Type == 2 && PlayerSystem.buffData[i].time_limit > now) {
                    isHave = true;
                    break;
                }
            }
        }
        return isHave;
    }

    /// <summary>
    /// Builds one line per active buff: Ratio as a percentage (0.2 gives +20%), then matches left
    /// for Type 1 or time left for Type 2. The lines are joined with newlines, and the result is an
    /// empty string when no buff applies.
    /// </summary>
    static public string GetBuffDetail(string _addType) {
        List<string> bufflist = new List<string>();
        int now = TimeUtil.GetNowTimeStamp();
        ConfigBuffItem cfg = Logic.ConfigMgr.GetTextCfg<ConfigBuffItem>();
        for(int i = 0; i < PlayerSystem.buffData.Count; i++) {
            var line = cfg.GetLine(PlayerSystem.buffData[i].buff_id);
            if(line.AddType == _addType) {
                if(line.Type == 1 && PlayerSystem.buffData[i].left_num > 0) {
                    bufflist.Add(string.Format("<color='#FFD31CFF'>+{0}%</color> 剩余{1}场", line.Ratio * 100, PlayerSystem.buffData[i].left_num));
                } else if(line.Type == 2 && PlayerSystem.buffData[i].time_limit > now) {
                    bufflist.Add(string.Format("<color='#FFD31CFF'>+{0}%</color> 剩余{1}", line.Ratio * 100, TimeUtil.GetRemainTimeString((uint)PlayerSystem.buffData[i].time_limit)));
                }
            }
        }
        return string.Join("\n", bufflist.ToArray());
    }

    /// <summary>
    /// Adds active buff ratios onto a base of 1 and returns the sum as text. Buffs of 0.2 and 0.5
    /// give "x1.7", and no active buff gives "x1".
    /// </summary>
    static public string GetBuffRatio(string _addType) {
        float ratio = 1f;
        int now = TimeUtil.GetNowTimeStamp();
        ConfigBuffItem cfg = Logic.ConfigMgr.GetTextCfg<ConfigBuffItem>();
        for(int i = 0; i < PlayerSystem.buffData.Count; i++) {
            var line = cfg.GetLine(PlayerSystem.buffData[i].buff_id);
            if(line.AddType == _addType) {
                if(line.Type == 1 && PlayerSystem.buffData[i].left_num > 0) {
                    ratio += line.Ratio;
                } else if(line.Type == 2 && PlayerSystem.buffData[i].time_limit > now) {
                    ratio += line.Ratio;
                }
            }
        }
        return string.Format("x{0}", ratio);
    }

}
