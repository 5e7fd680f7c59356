/*
 * Shows the end-of-match screen, reading the finished game from Driver.singleton.mViewGame. OnShow
 * fills the header, plays a win or lose animation on the player's hero model, opens the personal
 * tab and applies any settlement data that is already present. The "update_game_result" and
 * "SETTLE_DATA_RETURN" events refresh the lists and the rewards later. Rank score events are only
 * stored, so the first Return press opens the matching score popup and a second press goes back to
 * the hall. Both tabs share the killers and survivors lists cached by UpdateGameResult.
 */
using System.Collections.Generic;
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelBalance : BasePanel
{
    private Text m_txtName;
    private Text m_txtTime;
    private Button m_btnShare;
    private Button m_btnWatch;
    private Button m_btnReturn;

    private GameObject m_dragArea;
    private ToggleGroup m_tg;
    private Toggle m_tabPerson;
    private Toggle m_tabOverall;
    private PanelPersonData m_panelPersonData;
    private PanelOverallData m_panelOverallData;

    private UIModel m_UIModel;

    private ViewGame viewGame;
    private List<Killer> killers;
    private List<Survivor> survivors;

    /// <summary>
    /// Registers the prefab path along with the atlases and the two child panels to preload.
    /// </summary>
    public PanelBalance()
    {
        SetPanelPrefabPath("UI/Main/PanelBalance");

        AddPreLoadRes("UI/Main/PanelBalance", EResType.UI);
        AddPreLoadRes("Atlas/Balance", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);

        AddPreLoadPanel<PanelPersonData>();
        AddPreLoadPanel<PanelOverallData>();
    }

    public override void Init()
    {
        m_txtName = m_tran.Find("Top/Game/txtName").GetComponent<Text>();
        m_txtTime = m_tran.Find("Top/Time/txtTime").GetComponent<Text>();
        m_btnShare = m_tran.Find("Top/btnShare").GetComponent<Button>();
        m_btnWatch = m_tran.Find("Top/btnWatch").GetComponent<Button>();
        m_btnReturn = m_tran.Find("Top/btnReturn").GetComponent<Button>();

        m_dragArea = m_tran.Find("UnChange/model/dragArea").gameObject;
        m_tg = m_tran.Find("Center/TabGroup").GetComponent<ToggleGroup>();
        m_tabPerson = m_tran.Find("Center/TabGroup/tabPerson").GetComponent<Toggle>();
        m_tabOverall = m_tran.Find("Center/TabGroup/tabOverall").GetComponent<Toggle>();

        m_panelPersonData = AddView<PanelPersonData>();
        m_panelOverallData = AddView<PanelOverallData>();

        // The model viewer gets the background and model roots, and the drag area under the model
        // root rotates it through OnHeroDrag.
        m_UIModel = new UIModel(
            m_tran.Find("UnChange/mainBg").gameObject,
            m_tran.Find("UnChange/model").gameObject, this);

        // The share button starts hidden, and its click handler only shows a tip.
        m_btnShare.gameObject.TrySetActive(false);
    }

    public override void InitEvent()
    {
        // Both rank results go to the same handler, and OnClickBtnReturn later tells them apart by
        // their runtime type.
        AddEventListener<toc_rank_result>("rank_game_score", ShowScorePanel);
        AddEventListener<toc_rank_upgrade_result>("rank_game_upgrade_score", ShowScorePanel);
        AddEventListener<uint, int>("rank_game_upgrade_state", SetUpGradeState);
        AddEventListener("update_game_result", UpdateGameResult);
        AddEventListener("SETTLE_DATA_RETURN", HandleSettleData);

        UGUIClickHandler.Get(m_btnShare).onPointerClick += OnClickBtnShare;
        UGUIClickHandler.Get(m_btnWatch).onPointerClick += OnClickBtnWatch;
        UGUIClickHandler.Get(m_btnReturn).onPointerClick += OnClickBtnReturn;
        UGUIDragHandler.Get(m_dragArea).onDrag += OnHeroDrag;

        UGUIClickHandler.Get(m_tabPerson).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabOverall).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tran.Find("Center/ClickArea")).onPointerClick += OnClickSwitch;

        // Opens a chat hall child view on the fight chat channel.
        PanelChatHall panelChatHall = AddView<PanelChatHall>();
        ShowView(panelChatHall, 1, CHAT_CHANNEL.CC_FIGHT);
    }

    /// <summary>
    /// This is static so the last settlement is reachable without an instance. HandleSettleData
    /// fills it and OnDestroy clears it.
    /// </summary>
    internal static toc_fight_settle cache_fight_settle;
    private toc_base m_scoreResult;
    private bool showScorePanel;

    /// <summary>
    /// Stays -1 until a "rank_game_upgrade_state" event arrives, and is then passed to the score
    /// popup along with the result. The fight id is ignored.
    /// </summary>
    private int m_upGradeState = -1;
    private void SetUpGradeState(uint fightId,int state)
    {
        m_upGradeState = state;
    }

    public override void OnShow()
    {
        // Without open parameters nothing is refreshed, so the panel keeps whatever it showed
        // before.
        if (!HasParams())
        {
            return;
        }

        // Unlocks and shows the cursor so the buttons can be clicked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        viewGame = Driver.singleton.mViewGame;
        if (viewGame != null)
        {
            m_txtName.text = string.Format("{0}-{1}", "快速匹配", viewGame.Game.CurMapList.Name);
            m_txtTime.text = TimeUtil.FormatTime((int) viewGame.Game.GameTime);
            // Watch is offered only to a survivor while the game is still running, and
            // OnClickBtnWatch checks again at click time.
            bool show = viewGame.MyViewActor.Actor.IsSurvivor && viewGame.Game.IsRunning;
            m_btnWatch.gameObject.TrySetActive(show);
            // This must run before UpdateAnimation and tabClick, because both read the killers and
            // survivors lists it caches.
            UpdateGameResult();
            // The model, animation and result sound are set up only once. A later OnShow sees
            // HasShownModel as true and keeps them.
            if (!m_UIModel.HasShownModel)
            {
                UpdateAnimation();
                int heroId = viewGame.MyViewActor.Actor.Player.ActorId;
                if (PlayerSystem.heroData.ContainsKey(heroId))
                {
                    int showSkinId = PlayerSystem.heroData[heroId].skin_id;
                    m_UIModel.ShowSkinModel(showSkinId, false, ToString());
                }
                else
                {
                    Logger.Error("英雄Id: {0}不存在", heroId);
                }
            }

            // Opening on the personal tab also puts the model back at its stored Location.
            tabClick("tabPerson");
        
            AudioManager.StopBGM();
            SoundManager.Instance.Mute(null);
            SoundManager.Instance.Clear();
            // Settlement data may already exist when the panel opens. Otherwise the
            // "SETTLE_DATA_RETURN" event delivers it later.
            if (ViewGame.SettleData!=null)
            {
                HandleSettleData();
            }
        }
        else
        {
            // The panel needs a live ViewGame, so opening it outside a fight throws.
            throw new System.Exception("结算界面不在战斗内打开");
        }

        // Only network play asks the server whether the fight is over.
        if (viewGame != null && viewGame.PlayerOp is PlayerOperationNet)
        {
            NetLayer.Send(new tos_player_check_fight());
        }
    }

    /// <summary>
    /// Starts true and is reset in OnDestroy. HandleProto sets it to false when the fight is
    /// reported over.
    /// </summary>
    bool canWatchGame = true;
    void HandleProto(toc_player_check_fight proto)
    {
        canWatchGame = !proto.fight_over;
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
        // Resets the static cache and the watch flag, hides both child panels and disposes the
        // model.
        cache_fight_settle = null;
        canWatchGame = true;
        HideAllPanel();
        m_UIModel.Dispose();
    }

    public override void Update()
    {
        if (IsOpen())
        {
            m_UIModel.Update();
        }
    }

    /// <summary>
    /// Only stores the result. The popup opens when Return is pressed.
    /// </summary>
    private void ShowScorePanel(toc_base result)
    {
        showScorePanel = true;
        m_scoreResult = result;
    }

    /// <summary>
    /// Refreshes the overall panel only if it is open. The personal tab keeps the lists it was
    /// given when shown.
    /// </summary>
    private void UpdateGameResult()
    {
        killers = viewGame.Game.Killers;
        survivors = viewGame.Game.Survivors;

        PanelOverallData panel = UIManager.GetPanel<PanelOverallData>();
        if (panel != null && panel.IsOpen())
        {
            panel.UpdateView(killers, survivors);
        }
    }

    /// <summary>
    /// A killer's result comes from the kills summed over all killers. For example, killers with 1
    /// and 2 kills give k = 3, which plays "win", and a total of 2 or fewer plays "lose". A
    /// survivor wins only with status Escaped. A player who is neither gets no animation.
    /// </summary>
    private void UpdateAnimation()
    {
        if (viewGame.MyViewActor.IsKiller)
        {
            int k = 0;
            for (int i = 0; i < killers.Count; i++)
            {
                k += killers[i].KillNum;
            }
            if (k <= 2)
            {
                m_UIModel.Animation = "lose";
                AudioManager.PlayUISound("System/aud_defeat");
            }
            else if (k >= 3 && k <= 4)
            {
                m_UIModel.Animation = "win";
                AudioManager.PlayUISound("System/aud_victory");
            }
            else
            {
                m_UIModel.Animation = "win";
                AudioManager.PlayUISound("System/aud_victory");
            }
        }
        else if (viewGame.MyViewActor.IsSurvivor)
        {
            ViewSurvivor viewSurvivor = viewGame.MyViewActor as ViewSurvivor;
            if (viewSurvivor.Survivor.Status == SurvivorStatus.Escaped)
            {
                m_UIModel.Animation = "win";
                AudioManager.PlayUISound("System/aud_victory");
            }
            else
            {
                m_UIModel.Animation = "lose";
                AudioManager.PlayUISound("System/aud_defeat");
            }
        }
    }

    private void OnClickBtnShare(GameObject target, PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待");
    }

    private void OnClickBtnWatch(GameObject target, PointerEventData eventData)
    {
        ViewGame view = Driver.singleton.mViewGame;
        // Watching is refused once the game has stopped or the server has reported the fight over.
        if (!view.Game.IsRunning||!canWatchGame)
        {
            TipsManager.Instance.showTips("比赛已结束,无法继续观战");
            return;
        }
        List<ViewSurvivor> survivors = view.GetSurvivors();
        // Watching needs at least one survivor who is neither dead nor escaped. In that case the
        // panel hides and the game switches to watch mode.
        for (int i = 0; i < survivors.Count; i++)
        {
            if (!survivors[i].MapObj.Actor.Survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                HidePanel();
                Driver.singleton.mViewGame.WatchGame(WatchType.Watch);
                return;
            }
        }
        TipsManager.Instance.showTips("比赛已结束,无法继续观战");
    }

    private void OnClickBtnReturn(GameObject target, PointerEventData eventData)
    {
        // With a rank result pending, the press opens the upgrade or regular score popup with the
        // upgrade state, clears the pending result and stays here. The next press returns to the
        // hall.
        if (showScorePanel)
        {
            if (m_scoreResult is toc_rank_upgrade_result)
            {
                UIManager.PopPanel<PanelRankMatchJinjiScore>(new object[] { m_scoreResult, m_upGradeState }, false, null, true, LayerType.Tip, false, 0.5f);
            }
            else if (m_scoreResult is toc_rank_result)
            {
                UIManager.PopPanel<PanelRankMatchScore>(new object[] { m_scoreResult, m_upGradeState }, false, null, true, LayerType.Tip, false, 0.5f);
            }
            showScorePanel = false;
            m_scoreResult = null;
            return;
        }
        Driver.singleton.ReturnToHall();
    }

    private void OnHeroDrag(GameObject target, PointerEventData eventData)
    {
        // Only the horizontal drag delta turns the model.
        m_UIModel.Rotation(eventData.delta.x);
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // The toggle's GameObject name selects the tab, so the objects must stay named "tabPerson"
        // and "tabOverall".
        tabClick(target.name);
    }

    /// <summary>
    /// Clicking the centre area flips to whichever tab is not on.
    /// </summary>
    private void OnClickSwitch(GameObject target, PointerEventData eventData)
    {
        if (m_tabPerson.isOn)
        {
            tabClick("tabOverall");
        }
        else
        {
            tabClick("tabPerson");
        }
    }

    private void tabClick(string name)
    {
        // Both child panels are hidden and every toggle is cleared first, so exactly one tab ends
        // up shown and on. An unknown name leaves both hidden.
        HideAllPanel();
        m_tg.SetAllTogglesOff();
        if (name == "tabPerson")
        {
            ShowView(m_panelPersonData, killers, viewGame.MyViewActor);
            m_tabPerson.isOn = true;
            m_UIModel.SetPosition(m_UIModel.Location);
        }
        else if (name == "tabOverall")
        {
            ShowView(m_panelOverallData, killers, survivors);
            m_tabOverall.isOn = true;
            // The overall tab moves the model to the fixed point (4399, 4399, 4399) instead of its
            // Location.
            m_UIModel.SetPosition(new Vector3(4399, 4399, 4399));
        }
    }

    private void HideAllPanel()
    {
        m_panelPersonData.HidePanel();
        m_panelOverallData.HidePanel();
    }

    private void HandleSettleData()
    {
        // The personal panel is null before Init, so an early event only logs an error.
        if (m_panelPersonData!=null && ViewGame.SettleData!=null)
        {
            cache_fight_settle = ViewGame.SettleData;
            m_panelPersonData.UpdateReward(cache_fight_settle);
        }
        else
        {
            Logger.Error("settle data null");
        }
    }
}
