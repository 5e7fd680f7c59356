/*
 * Drives the ranked-match lobby panel for whichever camp toggle is on. It shows the player's rank,
 * the point bar or promotion-series progress, and the season reward, and it gates the start button
 * by player level and daily time windows. On show it sends a season request and an upgrade-data
 * query for the selected camp, and turning a camp toggle on sends the query again. The reply
 * arrives in HandleProto, which redraws through UpdateView and then switches between the point bar
 * and the promotion slots. Rank lines come from ConfigRankLevel, whose UpNeedScore values
 * UpdateRankLevelData derives, and the season comes from MatchRankModel.GetNowSeason.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelMatching : BasePanel
{
    private GameObject m_objScore;

    private Image m_imgMatchRankIcon;
    private Image m_imgMatchRankLevelIcon;
    private Image m_imgMatchRankCampIcon;
    private Text m_txtMatchRankName;    
    private Image m_imgPointBar;
    private Text m_txtMatchRankPoint;
    private Image m_imgBigIcon;
    private Image m_imgStar;
    private Text m_txtStarNum;

    private Image m_imgTitle;
    private Text m_txtLeftDays;

    private Toggle m_toggleKiller;
    private Toggle m_toggleSurvivor;

    private GameObject m_imgMaskKiller;
    private GameObject m_imgMaskSurvivor;

    private Text m_txtMaxReward;

    private Text m_txtRewardTips;

    private DataGrid m_rewardGrid;

    private GameObject m_objJinji;
    /// <summary>
    /// Six promotion-series result slots, found as Image0 to Image5 in Init.
    /// </summary>
    private GameObject[] m_jinjiObj;
    private RectTransform m_rectTransformBg;
    private Text m_txtJinjiScore;

    private Button m_btnStatMatch;
    private Button m_btnRank;
    private Text m_txtBtnMatch;

    private ConfigRankLevel cfgRankLevel;

    /// <summary>
    /// Grade of the selected camp. UpdateView sets it, and HandleProto reuses it to find the rank
    /// line.
    /// </summary>
    private int m_score;
    /// <summary>
    /// UpdateView reads this to choose between promotion slots and point bar. HandleProto then sets
    /// both objects again from the reply's id.
    /// </summary>
    private bool m_isJinji;
    private ConfigRankSeasonLine m_season;
    /// <summary>
    /// Match type taken from the first show parameter and forwarded to PanelMatchRoom.
    /// </summary>
    private string mMatchType;
    /// <summary>
    /// The rank effect currently on screen. UpdateView destroys it before creating a new one.
    /// </summary>
    private UIEffect m_eff;
    public PanelMatching()
    {
        // Registers the prefab plus the UI prefabs and atlases to preload. Init later loads the
        // reward render prefab for the grid.
        SetPanelPrefabPath("UI/MatchRank/PanelMatching");        
        AddPreLoadRes("UI/MatchRank/PanelMatching", EResType.UI);
        AddPreLoadRes("UI/Common/ItemRewardRender", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRankBg", EResType.Atlas);
    }

    public override void Init()
    {
        // Sized to match the six Image slots looked up below.
        m_jinjiObj = new GameObject[6];
        m_imgMatchRankIcon = m_tran.Find("mainView/middleObj/iconObj/rankIcon").GetComponent<Image>();
        m_imgMatchRankLevelIcon = m_tran.Find("mainView/middleObj/iconObj/rankIcon/level").GetComponent<Image>();
        m_imgMatchRankCampIcon = m_tran.Find("mainView/middleObj/iconObj/rankIcon/camp").GetComponent<Image>();
        m_txtMatchRankName = m_tran.Find("mainView/middleObj/iconObj/txtMatchTitle").GetComponent<Text>();      
        m_objScore = m_tran.Find("mainView/middleObj/pointObj").gameObject;
        m_imgPointBar = m_tran.Find("mainView/middleObj/pointObj/bar").GetComponent<Image>();
        m_txtMatchRankPoint = m_tran.Find("mainView/middleObj/pointObj/txtPoint").GetComponent<Text>();
        m_imgStar = m_tran.Find("mainView/middleObj/iconObj/imgStar").GetComponent<Image>();
        m_txtStarNum = m_tran.Find("mainView/middleObj/iconObj/starNum").GetComponent<Text>();

        m_imgBigIcon = m_tran.Find("UnChange/bigIcon").GetComponent<Image>();
        m_imgTitle = m_tran.Find("mainView/topObj/imgTitle").GetComponent<Image>();
        m_txtLeftDays = m_tran.Find("mainView/topObj/txtLeftDay").GetComponent<Text>();
        m_imgMaskKiller = m_tran.Find("mainView/middleObj/campObj/killer/mask").gameObject;
        m_imgMaskSurvivor = m_tran.Find("mainView/middleObj/campObj/survivor/mask").gameObject;
        m_toggleKiller = m_tran.Find("mainView/middleObj/campObj/killer").GetComponent<Toggle>();
        // Turning a toggle on hides its mask and sends an upgrade-data query for camp 1 if the
        // killer toggle is on, otherwise camp 2. Turning it off only shows the mask again.
        m_toggleKiller.onValueChanged.AddListener(bo => 
        {
            ExtendFuncHelper.TrySetActive(m_imgMaskKiller,!bo);

            if (bo)
            {
                NetLayer.Send(new tos_rank_upgrade_data_query(){camp = (byte)(m_toggleKiller.isOn?1:2)});
            }
        });

        m_toggleSurvivor = m_tran.Find("mainView/middleObj/campObj/survivor").GetComponent<Toggle>();
        m_toggleSurvivor.onValueChanged.AddListener(bo => 
        {
            ExtendFuncHelper.TrySetActive(m_imgMaskSurvivor,!bo);

            if(bo)
            {
                NetLayer.Send(new tos_rank_upgrade_data_query(){camp = (byte)(m_toggleKiller.isOn ? 1:2)});
            }          
        });

        m_objJinji = m_tran.Find("mainView/middleObj/jinjiObj").gameObject;
        m_rectTransformBg = m_tran.Find("mainView/middleObj/jinjiObj/Image").GetComponent<RectTransform>();
        for (int i = 0; i < 6; i++)
        {
            // Slot paths end in Image0 to Image5, matching the array indices.
            m_jinjiObj[i] = m_tran.Find(string.Format("mainView/middleObj/jinjiObj/GameObject/Image{0}",i)).gameObject;
        }
        m_txtJinjiScore = m_tran.Find("mainView/middleObj/jinjiObj/txtPoint").GetComponent<Text>();

        m_txtMaxReward = m_tran.Find("mainView/bottomObj/rewardObj/txtMax").GetComponent<Text>();
        m_txtRewardTips = m_tran.Find("mainView/bottomObj/rewardObj/Text").GetComponent<Text>();
        // The DataGrid is added at runtime to the content object and fills its rows with
        // ItemRewardRender instances.
        m_rewardGrid = m_tran.Find("mainView/bottomObj/rewardObj/rewardList/content").gameObject.AddComponent<DataGrid>();
        m_rewardGrid.SetItemRender(ResourceManager.LoadUIRef("UI/Common/ItemRewardRender"), typeof(ItemRewardRender));
        m_rewardGrid.autoSelectFirst = false;
        
        m_btnStatMatch = m_tran.Find("mainView/bottomObj/btnStartMatch").GetComponent<Button>();
        m_btnRank = m_tran.Find("mainView/middleObj/btnRank").GetComponent<Button>();
        m_txtBtnMatch = m_tran.Find("mainView/bottomObj/btnStartMatch/Text").GetComponent<Text>();
        // Rank level config, used through GetLineByScore to map a score to its rank line.
        cfgRankLevel = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>();       
    }

    public void UpdateRankLevelData()
    {
        //跟新每个等级段需要的分数
        for(int i = 0; i < cfgRankLevel.Count; ++i)
        {
            //因为需求，最有一个段位不会晋级，所以毅力看看下一个段位是否已经是最后一个
            if(i + 1 < cfgRankLevel.Count)
            {
                // Points needed to go from this line's Score to the next line's. With Scores 0,
                // 100 and 250 the results are 100, 150 and 0. This needs All in ascending score
                // order, or the values turn negative.
                cfgRankLevel.All[i].UpNeedScore = cfgRankLevel.All[i + 1].Score - cfgRankLevel.All[i].Score;               
            }
            else
            {
                // 0 marks the last line. UpdateView then draws an empty bar and shows no target.
                cfgRankLevel.All[i].UpNeedScore = 0;
            }
        }
    }
    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnRule")).onPointerClick += OnClickBtnRule;
        UGUIClickHandler.Get(m_btnRank, true).onPointerClick += OnClickBtnRank;
        UGUIClickHandler.Get(m_tran.Find("mainView/middleObj/imgRewardIcon")).onPointerClick += (o, e) => 
        {
            // The reward overview opens on the TV layer with no parameters.
            UIManager.PopPanel<PanelRankMatchReward>(null, true, null, false, LayerType.TV, false, 0.5f);
        };
        UGUIClickHandler.Get(m_btnStatMatch, "System/aud_confirm").onPointerClick += OnClickBtnMatch;
        UGUIClickHandler.Get(m_toggleKiller,"System/aud_choose").onPointerClick += (o, e) => 
        {
          
        };
        UGUIClickHandler.Get(m_toggleSurvivor,"System/aud_choose").onPointerClick += (o, e) => 
        {
          
        };
    }

    public override void OnDestroy()
    {
        
    }

    public override void OnHide()
    {
        
    }

    public override void OnShow()
    {
        // The match type is read only when a show parameter is present; otherwise the previous
        // value stays.
        if (HasParams(1))
        {
            mMatchType = (string)m_params[0];
        }
        NetLayer.Send(new tos_rank_season());

        // Camp 1 selects the killer toggle and any other value selects survivor. Setting isOn can
        // fire that toggle's listener.
        if (TeamModel.Instance.Camp == 1)
        {
            m_toggleKiller.isOn = true;
        }
        else
        {
            m_toggleSurvivor.isOn = true;
        }

        NetLayer.Send(new tos_rank_upgrade_data_query() { camp = (byte)(m_toggleKiller.isOn?1:2)});
        // UpdateView and the button handlers dereference m_season, so a current season must exist
        // by the time the query reply arrives.
        m_season = MatchRankModel.GetNowSeason(Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().All);

        //检测是否有上次的结算记录没有弹出
        CheckResultRecord();
        GameDispatcher.Dispatch("ui_show_btn_group",false);
    }

    /// <summary>
    /// 检测是否有上次的结算记录没有弹出
    /// </summary>
    private void CheckResultRecord()
    {
        // Shows only the oldest pending record per call, passing -1 and true as extra panel
        // parameters.
        if (MatchRankModel.m_resultsList.Count > 0)
        {
            UIManager.PopPanel<PanelRankMatchScore>(new object[] { MatchRankModel.m_resultsList[0], -1, true }, false, null, true, LayerType.Tip, false, 0.5f);
            // Removed after popping so the same record never shows twice; remaining records wait
            // for later shows.
            MatchRankModel.m_resultsList.RemoveAt(0);
        }
    }

    public void UpdateView()
    {
        ExtendFuncHelper.SetSprite(m_imgTitle, ResourceManager.LoadSprite("MatchRank",m_season.ImgTitle));
        ExtendFuncHelper.SetSprite(m_imgBigIcon,ResourceManager.LoadSprite("MatchRankBg",m_toggleKiller.isOn?"big_killer":"big_survivor"));

        // Every camp-specific value below follows the killer toggle: killer fields when it is on,
        // survivor fields otherwise.
        m_score = m_toggleKiller.isOn?PlayerSystem.roleData.grade_killer:PlayerSystem.roleData.grade_survivor;
        
        bool isKing = m_toggleKiller.isOn ? PlayerSystem.roleData.rank_killer_king > 0 : PlayerSystem.roleData.rank_survivor_king > 0;   
        
        //赛季XX阵营奖励 ，阵营是根据视图上的 toggle 判断的
        int needScore = m_toggleKiller.isOn ? int.Parse(m_season.RewardKiller[0]) : int.Parse(m_season.RewardSurvivor[0]);

        //赛季XX阵营最高分
        int maxScore = m_toggleKiller.isOn ? PlayerSystem.roleData.grade_killer_top : PlayerSystem.roleData.grade_survivor_top;

        //赛季XX奖励id
        string rewardIdStr = m_toggleKiller.isOn ? m_season.RewardKiller[1] : m_season.RewardSurvivor[1];
        // Quote characters are stripped from the id before the reward lookup.
        rewardIdStr = rewardIdStr.Replace("\"","");
        var eddslRewardId = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(rewardIdStr);

        var rankCfg = cfgRankLevel.GetLineByScore(m_score);
        // maxRankCfg is the rank line of the reward threshold, not of the player's best score.
        var maxRankCfg = cfgRankLevel.GetLineByScore(needScore);

        // When the redraw comes from a query reply, HandleProto overwrites these two states right
        // after this call.
        ExtendFuncHelper.TrySetActive(m_objJinji,m_isJinji);
        ExtendFuncHelper.TrySetActive(m_objScore,!m_isJinji);

        if(m_eff != null)
        {
            m_eff.Destroy();
        }
        m_imgMatchRankIcon.enabled = false;
        // The static icon is hidden and the effect stands in for it. A king uses the effect for
        // GroupId + 1, so group 3 plays UI_duanwei_4.
        m_eff = UIEffect.ShowEffectAfter(m_imgMatchRankIcon.transform, string.Format("UI_duanwei_{0}", isKing ? rankCfg.GroupId + 1 : rankCfg.GroupId), new Vector3(272, 98, 0));

        // Groups below MaxRankLevel show level_N for their GroupLevel; the top group shows a star,
        // with GroupLevel written as the star count.
        ExtendFuncHelper.SetSprite(m_imgMatchRankLevelIcon, ResourceManager.LoadSprite("MatchRank", rankCfg.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", rankCfg.GroupLevel) : "star"));
        m_imgMatchRankLevelIcon.SetNativeSize();
        ExtendFuncHelper.SetSprite(m_imgMatchRankCampIcon, ResourceManager.LoadSprite("MatchRank", m_toggleKiller.isOn ?  "camp_killer_icon" : "camp_survivor_icon"));
        m_imgMatchRankCampIcon.SetNativeSize();
        // A king replaces the rank name with a fixed title. The top group omits the level suffix
        // and sits at x -388 instead of -369.
        m_txtMatchRankName.text = string.Format("{0}{1}", isKing ? "传奇王者" : rankCfg.RankName, rankCfg.GroupId == MatchRankModel.MaxRankLevel ? "" :  rankCfg.GroupLevel.ToString());
        m_txtMatchRankName.rectTransform.anchoredPosition = new Vector2(rankCfg.GroupId == MatchRankModel.MaxRankLevel ? -388 : -369,    -40);       
        m_txtStarNum.text = rankCfg.GroupLevel.ToString();
        ExtendFuncHelper.TrySetActive(m_imgStar.gameObject, rankCfg.GroupId == MatchRankModel.MaxRankLevel);
        ExtendFuncHelper.TrySetActive(m_txtStarNum.gameObject, rankCfg.GroupId == MatchRankModel.MaxRankLevel);

        // UpNeedScore 0 means the last line: the bar has zero width and only the points above the
        // line's Score are shown.
        if (rankCfg.UpNeedScore == 0)
        {
            m_imgPointBar.rectTransform.sizeDelta = new Vector2(0, 12);
            m_txtMatchRankPoint.text = string.Format("<color=#5bd6ff><size=30>{0}</size></color>", m_score - rankCfg.Score);
        }
        else
        {
            // Bar width scales the points inside this rank to 268. For example, score 130 in a
            // line starting at 100 that needs 150 gives 30/150*268 = 53.6, and the text reads
            // 30/150.
            m_imgPointBar.rectTransform.sizeDelta = new Vector2((float)(m_score - rankCfg.Score) / rankCfg.UpNeedScore * 268, 12);
          
            m_txtMatchRankPoint.text = string.Format("<color=#5bd6ff><size=30>{0}</size></color>/{1}", m_score - rankCfg.Score, rankCfg.UpNeedScore);

        }
       
        m_txtLeftDays.text = string.Format("剩余{0}天",MatchRankModel.LeftDays(m_season));

        // Shows the threshold rank with 1/1 once the season best reaches needScore, otherwise 0/1.
        // Argument 3 fills the color tag.
        m_txtMaxReward.text = string.Format("赛季历史最高达到{0}{1}（<color=#{3}>{2}</color>/1）", maxRankCfg.RankName, maxRankCfg.GroupLevel
            ,needScore > maxScore ? 0 : 1,"5bd6ff");

        m_txtRewardTips.text = m_toggleKiller.isOn ? "馆长赛季任务" : "挑战者赛季任务";

        m_rewardGrid.Data = eddslRewardId.ItemList;

        //等级还没有开启
        if (m_season.LevelLimit > PlayerSystem.roleData.level)
        {
            m_btnStatMatch.enabled = false;
            m_txtBtnMatch.text = string.Format("Lv.{0}开启", m_season.LevelLimit);
            Util.SetGoGrayShader(m_btnStatMatch.gameObject, true);
            return;
        }

        //判断还有没有开启
        if (!MatchRankModel.isInTimeLimit(m_season, TimeUtil.GetNowTimeStamp()))
        {
            m_btnStatMatch.enabled = false;
            m_txtBtnMatch.text = string.Format("{0}开启", MatchRankModel.GetNextTime(m_season));
            Util.SetGoGrayShader(m_btnStatMatch.gameObject, true);
        }
        else//匹配按钮显示
        {
            m_btnStatMatch.enabled = true;
            m_txtBtnMatch.text = "开始匹配";
            Util.SetGoGrayShader(m_btnStatMatch.gameObject, false);
        }       
    }
    private void OnClickBtnMatch(GameObject target, PointerEventData eventData)
    {
        //无法挑战
        if (!m_btnStatMatch.enabled)
        {
            return;
        }

        //判断还有没有开启
        if (!MatchRankModel.isInTimeLimit(m_season, TimeUtil.GetNowTimeStamp()))
        {
            TipsManager.Instance.showTips("排位赛开放时间已经结束");
            m_btnStatMatch.enabled = false;
            m_txtBtnMatch.text = string.Format("{0}开启", MatchRankModel.GetNextTime(m_season));
            Util.SetGoGrayShader(m_btnStatMatch.gameObject, true);
            return;
        }

        // The room panel receives the match type and the camp chosen by the killer toggle, then
        // this panel hides.
        UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, m_toggleKiller.isOn ? Logic.CAMP.Killer : Logic.CAMP.Survivor }, true, null, false, LayerType.POP, false, 0.5f);
        HidePanel();
    }

    private void OnClickBtnRule(GameObject target, PointerEventData eventData)
    {
        ConfigRuleIntroLine line;
        // Does nothing when no MatchRank rule entry exists.
        if (!Logic.ConfigMgr.GetTextCfg<ConfigRuleIntro>().TryGet("MatchRank", out line))
            return;
        // Literal backslash-n sequences in the config text become real line breaks.
        UIManager.ShowRuleIntro(line.Title, line.Content.Replace("\\n", "\n"), line.LeftAlign, line.CanScroll, 1.3f, 0f, 0f);
    }

    private void OnClickBtnRank(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelRank>(new object[] { 1 });
    }

    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
    }

    private void HandleProto(toc_rank_upgrade_data_query data)
    {
        // UpdateView runs first so that m_score matches the selected camp before the rank line
        // below is looked up.
        UpdateView();
        // id 0 means no promotion series, so the point bar shows; any other id shows the series
        // slots.
        if(data.id == 0)
        {
            //更新个人信息
            ExtendFuncHelper.TrySetActive(m_objJinji, false);
            ExtendFuncHelper.TrySetActive(m_objScore, true);
        }
        else
        {
            ExtendFuncHelper.TrySetActive(m_objJinji, true);
            ExtendFuncHelper.TrySetActive(m_objScore, false);

            int rankIndex = 0;
            var rankCfg = cfgRankLevel.GetLineByScore(m_score);

            //更改晋级赛结果 首先全部显示未进行，取消显示结果，然后显示实际结果
            for (int i = 0; i < 6; i++)
            {
                // Every slot is first shown with its result icon hidden, so results from an
                // earlier reply never linger.
                ExtendFuncHelper.TrySetActive(m_jinjiObj[i], true);
                ExtendFuncHelper.TrySetActive(m_jinjiObj[i].transform.Find("Image").gameObject, false);
            }

            //更改晋级赛结果
            for (int i = 0; i < data.result.Length; ++i)
            {
                ExtendFuncHelper.TrySetActive(m_jinjiObj[i], true);
                ExtendFuncHelper.TrySetActive(m_jinjiObj[i].transform.Find("Image").gameObject, true);
                // Result 0 shows redIcon and any other value blueIcon; rankIndex sums the result
                // values. Results are expected to number six at most, the slot count.
                ExtendFuncHelper.SetSprite(m_jinjiObj[i].transform.Find("Image").GetComponent<Image>(), ResourceManager.LoadSprite("MatchRank", data.result[i] == 0 ? "redIcon" : "blueIcon"));
                rankIndex += (int)data.result[i];
            }
            
            //隐藏不必要 的格子
            for(int i = rankCfg.UpgradeCond[0]; i < m_jinjiObj.Length; ++i)
            {
                ExtendFuncHelper.TrySetActive(m_jinjiObj[i],false);
            }

            // Background width follows the slot count, so 3 slots give 3*40+30 = 150. The label
            // compares rankIndex with UpgradeCond[1].
            m_rectTransformBg.sizeDelta = new Vector2(rankCfg.UpgradeCond[0] * 40 + 30, 50);
            m_txtJinjiScore.text = string.Format("晋级赛 <color=#5bd6ff>{0}</color>/{1}",rankIndex,rankCfg.UpgradeCond[1]);
        }
    }
}
