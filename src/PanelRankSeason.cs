/*
 * Shows a two-step season result for a player's killer and survivor ranks. OnShow reads a
 * toc_rank_season from the show parameters and looks up the rank rows for the last and current
 * scores. It then either draws the previous season's final ranks with rewards or, when a last
 * score is -1, goes straight to the current season's starting ranks. The type field records which
 * view is up, and clicks on the click area step from the result view to the starting view and then
 * hide the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelRankSeason : BasePanel 
{
    /// <summary>
    /// Registers the prefab and atlases to preload; the MatchRank atlas supplies the level and star
    /// sprites loaded by name below.
    /// </summary>
    public PanelRankSeason()
    {
        SetPanelPrefabPath("UI/MatchRank/PanelRankSeason");
        AddPreLoadRes("UI/MatchRank/PanelRankSeason", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
    }

    private Text m_txtTitle;
    private Image m_imgIconSurvivor;
    private Image m_imgSurvivorLevelIcon;
    private Text m_txtRankLevelSuvivor;
    private Image m_imgSurvivorStar;
    private Text m_txtSurvivorStarNum;
    private Image m_imgIconKiller;
    private Image m_imgKillerLevelIcon;
    private Text m_txtRankLevelKiller;
    private Image m_imgKillerStar;
    private Text m_txtKillerStarNum;

    private GameObject m_rewardObj;
    private DataGrid m_rewardGrid;
    private Button m_btnGetReward;

    private GameObject m_clickObj;
    private GameObject m_txtReset;

    /// <summary>
    /// Season data taken from the first show parameter; both views read their scores from it.
    /// </summary>
    private toc_rank_season m_data;

    /// <summary>
    /// Rank rows for last-season scores (suffix 1) and current scores (suffix 2); the result view
    /// draws the first pair, SetViewNow the second.
    /// </summary>
    private ConfigRankLevelLine m_cfgKill1;
    private ConfigRankLevelLine m_cfgKill2;
    private ConfigRankLevelLine m_cfgSurvivor1;
    private ConfigRankLevelLine m_cfgSurvivor2;
    private ConfigRankSeasonLine m_seasonPre;
    private ConfigRankSeasonLine m_seasonNow;

    /// <summary>
    /// Badge effects on the killer and survivor icons; each is destroyed before a new one is made,
    /// so switching views or reshowing does not stack effects.
    /// </summary>
    private UIEffect m_eff1;
    private UIEffect m_eff2;


    public override void Init()
    {
        m_txtTitle = m_tran.Find("txtTitle").GetComponent<Text>();
        m_imgIconSurvivor = m_tran.Find("survivorObj/icon").GetComponent<Image>();
        m_imgSurvivorLevelIcon = m_tran.Find("survivorObj/icon/level").GetComponent<Image>();
        m_txtRankLevelSuvivor = m_tran.Find("survivorObj/txtRankLevel").GetComponent<Text>();
        m_txtSurvivorStarNum = m_tran.Find("survivorObj/starNum").GetComponent<Text>();
        m_imgSurvivorStar = m_tran.Find("survivorObj/imgStar").GetComponent<Image>();
        m_imgIconKiller = m_tran.Find("killObj/icon").GetComponent<Image>();
        m_imgKillerLevelIcon = m_tran.Find("killObj/icon/level").GetComponent<Image>();
        m_txtRankLevelKiller = m_tran.Find("killObj/txtRankLevel").GetComponent<Text>();
        m_txtKillerStarNum = m_tran.Find("killObj/starNum").GetComponent<Text>();
        m_imgKillerStar = m_tran.Find("killObj/imgStar").GetComponent<Image>();

        m_rewardObj = m_tran.Find("rewardObj").gameObject;
        m_rewardGrid = m_tran.Find("rewardObj/rewardList/content").gameObject.AddComponent<DataGrid>();
        m_rewardGrid.SetItemRender(m_tran.Find("rewardObj/rewardList/content/ItemRewardRender").gameObject, typeof(ItemRewardRender));
        m_rewardGrid.autoSelectFirst = false;
        m_clickObj = m_tran.Find("ClickArea").gameObject;
        m_txtReset = m_tran.Find("Text").gameObject;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_clickObj, true).onPointerClick += OnClickDefaultClose;
    }

    private void OnGetReward(GameObject go, PointerEventData pvd)
    {

    }

    /// <summary>
    /// View state: 0 before any view, 1 while the season result is shown, 2 while the starting
    /// ranks are shown; OnClickDefaultClose reads it to pick the next step.
    /// </summary>
    private int type = 0;

    private void OnClickDefaultClose(GameObject go, PointerEventData pvd)
    {
        // From the result view a click moves to the starting view, which sets type to 2, so the
        // following click hides the panel; clicks at type 0 do nothing.
        if (type == 1)
        {
            SetViewNow();
        }
        else if (type == 2)
        {
            HidePanel();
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
        if (!HasParams(1))
            return;

        m_data = m_params[0] as toc_rank_season;
        m_cfgKill1 = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(m_data.last_score_killer);
        m_cfgKill2 = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore((int)m_data.cur_score_killer);
        m_cfgSurvivor1 = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(m_data.last_score_survivor);
        m_cfgSurvivor2 = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore((int)m_data.cur_score_survivor);
        m_seasonNow = Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().GetLine((int)m_data.cur_season);

        // A last score of -1 for either role skips the result view and its rewards, and the
        // previous season row is not looked up.
        if (m_data.last_score_killer == -1 || m_data.last_score_survivor == -1)
        {
            SetViewNow();
            return;
        }

        // The previous season is the row whose id is one below cur_season, e.g. season 5 reads row
        // 4.
        m_seasonPre = Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().GetLine((int)m_data.cur_season - 1);

        type = 1;

        ExtendFuncHelper.TrySetActive(m_txtReset, false);
        m_txtTitle.text = string.Format("{0}赛季结算",m_seasonPre.SeasonName);
        ExtendFuncHelper.TrySetActive(m_rewardObj,true);
        // Below MaxRankLevel the label is rank name followed by group level, e.g. name plus 2; at
        // MaxRankLevel only the name shows and the level moves to the star counter made visible on
        // the next lines.
        m_txtRankLevelKiller.text = m_cfgKill1.GroupId != MatchRankModel.MaxRankLevel ? string.Format("{0}{1}", m_cfgKill1.RankName, m_cfgKill1.GroupLevel) : m_cfgKill1.RankName;
        m_txtKillerStarNum.text = m_cfgKill1.GroupLevel.ToString();
        ExtendFuncHelper.TrySetActive(m_imgKillerStar.gameObject, m_cfgKill1.GroupId == MatchRankModel.MaxRankLevel);
        ExtendFuncHelper.TrySetActive(m_txtKillerStarNum.gameObject, m_cfgKill1.GroupId == MatchRankModel.MaxRankLevel);
        if (m_eff1 != null)
            m_eff1.Destroy();

        // The static icon is hidden because the badge effect, named UI_duanwei_ plus GroupId (e.g.
        // UI_duanwei_3 for group 3), is drawn on its transform instead.
        m_imgIconKiller.enabled = false;

        m_eff1 = UIEffect.ShowEffectAfter(m_imgIconKiller.transform, string.Format("UI_duanwei_{0}", m_cfgKill1.GroupId), new Vector3(0, 0, 0));
        // Groups below MaxRankLevel get the level_N sprite for their GroupLevel, others the star
        // sprite; SetNativeSize then sizes the image to that sprite.
        ExtendFuncHelper.SetSprite(m_imgKillerLevelIcon, ResourceManager.LoadSprite("MatchRank", m_cfgKill1.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", m_cfgKill1.GroupLevel) : "star"));
        m_imgKillerLevelIcon.SetNativeSize();

        m_txtRankLevelSuvivor.text = m_cfgSurvivor1.GroupId != MatchRankModel.MaxRankLevel ? string.Format("{0}{1}", m_cfgSurvivor1.RankName, m_cfgSurvivor1.GroupLevel) : m_cfgSurvivor1.RankName;
        m_txtSurvivorStarNum.text = m_cfgSurvivor1.GroupLevel.ToString();
        ExtendFuncHelper.TrySetActive(m_imgSurvivorStar.gameObject, m_cfgSurvivor1.GroupId == MatchRankModel.MaxRankLevel);
        ExtendFuncHelper.TrySetActive(m_txtSurvivorStarNum.gameObject, m_cfgSurvivor1.GroupId == MatchRankModel.MaxRankLevel);

        if (m_eff2 != null)
            m_eff2.Destroy();

        m_imgIconSurvivor.enabled = false;

        m_eff2 = UIEffect.ShowEffectAfter(m_imgIconSurvivor.transform, string.Format("UI_duanwei_{0}", m_cfgSurvivor1.GroupId), new Vector3(0, 0, 0));
        ExtendFuncHelper.SetSprite(m_imgSurvivorLevelIcon,
            ResourceManager.LoadSprite("MatchRank", m_cfgSurvivor1.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", m_cfgSurvivor1.GroupLevel) : "star"));
        m_imgSurvivorLevelIcon.SetNativeSize();

        // Rewards are computed from the last-season scores with the previous season row, matching
        // the ranks drawn above.
        m_rewardGrid.Data = GetReward(m_seasonPre, m_data.last_score_killer,m_data.last_score_survivor).ToArray();
    }

    /// <summary>
    /// Builds the reward list by appending, in order, the killer season reward, the survivor season
    /// reward, then the level rewards of the rank rows for both scores. Items are appended as they
    /// are, so an item present in several reward rows appears several times.
    /// </summary>
    List<ItemInfo> GetReward(ConfigRankSeasonLine season, int killerScore,int survivorScore)
    {
        ConfigRankLevelLine levelKiller = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(killerScore);
        ConfigRankLevelLine levelSurvivor = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(survivorScore);


        List<ItemInfo> retList = new List<ItemInfo>();
        // Slot 0 of RewardKiller is a minimum score and slot 1 a reward id; e.g. with a threshold
        // of 1000, a killer score of 1200 adds that reward's items and 900 adds none. int.Parse
        // throws if slot 0 is not a number.
        if (killerScore >= int.Parse(season.RewardKiller[0]))
        {
            // Quote characters are stripped from the id before the reward lookup.
            var id = season.RewardKiller[1].Replace("\"", "");
            var list = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(id).ItemList;
            for (int i = 0; i < list.Length; i++)
            {
                retList.Add(list[i]);
            }
        }

        if (survivorScore >= int.Parse(season.RewardSurvivor[0]))
        {
            var id = season.RewardSurvivor[1].Replace("\"", "");
            var list = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(id).ItemList;
            for (int i = 0; i < list.Length; i++)
            {
                retList.Add(list[i]);
            }
        }

        {
            // Level rewards for both roles are added with no score threshold.
            var list = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(levelKiller.Reward).ItemList;
            for (int i = 0; i < list.Length; i++)
            {
                retList.Add(list[i]);
            }
        }
        {
            var list = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(levelSurvivor.Reward).ItemList;
            for (int i = 0; i < list.Length; i++)
            {
                retList.Add(list[i]);
            }
        }

        return retList;
    }

    /// <summary>
    /// Switches to the current season's starting ranks using the second pair of rank rows: the
    /// reset text shows, the reward list hides, and type becomes 2 so the next click hides the
    /// panel. Both views reuse the same widgets and effect fields.
    /// </summary>
    void SetViewNow()
    {
        type = 2;
        ExtendFuncHelper.TrySetActive(m_txtReset, true);
        m_txtTitle.text = string.Format("{0}赛季初始段位", m_seasonNow.SeasonName);
        ExtendFuncHelper.TrySetActive(m_rewardObj, false);

        m_txtRankLevelKiller.text = m_cfgKill2.GroupId != MatchRankModel.MaxRankLevel ? string.Format("{0}{1}", m_cfgKill2.RankName, m_cfgKill2.GroupLevel) : m_cfgKill2.RankName;
        m_txtKillerStarNum.text = m_cfgKill2.GroupLevel.ToString();
        ExtendFuncHelper.TrySetActive(m_imgKillerStar.gameObject, m_cfgKill2.GroupId == MatchRankModel.MaxRankLevel);
        ExtendFuncHelper.TrySetActive(m_txtKillerStarNum.gameObject, m_cfgKill2.GroupId == MatchRankModel.MaxRankLevel);
        if (m_eff1 != null)
            m_eff1.Destroy();

        m_imgIconKiller.enabled = false;

        m_eff1 = UIEffect.ShowEffectAfter(m_imgIconKiller.transform, string.Format("UI_duanwei_{0}", m_cfgKill2.GroupId), new Vector3(0, 0, 0));
        ExtendFuncHelper.SetSprite(m_imgKillerLevelIcon, ResourceManager.LoadSprite("MatchRank", m_cfgKill2.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", m_cfgKill2.GroupLevel) : "star"));
        m_imgKillerLevelIcon.SetNativeSize();

        m_txtRankLevelSuvivor.text = m_cfgSurvivor2.GroupId != MatchRankModel.MaxRankLevel ? string.Format("{0}{1}", m_cfgSurvivor2.RankName, m_cfgSurvivor2.GroupLevel) : m_cfgSurvivor2.RankName;
        m_txtSurvivorStarNum.text = m_cfgSurvivor2.GroupLevel.ToString();
        ExtendFuncHelper.TrySetActive(m_imgSurvivorStar.gameObject, m_cfgSurvivor2.GroupId == MatchRankModel.MaxRankLevel);
        ExtendFuncHelper.TrySetActive(m_txtSurvivorStarNum.gameObject, m_cfgSurvivor2.GroupId == MatchRankModel.MaxRankLevel);

        if (m_eff2 != null)
            m_eff2.Destroy();

        m_imgIconSurvivor.enabled = false;

        m_eff2 = UIEffect.ShowEffectAfter(m_imgIconSurvivor.transform, string.Format("UI_duanwei_{0}", m_cfgSurvivor2.GroupId), new Vector3(0f, 0f, 0f));
        ExtendFuncHelper.SetSprite(m_imgSurvivorLevelIcon, ResourceManager.LoadSprite("MatchRank", m_cfgSurvivor2.GroupId < MatchRankModel.MaxRankLevel ? string.Format("level_{0}", m_cfgSurvivor2.GroupLevel) : "star"));
        m_imgSurvivorLevelIcon.SetNativeSize();


    }
}
