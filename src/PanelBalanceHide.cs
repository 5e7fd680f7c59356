/*
 * Shows the end-of-match screen for this mode with only the overall results view, reading the
 * finished game from Driver.singleton.mViewGame. OnShow fills the header, caches killers and
 * survivors through UpdateGameResult, opens the overall view and applies settlement data if it
 * already exists. The "update_game_result" and "SETTLE_DATA_RETURN" events refresh the lists and
 * rewards later. There is no hero model, no tab switching and no rank score popup, and Return goes
 * straight to the hall.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Logic;

public class PanelBalanceHide : BasePanel
{
    private Text m_txtName;
    private Text m_txtTime;
    private Button m_btnShare;
    private Button m_btnWatch;
    private Button m_btnReturn;

    private GameObject m_dragArea;
    /// <summary>
    /// The personal panel is created but never shown here. It only receives rewards in
    /// HandleSettleData.
    /// </summary>
    private PanelPersonData m_panelPersonData;
    private PanelOverallData m_panelOverallData;

    private ViewGame viewGame;
    private List<Killer> killers;
    private List<Survivor> survivors;

    public PanelBalanceHide()
    {
        SetPanelPrefabPath("UI/Main/PanelBalanceHide");

        AddPreLoadRes("UI/Main/PanelBalanceHide", EResType.UI);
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

        m_panelPersonData = AddView<PanelPersonData>();
        m_panelOverallData = AddView<PanelOverallData>();

        m_btnShare.gameObject.TrySetActive(false);
    }

    public override void InitEvent()
    {
        AddEventListener("update_game_result", UpdateGameResult);
        AddEventListener("SETTLE_DATA_RETURN", HandleSettleData);

        UGUIClickHandler.Get(m_btnShare).onPointerClick += OnClickBtnShare;
        UGUIClickHandler.Get(m_btnWatch).onPointerClick += OnClickBtnWatch;
        UGUIClickHandler.Get(m_btnReturn).onPointerClick += OnClickBtnReturn;

        PanelChatHall panelChatHall = AddView<PanelChatHall>();
        ShowView(panelChatHall, 1, CHAT_CHANNEL.CC_FIGHT);
    }

    /// <summary>
    /// A static field separate from PanelBalance's, filled by HandleSettleData and cleared in
    /// OnDestroy.
    /// </summary>
    internal static toc_fight_settle cache_fight_settle;

    public override void OnShow()
    {
        // Without open parameters nothing is refreshed.
        if (!HasParams())
        {
            return;
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        viewGame = Driver.singleton.mViewGame;
        if (viewGame != null)
        {
            m_txtName.text = string.Format("{0}-{1}", "躲猫猫", viewGame.Game.CurMapList.Name);
            m_txtTime.text = TimeUtil.FormatTime((int)viewGame.Game.GameTime);
            // Watch is offered only to a survivor while the game runs, and the click handler
            // checks again.
            bool show = viewGame.MyViewActor.Actor.IsSurvivor && viewGame.Game.IsRunning;
            m_btnWatch.gameObject.TrySetActive(show);
            // This must run before the ShowView call below, which passes the lists it caches.
            UpdateGameResult();

            AudioManager.StopBGM();
            SoundManager.Instance.Mute(null);
            SoundManager.Instance.Clear();

            ShowView(m_panelOverallData, killers, survivors);

            // Settlement data may already exist at open time. Otherwise the event delivers it.
            if (ViewGame.SettleData!=null)
            {
                HandleSettleData();
            }
        }
        else
        {
            throw new System.Exception("结算界面不在战斗内打开");
        }

        // Only network play asks the server whether the fight is over.
        if (viewGame != null && viewGame.PlayerOp is PlayerOperationNet)
        {
            NetLayer.Send(new tos_player_check_fight());
        }
    }

    /// <summary>
    /// HandleProto sets this to false when the server reports the fight over, and OnDestroy resets
    /// it.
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
        // Clears the static cache and the watch flag so they do not carry into the next match.
        cache_fight_settle = null;
        canWatchGame = true;
    }

    private void UpdateGameResult()
    {
        killers = viewGame.Game.Killers;
        survivors = viewGame.Game.Survivors;


        // Refreshes the overall panel only while it is open.
        PanelOverallData panel = UIManager.GetPanel<PanelOverallData>();
        if (panel != null && panel.IsOpen())
        {
            panel.UpdateView(killers, survivors);
        }
    }

    private void OnClickBtnShare(GameObject target, PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待");
    }

    private void OnClickBtnWatch(GameObject target, PointerEventData eventData)
    {
        ViewGame view = Driver.singleton.mViewGame;
        if (!view.Game.IsRunning || !canWatchGame)
        {
            TipsManager.Instance.showTips("比赛已结束,无法继续观战");
            return;
        }
        List<ViewSurvivor> survivors = view.GetSurvivors();
        for (int i = 0; i < survivors.Count; i++)
        {
            // Needs at least one survivor who is neither dead nor escaped before switching to
            // watch mode.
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
        // Returns straight to the hall, with no score popup step.
        Driver.singleton.ReturnToHall();
    }

    private void HandleSettleData()
    {
        // The personal panel is null before Init, so an early event only logs an error.
        if (m_panelPersonData != null && ViewGame.SettleData != null)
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
