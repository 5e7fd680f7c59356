/*
 * Shows a rank match result that counts toward a run of up to six game slots: the rank effect with
 * level and camp badges, a list of conditions, and one slot per game played so far, each marked
 * with a red or blue sprite. OnShow reads a toc_rank_upgrade_result and an int state from
 * m_params. It fills the slots from the result's record and sizes the slot background from the
 * rank-level config line. A "rank_game_upgrade_state" event for the same fight can replace that
 * state. A click with a state of 0 or more swaps the list for a result image; the next click
 * leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRankMatchJinjiScore : BasePanel
{
    private Image m_imgRankIcon;
    private Image m_imgMatchRankLevelIcon;
    private Image m_imgMatchRankCampIcon;
    private Text m_txtDesc;
    private DataGrid m_grid;
    private GameObject m_objJinji;
    private GameObject [] m_jinjiObj;
    private RectTransform m_rectTransformBg;
    private GameObject m_objScoreList;
    private GameObject m_clickObj;
    /// <summary>
    /// -1 means no result image is waiting; 0 picks one result sprite and any other non-negative
    /// value picks the other. Set by OnShow and SetUpGradeState, and cleared by the first click.
    /// </summary>
    private int m_state = -1;

    private Image m_imgLevelUp;
    private Image m_imgWinOrLose;
    private toc_rank_upgrade_result m_data;
    /// <summary>
    /// Effect shown in place of the rank icon; OnShow destroys the previous one before creating a
    /// new one, so repeated shows do not stack effects.
    /// </summary>
    private UIEffect m_eff;
    public PanelRankMatchJinjiScore()
    {
        SetPanelPrefabPath("UI/MatchRank/PanelRankMatchJinjiScore");
        AddPreLoadRes("UI/MatchRank/PanelRankMatchJinjiScore", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
    }

    public override void Init()
    {
        // Six slots; the prefab must contain Image0 to Image5 under jinjiObj/GameObject, and both
        // loops in OnShow assume this fixed count.
        m_jinjiObj = new GameObject[6];
        m_imgRankIcon = m_tran.Find("icon").GetComponent<Image>();
        m_imgMatchRankLevelIcon = m_tran.Find("icon/level").GetComponent<Image>();
        m_imgMatchRankCampIcon = m_tran.Find("icon/camp").GetComponent<Image>();
        m_imgWinOrLose = m_tran.Find("scoreObj/Image").GetComponent<Image>();
        m_txtDesc = m_tran.Find("descObj/Text").GetComponent<Text>();
        m_imgLevelUp = m_tran.Find("imgJinji").GetComponent<Image>();
        m_objJinji = m_tran.Find("jinjiObj").gameObject;
        m_rectTransformBg = m_tran.Find("jinjiObj/Image").GetComponent<RectTransform>();
        m_objScoreList = m_tran.Find("scoreObj").gameObject;
        for (int i = 0; i < 6; i++)
        {
            m_jinjiObj[i] = m_tran.Find(string.Format("jinjiObj/GameObject/Image{0}", i)).gameObject;
        }   
        // The DataGrid is added at runtime and renders each entry of the result's list with
        // RankMatchScoreJinjiItem, using the child "item" as its template.
        m_grid = m_tran.Find("scoreObj/scoreList/content").gameObject.AddComponent<DataGrid>();
        m_grid.SetItemRender(m_tran.Find("scoreObj/scoreList/content/item").gameObject, typeof(RankMatchScoreJinjiItem));
        m_grid.autoSelectFirst = false;
        m_clickObj = m_tran.Find("ClickArea").gameObject;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_clickObj).onPointerClick += OnClickDefaultClose;
        AddEventListener<uint, int>("rank_game_upgrade_state", SetUpGradeState);
    }

    /// <summary>
    /// States for any other fight id are ignored, so only an event for the result now on screen
    /// changes the pending image.
    /// </summary>
    private void SetUpGradeState(uint fightId, int state)
    {
        if (fightId == m_data.fight_id)
        {
            m_state = state;
        }
    }

    private void OnClickDefaultClose(GameObject go, UnityEngine.EventSystems.PointerEventData pvd)
    {
        // Two-step close: the first click shows the result image when one is pending, and the
        // click after that closes.
        if (m_state >= 0)
        {
            m_objScoreList.TrySetActive(false);
            m_imgLevelUp.gameObject.TrySetActive(true);
            // A state of 0 loads "jinjishibai"; any other value, such as 1 or 2, loads
            // "jinjichenggong".
            m_imgLevelUp.SetSprite(ResourceManager.LoadSprite("MatchRank", m_state == 0 ? "jinjishibai" : "jinjichenggong"));
            m_imgLevelUp.SetNativeSize();
            // Clearing the state sends the next click to the closing branch.
            m_state = -1;
        }
        else
        {
            // While PanelBalance is open, closing goes back to the hall through Driver instead of
            // only hiding this panel.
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

    public override void OnShow()
    {
        // m_params[0] must be a toc_rank_upgrade_result and m_params[1] a boxed int; m_data is
        // kept so SetUpGradeState can match fight ids.
        toc_rank_upgrade_result upData = m_data = m_params[0] as toc_rank_upgrade_result;
        m_state = (int)m_params[1];
        m_objJinji.TrySetActive(true);
        // The last record entry decides this sprite: 0 shows redIcon and any other value shows
        // blueIcon. The record is expected to be non-empty.
        m_imgWinOrLose.SetSprite(ResourceManager.LoadSprite("MatchRank", upData.record[upData.record.Length - 1] == 0 ?  "redIcon":"blueIcon"));
        // Camp 1 reads the killer king counter and any other camp reads the survivor one; a value
        // above 0 counts as king.
        bool isKing = TeamModel.Instance.Camp == 1?PlayerSystem.roleData.rank_killer_king > 0:PlayerSystem.roleData.rank_survivor_king > 0;
        ConfigRankLevelLine cfg = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLine((int)upData.ranklevel_id);
        if (m_eff != null)
        {
            m_eff.Destroy();
        }
        m_imgRankIcon.enabled = false;
        // The rank icon image is turned off and the effect is drawn instead. King shifts the
        // effect up by one group: GroupId 4 with king gives "UI_duanwei_5".
        m_eff = UIEffect.ShowEffectAfter(m_imgRankIcon.transform, string.Format("UI_duanwei_{0}", isKing == true ? cfg.GroupId + 1 : cfg.GroupId ), new Vector3(-328, 86, 0));
        // Groups below MatchRankModel.MaxRankLevel show "level_{GroupLevel}"; groups at or above
        // it show "star".
        m_imgMatchRankLevelIcon.SetSprite(ResourceManager.LoadSprite("MatchRank", cfg.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", cfg.GroupLevel) : "star"));
        m_imgMatchRankLevelIcon.SetNativeSize();

        m_imgMatchRankCampIcon.SetSprite(ResourceManager.LoadSprite("MatchRank", TeamModel.Instance.Camp == 1 ? "camp_killer_icon" : "camp_survivor_icon"));
        m_imgMatchRankCampIcon.SetNativeSize();
        m_grid.Data = upData.list;
        int isWin = 0;
        // All six slots are first made visible with their mark hidden, so marks from an earlier
        // show do not remain.
        for (int i = 0; i < 6; i++)
        {
            m_jinjiObj[i].TrySetActive(true);
            m_jinjiObj[i].transform.Find("Image").gameObject.TrySetActive(false);
        }
        // Each played game marks the slot with the same index, and its record value is added to
        // isWin. For example, record {1,0,1} marks blue, red, blue and gives isWin 2.
        for (int i = 0; i < upData.record.Length; i++)
        {
            m_jinjiObj[i].TrySetActive(true);
            m_jinjiObj[i].transform.Find("Image").gameObject.TrySetActive(true);
            m_jinjiObj[i].transform.Find("Image").GetComponent<Image>().SetSprite(ResourceManager.LoadSprite("MatchRank", upData.record[i] == 0 ? "redIcon" : "blueIcon"));
            isWin += (int)upData.record[i];
        }

        // UpgradeCond[0] is the number of slots to keep. With 3, slots 3 to 5 are hidden even
        // though the loop above made them visible.
        for (int i = cfg.UpgradeCond[0]; i < m_jinjiObj.Length; i++)
        {
            m_jinjiObj[i].TrySetActive(false);
        }
        // The camp-specific description is followed by the summed record and the target
        // UpgradeCond[1], for example "desc（2/3）".
        m_txtDesc.text = string.Format("{0}（<color=#5bd6ff>{1}</color>/{2}）", TeamModel.Instance.Camp == 1 ?cfg.KillerUpgradeDesc:cfg.SurvivorUpgradeDesc, isWin,cfg.UpgradeCond[1]);
        // The background is 40 units per kept slot plus 30: three slots give a width of 150 and a
        // height of 50.
        m_rectTransformBg.sizeDelta = new Vector2(cfg.UpgradeCond[0]*40 + 30, 50);
    }
}
