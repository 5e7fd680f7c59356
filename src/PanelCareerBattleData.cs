/*
 * Shows one camp's season battle statistics from the player data held by PanelPlayerInfo: a radar
 * graph, a total score with its grade, a game count and a four-row detail list. Init caches the UI
 * for both the survivor (S) and killer (K) halves, along with per-category maximum scores from
 * ConfigBehaviorScore. OnShow takes the camp from its first parameter, resets the tabs and calls
 * UpdateView; the "ui_view_player_data" event also reruns UpdateView. UpdateView turns each
 * category into a percentage and fills two DataGrids whose rows are drawn by ItemDataRender. Init
 * disables the overall tab, so only the season tab shows data.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelCareerBattleData : BasePanel
{
    private Toggle m_tabSeason = null;
    private Toggle m_tabOverall = null;
    private GameObject m_SBattleData = null;                //生存者
    private GameObject m_KBattleData = null;                //杀手
    private Text m_SSeasonGame = null;                      //生存者游戏数
    private Text m_KSeasonGame = null;                      //杀手游戏数
    private RadarScore SRadarScore = null;               //生存者雷达图
    private RadarScore KRadarScore = null;               //杀手雷达图
    private RadarGrade SRadarGrade = null;               //生存者评分等级
    private RadarGrade KRadarGrade = null;               //杀手评分等级
    private RadarGraph SRadar = null;                    //生存者雷达图
    private RadarGraph KRadar = null;                    //杀手雷达图
    private DataGrid m_sDataList = null;                       //生存者数据列表
    private DataGrid m_kDataList = null;                       //杀手数据列表
    /// <summary>
    /// Camp passed as the first OnShow parameter. UpdateView shows the survivor block only for 2
    /// and the killer block only for 1, so any other value hides both.
    /// </summary>
    private int curCamp = 0;
    /// <summary>
    /// Name of the last tab clicked, so that OnClickToggle can ignore repeated clicks on the same
    /// tab.
    /// </summary>
    private string mLastToggle = null;
    //最大数值
    private int targetMax;
    private int exploreMax;
    private int cooperationMax;
    private int braveMax;
    private int cruelMax;
    private int breakMax;
    private int huntMax;
    private int killMax;
    /// <summary>
    /// Reused row buffers that UpdateView clears and refills each time before copying them into the
    /// grids.
    /// </summary>
    private List<DataInfo> m_sList = null;
    private List<DataInfo> m_kList = null;

    public PanelCareerBattleData()
    {
        SetPanelPrefabPath("bg/PanelCareerBattleData");
    }

    public override void Init()
    {
        m_tabSeason = m_tran.Find("tabGroup/tabSeason").GetComponent<Toggle>();
        m_tabOverall = m_tran.Find("tabGroup/tabOverall").GetComponent<Toggle>();

        m_SBattleData = m_tran.Find("SBattleData").gameObject;
        m_KBattleData = m_tran.Find("KBattleData").gameObject;

        m_SSeasonGame = m_tran.Find("SBattleData/radar/SeasonGame/txtTimes").GetComponent<Text>();
        m_KSeasonGame = m_tran.Find("KBattleData/radar/SeasonGame/txtTimes").GetComponent<Text>();

        SRadarScore = new RadarScore(m_tran.Find("SBattleData/radar/RadarScore").gameObject);
        KRadarScore = new RadarScore(m_tran.Find("KBattleData/radar/RadarScore").gameObject);

        SRadarGrade = new RadarGrade(m_tran.Find("SBattleData/radar/RadarGrade").gameObject);
        KRadarGrade = new RadarGrade(m_tran.Find("KBattleData/radar/RadarGrade").gameObject);

        SRadar = new RadarGraph(m_tran.Find("SBattleData/radar").gameObject);
        KRadar = new RadarGraph(m_tran.Find("KBattleData/radar").gameObject);

        SRadar.Scale = 218;
        KRadar.Scale = 218;

        m_sDataList = m_tran.Find("SBattleData/content").gameObject.AddComponent<DataGrid>();
        m_sDataList.SetItemRender(m_tran.Find("SBattleData/content/dataItem").gameObject, typeof(ItemDataRender));
        m_sDataList.autoSelectFirst = false;

        m_kDataList = m_tran.Find("KBattleData/content").gameObject.AddComponent<DataGrid>();
        m_kDataList.SetItemRender(m_tran.Find("KBattleData/content/dataItem").gameObject, typeof(ItemDataRender));
        m_kDataList.autoSelectFirst = false;

        // Per-game maximum for each behaviour category. UpdateView divides a category total by
        // games played times this value to get a percentage.
        var configBehaviorScore = ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
        targetMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Order);
        exploreMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Exploration);
        cooperationMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Assistance);
        braveMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Courage);
        cruelMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Brutaity);
        breakMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Break);
        huntMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Hunter);
        killMax = configBehaviorScore.GetTypeMaxScore(BehaviourScoreType.Sacrifice);

        m_sList = new List<DataInfo>();
        m_kList = new List<DataInfo>();

        // The overall tab is locked here, so OnClickToggle answers a click on it only with a tip.
        m_tabOverall.interactable = false;
    }

    public override void InitEvent()
    {
        // UpdateView reruns whenever the view-player-data event fires, so the panel follows new
        // data without being reopened.
        AddEventListener("ui_view_player_data", UpdateView);
        UGUIClickHandler.Get(m_tabSeason).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabOverall).onPointerClick += OnClickToggle;
    }

    public override void OnShow()
    {
        // Without a camp parameter, the panel keeps its previous camp and its previous contents.
        if (HasParams(1))
        {
            curCamp = (int)m_params[0];
            // Reset runs before UpdateView so that the season tab is selected whenever the panel
            // opens.
            Reset();
            UpdateView();
        }
    }

    public override void OnHide()
    {
        Reset();
    }

    public override void OnDestroy()
    {
    }

    toc_player_view_player m_protoData = null;

    void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // Clicking the tab that was clicked last does nothing.
        if (mLastToggle == target.name)
        {
            return;
        }
        // The name is recorded before the checks below. After one click on the locked overall tab,
        // its tip appears again only once another tab has been clicked in between.
        mLastToggle = target.name;

        // The season tab is the view already shown, so it needs no action.
        if (target.name == "tabSeason")
        {
            return;
        }
        if (target.name == "tabOverall" && !m_tabOverall.interactable)
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }
    }

    void UpdateView()
    {
        m_SBattleData.TrySetActive(curCamp == 2);
        m_KBattleData.TrySetActive(curCamp == 1);

        // Read from PanelPlayerInfo's static field on every update. If it is null, camp visibility
        // is still set but the previous values stay on screen.
        m_protoData = PanelPlayerInfo.m_protoData;

        if (null == m_protoData)
        {
            return;
        }

        var careerDatas = m_protoData.careerDatas;
        var data = new CareerData();

        // Takes the first career entry with mode "match" and season 1. If no entry matches, the
        // fresh CareerData built above is used instead.
        for (int i = 0; i < careerDatas.Length; i++)
        {
            if (careerDatas[i].game_mode == "match" && careerDatas[i].game_season == 1)
            {
                data = careerDatas[i];
                break;
            }
        }

        var survivorCount = data.survivor_count;
        var killerCount = data.killer_count;

        // Each score is the category total as a percentage of the best possible total over all
        // games played in that camp, and 0 when the camp has no games. Example: Target 30 over 4
        // survivor games with targetMax 15 gives 30 / (4 × 15) × 100 = 50.
        var tarScore = survivorCount == 0 ? 0 : (float)data.Target / (float)(survivorCount * targetMax) * 100f;
        var expScore = survivorCount == 0 ? 0 : (float)data.Explore / (float)(survivorCount * exploreMax) * 100f;
        var corScore = survivorCount == 0 ? 0 : (float)data.Cooperation / (float)(survivorCount * cooperationMax) * 100f;
        var braScore = survivorCount == 0 ? 0 : (float)data.Brave / (float)(survivorCount * braveMax) * 100f;
        var cruScore = killerCount == 0 ? 0 : (float)data.Cruel / (float)(killerCount * cruelMax) * 100f;
        var breScore = killerCount == 0 ? 0 : (float)data.Break / (float)(killerCount * breakMax) * 100f;
        var hunScore = killerCount == 0 ? 0 : (float)data.Hunt / (float)(killerCount * huntMax) * 100f;
        var kilScore = killerCount == 0 ? 0 : (float)data.Kill / (float)(killerCount * killMax) * 100f;

        // Each camp's total score is the plain average of its four category percentages, so 50,
        // 70, 40 and 80 give 60.
        var sTotalScore = (tarScore + expScore + corScore + braScore) / 4;
        var kTotalScore = (cruScore + breScore + hunScore + kilScore) / 4;

        // The order of this array sets which radar axis each category is drawn on.
        var sRadarScore = new[] { tarScore, expScore, corScore, braScore };
        var kRadarScore = new[] { cruScore, breScore, hunScore, kilScore };

        m_SSeasonGame.text = survivorCount.ToString();
        m_KSeasonGame.text = killerCount.ToString();

        SRadarScore.SetValue(sTotalScore);
        KRadarScore.SetValue(kTotalScore);

        SRadarGrade.SetValue(sTotalScore);
        KRadarGrade.SetValue(kTotalScore);

        SRadar.SetValue(sRadarScore, true);
        KRadar.SetValue(kRadarScore, false);

        // Each grid row carries the same percentage as the radar, the raw total and the per-game
        // average, while max is left at 0.
        m_sList.Clear();
        m_sList.Add(new DataInfo { name = "目标", type = "Target", score = tarScore, total = data.Target, avg = survivorCount == 0 ? 0 : (float)data.Target / (float)survivorCount, max = 0 });
        m_sList.Add(new DataInfo { name = "探索", type = "Explore", score = expScore, total = data.Explore, avg = survivorCount == 0 ? 0 : (float)data.Explore / (float)survivorCount, max = 0 });
        m_sList.Add(new DataInfo { name = "合作", type = "Cooperation", score = corScore, total = data.Cooperation, avg = survivorCount == 0 ? 0 : (float)data.Cooperation / (float)survivorCount, max = 0 });
        m_sList.Add(new DataInfo { name = "勇敢", type = "Brave", score = braScore, total = data.Brave, avg = survivorCount == 0 ? 0 : (float)data.Brave / (float)survivorCount, max = 0 });

        m_kList.Clear();
        m_kList.Add(new DataInfo { name = "强悍", type = "Cruel", score = cruScore, total = data.Cruel, avg = killerCount == 0 ? 0 : (float)data.Cruel / (float)killerCount, max = 0 });
        m_kList.Add(new DataInfo { name = "破坏", type = "Break", score = breScore, total = data.Break, avg = killerCount == 0 ? 0 : (float)data.Break / (float)killerCount, max = 0 });
        m_kList.Add(new DataInfo { name = "追逐", type = "Hunt", score = hunScore, total = data.Hunt, avg = killerCount == 0 ? 0 : (float)data.Hunt / (float)killerCount, max = 0 });
        m_kList.Add(new DataInfo { name = "淘汰", type = "Kill", score = kilScore, total = data.Kill, avg = killerCount == 0 ? 0 : (float)data.Kill / (float)killerCount, max = 0 });

        m_sDataList.Data = m_sList.ToArray();
        m_kDataList.Data = m_kList.ToArray();
    }

    /// <summary>
    /// Selects the season tab. It runs both on show and on hide, so the panel always reopens on
    /// season data.
    /// </summary>
    void Reset()
    {
        m_tabSeason.isOn = true;
        m_tabOverall.isOn = false;
    }

    /// <summary>
    /// Grid row renderer that fills one DataInfo row: its name, score, stat texts, grade badges and
    /// category icon.
    /// </summary>
    class ItemDataRender : ItemRender
    {
        Text m_txtName;
        Text m_txtScore;
        Text m_totalVal;
        Text m_avgVal;
        Text m_maxVal;
        Image m_totalImg;
        Image m_avgImg;
        Image m_maxImg;
        Image m_imgIcon;

        /// <summary>
        /// Read from ConfigMisc each time a renderer is created. Each pair of neighbouring entries
        /// bounds the range matched to the letter at the same index in Grade.
        /// </summary>
        float[] gradeSection = Logic.ConfigMgr.GetTextCfg<ConfigMisc>()["score_grade_section"].ValueArray;
        string[] Grade = new string[] { "C", "B", "A", "S" };

        public override void Awake()
        {
            m_txtName = m_tran.Find("txtName").GetComponent<Text>();
            m_txtScore = m_tran.Find("txtScore").GetComponent<Text>();
            m_totalVal = m_tran.Find("Stat/ItemTotal/Val").GetComponent<Text>();
            m_avgVal = m_tran.Find("Stat/ItemAvg/Val").GetComponent<Text>();
            m_maxVal = m_tran.Find("Stat/ItemMax/Val").GetComponent<Text>();
            m_totalImg = m_tran.Find("Stat/ItemTotal/Grade").GetComponent<Image>();
            m_avgImg = m_tran.Find("Stat/ItemAvg/Grade").GetComponent<Image>();
            m_maxImg = m_tran.Find("Stat/ItemMax/Grade").GetComponent<Image>();
            m_imgIcon = m_tran.GetComponent<Image>();

            // The badges start hidden and are shown only when a value falls inside a grade range.
            m_totalImg.gameObject.TrySetActive(false);
            m_avgImg.gameObject.TrySetActive(false);
            m_maxImg.gameObject.TrySetActive(false);
        }

        protected override void OnSetData(object data)
        {
            var data0 = data as DataInfo;
            if (null == data0)
            {
                return;
            }

            m_txtName.text = data0.name;
            // The score shows one decimal place, while total, average and max are rounded to whole
            // numbers.
            m_txtScore.text = string.Format("{0:F1}", data0.score);
            m_totalVal.text = string.Format("{0:F0}", data0.total);
            m_avgVal.text = string.Format("{0:F0}", data0.avg);
            m_maxVal.text = string.Format("{0:F0}", data0.max);

            // Range i excludes its lower bound, includes its upper bound and selects Grade[i]. For
            // example, with sections 0, 10, 20, 30, 40, a total of 15 falls in (10, 20] and loads
            // grade_B, while 0 or any value over 40 matches no range.
            for (int i = 0; i < gradeSection.Length - 1; ++i)
            {
                if (gradeSection[i] < data0.total && data0.total <= gradeSection[i + 1])
                {
                    m_totalImg.SetSprite(ResourceManager.LoadSprite("PlayerInfo", "grade_" + Grade[i]));
                    m_totalImg.gameObject.TrySetActive(true);
                }
                if (gradeSection[i] < data0.avg && data0.avg <= gradeSection[i + 1])
                {
                    m_avgImg.SetSprite(ResourceManager.LoadSprite("PlayerInfo", "grade_" + Grade[i]));
                    m_avgImg.gameObject.TrySetActive(true);
                }
                if (gradeSection[i] < data0.max && data0.max <= gradeSection[i + 1])
                {
                    m_maxImg.SetSprite(ResourceManager.LoadSprite("PlayerInfo", "grade_" + Grade[i]));
                    m_maxImg.gameObject.TrySetActive(true);
                }
            }

            // The icon name is built from the row type, for example iconTarget.
            m_imgIcon.SetSprite(ResourceManager.LoadBalance("icon" + data0.type));
        }
    }

    /// <summary>
    /// One row of the detail list; UpdateView creates four of them per camp.
    /// </summary>
    class DataInfo
    {
        public string name;             //中文名称
        public string type;             //类型
        public float score;             //行为数值总分
        public float total;             //分项统计数值
        public float avg;               //平均值
        public float max;               //最大值
    }
}
