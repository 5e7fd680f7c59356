/*
 * Shows the career summary of whichever player PanelPlayerInfo currently holds: level badges and
 * experience, name and head icon, current and highest ranks for both sides, and a survivor and a
 * killer radar chart built from one season's match records. Init looks up every widget once and
 * caches a per-game maximum for each of the eight behaviour categories. UpdateView runs on show
 * and on role or viewed-player events; it copies PanelPlayerInfo.m_protoData into m_protoData and
 * redraws everything from that copy. UpdateButton and the add-friend click both read the stored
 * copy, so they depend on UpdateView having run first. RadarScore, RadarGrade and RadarGraph each
 * wrap one prefab node and turn percentage scores into text, bar fills or a polygon.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelCareerOverall : BasePanel{

    //顶部界面
    private LevelIcon m_levelIcon;                                                                  //经验等级
    private headPortrait m_headPortrait;                                                            //头像
    private Text m_txtName;                                                                         //昵称
    private Text m_txtID;                                                                           //ID号
    private Image m_imgGender;                                                                      //性别
    private Button m_btnChangeName;                                                                 //变更昵称按钮
    private Button m_btnChangeHead;                                                                 //变更头像按钮
    private Button m_btnAddFriend;                                                                  //添加好友按钮

    private Toggle m_rankSurvivor;                                                                  //求生者段位选择按钮
    private Toggle m_rankKiller;                                                                    //监管者段位选择按钮
    private SmallRankIcon m_rankKillerIcon;                                                         //当前监管者段位图标
    private SmallRankIcon m_rankSurvivorIcon;                                                       //当前求生者段位图标
    private SmallRankIcon m_topRankKillerIcon;                                                      //最高监管者段位
    private SmallRankIcon m_topRankSurvivorIcon;                                                    //最高求生者段位
    private GameObject m_SCheckmark;                                                                //求生者选项的勾
    private GameObject m_KCheckmark;                                                                //监管者选项的勾

    //右侧雷达图
    private Text m_SSeasonGame;                                                                     //本赛季求生者对局次数
    private Text m_KSeasonGame;                                                                     //本赛季监管者对局次数
    private RadarScore SRadarScore;                                                                 //求生者雷达图评分
    private RadarScore KRadarScore;                                                                 //监管者雷达图评分
    private RadarGrade SRadarGrade;                                                                 //求生者雷达图评级
    private RadarGrade KRadarGrade;                                                                 //监管者雷达图评级
    private RadarGraph SRadar;                                                                      //求生者雷达图
    private RadarGraph KRadar;                                                                      //监管者雷达图

    private GameObject m_nowLevelObj;                                                               //获取等级
    private Text m_txtNowBadge;                                                                     //现有勋章
    private Image m_imgNowBadge;                                                                    //现有勋章图像
    private Image m_imgNowBadgeBg;                                                                  //现有勋章背景图像
    private Image m_imgNowBadgeStar;                                                                //现有勋章边角装饰
    private GameObject m_nextLevelObj;                                                              //待获得等级              
    private Text m_txtNextBadge;                                                                    //待获得勋章
    private Image m_imgNextBadge;                                                                   //待获得勋章图像
    private Image m_imgNextBadgeBg;                                                                 //待获得勋章背景图像
    private Image m_imgNextBadgeStar;                                                               //待获得勋章边角装饰
    private Image m_imgExpBar;                                                                      //经验条
    private Text m_txtExp;                                                                          //经验数字

    /// <summary>
    /// Per-game maximum score of each behaviour category, read once in Init. UpdateView divides a
    /// season total by games played times this maximum to get a percentage. The first four are
    /// survivor categories and the last four are killer categories.
    /// </summary>
    private int targetMax;
    private int exploreMax;
    private int cooperationMax;
    private int braveMax;
    private int cruelMax;
    private int breakMax;
    private int huntMax;
    private int killMax;

    /// <summary>
    /// Snapshot of the viewed player, stored by UpdateView. It stays null until data arrives, and
    /// UpdateButton returns early while it is null.
    /// </summary>
    private toc_player_view_player m_protoData;
    public PanelCareerOverall()
    {
        SetPanelPrefabPath("bg/PanelCareerOverall");
    }

    public override void Init()
    {
        // AddComponent attaches new components rather than fetching existing ones, so running Init
        // twice on the same prefab instance would add duplicates.
        m_levelIcon = m_tran.Find("Top/headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("Top/headPortrait").gameObject.AddComponent<headPortrait>();
        m_txtName = m_tran.Find("Top/txtName").GetComponent<Text>();
        m_txtID = m_tran.Find("Top/txtID").GetComponent<Text>();
        m_imgGender = m_tran.Find("Top/imgGender").GetComponent<Image>();
        m_btnChangeName = m_tran.Find("Top/btnChangeName").GetComponent<Button>();
        m_btnChangeHead = m_tran.Find("Top/btnChangeHead").GetComponent<Button>();
        m_btnAddFriend = m_tran.Find("Top/btnAddFriend").GetComponent<Button>();
         
        m_rankSurvivor = m_tran.Find("Buttom/Rank/CurrentRank/Survivor").GetComponent<Toggle>();
        m_rankKiller = m_tran.Find("Buttom/Rank/CurrentRank/Killer").GetComponent<Toggle>();
        m_SCheckmark = m_tran.Find("Buttom/Rank/CurrentRank/Survivor/Checkmark").gameObject;
        m_KCheckmark = m_tran.Find("Buttom/Rank/CurrentRank/Killer/Checkmark").gameObject;
        m_rankSurvivorIcon = m_tran.Find("Buttom/Rank/CurrentRank/Survivor/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_rankKillerIcon = m_tran.Find("Buttom/Rank/CurrentRank/Killer/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_topRankSurvivorIcon = m_tran.Find("Buttom/Rank/HighestRank/Survivor/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_topRankKillerIcon = m_tran.Find("Buttom/Rank/HighestRank/Killer/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();

        m_SSeasonGame = m_tran.Find("Right/SSeasonGame/txtTimes").GetComponent<Text>();
        m_KSeasonGame = m_tran.Find("Right/KSeasonGame/txtTimes").GetComponent<Text>();
        SRadarScore = new RadarScore(m_tran.Find("Right/SRadarScore").gameObject);
        KRadarScore = new RadarScore(m_tran.Find("Right/KRadarScore").gameObject);
        SRadarGrade = new RadarGrade(m_tran.Find("Right/SRadarGrade").gameObject);
        KRadarGrade = new RadarGrade(m_tran.Find("Right/KRadarGrade").gameObject);
        SRadar = new RadarGraph(m_tran.Find("Right/SRadar").gameObject);
        KRadar = new RadarGraph(m_tran.Find("Right/KRadar").gameObject); 
        // RadarGraph stores this as 150 / radar_max_score. A score equal to the configured maximum
        // is therefore drawn at 150 widget units.
        SRadar.Scale = 150;
        KRadar.Scale = 150;

        m_nowLevelObj = m_tran.Find("Top/levelObj/badge").gameObject;
        m_txtNowBadge = m_tran.Find("Top/levelObj/txtLevel").GetComponent<Text>();
        m_imgNowBadge = m_tran.Find("Top/levelObj/badge/imgTitle").GetComponent<Image>();
        m_imgNowBadgeBg = m_tran.Find("Top/levelObj/badge/imgBg").GetComponent<Image>();
        m_imgNowBadgeStar = m_tran.Find("Top/levelObj/badge/imgStar").GetComponent<Image>();
        m_nextLevelObj = m_tran.Find("Top/levelObj/badgeNext").gameObject;
        m_txtNextBadge = m_tran.Find("Top/levelObj/txtNextLevel").GetComponent<Text>();
        m_imgNextBadge = m_tran.Find("Top/levelObj/badgeNext/imgTitle").GetComponent<Image>();
        m_imgNextBadgeBg = m_tran.Find("Top/levelObj/badgeNext/imgBg").GetComponent<Image>();
        m_imgNextBadgeStar = m_tran.Find("Top/levelObj/badgeNext/imgStar").GetComponent<Image>();
        m_imgExpBar = m_tran.Find("Top/levelObj/expBar").GetComponent<Image>();
        m_txtExp = m_tran.Find("Top/levelObj/txtExp").GetComponent<Text>();

        // The maxima are read only here, so config changes after Init are not reflected.
        var cfg = Logic.ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
        targetMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Order);
        exploreMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Exploration);
        cooperationMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Assistance);
        braveMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Courage);
        cruelMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Brutaity);
        breakMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Break);
        huntMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Hunter);
        killMax = cfg.GetTypeMaxScore(Logic.BehaviourScoreType.Sacrifice);
        // The gender image is hidden here. UpdateView later swaps its sprite but never changes its
        // active state.
        ExtendFuncHelper.TrySetActive(m_imgGender.gameObject, false);
        // The rank toggles are disabled and their checkmarks hidden, so they only frame the rank
        // icons and cannot be switched.
        m_rankSurvivor.enabled = false;
        m_rankKiller.enabled = false;
        ExtendFuncHelper.TrySetActive(m_SCheckmark, false);
        ExtendFuncHelper.TrySetActive(m_KCheckmark, false);
  }
        
    public override void InitEvent()
    {
        // Both of these events trigger a full redraw. A follow change only affects the add-friend
        // button, so it refreshes the buttons alone.
        AddEventListener("role_info_update", UpdateView);
        AddEventListener("ui_view_player_data", UpdateView);
        AddEventListener("ui_friend_follow_update", UpdateButton);
        UGUIClickHandler.Get(m_btnChangeName).onPointerClick += OnClickBtnChangeName;
        UGUIClickHandler.Get(m_btnChangeHead).onPointerClick += OnClickBtnChangeHead;
        UGUIClickHandler.Get(m_btnAddFriend).onPointerClick += OnClickBtnAddFriend;
    }

    public override void OnShow()
    {
        UpdateView();
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }
    /// <summary>
    /// Opens the rename popup when the bag holds at least one ITEM of subtype RENAMECARD. Otherwise
    /// it asks whether to buy a rename card; on confirm it opens the mall on its tabPref tab and
    /// hides PanelPlayerInfo.
    /// </summary>
    private void OnClickBtnChangeName(GameObject target, PointerEventData eventData)
    {
        var bagItemData = ItemDataManager.GetBagItemsByType("ITEM", "RENAMECARD");
        if (bagItemData.Count != 0)
        {
            UIManager.PopPanel<PanelChangeName>(null,true, null, false, LayerType.TV,false,0.5f);
        }
        else
        {
            string str = "更改名字需要消耗一张改名卡，是否前往商城购买？";
            UIManager.ShowTipPanel(str, () =>
            {
                UIManager.ShowPanel<PanelMall>(new object[] { "tabPref" }, true);
                UIManager.HidePanel<PanelPlayerInfo>();
            });
        }
    }

    private void OnClickBtnChangeHead(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelChangeHead>(null,true, null, false, LayerType.TV, false, 0.5f);
    }

    /// <summary>
    /// Reads m_protoData, so it relies on UpdateView having stored the snapshot. No follow request
    /// is sent for the player's own id.
    /// </summary>
    private void OnClickBtnAddFriend(GameObject target, PointerEventData eventData)
    {
        if (m_protoData.playerid != PlayerSystem.roleId)
        {
            FriendModel.FollowPlayer(m_protoData.playerid);
        }
    }

    /// <summary>
    /// Pulls the shared snapshot from PanelPlayerInfo and does nothing if there is none yet.
    /// Otherwise it fills the level area, identity, ranks and radar charts in that order.
    /// </summary>
    private void UpdateView()
    {
        m_protoData = PanelPlayerInfo.m_protoData;
        if (m_protoData == null)
        {
            return;
        }
        // Rows for the current and the next level. At the highest configured level, TryGet leaves
        // nextCfg null.
        ConfigRoleLevelLine curCfg = null;
        ConfigRoleLevelLine nextCfg = null;
        Logic.ConfigMgr.GetTextCfg<ConfigRoleLevel>().TryGet(m_protoData.level, out curCfg);
        Logic.ConfigMgr.GetTextCfg<ConfigRoleLevel>().TryGet(m_protoData.level + 1, out nextCfg);

        // The next level has three cases. With no row, the badge is hidden and the text blanked. A
        // row without a ribbon shows plain "LV：n" text. A row with a ribbon shows its badge name
        // and the ribbon, base and symbol sprites.
        if (nextCfg == null)
        {
            ExtendFuncHelper.TrySetActive(m_nextLevelObj, false);
            m_txtNextBadge.text = "";
        }
        else if (nextCfg.Ribbon.IsNullOrEmpty())
        {
            ExtendFuncHelper.TrySetActive(m_nextLevelObj, false);
            m_txtNextBadge.text = $"LV：{nextCfg.Level}";
        }
        else
        {
            ExtendFuncHelper.TrySetActive(m_nextLevelObj, true);
            m_txtNextBadge.text = nextCfg.BadgeName;
            m_imgNextBadge.SetSprite(ResourceManager.LoadSprite("BadgeIcon", nextCfg.Ribbon));
            m_imgNextBadgeBg.SetSprite(ResourceManager.LoadSprite("BadgeIcon", nextCfg.BadgeBase));
            m_imgNextBadgeStar.SetSprite(ResourceManager.LoadSprite("BadgeIcon", nextCfg.Symbol));
            m_imgNextBadgeStar.SetNativeSize();
        }

        // The current level uses the same two ribbon cases. curCfg is read again below for
        // NeedExp.
        if (curCfg.Ribbon.IsNullOrEmpty())
        {
            ExtendFuncHelper.TrySetActive(m_nowLevelObj, false);
            m_txtNowBadge.text = $"LV：{curCfg.Level}";
        }
        else
        {
            ExtendFuncHelper.TrySetActive(m_nowLevelObj, true);
            m_txtNowBadge.text = curCfg.BadgeName;
            m_imgNowBadge.SetSprite(ResourceManager.LoadSprite("BadgeIcon", curCfg.Ribbon));
            m_imgNowBadgeBg.SetSprite(ResourceManager.LoadSprite("BadgeIcon", curCfg.BadgeBase));
            m_imgNowBadgeStar.SetSprite(ResourceManager.LoadSprite("BadgeIcon", curCfg.Symbol));
            m_imgNowBadgeStar.SetNativeSize();
        }

        // When viewing oneself, level, icon and name come from PlayerSystem.roleData instead of
        // the snapshot. A name or icon changed in this session therefore shows even if the
        // snapshot predates it.
        if (m_protoData.playerid == PlayerSystem.roleId)
        {
            m_levelIcon.SetData(PlayerSystem.roleData.level);
            m_headPortrait.SetData(PlayerSystem.roleData.icon);
            m_txtName.text = PlayerSystem.roleData.name;
        }
        else
        {
            m_levelIcon.SetData(m_protoData.level);
            m_headPortrait.SetData(m_protoData.icon);
            m_txtName.text = m_protoData.name;
        }
        // Example: exp 300 with NeedExp 1200 gives the text "300/1200" and a bar fill of 0.25. The
        // float cast prevents integer division, which would give 0.
        m_txtExp.text = $"{m_protoData.exp}/{curCfg.NeedExp}";
        m_imgExpBar.fillAmount = (float)m_protoData.exp / curCfg.NeedExp;
        m_txtID.text = string.Format("ID：{0}", m_protoData.playerid);
        // sex 0 selects iconFemale; any other value selects iconMale.
        m_imgGender.SetSprite(ResourceManager.LoadSprite("Common", m_protoData.sex == 0 ? "iconFemale" : "iconMale"));
        
        UpdateButton();
        // A nonzero king field turns on the king variant of the current rank icon. Highest ranks
        // are always drawn without it.
        m_rankKillerIcon.SetData((int)m_protoData.rank_killer, m_protoData.rank_killer_king != 0);
        m_rankSurvivorIcon.SetData((int)m_protoData.rank_survivor, m_protoData.rank_survivor_king != 0);
       
        m_topRankKillerIcon.SetData((int)m_protoData.rank_killer_top, false);
        m_topRankSurvivorIcon.SetData((int)m_protoData.rank_survivor_top, false);
        // Takes the first record whose mode is "match" and whose season is 1. If none matches,
        // tempCareer stays the newly constructed CareerData, and its counts come from that
        // default.
        CareerData[] temp = m_protoData.careerDatas;
        CareerData tempCareer = new CareerData();
        for(int i = 0; i < temp.Length; i++)
        {
            if (temp[i].game_mode == "match" && temp[i].game_season == 1)
            {
                tempCareer = temp[i];
                break;
            }
        }
        int survivorCount = tempCareer.survivor_count;
        int killerCount = tempCareer.killer_count;
        // Each score is the season total divided by (games × per-game max), times 100: the
        // percentage of the best possible. Example: Target 600 over 5 games with targetMax 200
        // gives 600 / 1000 × 100 = 60. Zero games gives 0 instead of dividing. Survivor categories
        // use survivor_count and killer categories use killer_count.
        float targetScore = survivorCount == 0 ? 0 : (float)tempCareer.Target / (float)(survivorCount * targetMax) * 100;
        float exploreScore = survivorCount == 0 ? 0 : (float)tempCareer.Explore / (float)(survivorCount * exploreMax) * 100;
        float cooperationScore = survivorCount == 0 ? 0 : (float)tempCareer.Cooperation / (float)(survivorCount * cooperationMax) * 100;
        float braveScore = survivorCount == 0 ? 0 : (float)tempCareer.Brave / (float)(survivorCount * braveMax) * 100;
        float cruelScore = killerCount == 0 ? 0 : (float)tempCareer.Cruel / (float)(killerCount * cruelMax) * 100;
        float breakScore = killerCount == 0 ? 0 : (float)tempCareer.Break / (float)(killerCount * breakMax) * 100;
        float huntScore = killerCount == 0 ? 0 : (float)tempCareer.Hunt / (float)(killerCount * huntMax) * 100;
        float killScore = killerCount == 0 ? 0 : (float)tempCareer.Kill / (float)(killerCount * killMax) * 100;
        // A side with no games averages to 0, which RadarScore and RadarGrade display as their
        // empty state.
        float SRadarAverage = (targetScore + exploreScore + cooperationScore + braveScore) / 4;
        float KRadarAverage = (cruelScore + breakScore + huntScore + killScore) / 4;
        // The order of these arrays matches the labels Text_1 to Text_4 inside each RadarGraph.
        float[] SPropValue = { targetScore, exploreScore, cooperationScore, braveScore};
        float[] KPropValue = { cruelScore, breakScore, huntScore, killScore };
        m_SSeasonGame.text = survivorCount.ToString();
        m_KSeasonGame.text = killerCount.ToString();
        //右侧的雷达图
        SRadarScore.SetValue(SRadarAverage);
        KRadarScore.SetValue(KRadarAverage);
        SRadarGrade.SetValue(SRadarAverage);
        KRadarGrade.SetValue(KRadarAverage);
        // true selects the blue fill for survivors; false selects the red fill for killers.
        SRadar.SetValue(SPropValue, true);
        KRadar.SetValue(KPropValue, false);
    }

    /// <summary>
    /// The change-head and change-name buttons appear only when viewing oneself. The add-friend
    /// button appears only for another player who is not already followed.
    /// </summary>
    private void UpdateButton()
    {
        if(m_protoData == null)
        {
            return;
        }
        bool isSelf = m_protoData.playerid == PlayerSystem.roleId;
        ExtendFuncHelper.TrySetActive(m_btnChangeHead.gameObject, isSelf);
        ExtendFuncHelper.TrySetActive(m_btnChangeName.gameObject, isSelf);
        ExtendFuncHelper.TrySetActive(m_btnAddFriend.gameObject, !isSelf && !FriendModel.IsFollow(m_protoData.playerid));
    }
}

/// <summary>
/// Shows a radar average as a number with one decimal and as a bar filled in proportion to
/// radar_max_score.
/// </summary>
public class RadarScore
{
    private Text m_txtTitle;                                                                        //雷达图评分 
    private Text m_txtScore;                                                                        //雷达图评分数值
    private Image m_imgBar;                                                                         //雷达图评分进度条
    /// <summary>
    /// The field initializer reads radar_max_score from ConfigMisc each time a RadarScore is
    /// constructed.
    /// </summary>
    private float maxScore = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["radar_max_score"].ValueInt;
    public RadarScore(GameObject go)
    {
        Transform tran = go.transform;
        m_txtTitle = tran.Find("Text").GetComponent<Text>();
        m_txtScore = tran.Find("txtScore").GetComponent<Text>();
        m_imgBar = tran.Find("progressBar").GetComponent<Image>();
    }

    public void SetValue(float radarScore)
    {
        m_txtTitle.text = "雷达图评分";
        // Exactly 0 shows "0" with a full bar. Otherwise, with a maximum of 100, a score of 45.26
        // shows "45.3" with a fill of 0.4526.
        if (radarScore == 0)
        {
            m_txtScore.text = "0";
            m_imgBar.fillAmount = 1;
            return;
        }
        m_txtScore.text = string.Format("{0:F1}", radarScore);
        m_imgBar.fillAmount = (float)radarScore / maxScore;
    }
}
/// <summary>
/// Turns a radar average into one of the letters C, B, A or S, with a bar filled by a quarter per
/// letter.
/// </summary>
public class RadarGrade
{
    private Text m_txtTitle;                                                                        //雷达图评级 
    private Text m_txtGrade;                                                                        //雷达图评级等级
    private Image m_imgBar;                                                                         //雷达图评级进度条
    /// <summary>
    /// Consecutive entries form the half-open ranges (gradeSection[i], gradeSection[i+1]]. Range i
    /// maps to Grade[i], so matching requires ascending values with one entry more than the number
    /// of grades.
    /// </summary>
    private float[] gradeSection = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["radar_grade_section"].ValueArray;//评级范围
    private string[] Grade = { "C", "B", "A", "S",};
    public RadarGrade(GameObject go)
    {
        Transform tran = go.transform;
        m_txtTitle = tran.Find("Text").GetComponent<Text>();
        m_txtGrade = tran.Find("txtGrade").GetComponent<Text>();
        m_imgBar = tran.Find("progressBar").GetComponent<Image>();
    }

    public void SetValue(float radarScore)
    {
        m_txtTitle.text = "雷达图评级";
        // Exactly 0 shows "-" with a full bar instead of a letter.
        if(radarScore == 0)
        {
            m_txtGrade.text = "-";
            m_imgBar.fillAmount = 1;
            return;
        }
        // If the sections were {0, 40, 60, 80, 100}, a score of 65 falls in range i = 2, giving
        // "A" and a fill of 3 / 4 = 0.75. If no range matches, the method returns without touching
        // the text or bar, so they keep their previous values.
        for(int i = 0;i< gradeSection.Length - 1; i++)
        {
            if (gradeSection[i] < radarScore && radarScore <= gradeSection[i + 1])
            {
                m_txtGrade.text = Grade[i];
                m_imgBar.fillAmount = (float)(i + 1) / Grade.Length;
                return;
            }
        }
    }
}
/// <summary>
/// Draws four labelled category scores as a coloured polygon through UIPropWidget, scaling
/// percentages into widget units.
/// </summary>
public class RadarGraph
{
    private const int TEXT_NUM = 4;
    private Text[] m_txt = new Text[TEXT_NUM];
    /// <summary>
    /// Channels are given on a 0 to 255 scale and divided by 255. The alpha of 150/255 makes the
    /// fill semi-transparent.
    /// </summary>
    private Color blueRadar = new Color(144 / 255f, 241 / 255f, 255 / 255f, 150 / 255f);
    private Color redRadar = new Color(255 / 255f, 157 / 255f, 150 / 255f, 150 / 255f);
    private GameObject m_radar;
    private UIPropWidget m_UIRadar;
    private float maxScore = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["radar_max_score"].ValueInt;
    /// <summary>
    /// Multiplier from score to widget value. It is 1 until Scale is assigned.
    /// </summary>
    private float scale = 1;
    /// <summary>
    /// The getter returns the derived multiplier, not the assigned value. Assigning 150 with
    /// radar_max_score 100 reads back as 1.5.
    /// </summary>
    public float Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = (float)value / maxScore;
        }
    }
    public RadarGraph(GameObject go)
    {
        Transform tran = go.transform;
        for (int i = 0; i < TEXT_NUM; i++)
        {
            m_txt[i] = tran.Find(string.Format("Text_{0}", i + 1)).GetComponent<Text>();
        }
        m_radar = tran.Find("Radar").gameObject;
        // The polygon stays hidden until the first accepted SetValue. AddMissingComponent reuses a
        // UIPropWidget if the node already has one.
        ExtendFuncHelper.TrySetActive(m_radar, false);
        m_UIRadar = m_radar.AddMissingComponent<UIPropWidget>();
    }

    /// <summary>
    /// Arrays whose length is not exactly four are ignored, leaving the graph unchanged.
    /// </summary>
    public void SetValue(float[] score,bool isBlue)
    {
        if (m_UIRadar == null || score.Length != TEXT_NUM)
        {
            return;
        }
        int[] radarValue = new int[TEXT_NUM];
        for(int i=0; i< TEXT_NUM; i++)
        {
            // Zero is shown as "0" rather than "0.0".
            if (score[i] == 0)
            {
                m_txt[i].text = "0";
            }
            else
            {
                m_txt[i].text = string.Format("{0:F1}", score[i]);
            }
            // The int cast truncates. With scale 1.5, a score of 60.9 gives 91.35, which becomes
            // 91.
            radarValue[i] = (int)(score[i] * scale);
        }
        ExtendFuncHelper.TrySetActive(m_radar, true);
        m_UIRadar.Values = radarValue;
        m_UIRadar.Color =  isBlue? blueRadar : redRadar;
    }
}
