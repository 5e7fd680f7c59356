/*
 * Shows a rank match's score result: the signed score change, a progress bar for the current rank
 * level, the per-item score breakdown, and the rank effect with level and camp badges. OnShow
 * takes a toc_rank_result plus an optional upgrade state and record flag from m_params. Both
 * OnShow and UpdateRecord send tos_rank_read_last_result for the result they display. Clicks on
 * ClickArea go through the pending steps in turn: a level up or down image, then the "openJinji"
 * image, then in record mode the next queued result from MatchRankModel.m_resultsList, and finally
 * leaving. Events can set the upgrade flag and reveal the tip text while the panel is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRankMatchScore : BasePanel
{
    private GameObject m_scoreObj;
    private Image m_imgRankIcon;
    private Image m_imgMatchRankLevelIcon;
    private Image m_imgMatchRankCampIcon;
    /// <summary>
    /// The bar's width, not its fill amount, shows progress: 268 is a full level and 12 is its
    /// fixed height.
    /// </summary>
    private Image m_imgBar;
    private Text m_txtScore;
    private DataGrid m_grid;
    private GameObject m_objScoreList;
    private Text m_txtAddScore;
    private GameObject m_clickObj;
    private Image m_imgLevelUp;
    /// <summary>
    /// The result now shown; its fight_id is matched by SetUpGradeState and sent back as read.
    /// </summary>
    private toc_rank_result m_data;
    private GameObject m_objRecord;
    private Text m_txtTips;
    /// <summary>
    /// Set when upgrade state 2 arrives, either through m_params[1] or a matching event. It draws
    /// the bar and score as full and adds one click step, then is cleared after its image shows.
    /// </summary>
    private bool openUpGrade;
    /// <summary>
    /// Taken from m_params[2]. When true, clicks skip both images and page through queued results
    /// instead.
    /// </summary>
    private bool isRecord;
    /// <summary>
    /// +1, -1 or 0 from comparing the config line IDs for the current score and the old score;
    /// cleared once its image has shown.
    /// </summary>
    private int m_levelChange;
    /// <summary>
    /// Effect drawn in place of the rank icon; OnShow replaces it on each show so effects do not
    /// stack.
    /// </summary>
    private UIEffect m_eff;
    public PanelRankMatchScore()
    {
        SetPanelPrefabPath("UI/MatchRank/PanelRankMatchScore");
        AddPreLoadRes("UI/MatchRank/PanelRankMatchScore", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
    }

    public override void Init()
    {
        m_imgRankIcon = m_tran.Find("icon").GetComponent<Image>();
        m_imgMatchRankLevelIcon = m_tran.Find("icon/level").GetComponent<Image>();
        m_imgMatchRankCampIcon = m_tran.Find("icon/camp").GetComponent<Image>();
        m_imgBar = m_tran.Find("pointObj/bar").GetComponent<Image>();
        m_txtScore = m_tran.Find("pointObj/txtPoint").GetComponent<Text>();
        m_txtAddScore = m_tran.Find("scoreObj/allScoreTxt").GetComponent<Text>();
        m_scoreObj = m_tran.Find("pointObj").gameObject;
        m_objRecord = m_tran.Find("Text").gameObject;
        m_imgLevelUp = m_tran.Find("imgJinji").GetComponent<Image>();
        m_txtTips = m_tran.Find("tipText").GetComponent<Text>();
        m_objScoreList = m_tran.Find("scoreObj").gameObject;
        m_grid = m_tran.Find("scoreObj/scoreList/content").gameObject.AddComponent<DataGrid>();
        m_grid.SetItemRender(m_tran.Find("scoreObj/scoreList/content/item").gameObject, typeof(RankMatchScoreItem));
        m_grid.autoSelectFirst = false;
        m_clickObj = m_tran.Find("ClickArea").gameObject;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_clickObj).onPointerClick += OnClickDefaultClose;
        // OnShow hides the tip text. RankMatchScoreItem dispatches "rank_game_newer" while
        // formatting a row named "newer", which shows it again.
        AddEventListener("rank_game_newer", () => { m_txtTips.gameObject.TrySetActive(true); });
        AddEventListener<uint, int>("rank_game_upgrade_state", SetUpGradeState);
    }

    private void SetUpGradeState(uint fightId, int state)
    {
        // Only state 2 for this panel's fight sets the flag. Other states never clear it.
        if (fightId == m_data.fight_id && state == 2)
        {
            openUpGrade = true;
        }
    }

    private void OnClickDefaultClose(GameObject go, UnityEngine.EventSystems.PointerEventData pvd)
    {
        // The level-change image comes before "openJinji", so when both are pending, two clicks
        // show both. Record mode skips both images.
        if (isRecord == false && m_levelChange != 0)
        {
            if (m_levelChange > 0)
            {
                // The victory sound plays only when the level went up.
                AudioManager.PlayUISound("System/aud_victory");
            }
            m_objScoreList.TrySetActive(false);
            m_imgLevelUp.gameObject.TrySetActive(true);
            m_imgLevelUp.SetSprite(ResourceManager.LoadSprite("MatchRank", m_levelChange > 0 ? "rank_level_up" : "rank_level_down"));
            m_imgLevelUp.SetNativeSize();
            m_levelChange = 0;
        }
        else if (isRecord == false && openUpGrade)
        {
            m_objScoreList.TrySetActive(false);
            m_imgLevelUp.gameObject.TrySetActive(true);
            m_imgLevelUp.SetSprite(ResourceManager.LoadSprite("MatchRank", "openJinji"));
            m_imgLevelUp.SetNativeSize();
            openUpGrade = false;
        }
        else if(isRecord == true && MatchRankModel.m_resultsList.Count > 0)
        {
            UpdateRecord();
        }
        else
        {
            if (UIManager.IsOpen<PanelBalance>() == true)
            {
                Driver.singleton.ReturnToHall();
            }
            else
            {
                HidePanel();
            }
        }   
    }

    public override void OnDestroy()
    {

    }

    public override void OnHide()
    {
    }

    /// <summary>
    /// Takes the first queued result and redraws only the score change, bar, score text and
    /// breakdown; the rank effect, badges and level change stay as set by OnShow. The current score
    /// is read from role data for the current camp.
    /// </summary>
    public void UpdateRecord()
    {
        m_data = MatchRankModel.m_resultsList[0] as toc_rank_result;
        MatchRankModel.m_resultsList.RemoveAt(0);
        m_scoreObj.TrySetActive(true);
        m_txtAddScore.text = string.Format("{0}{1}", m_data.score_add >= 0 ? "+" : "", m_data.score_add);
        int score = TeamModel.Instance.Camp == 1?PlayerSystem.roleData.grade_killer : PlayerSystem.roleData.grade_survivor;
        ConfigRankLevelLine cfg = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(score);
        // Offset within the level, scaled to 268. With level Score 1000, UpNeedScore 200 and
        // score_old 1050: 50 / 200 × 268 = 67.
        m_imgBar.rectTransform.sizeDelta = new Vector2(((float)(m_data.score_old - cfg.Score)) / cfg.UpNeedScore * 268, 12);
        // DOTween grows the bar from the old offset to the current one over 2 seconds.
        DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, (x) => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2( ((float)(score - cfg.Score))/cfg.UpNeedScore*268, 12), 2);
        // Shows points earned within the level against points needed: a score of 1100 in that
        // level gives "100/200".
        m_txtScore.text = string.Format("<color=#5bd6ff><size=30>{0}</size></color>/{1}", score - cfg.Score, cfg.UpNeedScore);
        m_grid.Data = m_data.list;
        NetLayer.Send(new tos_rank_read_last_result() { fight_id = m_data.fight_id });
    }
    public override void OnShow()
    {
        // m_params[2] is optional; without it the panel is in normal, non-record mode.
        if (m_params.Length >= 3)
        {
            isRecord = (bool)m_params[2];
        }
        else
        {
            isRecord = false;
        }
        // m_params[1] is optional; without it openUpGrade keeps the value from the previous show
        // or event.
        if (m_params.Length >= 2)
        {
           openUpGrade =(int)m_params[1] == 2;
        }
        // Visibility is reset on each show: tip hidden, breakdown shown, result image hidden.
        m_txtTips.gameObject.TrySetActive(false);
        m_objScoreList.TrySetActive(true);
        m_imgLevelUp.gameObject.TrySetActive(false);
        m_data = m_params[0] as toc_rank_result;
        m_scoreObj.TrySetActive(true);
        m_txtAddScore.text = string.Format("{0}{1}", m_data.score_add >= 0 ? "+" : "", m_data.score_add);
        int score = TeamModel.Instance.Camp == 1 ? PlayerSystem.roleData.grade_killer : PlayerSystem.roleData.grade_survivor;
        bool isKing = TeamModel.Instance.Camp == 1 ? PlayerSystem.roleData.rank_killer_king > 0 : PlayerSystem.roleData.rank_survivor_king > 0;
        ConfigRankLevelLine cfg = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(score);
        // cfg is the level for the current score and cfg1 the level for the score before the
        // match; their IDs decide the bar animation.
        ConfigRankLevelLine cfg1 = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore((int)m_data.score_old);
        // Start width measured in the current level; the level-change branches below replace it
        // using the old level.
        m_imgBar.rectTransform.sizeDelta = new Vector2(((float)(m_data.score_old - cfg.Score)) / cfg.UpNeedScore * 268, 12);
        if (m_eff != null)
        {
            m_eff.Destroy(); 
        }
        m_imgRankIcon.enabled = false;
        m_eff = UIEffect.ShowEffectAfter(m_imgRankIcon.transform, string.Format("UI_duanwei_{0}", isKing == true ? cfg.GroupId + 1 : cfg.GroupId), new Vector3(-328, 86, 0));
        m_imgMatchRankLevelIcon.SetSprite(ResourceManager.LoadSprite("MatchRank", cfg.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", cfg.GroupLevel) : "star"));
        m_imgMatchRankLevelIcon.SetNativeSize();
        m_imgMatchRankCampIcon.SetSprite(ResourceManager.LoadSprite("MatchRank", TeamModel.Instance.Camp == 1 ? "camp_killer_icon" : "camp_survivor_icon"));

        m_imgMatchRankCampIcon.SetNativeSize();
        // For example, cfg.ID 5 and cfg1.ID 4 give 1, and equal IDs give 0.
        m_levelChange = cfg.ID > cfg1.ID? 1: cfg.ID < cfg1.ID? -1 : 0;
        if (m_levelChange == 1)
        {
            // Level up: the bar fills the old level to full in 0.5 s, then after 0.5 s restarts at
            // 0 and grows to the new offset. With old level 1000/200 and score_old 1150, it starts
            // at 201.
            m_imgBar.rectTransform.sizeDelta = new Vector2((float)(m_data.score_old - cfg1.Score) / cfg1.UpNeedScore * 268, 12);
            DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, x => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2(268, 12), 0.5f);
            TimerManager.SetTimeOut(0.5f, () => {
                m_imgBar.rectTransform.sizeDelta = new Vector2(0, 12);
                DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, x => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2(((float)(score - cfg.Score)) / cfg.UpNeedScore * 268, 12), 0.5f); });
        }
        else if (m_levelChange == -1)
        {
            // Level down mirrors the level-up case: the bar drains to 0, then restarts at full
            // width and shrinks to the offset in the new level.
            m_imgBar.rectTransform.sizeDelta = new Vector2((float)(m_data.score_old - cfg1.Score) / cfg1.UpNeedScore * 268, 12);
            DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, x => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2(0, 12), 0.5f);
            TimerManager.SetTimeOut(0.5f, () => {
                m_imgBar.rectTransform.sizeDelta = new Vector2(268, 12);
                DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, x => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2(((float)(score - cfg.Score)) / cfg.UpNeedScore * 268, 12), 0.5f);
            });
        }
        else
        {
            // With no level change, the bar tweens for 1 second to the current offset, or to full
            // width when openUpGrade is set.
            DG.Tweening.DOTween.To(() => m_imgBar.rectTransform.sizeDelta, x => { m_imgBar.rectTransform.sizeDelta = x; }, new Vector2(openUpGrade ? 268 : (((float)(score - cfg.Score)) / cfg.UpNeedScore * 268), 12), 1);
        }
       
        // When openUpGrade is set, both numbers show UpNeedScore, for example "200/200".
        m_txtScore.text = string.Format("<color=#5bd6ff><size=30>{0}</size></color>/{1}", openUpGrade ? cfg.UpNeedScore: score - cfg.Score, cfg.UpNeedScore);
        m_grid.Data = m_data.list;
        NetLayer.Send(new tos_rank_read_last_result() { fight_id = m_data.fight_id });
        // The "Text" object is shown only in record mode.
        m_objRecord.TrySetActive(isRecord);
    }
}
