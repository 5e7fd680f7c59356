/*
 * Shows a match scoreboard that ranks every survivor and killer by score, with per-row follow or
 * report actions. OnShow passes the killer and survivor lists to UpdateView, which flattens them
 * into playerInfo rows, sorts them by descending score, numbers their ranks and hands the array to
 * a DataGrid. The grid renders each row through ItemPlayerRender.OnSetData. The panel's Report and
 * Follow buttons switch m_isReportMode, and UpdateReportOrFollow rewrites the mode and reported
 * flags on the existing rows without rebuilding them. Ids from "battle_report" events build up in
 * m_reportedPlayers, which row building and row refreshing both read, so reported rows stay
 * marked.
 */
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelOverallData : BasePanel
{
    /// <summary>
    /// Plain data for one scoreboard row, built by UpdateView and read by ItemPlayerRender. A
    /// survivor row leaves killNum at 0 and KStatus at None; a killer row leaves SStatus at None.
    /// </summary>
    class playerInfo
    {
        public string          abilityIcon;
        public string          inheritIcon;
        public string          playerName;
        public string          heroName;
        public long            playerId;
        public int             playerLvl;
        public int             roleIcon;
        public int             heroId;
        public int             heroLvl;
        public int             skinId;
        public int             score;
        public int             killNum;
        public SurvivorStatus  SStatus;
        public KillerStatus    KStatus;
        public bool            isSurvivor;
        public bool            isKiller;
        /// <summary>
        /// 1-based position after the descending score sort, filled in only after the whole list is
        /// sorted.
        /// </summary>
        public int             rank;
        /// <summary>
        /// Per-row copy of the panel mode; UpdateReportOrFollow overwrites it on every row when the
        /// mode changes.
        /// </summary>
        public bool            isReportMode = false;
        public bool            reported     = false;
    }

    private GameObject   m_goTips;

    /// <summary>
    /// Panel-wide mode. While true, rows show their report group; while false, they show their
    /// follow group.
    /// </summary>
    private bool         m_isReportMode = false;
    private Button       m_btnReport;
    private Button       m_btnFollow;
    private DataGrid     m_playerList;

    /// <summary>
    /// Ids reported while this panel exists. It stays null until the first report and can hold the
    /// same id twice; Array.IndexOf still finds it either way.
    /// </summary>
    private long[]       m_reportedPlayers;

    public PanelOverallData()
    {
        SetPanelPrefabPath("Center/OverallDataView");
    }

    public override void Init()
    {
        m_goTips     = m_tran.Find("txtTips").gameObject;
        
        m_btnReport  = m_tran.Find("btnReport").GetComponent<Button>();
        m_btnFollow  = m_tran.Find("btnFollow").GetComponent<Button>();
        // The grid is attached at runtime, and the existing "playerItem" child acts as the
        // template for every rendered row.
        m_playerList = m_tran.Find("playerList/content").gameObject.AddComponent<DataGrid>();
        m_playerList.SetItemRender(m_tran.Find("playerList/content/playerItem").gameObject, typeof(ItemPlayerRender));
        // Turned off so that showing the list does not select a row by itself.
        m_playerList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnReport, true).onPointerClick += OnClickBtnReport;
        UGUIClickHandler.Get(m_btnFollow, true).onPointerClick += OnClickBtnFollow;
        // A report success arrives as the reported player's id; OnReportSucc records it and
        // refreshes the rows.
        AddEventListener<long>("battle_report", OnReportSucc);
    }

    /// <summary>
    /// Adds the id to m_reportedPlayers, creating a one-element array on the first report, then
    /// refreshes the flags so that player's report button becomes disabled.
    /// </summary>
    void OnReportSucc(long playerId)
    {
        if(m_reportedPlayers == null)
        {
            m_reportedPlayers = new long[1];
            m_reportedPlayers[0] = playerId;
        }
        else
        {
            m_reportedPlayers = m_reportedPlayers.ArrayConcat(playerId);
        }
        UpdateReportOrFollow();
    }

    public override void OnShow()
    {
        // Expects two params in order: the killer list first, then the survivor list. With fewer,
        // the view is left as it was.
        if (!HasParams(2))
            return;

        UpdateView(m_params[0] as List<Killer>, m_params[1] as List<Survivor>);
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {
        
    }

    /// <summary>
    /// The panel's two buttons act as one toggle: entering report mode shows Follow (to go back)
    /// and hides Report, and OnClickBtnFollow does the reverse.
    /// </summary>
    private void OnClickBtnReport(GameObject target, PointerEventData eventData)
    {
        m_isReportMode = true;
        m_btnFollow.gameObject.TrySetActive(m_isReportMode);
        m_btnReport.gameObject.TrySetActive(!m_isReportMode);
        UpdateReportOrFollow();
    }

    private void OnClickBtnFollow(GameObject target, PointerEventData eventData)
    {
        m_isReportMode = false;
        m_btnFollow.gameObject.TrySetActive(m_isReportMode);
        m_btnReport.gameObject.TrySetActive(!m_isReportMode);
        UpdateReportOrFollow();
    }

    /// <summary>
    /// Builds survivor rows first, then killer rows, then sorts the combined list, so the order
    /// after sorting depends only on score. Each row snapshots the current mode and report state.
    /// </summary>
    internal void UpdateView(List<Killer> viewKillers, List<Survivor> viewSurvivors)
    {
        List<playerInfo> list = new List<playerInfo>();
        for (int i = 0; i < viewSurvivors.Count; i++)
        {
            playerInfo p                  = new playerInfo();
            p.playerName                  = viewSurvivors[i].Survivor.Player.PlayerName;
            p.heroName                    = viewSurvivors[i].Survivor.Name;
            p.playerId                    = viewSurvivors[i].Survivor.Player.PlayerId;
            p.playerLvl                   = viewSurvivors[i].Survivor.Player.PlayerLvl;
            p.roleIcon                    = viewSurvivors[i].Survivor.Player.RoleIcon;
            p.heroId                      = viewSurvivors[i].Survivor.Player.ActorId;
            p.heroLvl                     = viewSurvivors[i].Survivor.Player.HeroLvl;
            p.skinId                      = viewSurvivors[i].Survivor.CfgSkin.Id;
            p.score                       = viewSurvivors[i].Survivor.TotalScore;
            p.SStatus                     = viewSurvivors[i].Survivor.Status;
            p.killNum                     = 0;
            // The ability and inherit icons are resolved here to icon names, or empty strings when
            // there is none, so the row renderer only checks whether a name is present.
            p.abilityIcon                 = GetAbilityIcon(viewSurvivors[i].SkillList);
            p.inheritIcon                 = GetInheritIcon(viewSurvivors[i].Player.InheritId);
            p.KStatus                     = KillerStatus.None;
            p.isSurvivor                  = viewSurvivors[i].IsSurvivor;
            p.isKiller                    = viewSurvivors[i].IsKiller;
            // New rows take the current panel mode, so a refresh while in report mode keeps the
            // report buttons. The reported flag is taken from the reports recorded so far.
            p.isReportMode                = m_isReportMode;
            p.reported                    = m_reportedPlayers != null && Array.IndexOf(m_reportedPlayers, p.playerId) != -1;
            list.Add(p); 
        }
        for (int i = 0; i < viewKillers.Count; i++)
        {
            playerInfo p                  = new playerInfo();
            p.playerName                  = viewKillers[i].Killer.Player.PlayerName;
            p.heroName                    = viewKillers[i].Killer.Name;
            p.playerId                    = viewKillers[i].Killer.Player.PlayerId;
            p.playerLvl                   = viewKillers[i].Killer.Player.PlayerLvl;
            p.roleIcon                    = viewKillers[i].Killer.Player.RoleIcon;
            p.heroId                      = viewKillers[i].Killer.Player.ActorId;
            p.heroLvl                     = viewKillers[i].Killer.Player.HeroLvl;
            p.skinId                      = viewKillers[i].Killer.CfgSkin.Id;
            p.score                       = viewKillers[i].Killer.TotalScore;
            // Only killer rows carry a kill count; the row renderer uses it to choose the killer's
            // result badge.
            p.killNum                     = viewKillers[i].Killer.KillNum;
            p.abilityIcon                 = GetAbilityIcon(viewKillers[i].SkillList);
            p.inheritIcon                 = GetInheritIcon(viewKillers[i].Player.InheritId);
            p.SStatus                     = SurvivorStatus.None;
            p.KStatus                     = viewKillers[i].Killer.Status;
            p.isSurvivor                  = viewKillers[i].IsSurvivor;
            p.isKiller                    = viewKillers[i].IsKiller;
            p.isReportMode                = m_isReportMode;
            p.reported                    = m_reportedPlayers != null && Array.IndexOf(m_reportedPlayers, p.playerId) != -1;
            list.Add(p);
        }

        // Sorts by descending score: scores 120, 80 and 95 end up as 120, 95, 80. List.Sort is not
        // stable, so players with equal scores may appear in either order.
        list.Sort((playerInfo a, playerInfo b) =>
        {
            return b.score - a.score;
        });

        for (int i = 0; i < list.Count; i++)
        {
            // Example: the top score gets rank 1, and the renderer loads the sprite named "1" from
            // "Common" for it.
            list[i].rank = i + 1;
        }
        m_playerList.Data = list.ToArray();

        // The tip text is visible only while the game is still running.
        m_goTips.TrySetActive(Driver.singleton.mViewGame.Game.IsRunning);
    }

    /// <summary>
    /// Updates the rows already in the grid rather than rebuilding them from the player lists.
    /// Every row takes the panel mode, and its reported flag is recalculated from
    /// m_reportedPlayers.
    /// </summary>
    public void UpdateReportOrFollow()
    {
        object[] arr = m_playerList.Data;
        for (int i = 0; i < arr.Length; i++)
        {
            var p = arr[i] as playerInfo;
            if(p != null)
            {
                p.isReportMode = m_isReportMode;
                if(m_reportedPlayers != null && Array.IndexOf(m_reportedPlayers, p.playerId) != -1)
                {
                    p.reported = true;
                }
                else
                {
                    p.reported = false;
                }
            }
        }
        // The same array is assigned back to Data so the grid receives the changed flags.
        m_playerList.Data = arr;
    }

    /// <summary>
    /// Returns the icon of the first skill id found in the ability config, skipping ids that are
    /// not there. Example: for [5, 9] where only 9 is configured, the result is 9's icon. An empty
    /// list or no match gives "".
    /// </summary>
    string GetAbilityIcon(List<int> list)
    {
        var icon = "";
        for(int i = 0;i < list.Count;i++)
        {
            ConfigAbilityLine cfg;
            if(ConfigMgr.GetTextCfg<ConfigAbility>().TryGet(list[i], out cfg))
            {
                icon = cfg.AbilityIcon;
                break;
            }
        }
        return icon;
    }

    string GetInheritIcon(int inheritId)
    {
        var icon = "";
        ConfigActorSkillLine cfg;
        // An icon is returned only when the id exists in the actor skill config and its SkillType
        // is 3; any other case gives "".
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(inheritId, out cfg) && cfg.SkillType == 3)
        {
            icon = cfg.SkillIcon;
        }
        return icon;
    }

    /// <summary>
    /// Renderer for one grid row. It is reused for different data, so OnSetData sets or hides each
    /// piece of the row and does not rely on what a previous row left behind.
    /// </summary>
    class ItemPlayerRender : ItemRender
    {
        private LevelIcon       m_lvlIcon;
        private headPortrait    m_headPortrait;
        private Text            m_txtPlayerName;
        private Image           m_imgPlayerRank;
        private Text            m_txtHeroName;
        private Text            m_txtHeroLvl;
        private Text            m_txtScore;
        private Text            m_txtRank;
        private Image           m_imgBg;
        private Image           m_imgGender;
        private Image           m_imgStatus;
        private Image           m_imgHero;
        private Image           m_imgAbility;
        private Image           m_imgInherit;
        private Image           m_imgProps;

        private GameObject      m_goGroupFollow;
        private GameObject      m_goGroupReport;

        private Image           m_imgFollow;
        private Button          m_btnLike;
        private Button          m_btnFollow;

        private Image           m_imgReport;
        private Button          m_btnReport;

        private GameObject      m_checkmark;                //是否是自己

        /// <summary>
        /// The id of the player last assigned to this row; the follow and report click handlers act
        /// on it.
        /// </summary>
        private long            mPlayerId;

        public override void Awake()
        {
            m_lvlIcon         = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
            m_headPortrait    = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();
            m_txtPlayerName   = m_tran.Find("txtPlayerName").GetComponent<Text>();
            m_imgPlayerRank   = m_tran.Find("rank").GetComponent<Image>();
            m_txtHeroName     = m_tran.Find("txtHeroName").GetComponent<Text>();
            m_txtHeroLvl      = m_tran.Find("txtLevel").GetComponent<Text>();
            m_txtScore        = m_tran.Find("txtScore").GetComponent<Text>();
            m_txtRank         = m_tran.Find("txtRank").GetComponent<Text>();
            m_imgBg           = transform.GetComponent<Image>();
            m_imgGender       = m_tran.Find("imgGender").GetComponent<Image>();
            m_imgStatus       = m_tran.Find("imgStatus").GetComponent<Image>();
            m_imgHero         = m_tran.Find("imgHero").GetComponent<Image>();
            m_imgAbility      = m_tran.Find("itemList/Ability/Image").GetComponent<Image>();
            m_imgInherit      = m_tran.Find("itemList/Inherit/Image").GetComponent<Image>();
            m_imgProps        = m_tran.Find("itemList/Props/Image").GetComponent<Image>();
            m_checkmark       = m_tran.Find("Checkmark").gameObject;
            m_goGroupFollow   = m_tran.Find("btnGroupFollow").gameObject;
            m_goGroupReport   = m_tran.Find("btnGroupReport").gameObject;
            m_imgFollow       = m_tran.Find("btnGroupFollow/btnFollow").GetComponent<Image>();
            m_btnLike         = m_tran.Find("btnGroupFollow/btnLike").GetComponent<Button>();
            m_btnFollow       = m_tran.Find("btnGroupFollow/btnFollow").GetComponent<Button>();
            m_imgReport       = m_tran.Find("btnGroupReport/btnReport").GetComponent<Image>();
            m_btnReport       = m_tran.Find("btnGroupReport/btnReport").GetComponent<Button>();

            // Handlers are subscribed once in Awake, and they read mPlayerId, so they always
            // target whichever player the row currently shows.
            UGUIClickHandler.Get(m_btnLike, true).onPointerClick += OnClickBtnLike;
            UGUIClickHandler.Get(m_btnFollow, true).onPointerClick += OnClickBtnFollow;
            UGUIClickHandler.Get(m_btnReport, true).onPointerClick += OnClickBtnReport;

            // These images start hidden. Ability and inherit are shown again by OnSetData only
            // when the row has an icon name.
            m_imgAbility.gameObject.TrySetActive(false);
            m_imgInherit.gameObject.TrySetActive(false);
            m_imgProps.gameObject.TrySetActive(false);
            m_imgGender.gameObject.TrySetActive(false);
            m_btnLike.gameObject.TrySetActive(false);
        }

        protected override void OnSetData(object data)
        {
            playerInfo info    = data as playerInfo;
            if (info == null)
                return;

            mPlayerId          = info.playerId;
            m_imgPlayerRank.SetSprite(ResourceManager.LoadSprite("Common", info.rank.ToString()));          
            m_txtPlayerName.text   = info.playerName;
            m_txtHeroName.text     = info.heroName;
            m_txtScore.text        = info.score.ToString();
            m_txtRank.text         = "荣耀青铜Ⅲ";   
            // Exactly one button group is visible: report in report mode, follow otherwise.
            m_goGroupFollow.TrySetActive(!info.isReportMode);
            m_goGroupReport.TrySetActive(info.isReportMode);

            // The local player's row takes its level and portrait from PlayerSystem rather than
            // from the row data. Its hero level comes from the local hero data when that hero is
            // present there, and falls back to the row's heroLvl otherwise.
            if (info.playerId == PlayerSystem.roleId)
            {
                m_checkmark.TrySetActive(true);
                m_lvlIcon.SetData(PlayerSystem.roleData.level);
                m_headPortrait.SetData(PlayerSystem.roleData.icon);
                if(PlayerSystem.heroData.ContainsKey(info.heroId))
                {
                    m_txtHeroLvl.text = string.Format("Lv.{0}",PlayerSystem.heroData[info.heroId].level);
                }
                else
                {
                    m_txtHeroLvl.text = string.Format("Lv.{0}", info.heroLvl);
                }
            }
            else
            {
                m_checkmark.TrySetActive(false);
                m_lvlIcon.SetData(info.playerLvl);                
                m_headPortrait.SetData(info.roleIcon);
                m_txtHeroLvl.text = string.Format("Lv.{0}", info.heroLvl);
            }

            // A row flagged as neither survivor nor killer leaves the background and status images
            // unchanged.
            if(info.isSurvivor)
            {
                m_imgBg.SetSprite(ResourceManager.LoadBalance("bg_balance_blue"));
                // Dead shows defeat, Escaped shows victory, and any other status shows the
                // not-over badge.
                if (info.SStatus == SurvivorStatus.Dead)
                {
                    m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconSurvivor_defeat"));
                }
                else if (info.SStatus == SurvivorStatus.Escaped)
                {
                    m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconSurvivor_victory"));
                }
                else
                {
                    m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconOther_notover"));
                }
            }
            else if (info.isKiller)
            {
                m_imgBg.SetSprite(ResourceManager.LoadBalance("bg_balance_red"));
                // While the game is running, a killer shows the not-over badge whatever the kill
                // count.
                if (Driver.singleton.mViewGame.Game.IsRunning)
                {
                    m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconOther_notover"));
                }
                else
                {
                    // Badge thresholds by kill count: 0–1 gives bad, 2–3 gives good, 4 or more
                    // gives excellent. Example: 3 kills gives good, 4 gives excellent.
                    if (info.killNum <= 1)
                    {
                        m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconKiller_bad"));
                    }
                    else if (info.killNum <= 3)
                    {
                        m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconKiller_good"));
                    }
                    else
                    {
                        m_imgStatus.SetSprite(ResourceManager.LoadBalance("iconKiller_excellent"));
                    }
                }
            }

            ConfigItemHeroSkinLine cfg = ConfigMgr.GetTextCfg<ConfigItemHeroSkin>()[info.skinId];
            // When the skin lookup gives null, the hero image keeps the sprite it already had.
            if (cfg != null)
            {
                m_imgHero.SetSprite(ResourceManager.LoadIcon(cfg.Icon));
            }
            // Rows are reused, so each icon image is shown only when this data has an icon and
            // hidden otherwise.
            if (!string.IsNullOrEmpty(info.abilityIcon))
            {
                m_imgAbility.gameObject.TrySetActive(true);
                m_imgAbility.SetSprite(ResourceManager.LoadSprite("SkillIcon", info.abilityIcon));
            }
            else
            {
                m_imgAbility.gameObject.TrySetActive(false);
            }
            if (!string.IsNullOrEmpty(info.inheritIcon))
            {
                m_imgInherit.gameObject.TrySetActive(true);
                m_imgInherit.SetSprite(ResourceManager.LoadSprite("SkillIcon", info.inheritIcon));
            }
            else
            {
                m_imgInherit.gameObject.TrySetActive(false);
            }

            // The follow button is hidden on the local player's row and on rows whose id is 0 or
            // negative.
            m_btnFollow.gameObject.TrySetActive(info.playerId > 0 && info.playerId != PlayerSystem.roleId);
            // Already-followed players show the followed sprite with the button disabled, so a
            // second follow is not sent.
            if(FriendModel.IsFollow(info.playerId))
            {
                m_imgFollow.SetSprite(ResourceManager.LoadBalance("btnFollowed"));
                m_btnFollow.enabled = false;
            }
            else
            {
                m_imgFollow.SetSprite(ResourceManager.LoadBalance("btnFollow"));
                m_btnFollow.enabled = true;
            }

            // Players cannot report themselves. A row already in m_reportedPlayers shows the
            // reported sprite and its button is disabled.
            m_btnReport.gameObject.TrySetActive(info.playerId != PlayerSystem.roleId);
            if (info.reported)
            {
                m_imgReport.SetSprite(ResourceManager.LoadBalance("btnReported"));
                m_btnReport.enabled = false;
            }
            else
            {
                m_imgReport.SetSprite(ResourceManager.LoadBalance("btnReport"));
                m_btnReport.enabled = true;
            }
        }

        private void OnClickBtnLike(GameObject target, PointerEventData eventData)
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }

        private void OnClickBtnFollow(GameObject target, PointerEventData eventData)
        {
            // The handler checks enabled itself, so a click on a disabled button does nothing.
            if (!m_btnFollow.enabled)
                return;

            // The row shows the followed sprite and disables the button right after the call,
            // without re-rendering through OnSetData.
            FriendModel.FollowPlayer(mPlayerId);
            m_imgFollow.SetSprite(ResourceManager.LoadBalance("btnFollowed"));
            m_btnFollow.enabled = false;
        }

        private void OnClickBtnReport(GameObject target, PointerEventData eventData)
        {
            if (!m_btnReport.enabled)
                return;

            // This click only opens PanelReport with the row's id. The report is recorded by the
            // panel's "battle_report" handler, not here.
            UIManager.PopPanel<PanelReport>(new object[] { mPlayerId });
        }
    }
}
