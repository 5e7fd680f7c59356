/*
 * Drives the main lobby screen: Init looks up buttons, texts, effect anchors and bubble tips under
 * the panel transform, InitEvent wires dispatcher events and click handlers, and OnShow refreshes
 * every display from PlayerSystem, config tables and match-rank data before asking the server for
 * the last rank result and daily mission activity. While the panel is open, Update tilts the
 * background from the gyroscope, rechecks the leisure-mode open window once per Interval seconds,
 * and runs timers that show and hide the task and hero bubbles. Two proto handlers feed state back
 * in: a static one caches an in-fight notice that the next OnShow turns into a dialog, and an
 * instance one stores the daily activity that gates the second task bubble. The three particle
 * effects are created lazily on show, hidden on hide and destroyed on destroy.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 主场景UI，处理:
// 背景, 玩家等级, 按钮(左中右)
public class PanelMain : BasePanel
{
    /// <summary>
    /// Seconds between leisure open-time checks in UpdateLeisure.
    /// </summary>
    private const float Interval = 60.00f;

    private Button m_btnRanking;
    private GameObject m_btnRankingLock;
    private Text m_btnRankingLockTips;
    private Button m_btnRank;
    private Button m_btnLeisure;
    private UnityEngine.UI.Button m_btnBattle;
    private UnityEngine.UI.Button m_btnHead;
    private UnityEngine.UI.Button m_btnHero;
    private UnityEngine.UI.Button m_btnAbility;
    private UnityEngine.UI.Button m_btnAchie;
    private UnityEngine.UI.Button m_btnBag;
    private UnityEngine.UI.Button m_btnMall;
    private UnityEngine.UI.Button m_btnEvent;
    private UnityEngine.UI.Button m_btnRecharge;
    private UnityEngine.UI.Button m_btnMission;
    private UnityEngine.UI.Button m_btnMore;
    private Text m_btnLeisureLockTxt;

    private RectTransform mBgRectTran;

    private Text mTxtName; // 等级
    private Text mTxtExp; // 经验
    private LevelIcon m_lvlIcon;
    private headPortrait m_headPortrait;
    private Slider mExpSlider;

    private GameObject mGoMallEffect;
    private GameObject mGoPortalEffect;
    private GameObject mGoLightEffect;

    private UIEffect mMallEffect;
    private UIEffect mPortalEffect;
    private UIEffect mLightEffect;

    /// <summary>
    /// Accumulated gyro rotation in degrees, each clamped to -30..30 by UpdateBgPos and then used
    /// directly as a pixel offset of the background.
    /// </summary>
    private float mHorizontalRotate;
    private float mVeticalRotate;

    private GameObject m_objRankRecord;

    /// <summary>
    /// Raw leisure_open_time config value; openTimeArr holds its ';'-separated windows, each parsed
    /// by UpdateLeisure as begin#end in HHMM form, e.g. 1200#1400.
    /// </summary>
    private string openTimeStr;
    private string[] openTimeArr;
    /// <summary>
    /// Seconds accumulated since the last leisure check; reset to 0 after each check.
    /// </summary>
    private float mUpdateTick;

    #region 气泡提示

    private GameObject mGoTipHero;
    private GameObject mGoTipTask1;
    private GameObject mGoTipTask2;
    /// <summary>
    /// Shared clock for both task bubbles: a show or hide in either UpdateTaskGetAwardTip or
    /// UpdateTaskDoTaskTip rewrites it, so the two schedules move each other.
    /// </summary>
    private float mTaskTipLastTime = 0;

    // 对战、排位赛的气泡提示
    private GameObject mGoTipBattle;
    private GameObject mGoTipRanking;

    /// <summary>
    /// Start of the hero bubble schedule; set by the skill scan in OnShow and again when the bubble
    /// appears.
    /// </summary>
    private float mHeroTipLastTime = 0;

    private bool mHasSkillCanUpgrade = false;

    /// <summary>
    /// Static, so once any scan has found an upgradable skill, later scans in this run only clear
    /// mHasSkillCanUpgrade and return; the hero bubble can therefore come only from that first
    /// successful scan.
    /// </summary>
    private static bool mHasSkillCanUpgradeTiped = false;

    #endregion

    public PanelMain()
    {
        SetPanelPrefabPath("UI/Main/PanelMain");

        AddPreLoadRes("UI/Main/PanelMain", EResType.UI);
        AddPreLoadRes("Atlas/Main", EResType.Atlas);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);
    }

    public override void Init()
    {
        // Every Find path must exist in the PanelMain prefab; a missing node makes Find return
        // null and the GetComponent or gameObject call after it throws.
        m_btnRanking = m_tran.Find("mid/Ranking/btnRanking").GetComponent<Button>();
        m_btnLeisure = m_tran.Find ("mid/Leisure/btnLeisure").GetComponent<Button> ();
        m_btnBattle = m_tran.Find("mid/Battle").GetComponent<UnityEngine.UI.Button>();
        m_btnHead = m_tran.Find("UnChange/top/Head/headPortrait").GetComponent<UnityEngine.UI.Button>();
        m_btnHero = m_tran.Find("bottom/bg/btnGroup/btnHero").GetComponent<UnityEngine.UI.Button>();
        m_btnAbility = m_tran.Find("bottom/bg/btnGroup/btnAbility").GetComponent<UnityEngine.UI.Button>();
        m_btnAchie = m_tran.Find("bottom/bg/btnGroup/btnAchie").GetComponent<UnityEngine.UI.Button>();
        m_btnBag = m_tran.Find("bottom/bg/btnGroup/btnBag").GetComponent<UnityEngine.UI.Button>();
        m_btnMission = m_tran.Find("bottom/task/bg/icon").GetComponent<UnityEngine.UI.Button>();
        m_btnMall = m_tran.Find("right/btnMall").GetComponent<UnityEngine.UI.Button>();
        m_btnEvent = m_tran.Find("right/btnEvent").GetComponent<UnityEngine.UI.Button>();
        m_btnRecharge = m_tran.Find("right/btnRecharge").GetComponent<UnityEngine.UI.Button>();
        m_btnMore = m_tran.Find("left/btnMore").GetComponent<UnityEngine.UI.Button>();
        m_btnRank = m_tran.Find("left/btnRank").GetComponent<Button>();

        mBgRectTran = m_tran.Find("UnChange/mainBg").GetComponent<RectTransform>();

        mTxtName = m_tran.Find("UnChange/top/Head/name").GetComponent<Text>();
        mTxtExp = m_tran.Find("UnChange/top/Head/exp").GetComponent<Text>();
        m_btnLeisureLockTxt = m_tran.Find ("mid/Leisure/btnLeisure/lock/lockText").GetComponent<Text>();

        // LevelIcon and headPortrait are added as components rather than fetched, giving
        // UpdateRoleInfo objects to call SetData on.
        m_lvlIcon = m_tran.Find("UnChange/top/Head/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("UnChange/top/Head/headPortrait").gameObject.AddComponent<headPortrait>();
        mExpSlider = m_tran.Find("UnChange/top/Head/expSlider").GetComponent<Slider>();
        mExpSlider.enabled = false;

        //Effect
        mGoMallEffect = m_tran.Find("right/btnMall/mallEffect").gameObject;
        mGoPortalEffect = m_tran.Find("mid/Battle/portalEffect").gameObject;
        mGoLightEffect = m_tran.Find("mid/Battle/lightEffect").gameObject;

        // rank record available icon
        m_objRankRecord = m_tran.Find("mid/Ranking/btnRanking/Image").gameObject;

        //rank button unavailable tips
        m_btnRankingLock = m_tran.Find ("mid/Ranking/btnRanking/lock").gameObject;
        m_btnRankingLockTips = m_tran.Find ("mid/Ranking/btnRanking/lock/lockText").GetComponent<Text>();

        // 气泡提示
        mGoTipHero = m_tran.Find("bottom/bg/tipHero").gameObject;
        mGoTipTask1 = m_tran.Find("bottom/task/bg/tip1").gameObject;
        mGoTipTask2 = m_tran.Find("bottom/task/bg/tip2").gameObject;
        // All bubbles start hidden; the Update timers and UpdateBattleAndRankingTip decide when
        // each appears.
        mGoTipHero.TrySetActive(false);
        mGoTipTask1.TrySetActive(false);
        mGoTipTask2.TrySetActive(false);

        UITweenFloat.Set(mGoTipHero, new Vector2(0, 3), 2f);
        UITweenFloat.Set(mGoTipTask1, new Vector2(10f, 0), 2f);
        UITweenFloat.Set(mGoTipTask2, new Vector2(10f, 0), 2f);

        mGoTipBattle = m_tran.Find("mid/Battle/tip").gameObject;
        mGoTipRanking = m_tran.Find("mid/Ranking/tip").gameObject;
        mGoTipBattle.TrySetActive(false);
        mGoTipRanking.TrySetActive(false);

        UIEffect.ShowEffect(mGoTipBattle.transform, "UI_zhishi", false);
        UIEffect.ShowEffect(mGoTipRanking.transform, "UI_zhishi", false);

        SignInManager.RequestSignInData();
        openTimeStr = ConfigMgr.GetTextCfg<ConfigMisc>()["leisure_open_time"].ValueStr;
        // RemoveEmptyEntries drops empty pieces, so a trailing ';' adds no window.
        openTimeArr = openTimeStr.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

        // Starting at Interval makes the first UpdateLeisure call check at once instead of waiting
        // a full minute.
        mUpdateTick = Interval;
    }

    public override void InitEvent()
    {
        // Each dispatcher event re-runs the matching refresh method so the panel follows data
        // changes while shown.
        AddEventListener("ui_bubble_change", UpdateBubble);
        AddEventListener("role_info_update", UpdateRoleInfo);
        AddEventListener("rank_game_score_record", UpdateRankRecord);
        AddEventListener("UI_EVENT_DATA_UPDATE", UpdateButton);

        UGUIClickHandler.Get(m_btnRanking, true).onPointerClick += OnClickBtnRanking;
        UGUIClickHandler.Get(m_btnRank, true).onPointerClick += OnClickBtnRank;
        UGUIClickHandler.Get(m_btnLeisure, true).onPointerClick += OnClickBtnLeisure;
        UGUIClickHandler.Get(m_btnBattle, true).onPointerClick += OnClickBtnBattle;
        UGUIClickHandler.Get(m_btnHead, true).onPointerClick += OnClickBtnHead;
        UGUIClickHandler.Get(m_btnHero, true).onPointerClick += OnClickBtnHero;
        UGUIClickHandler.Get(m_btnAbility, true).onPointerClick += OnClickBtnAbility;
        UGUIClickHandler.Get(m_btnBag, true).onPointerClick += OnClickBtnBag;
        UGUIClickHandler.Get(m_btnAchie, true).onPointerClick += OnClickBtnAchievement;
        UGUIClickHandler.Get(m_btnMall, true).onPointerClick += OnClickBtnMall;
        UGUIClickHandler.Get(m_btnEvent, true).onPointerClick += OnClickBtnEvent;
        UGUIClickHandler.Get(m_btnRecharge, true).onPointerClick += OnClickBtnRecharge;
        UGUIClickHandler.Get(m_btnMission, true).onPointerClick += OnClickBtnMission;
        UGUIClickHandler.Get(m_btnMore, true).onPointerClick += OnClickBtnMore;

        // The chat hall is attached as a child view once, during event setup.
        ShowView(AddView<PanelChatHall>(null), null, false);
    }

    public override void OnShow()
    {
        // cache_player_in_fight is filled by the static HandleProto; it is cleared after one
        // dialog, so each notice is shown once.
        if(cache_player_in_fight != null) {
            if(cache_player_in_fight.fight) {
                string strTemp = "上一局比赛仍在进行中，是否重新连接？\n<size='20'>（放弃比赛会被视为逃跑并遭到禁赛处罚）</size>";

                UIManager.ShowTipPanel(strTemp
                                       , () => {
                    // The reconnect choice goes straight to the server; the other button sends
                    // reconnect=false, which the dialog text says counts as fleeing the match.
                    NetLayer.Send(new tos_player_fight_reconnect() {
                        reconnect = true
                    });
                }
                , () => {
                    NetLayer.Send(new tos_player_fight_reconnect() {
                        reconnect = false
                    });
                }
                , false
                , true
                , "重新连接"
                , "放弃比赛");
            }
            else{
                string strTemp = "上一局比赛已经结束，由于您中途退出，\n已被系统标记为逃跑，且无法获得比赛奖励";
                UIManager.ShowTipPanel(strTemp);
            }
            cache_player_in_fight = null;
        }

        // Restarts the shared task bubble clock, so the first task bubble waits its full waitTime
        // after each show.
        mTaskTipLastTime = Time.time;

        UpdateBattleAndRankingTip();
        UpdateHeroSkillCanUpgrate();

        UpdateBubble();
        UpdateRoleInfo();
        UpdateEffect();
        UpdateRankRecord();
        UpdateButton();
        UpdateLeisure();

        // The daily activity reply is stored by HandleProto(toc_player_daily_mission_activity);
        // until it arrives mDailyMissionActivity keeps its last value, 0 on a new panel.
        NetLayer.Send(new tos_rank_last_result());
        NetLayer.Send(new tos_player_daily_mission_activity());
        GameDispatcher.Dispatch<bool>("ui_show_btn_group", true);
    }

    public override void OnHide()
    {
        // Effects exist only after the first UpdateEffect, so each is null-checked before hiding.
        if (mMallEffect != null)
        {
            mMallEffect.Hide();
        }

        if (mPortalEffect != null)
        {
            mPortalEffect.Hide();
        }

        if (mLightEffect != null)
        {
            mLightEffect.Hide();
        }
    }

    public override void OnDestroy()
    {
        // Releases what UpdateEffect created; null-checked because OnShow may never have run.
        if (mMallEffect != null)
        {
            mMallEffect.Destroy();
        }

        if (mPortalEffect != null)
        {
            mPortalEffect.Destroy();
        }

        if (mLightEffect != null)
        {
            mLightEffect.Destroy();
        }
    }

    public override void Update()
    {
        // Per-frame work runs only while the panel is open; the award tip runs before the do-task
        // tip, and both read and write the shared mTaskTipLastTime.
        if (!IsOpen())
        {
            return;
        }

        UpdateBgPos();
        UpdateLeisure();
        // Arguments are wait, show and cooldown times in seconds.
        UpdateTaskGetAwardTip(5f, 10f, 15f);
        UpdateTaskDoTaskTip(10f, 6f, 30f);
        UpdateHeroSkillCanUpgrateTip(20f, 8f);
    }
    // 任务气泡
    private void UpdateTaskGetAwardTip(float waitTime, float showTime, float cdTime)
    {
        // While guide step chapter2-1 runs the bubble is forced hidden and its timer is left
        // untouched.
        var isGuiding = GuideManager.Instance.IsGuiding("chapter2-1");
        if (isGuiding)
        {
            mGoTipTask1.TrySetActive(false);
            return;
        }

        // Shown only while the daily or growth mission bubble is lit, the same keys UpdateBubble
        // puts on the mission button.
        if (BubbleManager.HasBubble("DailyMission") || BubbleManager.HasBubble("GrowUpMission"))
        {
            // Cycle with (5,10,15): after OnShow at t=0 the bubble appears once t>5 and the clock
            // becomes 5; it hides once t>15 and the clock is pushed to 15+15-5=25, so it reappears
            // after t>30, i.e. cdTime after hiding.
            if (Time.time - mTaskTipLastTime > waitTime && !mGoTipTask1.activeSelf)
            {
                mGoTipTask1.TrySetActive(true);
                mTaskTipLastTime = Time.time;
            }
            else if (Time.time - mTaskTipLastTime > showTime && mGoTipTask1.activeSelf)
            {
                mGoTipTask1.TrySetActive(false);
                mTaskTipLastTime = Time.time + cdTime - waitTime;
            }
        }
        else
        {
            mGoTipTask1.TrySetActive(false);
        }
    }

    // 任务气泡
    private void UpdateTaskDoTaskTip(float waitTime, float showTime, float cdTime)
    {
        var isGuiding = GuideManager.Instance.IsGuiding("chapter2-1");
        if (isGuiding)
        {
            mGoTipTask2.TrySetActive(false);
            return;
        }

        // Prompts doing tasks while daily activity is below 90; with (10,6,30) the bubble shows 10
        // s after the shared clock, stays 6 s, then the clock is set 20 s ahead so the next show
        // comes 30 s after hiding.
        if (mDailyMissionActivity < 90)
        {
            if (Time.time - mTaskTipLastTime > waitTime && !mGoTipTask2.activeSelf)
            {
                mGoTipTask2.TrySetActive(true);
                mTaskTipLastTime = Time.time;
            }
            else if (Time.time - mTaskTipLastTime > showTime && mGoTipTask2.activeSelf)
            {
                mGoTipTask2.TrySetActive(false);
                mTaskTipLastTime = Time.time + cdTime - waitTime;
            }
        }
        else
        {
            mGoTipTask2.TrySetActive(false);
        }
    }

    /// <summary>
    /// 排位赛是否可用更新气泡
    /// </summary>
    public void UpdateBattleAndRankingTip()
    {
        // Guarded by IsOpen so calls while the panel is closed change nothing.
        if (!IsOpen())
        {
            return;
        }

        var isGuiding = GuideManager.Instance.IsGuiding("chapter2-1");
        if (isGuiding)
        {
            mGoTipRanking.TrySetActive(false);
            mGoTipBattle.TrySetActive(false);
            return;
        }

        var inSelf = UIManager.IsOpen<PanelSelectCamp>();
        var season = MatchRankModel.GetNowSeason(ConfigMgr.GetTextCfg<ConfigRankSeason>().All);
        // Ranking is the suggested mode only when a current season exists, the player level
        // reaches its LevelLimit and the current timestamp passes isInTimeLimit.
        var beMain = season != null && season.LevelLimit <= PlayerSystem.roleData.level && MatchRankModel.isInTimeLimit(season, TimeUtil.GetNowTimeStamp());

        // 如果一个都没有，那么不需要任何箭头
        mGoTipRanking.TrySetActive(inSelf ? false : beMain);
        // At most one arrow shows: Ranking when beMain, otherwise Battle; both hide while the camp
        // selection panel is open. E.g. a player below the season level limit gets the Battle
        // arrow.
        mGoTipBattle.TrySetActive(!inSelf && !beMain);
    }

    /// <summary>
    /// 英雄技能是否可升级更新气泡
    /// </summary>
    private void UpdateHeroSkillCanUpgrate()
    {
        // Cleared first so a scan that finds nothing, or is skipped by the static flag, leaves no
        // bubble pending.
        mHasSkillCanUpgrade = false;

        if (mHasSkillCanUpgradeTiped)
        {
            return;
        }

        mHeroTipLastTime = Time.time;

        // Candidate heroes are the actors from GetActors(1,0) and GetActors(2,0) together; only
        // those present in PlayerSystem.heroData are checked.
        ConfigActorLine[] shuffleActor = LogicUtil.ArrayConcat<ConfigActorLine>(ConfigMgr.GetTextCfg<ConfigActor>().GetActors(1, 0), ConfigMgr.GetTextCfg<ConfigActor>().GetActors(2, 0));
        foreach(var actorLine in shuffleActor) {
            int heroid = actorLine.Id;
            var heroData = PlayerSystem.heroData.GetValue<int, HeroData>(heroid);

            if (heroData != null)
            {
                for (int j = 0; j < heroData.skill_list.Length; ++j)
                {
                    HeroSkill heroSkil = heroData.skill_list[j];
                    ConfigActorSkillLine openSkill;
                    // Skills without a ConfigActorSkill row are skipped.
                    if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(heroSkil.skillid, out openSkill))
                    {
                        // A skill qualifies when it isn't marked full (status 1), cur_level is
                        // below total_level, the role has at least the skill's SkillPoint and
                        // Coin, and the hero level reaches both unlock_lvl and LevelLimit.
                        bool skillFull = (heroSkil.status == 1);
                        bool costEnough = PlayerSystem.roleData.skill_point >= openSkill.SkillPoint && PlayerSystem.roleData.coin >= openSkill.Coin;
                        bool heroLvEnough = PlayerSystem.heroData[heroid].level >= heroSkil.unlock_lvl && PlayerSystem.heroData[heroid].level >= openSkill.LevelLimit;
                        bool hasLvGap = !skillFull && heroSkil.cur_level < heroSkil.total_level;

                        if (costEnough && heroLvEnough && hasLvGap)
                        {
                            mHasSkillCanUpgrade = true;
                            // The first qualifying skill ends both loops; one is enough to show
                            // the bubble.
                            break;
                        }
                    }
                }

                if (mHasSkillCanUpgrade)
                {
                    break;
                }
            }
        }

        if (mHasSkillCanUpgrade)
        {
            mHasSkillCanUpgradeTiped = true;
        }
    }

    private void UpdateHeroSkillCanUpgrateTip(float waitTime, float showTime)
    {
        // One-shot: with (20,8) the bubble appears 20 s after the scan time and hides 8 s later,
        // and clearing mHasSkillCanUpgrade at hide stops any repeat.
        if (mHasSkillCanUpgrade)
        {
            if (Time.time - mHeroTipLastTime > waitTime && !mGoTipHero.activeSelf)
            {
                mGoTipHero.TrySetActive(true);
                mHeroTipLastTime = Time.time;
            }
            else if (Time.time - mHeroTipLastTime > showTime && mGoTipHero.activeSelf)
            {
                mGoTipHero.TrySetActive(false);
                mHasSkillCanUpgrade = false;
            }
        }
        else
        {
            mGoTipHero.TrySetActive(false);
        }
    }

    //菜单按钮回调
    private void OnClickBtnRanking(GameObject target, PointerEventData eventData)
    {
        // Only season membership is checked here; the matching panel opens in rank mode, otherwise
        // a tip is shown.
        if (MatchRankModel.IsInSeason(ConfigMgr.GetTextCfg<ConfigRankSeason>().All)) {
            UIManager.ShowPanel<PanelMatching>(new object[]{ "rank" });
        }else{
            TipsManager.Instance.showTips("不在赛季时间");
        }
    }

    private void OnClickBtnRank(GameObject target, PointerEventData eventData)
    {
		UIManager.ShowPanel<PanelRank>();
    }

    private void OnClickBtnLeisure(GameObject target, PointerEventData eventData)
    {
        // The enabled flag is the open-window result written by UpdateLeisure; the quick-match
        // panel opens before the start-match request is sent.
        if (m_btnLeisure.enabled) {
            UIManager.PopPanel<PanelQuickMatch> (new object[]{ "leisure", 0 }, true);
            NetLayer.Send (new tos_player_start_match () { match_type = "leisure" });
        }else{
            TipsManager.Instance.showTips("未到开放时间");
        }
    }

    private void OnClickBtnBattle(GameObject target, PointerEventData eventData)
    {
        // Camp selection opens with the "2v6" argument; while it is open UpdateBattleAndRankingTip
        // hides both arrows.
        UIManager.PopPanel<PanelSelectCamp>(new string[] { "2v6"}, true);
    }

    private void OnClickBtnHead(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelPlayerInfo >(null, true, null, true);
    }

    private void OnClickBtnHero(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelHeroList>();
    }

    private void OnClickBtnAbility(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelAbility>();
    }

    private void OnClickBtnBag(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelBag>();
    }

    private void OnClickBtnAchievement(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelAchievement>();
    }

    private void OnClickBtnMall(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMall>();
    }

    private void OnClickBtnEvent(GameObject target, PointerEventData eventData)
    {
        EventDataManger.OpenEvent();
    }

    private void OnClickBtnRecharge(GameObject target, PointerEventData eventData)
    {
        EventDataManger.OpenEvent("Recharge");
    }

    private void OnClickBtnMission(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMission>() ;
    }

    private void OnClickBtnMore(GameObject target, PointerEventData eventData)
    {
    }

    private void UpdateBubble()
    {
        // The event button bubble combines the Event and NewbieSignIn keys; the achievement and
        // mission bubbles pass different flag arguments from the first three.
        BubbleManager.UpdateBubble(new string[]{"Event", "NewbieSignIn"}, m_btnEvent.transform, false, true, false, UnityEngine.UI.GridLayoutGroup.Corner.UpperRight);
        BubbleManager.UpdateBubble("Recharge", m_btnRecharge.transform, false, true, false, UnityEngine.UI.GridLayoutGroup.Corner.UpperRight);
        BubbleManager.UpdateBubble("Ability", m_btnAbility.transform, false, true, false, UnityEngine.UI.GridLayoutGroup.Corner.UpperRight);
        BubbleManager.UpdateBubble("AchievementAll", m_btnAchie.transform, true, false, false, UnityEngine.UI.GridLayoutGroup.Corner.UpperRight);
        BubbleManager.UpdateBubble(new string[]{"DailyMission", "GrowUpMission"}, m_btnMission.transform, true, false, false, UnityEngine.UI.GridLayoutGroup.Corner.UpperRight);
    }

    private void UpdateRoleInfo()
    {
        mTxtName.text = PlayerSystem.roleData.name;

        ConfigRoleLevelLine cfgRoleLv;
        // Exp text and slider change only when the level has a ConfigRoleLevel row; e.g. exp 350
        // with NeedExp 1000 shows 350/1000 and slider value 0.35. Without a row both keep their
        // previous values.
        if (ConfigMgr.GetTextCfg<ConfigRoleLevel>().TryGet(PlayerSystem.roleData.level, out cfgRoleLv)) {
            mTxtExp.text = string.Format("{0:D}/{1:D}", PlayerSystem.roleData.exp, cfgRoleLv.NeedExp);
            mExpSlider.value = (float)PlayerSystem.roleData.exp / (float)cfgRoleLv.NeedExp;
        }

        m_lvlIcon.SetData(PlayerSystem.roleData.level);
        m_headPortrait.SetData(PlayerSystem.roleData.icon);
    }

    private void UpdateRankRecord()
    {
        // 排行n条数据
        m_objRankRecord.TrySetActive(MatchRankModel.m_resultsList.Count > 0);

        // Three lock states: in season and inside isInTimeLimit shows the lock with the
        // in-progress text, in season but outside it hides the lock, and out of season shows the
        // lock with the next season's open time.
        if (MatchRankModel.IsInSeason(ConfigMgr.GetTextCfg<ConfigRankSeason>().All)) {
            m_btnRankingLock.TrySetActive(false);
            if (MatchRankModel.isInTimeLimit(MatchRankModel.GetNowSeason(ConfigMgr.GetTextCfg<ConfigRankSeason>().All), TimeUtil.GetNowTimeStamp())) {
                m_btnRankingLock.TrySetActive(true);
                m_btnRankingLockTips.text = "开启中";
            }
        }else{
            m_btnRankingLock.TrySetActive(true);
            m_btnRankingLockTips.text = string.Format("{0}开启", MatchRankModel.NextSeasonOpenTime(ConfigMgr.GetTextCfg<ConfigRankSeason>().All));
        }
    }

    private void UpdateLeisure () {
        // Accumulates frame time and checks at most once per Interval seconds.
        mUpdateTick += Time.deltaTime;
        if (mUpdateTick < Interval) {
            return;
        }
        mUpdateTick = 0;
        var nowTime = TimeUtil.GetNowTime ();
        // Clock time packed as HHMM, e.g. 15:30 becomes 1530, to compare directly with the config
        // windows.
        var nowTimeInt = nowTime.Hour * 100 + nowTime.Minute;
        var isOpenTime = false;
        var closeRemember = -1;
        var openRemember = -1;
        for (int i = 0; i < openTimeArr.Length; i++) {
            string[] iTime = openTimeArr [i].Split (new char[]{ '#' }, StringSplitOptions.RemoveEmptyEntries);
            // Each entry needs two integer parts; otherwise int.Parse or the index access throws.
            int beginTime = int.Parse (iTime [0]);
            int endTime = int.Parse (iTime [1]);
            openRemember = i == 0 ? beginTime : openRemember;
            if (nowTimeInt >= beginTime && nowTimeInt <= endTime) {
                isOpenTime = true;
                break;
            }
            // closeRemember keeps the first window that begins later today; openRemember keeps the
            // first window's begin as the fallback once all windows have passed.
            closeRemember = beginTime - nowTimeInt > 0 && closeRemember == -1 ? beginTime : closeRemember;
        }
        // E.g. windows 1200#1400;1900#2100: at 1530 neither matches and 1900 is chosen; at 2200 no
        // later begin exists, so it falls back to 1200.
        closeRemember = closeRemember == -1 ? openRemember : closeRemember;
        // HHMM is split back for display: 1900/100=19 and 1900%100=0 padded to 00 gives 19:00.
        m_btnLeisureLockTxt.text = isOpenTime ? "开启中" : string.Format ("{0}:{1:D2}开启", closeRemember / 100, closeRemember % 100);
        m_btnLeisure.enabled = isOpenTime;
    }

    private void UpdateBgPos()
    {
        // Rotation rate is in rad/s, so multiplying by Rad2Deg and deltaTime gives degrees turned
        // this frame, e.g. 0.5 rad/s for one second adds about 28.6.
        Input.gyro.enabled = true;
        var temp = Input.gyro.rotationRateUnbiased;
        mHorizontalRotate += temp.y * Mathf.Rad2Deg * Time.deltaTime;
        mHorizontalRotate = Mathf.Clamp(mHorizontalRotate, -30.0f, 30.0f);
        mVeticalRotate += temp.x * Mathf.Rad2Deg * Time.deltaTime;
        mVeticalRotate = Mathf.Clamp(mVeticalRotate, -30.0f, 30.0f);

        // Turning about y shifts the background the opposite way horizontally, turning about x
        // moves it from the -70 vertical rest position, each limited to 30.
        mBgRectTran.anchoredPosition = new Vector2(-mHorizontalRotate, -70f + mVeticalRotate);
    }

    private void UpdateEffect()
    {
        // Each effect is created once under its anchor and replayed on every show.
        if (mMallEffect == null)
        {
            mMallEffect = UIEffect.ShowEffect(mGoMallEffect.transform, "UI_lizi", Vector3.zero);
        }

        mMallEffect.Play(false);

        if (mPortalEffect == null)
        {
            mPortalEffect = UIEffect.ShowEffect(mGoPortalEffect.transform, "UI_shouyeniuqu", Vector3.zero);
        }

        mPortalEffect.Play(false);

        if (mLightEffect == null)
        {
            mLightEffect = UIEffect.ShowEffect(mGoLightEffect.transform, "UI_shandian", Vector3.zero);
        }

        mLightEffect.Play(false);
    }

    private void UpdateButton()
    {
        List<ConfigEventThemeLine> listEventTheme = EventDataManger.OnShowEventTheme("Recharge");
        // Recharge appears only when the Sales switch is on and at least one Recharge event theme
        // is returned; the event button follows the ActivityButton switch alone.
        m_btnRecharge.gameObject.TrySetActive(GlobalConfig.tSwitch.Sales && listEventTheme.Count != 0);

        m_btnEvent.gameObject.TrySetActive(GlobalConfig.tSwitch.ActivityButton);
    }

    /// <summary>
    /// Static so the in-fight notice can be stored without a panel instance; OnShow consumes and
    /// clears it.
    /// </summary>
    static private toc_player_in_fight cache_player_in_fight = null;
    static private void HandleProto(toc_player_in_fight proto) {
        cache_player_in_fight = proto;
    }

    /// <summary>
    /// Daily activity from the server; 0 until the reply arrives, which keeps the do-task bubble
    /// eligible.
    /// </summary>
    private int mDailyMissionActivity = 0;

    private void HandleProto(toc_player_daily_mission_activity data)
    {
        mDailyMissionActivity = data.daily_activity;
    }
}
