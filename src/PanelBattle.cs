/*
 * Drives the in-match HUD. Init looks up every child widget once, and InitEvent subscribes to game
 * events and wires the on-screen buttons to the game's input as press and release pairs.
 * UpdateBattleUI decides which role's controls, aim markers, skill slots and watch widgets are
 * visible, and OnOperableUpdate fills the contextual action buttons from an array indexed by
 * InputType. Update handles per-frame timers, tips, FPS and replay text; UpdateSlow refreshes the
 * player grid, operation progress, fear pulses, buff bars and the hide-mode timer. Nearly every
 * handler reads Driver.singleton.mViewGame, so Init must have run and a game view must exist
 * before events arrive.
 */
using Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides the BasePanel hooks (Init, InitEvent, OnShow, OnHide, OnDestroy, Update, UpdateSlow);
/// m_tran, AddView, ShowView and SortingOrder come from that base.
/// </summary>
public class PanelBattle : BasePanel
{
    /// <summary>
    /// Parent for full-screen effects: the looping buff UI effects and the killer stealth effect
    /// are attached here.
    /// </summary>
    public Transform mTranUIEffect;

    private Transform mProgress;
    private Text mProgressText;
    private Image mProgressValue;
    private RectTransform mProgressStop;
    private RectTransform mProgressBar;
    private CanvasGroup mProgressGroup;
    /// <summary>
    /// The stick knob moves inside mJoystick; OnTouchMovePosChange offsets it from
    /// mStickOriginLocalPos, and OnGameInited turns mStickOriginWorldPos into the screen point used
    /// as the touch-move centre.
    /// </summary>
    private RectTransform mStick;
    private RectTransform mJoystick;
    private Vector2 mStickOriginLocalPos;
    private Vector3 mStickOriginWorldPos;
    private GameObject mGoPlayerData;
    private DataGrid mPlayerDataGrid;
    private Transform mKillerOp;
    private Button mBtnKillerAttack;
    private Image mImgKillerAttack;
    private EventNotifyManager mEventNotifyManager;
    private GameObject m_goQuickInput;
    private Button m_btnQuickInput;
    private Image m_maskQuickInput;
    private Text m_txtCdQuickInput;
    private Image m_objKillerQuickInfo;
    private Text m_txtKillQuickInfo;
    private CanvasGroup mBtnKillerActor;
    private CanvasGroup mBtnKillerItem;
    private Image mImgKillerActor;
    private Image mImgKillerItem;
    private Text mTxtKillerActor;
    private Text mTxtKillerItem;
    private Transform mSurvivorOp;
    private CanvasGroup mBtnSurvivorItem;
    private CanvasGroup mBtnSurvivorActor;
    private Image mImgSurvivorItem;
    private Image mImgSurvivorActor;
    private Button mBtnSurvivorRun;
    private Button mBtnSurvivorCrouch;
    private Text mTxtSurvivorActor;
    private Text mTxtWatchPlayer;
    private GameObject mGoWatch;
    private Text mTxtWatchMode;
    private GameObject mGoWatchMode;
    private GameObject mGoExitWatch;
    private Image mImgSurvivorRun;
    private Image mImgSurvivorCrouch;
    private Image mImgSurvivorRunActive;
    private Image mImgSurvivorCrouchActive;
    private RectTransform mAim;
    private RectTransform mAimLeft;
    private RectTransform mAimRight;
    private GameObject mNotifyArrow;
    /// <summary>
    /// Holds one cloned arrow per notified object, created on its first notification and reused for
    /// later updates of the same object.
    /// </summary>
    private Dictionary<ViewObject, RectTransform> mNotifyArrowDic;
    private GameObject mGoHide;
    private GameObject mGoLockViewBtn;
    private Image mImgLockViewOn;
    private Image mImgLockViewOff;
    private GameObject mImgGameHideMask;
    private GameObject mImgMask;
    private Image mMinTens;
    private Image mMinUnits;
    private Image mSecTens;
    private Image mSecUnits;
    private CanvasGroup mCanvasGroupCurStageTips;
    private Text mTxtCurStageTips;
    private Text mTxtNextStageTips;
    private GameObject mGoEscapeInfo;
    private GameObject mGoEscapeExitHoleOpen;
    private GameObject mGoEscapeExitGateOpen;
    private Text mTxtFireworkMachineFixCnt;
    private Text mTxtGateOpen;
    private GameObject mGoSystemInfo;
    private Text mTxtFps;
    private TipManager<BehaviourScoreStruct, ItemCreditTip> mCreditTipMgr;
    private TipManager<ConfigBattleTipLine, ItemBattleTip> mBattleTipManager;
    private BuffTipManager mBuffTipMgr;
    private Text mSkillTip;
    private GameObject mGoRecord;
    private Text mTxtRecordFrame;
    private GameObject mGoActiveBuffProgress;
    private Image mImgActiveBuffProgress;
    private Text mTxtActiveBuffProgess;
    private PanelSurrender mViewSurrender;
    private PanelSkillInfo mViewSkillInfo;
    /// <summary>
    /// Both fear icons are driven together and get the same sprite and alpha in UpdateFearIcon.
    /// </summary>
    private Image[] mImgFearIcon = new Image[2];

    public PanelBattle()
    {
        // The prefab path and the preload list must agree; the prefab is also the first preloaded
        // resource.
        SetPanelPrefabPath("UI/Battle/PanelBattle");

        // Preloads the panel itself, the QTE prefab and four atlases; the "Battle", "Common" and
        // "SkillIcon" atlases back the LoadSprite calls in this class.
        AddPreLoadRes("UI/Battle/PanelBattle", EResType.UI);
        AddPreLoadRes("UI/Battle/PanelQTE", EResType.UI);
        AddPreLoadRes("Atlas/Battle", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/BuffIcon", EResType.Atlas);
    }

    public override void Init()
    {
        // Every lookup follows the fixed prefab hierarchy; if a node is renamed, Find returns null
        // and the chained GetComponent throws, so path strings must be kept in step with the
        // prefab.
        mTranUIEffect = m_tran.Find("UIEffect");
        mProgress = m_tran.Find("OperatingProgress");
        mProgressBar = m_tran.Find("OperatingProgress/pgBar").GetComponent<RectTransform>();
        mProgressText = m_tran.Find("OperatingProgress/Text").GetComponent<Text>();
        mProgressValue = m_tran.Find("OperatingProgress/pgBar/value").GetComponent<Image>();
        mProgressStop = m_tran.Find("OperatingProgress/stop").GetComponent<RectTransform>();
        mProgressGroup = m_tran.Find("OperatingProgress/pgBar").GetComponent<CanvasGroup>();

        mStick = m_tran.Find("Joystick/stick").GetComponent<RectTransform>();
        // The knob's resting position is captured before any drag, so later offsets are measured
        // from it.
        mStickOriginLocalPos = mStick.anchoredPosition;
        mStickOriginWorldPos = mStick.position;

        mJoystick = m_tran.Find("Joystick").GetComponent<RectTransform>();

        // The grid component is added at runtime and renders one PlayerItemRender per survivor
        // from the "player" template; clicks and auto-selection are turned off because the list is
        // display-only.
        mPlayerDataGrid = m_tran.Find("Players").gameObject.AddComponent<DataGrid>();
        mGoPlayerData = m_tran.Find("Players").gameObject;
        mPlayerDataGrid.SetItemRender(m_tran.Find("Players/player"), typeof(PlayerItemRender));
        mPlayerDataGrid.useClickEvent = false;
        mPlayerDataGrid.autoSelectFirst = false;


        mMinTens = m_tran.Find("GameHide/Timer/min_1").GetComponent<Image>();
        mMinUnits = m_tran.Find("GameHide/Timer/min_0").GetComponent<Image>();
        mSecTens = m_tran.Find("GameHide/Timer/sec_1").GetComponent<Image>();
        mSecUnits = m_tran.Find("GameHide/Timer/sec_0").GetComponent<Image>();

        mKillerOp = m_tran.Find("Operation/killer");
        mBtnKillerAttack = m_tran.Find("Operation/killer/btnAttack").GetComponent<Button>();
        mImgKillerAttack = m_tran.Find("Operation/killer/btnAttack/Image").GetComponent<Image>();
        // AddComponent gives these buttons a CanvasGroup whose alpha the UpdateBtn* methods set to
        // hide or dim them; as a plain AddComponent, Init is expected to run once per panel
        // instance.
        mBtnKillerActor = m_tran.Find("Operation/killer/btnActor").gameObject.AddComponent<CanvasGroup>();
        mBtnKillerItem = m_tran.Find("Operation/killer/btnItem").gameObject.AddComponent<CanvasGroup>();
        mImgKillerActor = m_tran.Find("Operation/killer/btnActor/Image").GetComponent<Image>();
        mImgKillerItem = m_tran.Find("Operation/killer/btnItem/Image").GetComponent<Image>();
        mTxtKillerActor = m_tran.Find("Operation/killer/btnActor/DescBg/Desc").GetComponent<Text>();
        mTxtKillerItem = m_tran.Find("Operation/killer/btnItem/DescBg/Desc").GetComponent<Text>();

        mSurvivorOp = m_tran.Find("Operation/survivor");
        mBtnSurvivorItem = m_tran.Find("Operation/survivor/btnItem").gameObject.AddComponent<CanvasGroup>();
        mImgSurvivorItem = m_tran.Find("Operation/survivor/btnItem/Image").GetComponent<Image>();
        mBtnSurvivorActor = m_tran.Find("Operation/survivor/btnActor").gameObject.AddComponent<CanvasGroup>();
        mImgSurvivorActor = m_tran.Find("Operation/survivor/btnActor/Image").GetComponent<Image>();
        mTxtSurvivorActor = m_tran.Find("Operation/survivor/btnActor/DescBg/Desc").GetComponent<Text>();

        // The two-slot array comes from the field initializer, which runs before Init, so it is
        // already allocated here.
        mSkillRenders[0] = new ItemSkillRender(m_tran.Find("Skill"));
        mSkillRenders[1] = new ItemSkillRender(m_tran.Find("Skill2"));


        mBtnSurvivorRun = m_tran.Find("Operation/survivor/btnRun").GetComponent<Button>();
        mBtnSurvivorCrouch = m_tran.Find("Operation/survivor/btnCrouch").GetComponent<Button>();
        mImgSurvivorRun = m_tran.Find("Operation/survivor/btnRun/Image").GetComponent<Image>();
        mImgSurvivorCrouch = m_tran.Find("Operation/survivor/btnCrouch/Image").GetComponent<Image>();
        mImgSurvivorRunActive = m_tran.Find("Operation/survivor/btnRun/fore").GetComponent<Image>();
        mImgSurvivorCrouchActive = m_tran.Find("Operation/survivor/btnCrouch/fore").GetComponent<Image>();

        mAim = m_tran.Find("Aim").GetComponent<RectTransform>();
        mAimLeft = m_tran.Find("Aim/left").GetComponent<RectTransform>();
        mAimRight = m_tran.Find("Aim/right").GetComponent<RectTransform>();

        mGoSystemInfo = m_tran.Find("SystemInfo").gameObject;
        mTxtFps = m_tran.Find("SystemInfo/fps").GetComponent<Text>();

        mNotifyArrow = m_tran.Find("NotifyIcon/arrow").gameObject;
        mNotifyArrowDic = new Dictionary<ViewObject, RectTransform>();

        // The operation progress bar starts hidden; UpdateSlow shows it only while the actor
        // reports a valid progress.
        ExtendFuncHelper.TrySetActive(mProgress.gameObject, false);

        mCreditTipMgr = new TipManager<BehaviourScoreStruct, ItemCreditTip>(m_tran.Find("CreditTip").gameObject, 3, 3f);

        mBattleTipManager = new TipManager<ConfigBattleTipLine, ItemBattleTip>(m_tran.Find("BattleTip").gameObject, 1, 5f);

        // These calls are made for their effect only; the returned config objects are not kept by
        // this panel.
        ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
        ConfigMgr.GetTextCfg<ConfigBattleTip>();
        ConfigMgr.GetTextCfg<ConfigEventNotify>();

        mBuffTipMgr = new BuffTipManager(m_tran.Find("BuffList").gameObject);

        mEventNotifyManager = new EventNotifyManager();
        mEventNotifyManager.SetDeadEyeUI(m_tran.Find("NotifyIcon/dead_eye_tip").gameObject);
        mEventNotifyManager.Init(m_tran.Find("NotifyIcon"));

        //逃生
        mGoEscapeInfo = m_tran.Find("EscapeInfo").gameObject;
        mTxtFireworkMachineFixCnt = m_tran.Find("EscapeInfo/ItemFireworkMachine/Text").GetComponent<Text>();
        //开启太空舱
        mGoEscapeExitHoleOpen = m_tran.Find("EscapeInfo/ItemExitHole").gameObject;
        // The exit-hole marker starts hidden and is toggled in UpdateSlow from the game's two
        // exit-hole flags.
        ExtendFuncHelper.TrySetActive(mGoEscapeExitHoleOpen, false);
        //开启彩虹门
        mGoEscapeExitGateOpen = m_tran.Find("EscapeInfo/ItemGate").gameObject;
        mTxtGateOpen = m_tran.Find("EscapeInfo/ItemGate/Text").GetComponent<Text>();

        mGoHide = m_tran.Find("GameHide").gameObject;
        mGoLockViewBtn = m_tran.Find("GameHide/lock_view").gameObject;
        mImgLockViewOn = m_tran.Find("GameHide/lock_view/lock").GetComponent<Image>();
        mImgLockViewOff = m_tran.Find("GameHide/lock_view/unlock").GetComponent<Image>();

        mTxtCurStageTips = m_tran.Find("GameHide/stage_tips/Text").GetComponent<Text>();
        mImgGameHideMask = m_tran.Find("GameHide/mask").gameObject;
        // AddMissingComponent reuses an existing CanvasGroup if the prefab has one; UpdateGameHide
        // fades the stage tip through its alpha.
        mCanvasGroupCurStageTips = m_tran.Find("GameHide/stage_tips").gameObject.AddMissingComponent<CanvasGroup>();
        mTxtNextStageTips = m_tran.Find("GameHide/Timer/stage_timer").GetComponent<Text>();
        mImgMask = m_tran.Find("Mask").gameObject;
        mGoFearIcon = m_tran.Find("FearIcon").gameObject;
        mImgFearIcon[0] = m_tran.Find("FearIcon/icon0").GetComponent<Image>();
        mImgFearIcon[1] = m_tran.Find("FearIcon/icon1").GetComponent<Image>();

        mSkillTip = m_tran.Find("SkillTip/Text").GetComponent<Text>();
        // The skill tip starts fully transparent and only becomes visible through ShowSkillTip's
        // cross-fade.
        mSkillTip.canvasRenderer.SetAlpha(0.0f);

        mGoRecord = m_tran.Find("Record").gameObject;
        mTxtRecordFrame = m_tran.Find("Record/Text").GetComponent<Text>();

        mGoWatch = m_tran.Find("Watch").gameObject;
        mTxtWatchPlayer = m_tran.Find("Watch/watch_player/name").GetComponent<Text>();
        mTxtWatchMode = m_tran.Find("Watch/btn_free_cam/DescBg/Desc").GetComponent<Text>();
        mGoWatchMode = m_tran.Find("Watch/btn_free_cam").gameObject;
        mGoExitWatch = m_tran.Find("Watch/btn_exit_watch").gameObject;

        m_goQuickInput = m_tran.Find("QuiteChatInfo").gameObject;
        m_btnQuickInput = m_tran.Find("QuiteChatInfo/Image").GetComponent<Button>();
        m_maskQuickInput = m_tran.Find("QuiteChatInfo/mask").GetComponent<Image>();
        // A fill of 0 means no cooldown overlay; Update fills it while m_cdQuickInput counts down.
        m_maskQuickInput.fillAmount = 0;
        m_txtCdQuickInput = m_tran.Find("QuiteChatInfo/Text").GetComponent<Text>();
        m_txtCdQuickInput = m_tran.Find("QuiteChatInfo/Text").GetComponent<Text>();

        m_objKillerQuickInfo = m_tran.Find("KillerQuickInfo").GetComponent<Image>();
        m_txtKillQuickInfo = m_tran.Find("KillerQuickInfo/Text").GetComponent<Text>();

        mGoActiveBuffProgress = m_tran.Find("SkillTip/DeadEye").gameObject;
        mImgActiveBuffProgress = m_tran.Find("SkillTip/DeadEye/Image").GetComponent<Image>();
        mTxtActiveBuffProgess = m_tran.Find("SkillTip/DeadEye/Text").GetComponent<Text>();

        // Both sub-views start hidden and are opened on demand with ShowView in ShowSurrender and
        // ShowSkillInfo.
        mViewSurrender = AddView<PanelSurrender>();
        mViewSurrender.HidePanel();

        mViewSkillInfo = AddView<PanelSkillInfo>();
        mViewSkillInfo.HidePanel();
    }
    /// <summary>
    /// A negative value means the timer is idle; Update only decrements while the value is zero or
    /// more.
    /// </summary>
    private float m_cdQuickInput = -1f;
    private float m_cdKillQuickInfo = -1f;

    /// <summary>
    /// Binds game events to the handlers below and routes each on-screen control to the shared
    /// input object held by mViewGame.
    /// </summary>
    public override void InitEvent()
    {
        AddEventListener("game_inited", OnGameInited);
        AddEventListener("actor_count_change", OnActorCountChange);
        AddEventListener<ConfigSkillCastLine[]>("operable_update", OnOperableUpdate);
        AddEventListener<Vector2, Vector2>("touch_move_pos_change", OnTouchMovePosChange);
        AddEventListener<ViewActor>("control_actor_change", OnControlActorChange);
        AddEventListener<ViewObject, Vector3>("notify_arrow_change", OnNotifyObjectUpdate);
        AddEventListener<BehaviourScoreStruct>("credit_tip_add", OnAddCreditTip);
        AddEventListener<ConfigBattleTipLine>("battle_tip_add", OnAddBattleTip);
        AddEventListener("update_match_info", OnGameProgressUpdate);
        AddEventListener<int, int>("fear_update", OnFearUpdate);
        AddEventListener<int>("qte_btn_show_change", OnQTEBtnShowChange);

        AddEventListener<IBuff>("ui_buff_add", OnBuffAdd);
        AddEventListener<IBuff>("ui_buff_remove", OnBuffRemove);

        AddEventListener<IBuff>("ui_buff_effect_add", OnBuffUIEffectAdd);
        AddEventListener<IBuff>("ui_buff_effect_remove", OnBuffUIEffectRemove);

        AddEventListener<string>("skill_disable_tip", ShowSkillTip);

        //观战
        AddEventListener("UI_WATCH_GAME", ShowWatchGameUI);
        AddEventListener("UI_WATCH_GAME_END", HideWatchGameUI);

        AddEventListener<ConfigQuickInputLine>("send_quick_input_info", SendQuickInputInfo);
        AddEventListener<ChatRecord>("UI_NEW_CHAT_FIGHT_QUICK_MSG", NewQuickInputMsg);
        AddEventListener<ViewGame.EventParam>("UI_ITEM_HUB_CREATE", OnEventNotify);

        AddEventListener<long>("launch_surrender", ShowSurrender);

        // Pointer down and up are forwarded separately, so holding a button keeps the input held
        // until release.
        UGUIUpDownHandler.Get(mBtnKillerAttack).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.Attack); };
        UGUIUpDownHandler.Get(mBtnKillerAttack).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.Attack); };

        // Killer and survivor buttons map to the same InputType values; only one role's group is
        // visible at a time, so no input is sent twice.
        UGUIUpDownHandler.Get(mBtnKillerActor).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.OperateActor); };
        UGUIUpDownHandler.Get(mBtnKillerActor).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.OperateActor); };

        UGUIUpDownHandler.Get(mBtnKillerItem).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.OperateItem); };
        UGUIUpDownHandler.Get(mBtnKillerItem).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.OperateItem); };

        UGUIUpDownHandler.Get(mBtnSurvivorItem).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.OperateItem); };
        UGUIUpDownHandler.Get(mBtnSurvivorItem).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.OperateItem); };

        UGUIUpDownHandler.Get(mBtnSurvivorActor).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.OperateActor); };
        UGUIUpDownHandler.Get(mBtnSurvivorActor).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.OperateActor); };


        UGUIUpDownHandler.Get(mBtnSurvivorRun).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.Run); };
        UGUIUpDownHandler.Get(mBtnSurvivorRun).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.Run); };

        UGUIUpDownHandler.Get(mBtnSurvivorCrouch).onPointerDown += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonDown(InputType.Crouch); };
        UGUIUpDownHandler.Get(mBtnSurvivorCrouch).onPointerUp += (go, o) => { Driver.singleton.mViewGame.Input.SetButtonUp(InputType.Crouch); };

        // Tapping the passive skill list opens the skill-info view built from the current passive
        // renders.
        UGUIClickHandler.Get(m_tran.Find("SkillList")).onPointerClick += (GameObject go, UnityEngine.EventSystems.PointerEventData o) =>
        {
            ShowSkillInfo();
        };

        UGUIClickHandler.Get(m_tran.Find("Setting/Image")).onPointerClick += (go, o) =>
        {
            UIManager.PopPanel<PanelSetting>(null, true, this, false, LayerType.TV, false, 0.5f);
        };

        UGUIClickHandler.Get(m_tran.Find("Watch/prev")).onPointerClick += (go, o) =>
        {
            WatchPrev();
        };

        UGUIClickHandler.Get(m_tran.Find("Watch/next")).onPointerClick += (go, o) =>
        {
            WatchNext();
        };

        UGUIClickHandler.Get(mGoWatchMode).onPointerClick += (go, o) =>
        {
            SetFreeWatch();
        };

        UGUIClickHandler.Get(mGoExitWatch).onPointerClick += (go, o) =>
        {
            EndWatch();
        };

        UGUIClickHandler.Get(m_btnQuickInput).onPointerClick += (go, o) =>
        {
            // The quick-chat cooldown works by disabling the Button component; this check makes
            // the click handler honour that state as well.
            if (!m_btnQuickInput.enabled)
                return;
            UIManager.PopPanel<PanelBattleQuickInput>(null, true, this, false, LayerType.POP, false, 0.5f);
        };

        UGUIClickHandler.Get(mGoLockViewBtn).onPointerClick += OnClickGoHideLockView;
    }

    /// <summary>
    /// Toggles lock-view in hide mode: from None it enters LockView and allows camera rotation, and
    /// from any other watch type it stops watching. The two icons are set from the type read before
    /// the toggle.
    /// </summary>
    private void OnClickGoHideLockView(GameObject go, UnityEngine.EventSystems.PointerEventData pvd)
    {
        WatchType ty = Driver.singleton.mViewGame.WatchType;
        mImgLockViewOn.gameObject.TrySetActive(ty == WatchType.LockView);
        mImgLockViewOff.gameObject.TrySetActive(ty == WatchType.None);

        if (ty == WatchType.None)
        {
            Driver.singleton.mViewGame.WatchGame(WatchType.LockView);
            // Passing true sets BanRotateCamera to false, so the locked view can be rotated.
            SetFreeWatch(true);
        }
        else
        {
            Driver.singleton.mViewGame.StopWatchGame(true);
        }
    }

    /// <summary>
    /// 处理事件提示
    /// </summary>
    private void OnEventNotify(ViewGame.EventParam eventParam)
    {
        // Hands the HUD type, target object, config and keep-previous flag straight to the notify
        // manager, which owns the icon layout.
        mEventNotifyManager.InsertEventItem(eventParam.hudType, eventParam.ViewObj, eventParam.Cfg, eventParam.keepPrev);
    }

    /// <summary>
    /// 处理加buff逻辑
    /// </summary>
    /// <param name="buff"></param>
    private void OnBuffAdd(IBuff buff)
    {
        mBuffTipMgr.OnBuffAdd(buff);

        // A buff whose config has Elapsed equal to 1 becomes the one shown by the countdown
        // widget; a later such buff replaces the earlier one.
        if (buff != null && buff.Cfg.Elapsed == 1)
        {
            mActiveBuff = buff;
        }
    }

    /// <summary>
    /// 处理buff的删除逻辑
    /// </summary>
    /// <param name="buff"></param>
    private void OnBuffRemove(IBuff buff)
    {
        mBuffTipMgr.OnBuffRemove(buff);
        // The countdown widget is cleared only when the removed buff is the one being tracked, so
        // removing other buffs leaves it running.
        if (mActiveBuff == buff)
        {
            mActiveBuff = null;
        }
    }


    // 控制动态显示的元素, 只需要在此添加
    public override void OnShow()
    {
        // Switches the UI camera to depth-only clearing so the 3D scene stays visible behind the
        // HUD; OnDestroy restores SolidColor.
        UIManager.SetUIClearFlag(CameraClearFlags.Depth);
        var mViewGame = Driver.singleton.mViewGame;
        // With no game view or no game yet, the panel shows with whatever state Init left, and
        // OnGameInited will fill it in later.
        if (mViewGame == null || mViewGame.Game == null)
            return;
        // Rerunning the game-initialised handler here means a panel shown after the game started
        // still gets the joystick centre, escape info and quick-chat visibility.
        OnGameInited();

        mPlayerDataGrid.Data = GetSortedViewSurvivors();

        // Passing the current actor runs the full role layout through UpdateBattleUI, the same
        // path used when control changes.
        OnControlActorChange(mViewGame.MyViewActor);

        if (Driver.singleton.mViewGame.IsRecord)
        {
            ExtendFuncHelper.TrySetActive(mGoRecord, true);
        }
    }

    /// <summary>
    /// Returns the survivors with the local player's actor swapped into slot 0; for example [A, B,
    /// Me, C] becomes [Me, B, A, C]. The swap moves the old first entry into the vacated slot, and
    /// with no match the order is left unchanged.
    /// </summary>
    ViewSurvivor[] GetSortedViewSurvivors()
    {
        ViewSurvivor[] arr = Driver.singleton.mViewGame.GetSurvivors().ToArray();
        int idx = -1;
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i] == Driver.singleton.mViewGame.MyViewActor)
            {
                idx = i;
                break;
            }
        }
        if (idx != -1)
        {
            ViewSurvivor t = arr[0];
            arr[0] = arr[idx];
            arr[idx] = t;
        }

        return arr;
    }

    /// <summary>
    /// Each entry in the buff's UIEffect list replaces whatever is stored under the buff,
    /// destroying the previous effect first; with two entries, the first effect is created and then
    /// destroyed, and only the second remains stored.
    /// </summary>
    private void OnBuffUIEffectAdd(IBuff buff)
    {
        for (int i = 0; i < buff.Cfg.UIEffect.Length; i++)
        {
            if (mBuffUIEffectDic.ContainsKey(buff))
            {
                mBuffUIEffectDic[buff].Destroy();
            }

            mBuffUIEffectDic[buff] = Effect.ShowEffectLoop(buff.Cfg.UIEffect[i], mTranUIEffect, Vector3.zero, null);
        }
    }

    /// <summary>
    /// Maps each buff to the looping UI effect it started, so the remove event and OnDestroy can
    /// find and destroy it.
    /// </summary>
    private Dictionary<IBuff, Effect> mBuffUIEffectDic = new Dictionary<IBuff, Effect>();
    /// <summary>
    /// Destroys the effect stored under this buff, if any, so the looping effect stops when the
    /// buff's UI effect ends.
    /// </summary>
    private void OnBuffUIEffectRemove(IBuff buff)
    {
        for (int i = 0; i < buff.Cfg.UIEffect.Length; i++)
        {
            if (mBuffUIEffectDic.ContainsKey(buff))
            {
                mBuffUIEffectDic[buff].Destroy();
            }
        }
    }


    /// <summary>
    /// Denominator for the cooldown fill; it is set to the sent line's CD so the mask starts full,
    /// and 5 is only its starting value.
    /// </summary>
    float MaskCD = 5f;
    // 发送了快捷语
    private void SendQuickInputInfo(ConfigQuickInputLine data)
    {
        // Starting the countdown and disabling the button together begins the cooldown that Update
        // later ends by re-enabling the button.
        MaskCD = data.CD;
        m_cdQuickInput = data.CD;
        m_btnQuickInput.enabled = false;
    }

    // 新快捷语消息
    private void NewQuickInputMsg(ChatRecord msg)
    {
        // Quick-chat bubbles are shown only on the killer side; survivors return here.
        if (Driver.singleton.mViewGame.MyViewActor.IsSurvivor)
            return;
        ExtendFuncHelper.TrySetActive(m_objKillerQuickInfo.gameObject, true);
        // The chat text carries the quick-input line id, which must be numeric because int.Parse
        // throws a FormatException otherwise.
        ConfigQuickInputLine info = ConfigMgr.GetTextCfg<ConfigQuickInput>().GetLine(int.Parse(msg.m_strChatInfo));
        // The speaker label is chosen by comparing the sender id with PlayerSystem.roleId, which
        // picks one of two fixed prefixes.
        m_txtKillQuickInfo.text = string.Format("{0}：{1}", msg.m_iPlayerId == PlayerSystem.roleId ? "我" : "队友", info.Text);
        // Width stays fixed at 41 while the height grows with the text's preferred width plus 50,
        // so longer messages get a longer bubble.
        m_objKillerQuickInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(41f, m_txtKillQuickInfo.preferredWidth + 50f);
        ExtendFuncHelper.SetSprite(m_objKillerQuickInfo, ResourceManager.LoadSprite("Battle", msg.m_iPlayerId == PlayerSystem.roleId ? "bgQuickChat2" : "bgQuickChat"));
        // The bubble stays up for the line's Duration seconds; Update counts this down and hides
        // the bubble when it goes negative.
        m_cdKillQuickInfo = info.Duration;
    }

    /// <summary>
    /// Entering and leaving watch mode both rebuild the layout, because the visibility properties
    /// below check IsWatch.
    /// </summary>
    private void ShowWatchGameUI()
    {
        UpdateBattleUI();
    }
    private void HideWatchGameUI()
    {
        UpdateBattleUI();
    }

    /// <summary>
    /// Killer controls need the local actor to be a ViewKiller and the player not to be spectating.
    /// </summary>
    bool mIsShowKillerOp { get { return !Driver.singleton.mViewGame.IsWatch && (Driver.singleton.mViewGame.MyViewActor as ViewKiller) != null; } }
    /// <summary>
    /// Survivor controls are also hidden while any QTE is showing, because mCurrentQteType must be
    /// 0.
    /// </summary>
    bool mIsShowSurvivorOp { get { return !Driver.singleton.mViewGame.IsWatch && mCurrentQteType == 0 && (Driver.singleton.mViewGame.MyViewActor as ViewSurvivor) != null; } }
    /// <summary>
    /// The joystick stays visible during QTEs except the JOY_STICK_INVALID_TYPE one.
    /// </summary>
    bool mIsShowJoyStick { get { return !Driver.singleton.mViewGame.IsWatch && mCurrentQteType != (int)PanelBattleView.QTE_TYPE.JOY_STICK_INVALID_TYPE; } }
    /// <summary>
    /// Quick chat depends on the game rule's QuickInputOn flag as well as not spectating.
    /// </summary>
    bool mIsShowQuickInput { get { return !Driver.singleton.mViewGame.IsWatch && Driver.singleton.mViewGame.Game.CfgGameRule.QuickInputOn; } }
    /// <summary>
    /// Recomputes which widgets are visible for the local actor; it is called on actor change, QTE
    /// change and watch start or end, so any new visibility rule belongs here.
    /// </summary>
    private void UpdateBattleUI()
    {
        ViewActor viewActor = Driver.singleton.mViewGame.MyViewActor;
        mAim.gameObject.TrySetActive(viewActor is ViewKiller);
        if (mAim.gameObject.activeSelf)
        {
            // AimAidRange must lie in (0, 1]: angle = sqrt(1/r² − 1) is then the tangent of the
            // angle whose cosine is r, for example r = 0.8 gives sqrt(1.5625 − 1) = 0.75, and r =
            // 1 gives 0, which puts both markers on the centre.
            float r = (float)viewActor.MapObj.Actor.Prop.AimAidRange;
            float angle = Mathf.Sqrt(1 / (r * r) - 1);

            float tan = Mathf.Tan(0.5f * (Driver.singleton.mViewGame.SceneCamera.Fov * Mathf.PI / 180));

            // Projects that tangent onto the canvas: width divided by aspect gives a height (for
            // example 1280 / (16/9) = 720, half of which is 360), scaled by the ratio to
            // tan(Fov/2). With a 60° Fov, 360 × 0.75 / 0.577 ≈ 468, so the markers sit at ±468.
            float cross = 0.5f * UIManager.m_resolution.x / UIManager.m_uiCamera.aspect * (angle / tan);

            mAimLeft.anchoredPosition = new Vector2(-cross, 0);
            mAimRight.anchoredPosition = new Vector2(cross, 0);
        }

        //update skill view
        ShowPassitiveSkillRender(viewActor);

        //update dead eye view
        ShowSkillRender(viewActor);

        // These run after the skill renders are refreshed, and the hide-mode block below can
        // override them for the "Init" stage.
        mKillerOp.gameObject.TrySetActive(mIsShowKillerOp);
        mSurvivorOp.gameObject.TrySetActive(mIsShowSurvivorOp);
        mJoystick.gameObject.TrySetActive(mIsShowJoyStick);
        m_goQuickInput.TrySetActive(mIsShowQuickInput);

        //update watch game view
        mGoWatch.TrySetActive(Driver.singleton.mViewGame.IsWatch);
        // While spectating, the panel shows the watched survivor's name, the camera-mode label and
        // the mode buttons, and it turns off both skill buttons.
        if (Driver.singleton.mViewGame.IsWatch)
        {
            int selectIdx = Driver.singleton.mViewGame.mWatchIndex;
            // mWatchIndex indexes the same GetSurvivors list, so it must be within range of that
            // list.
            mTxtWatchPlayer.text = Driver.singleton.mViewGame.GetSurvivors()[selectIdx].Survivor.Player.PlayerName;
            mTxtWatchMode.text = Driver.singleton.mViewGame.Input.BanRotateCamera ? "自由视角" : "跟随视角";

            mSkillRenders[0].SetBtnActive(false);
            mSkillRenders[1].SetBtnActive(false);

            // The free-camera and exit buttons only appear for WatchType.Watch, not for the
            // hide-mode LockView.
            mGoWatchMode.TrySetActive(Driver.singleton.mViewGame.WatchType == WatchType.Watch);
            mGoExitWatch.TrySetActive(Driver.singleton.mViewGame.WatchType == WatchType.Watch);
        }

        // In hide mode the escape info is replaced by the hide HUD, and during the "Init" stage a
        // killer loses controls, joystick, aim and the player grid; survivors keep the grid.
        if (Driver.singleton.mViewGame.Game.CurGameMode is GameHide)
        {
            var game = (GameHide)Driver.singleton.mViewGame.Game.CurGameMode;
            mGoEscapeInfo.TrySetActive(false);
            mGoHide.TrySetActive(true);

            mKillerOp.gameObject.TrySetActive(mIsShowKillerOp && game.CurProcess.id != "Init");
            mJoystick.gameObject.TrySetActive(mIsShowJoyStick && game.CurProcess.id != "Init");
            mGoPlayerData.TrySetActive(!viewActor.IsKiller || game.CurProcess.id != "Init");
            mAim.gameObject.TrySetActive(viewActor.IsKiller && game.CurProcess.id != "Init");
        }

    }

    private void OnAddCreditTip(BehaviourScoreStruct param)
    {
        mCreditTipMgr.AddItem(param);
    }
    private void OnAddBattleTip(ConfigBattleTipLine cfg)
    {
        mBattleTipManager.AddItem(cfg);
    }

    public override void OnHide()
    {
        // Closes both sub-views so they do not reappear when the panel is shown again.
        mViewSurrender.HidePanel();
        mViewSkillInfo.HidePanel();
    }

    public override void OnDestroy()
    {
        // Restores the clear flag that OnShow changed, then destroys every remaining buff effect
        // and clears the map.
        UIManager.SetUIClearFlag(CameraClearFlags.SolidColor);

        foreach (var v in mBuffUIEffectDic)
        {
            v.Value.Destroy();
        }
        mBuffUIEffectDic.Clear();

        // Stops the notify manager, which Update otherwise ticks every frame.
        mEventNotifyManager.Stop();
    }

    public override void Update()
    {
        // Without a game view nothing below has data to show, so the whole frame is skipped.
        if (Driver.singleton.mViewGame == null)
            return;

        mEventNotifyManager.Update();

        // Example with CD 5: after 2 seconds the remaining time is 3, giving a fill of 3/5 = 0.6
        // and the label "3"; once the value drops below zero, the else branch runs once to
        // re-enable the button.
        if (m_cdQuickInput >= 0)
        {
            m_cdQuickInput -= Time.deltaTime;
            m_maskQuickInput.fillAmount = m_cdQuickInput / MaskCD;
            m_txtCdQuickInput.text = Mathf.CeilToInt(m_cdQuickInput).ToString();
        }
        else if (!m_btnQuickInput.enabled)
        {
            // The button is checked first so this reset runs only once after a cooldown, not every
            // idle frame.
            m_btnQuickInput.enabled = true;
            m_maskQuickInput.fillAmount = 0;
            m_txtCdQuickInput.text = "";
        }
        // The bubble timer works the same way: it counts down while zero or more, then hides the
        // bubble once when it expires.
        if (m_cdKillQuickInfo >= 0)
        {
            m_cdKillQuickInfo -= Time.deltaTime;
        }
        else if (m_objKillerQuickInfo.gameObject.activeInHierarchy)
        {
            ExtendFuncHelper.TrySetActive(m_objKillerQuickInfo.gameObject, false);
        }

        // Tip managers age their items every frame and drop them after their configured lifetime.
        mCreditTipMgr.Update();
        mBattleTipManager.Update();

        //刷新技能UI
        for (int i = 0; i < mPassiviveSkillRenderList.Count; ++i)
        {
            // Passive skill renders are updated per frame so their displayed state tracks the
            // game.
            mPassiviveSkillRenderList[i].Update();
        }

        UpdateFps();

        // The replay label shows the current frame count and either a paused marker when timeScale
        // is 0 or the playback speed, for example "x2".
        if (mGoRecord.activeSelf)
        {
            if (Time.timeScale == 0.0f)
            {
                mTxtRecordFrame.text = string.Format("[{0}] 暂停", Driver.singleton.mViewGame.FrameCount);
            }
            else
            {
                mTxtRecordFrame.text = string.Format("[{0}] x{1}倍速", Driver.singleton.mViewGame.FrameCount, Time.timeScale);
            }
        }

        //Buff动态加载图标
        mBuffTipMgr.Update();
    }

    private float m_fTick = 0.0f;
    /// <summary>
    /// Refreshes the debug FPS text once per second, and only while the SystemInfo node is active.
    /// </summary>
    private void UpdateFps()
    {
        if (!mGoSystemInfo.activeSelf)
            return;

        // m_fTick accumulates frame time and resets to 0 at one second or more, so any overshoot
        // is dropped rather than carried over.
        m_fTick += Time.deltaTime;
        if (m_fTick >= 1.0f)
        {
            m_fTick = 0.0f;
            int fps = Driver.LastFps;
            string color;

            // Colour bands: below 24 is red, 24 to 39 is yellow, and 40 or more is green; for
            // example 30 fps is shown in yellow.
            if (fps < 24)
                color = "#FF0000";
            else if (fps < 40)
                color = "#FFFF00";
            else
                color = "#00FF00";

            Vector3 moveOffset = Vector3.zero;
            // Shows the local actor's mMoveOffset on x and z to two decimals, or zero when there
            // is no actor.
            if (Driver.singleton.mViewGame != null && Driver.singleton.mViewGame.MyViewActor != null)
            {
                moveOffset = Driver.singleton.mViewGame.MyViewActor.mMoveOffset;
            }

            mTxtFps.text = string.Format("<color='{1}'>FPS:{0}</color> {2} 偏:({3:F2},{4:F2})", fps, color, Driver.singleton.GetDebugInfo(), moveOffset.x, moveOffset.z);
        }
    }

    /// <summary>
    /// OnFearUpdate stores the latest level pair, and PlayFearEffect reads it on its own two-second
    /// rhythm.
    /// </summary>
    private int mNowFearLvl = 0;
    private int mPrevFearLvl = 0;
    private GameObject mGoFearIcon;
    /// <summary>
    /// Three pulse effects, one per band 1 to 3 from CalcFearEffectLvl, indexed as band − 1 and
    /// created lazily; InitFearUpdate allocates a fresh array for survivor actors.
    /// </summary>
    private UIEffect[] mGoFearEffect;
    /// <summary>
    /// Time of the last fear pulse; PlayFearEffect fires again only after more than 2 seconds have
    /// passed.
    /// </summary>
    private float mLastPlayFearEffectTime = 0;

    /// <summary>
    /// Slow-tick refresh of state that does not need per-frame precision. The player grid updates
    /// even before the null check, while everything after it needs a local actor.
    /// </summary>
    public override void UpdateSlow()
    {
        //设置玩家血量显示状态
        mPlayerDataGrid.UpdateData();

        if (Driver.singleton.mViewGame == null || Driver.singleton.mViewGame.MyViewActor == null)
            return;
        IActor actor = Driver.singleton.mViewGame.MyViewActor.Actor;

        //update survivor weapon show status
        if (actor.IsSurvivor)
        {
            //奔跑 潜行
            mImgSurvivorRunActive.gameObject.TrySetActive(actor.Survivor.MoveState == SurvivorMoveState.Run);
            mImgSurvivorRun.gameObject.TrySetActive(!(actor.Survivor.MoveState == SurvivorMoveState.Run));
            mImgSurvivorCrouchActive.gameObject.TrySetActive(actor.Actor.Survivor.MoveState == SurvivorMoveState.Crouch);
            mImgSurvivorCrouch.gameObject.TrySetActive(!(actor.Actor.Survivor.MoveState == SurvivorMoveState.Crouch));
        }

        // The progress widget follows the actor's current operation: fill from ProgressRatio, the
        // label from Type, half alpha for passive progress, and a green fill when Boost is 1.
        ProgressInfo info = actor.CurOpProgress;
        mProgress.gameObject.TrySetActive(info.Valid);
        if (info.Valid)
        {
            mProgressValue.fillAmount = (float)info.ProgressRatio;
            mProgressText.text = info.Type;
            mProgressGroup.alpha = info.Passitive ? 0.5f : 1f;
            mProgressValue.color = info.Boost == 1 ? Color.green : Color.white;

            // A positive ProgressStop marks a point on the bar where progress halts, and the
            // marker is drawn there.
            if (info.ProgressStop > 0)
            {
                // Ratios are centred on the bar: 0.5 maps to x = 0. For example, with a bar 410
                // wide and a stop of 0.75, the marker goes to (410 − 10) × 0.25 = 100.
                mProgressStop.anchoredPosition = new Vector2(((mProgressBar.sizeDelta.x - 10) * (float)(info.ProgressStop - 0.5)), 0);
                // Once progress reaches the stop point and the type matches one of the two listed
                // labels, the label is replaced with a prompt text.
                if (info.ProgressRatio >= info.ProgressStop)
                {
                    if (info.Type == "治疗" || info.Type == "治疗自己")
                    {
                        mProgressText.text = "寻求同伴治疗";
                    }
                }
                ExtendFuncHelper.TrySetActive(mProgressStop.gameObject, true);
            }
            else
                ExtendFuncHelper.TrySetActive(mProgressStop.gameObject, false);
        }


        // Skill renders that have been set get their slow update; null slots are skipped.
        for (int i = 0; i < mSkillRenders.Length; i++)
        {
            if (mSkillRenders[i] != null)
            {
                mSkillRenders[i].UpdateSlow();
            }
        }

        PlayFearEffect();

        UpdateUIEffect();

        mBuffTipMgr.LogicFrameUpdate();

        UpdateProgressBuff();

        UpdateActiveBuffProgress();

        // The exit hole is shown only while it is both unlocked and flagged as visible.
        mGoEscapeExitHoleOpen.TrySetActive(Driver.singleton.mViewGame.Game.UnlockExitHoleAvailable && Driver.singleton.mViewGame.Game.ShowExitHoleAvailable);

        if (Driver.singleton.mViewGame.Game.CurGameMode is GameHide)
        {
            UpdateGameHide();
        }

    }

    /// <summary>
    /// Refreshes the hide-mode timer, stage texts, the killer's start-of-game masks and the
    /// lock-view button.
    /// </summary>
    private void UpdateGameHide()
    {
        ViewGame viewGame = Driver.singleton.mViewGame;
        ViewActor viewActor = viewGame.MyViewActor;

        var curMode = (GameHide)viewGame.Game.CurGameMode;
        // The remaining time is rounded up to whole seconds, so 0.2 seconds still shows as 1.
        ShowCountDown(Mathf.CeilToInt((float)viewGame.Game.RemainTime));
        int curStageTime = Mathf.CeilToInt((float)curMode.RoundRemainTime);
        // An empty next stage name means no stage follows, and the end-of-match text is shown
        // instead of the countdown to the next stage.
        mTxtNextStageTips.text = string.IsNullOrEmpty(curMode.NextStageName) ? "比赛即将结束" : string.Format("{0}后进入{1}", TimeUtil.FormatMSTime(curStageTime), curMode.NextStageName);
        if (viewActor != null)
        {
            mTxtCurStageTips.text = viewActor.IsKiller ? curMode.CurProcess.killerTips : curMode.CurProcess.survivorTips;
            // The stage tip stays fully opaque for the first 4 seconds of a round, then fades out
            // over the fifth; for example, a RoundTime of 4.5 gives an alpha of 0.5.
            mCanvasGroupCurStageTips.alpha = Mathf.Clamp01(5.0f - ((float)curMode.RoundTime));
            // During the "Init" stage the killer's view is covered by both masks.
            mImgGameHideMask.TrySetActive(viewActor.IsKiller && curMode.CurProcess.id == "Init");
            mImgMask.TrySetActive(viewActor.IsKiller && curMode.CurProcess.id == "Init");
        }

        // The lock-view button stays visible while locked, so the player can leave, and otherwise
        // appears only for a shapeshifting survivor who is not watching.
        mGoLockViewBtn.TrySetActive(Driver.singleton.mViewGame.WatchType == WatchType.LockView || (viewActor.IsSurvivor && viewActor.Actor.Survivor.ShapeShifting && Driver.singleton.mViewGame.WatchType == WatchType.None));
    }

    /// <summary>
    /// The buff whose remaining time drives the countdown widget; it is set by OnBuffAdd and
    /// cleared by OnBuffRemove.
    /// </summary>
    IBuff mActiveBuff = null;

    /// <summary>
    /// The auto-cast progress config currently on screen, used to spot when a different buff's bar
    /// should take over.
    /// </summary>
    private Logic.Actor.ProgressAutoCastInfo mBuffProgressInfo = null;
    /// <summary>
    /// Finds the first buff in the actor's list that has a ProgressAutoCast config and shows its
    /// progress as a fill on the "SkillTip" child named by progressType, hiding the bar when no
    /// such buff has progress.
    /// </summary>
    private void UpdateProgressBuff()
    {
        float fillAmount = 0;

        IActor mActor = Driver.singleton.mViewGame.MyViewActor.Actor;
        var linkedList = mActor.BuffLinkedList;

        Logic.Actor.ActorBuff buff;
        for (var node = linkedList.First; node != null; node = node.Next)
        {
            buff = node.Value;

            if (buff.Cfg.ProgressAutoCast != null)
            {
                // When a different config takes over, the old bar is hidden and its cached
                // references are dropped, so the new bar is looked up fresh.
                if (mBuffProgressInfo != null && mBuffProgressInfo != buff.Cfg.ProgressAutoCast)
                {
                    if (mTranBuffProgress != null)
                    {
                        ExtendFuncHelper.TrySetActive(mTranBuffProgress.gameObject, false);
                        mTranBuffProgress = null;
                        mImgBuffProgress = null;
                    }
                }
                mBuffProgressInfo = buff.Cfg.ProgressAutoCast;

                // Fill is progress over maxValue; for example, 30 of 120 gives 0.25.
                fillAmount = (float)(buff.Progress / mBuffProgressInfo.maxValue);
                break;
            }
        }

        // A fill of 0, or no matching buff, falls through to the else branch, which hides the bar.
        if (fillAmount > 0 && mBuffProgressInfo != null)
        {
            // The bar's node is looked up once per config and cached; if no child matches
            // progressType, nothing is shown.
            if (mTranBuffProgress == null && !string.IsNullOrEmpty(mBuffProgressInfo.progressType))
            {
                mTranBuffProgress = m_tran.Find("SkillTip/" + mBuffProgressInfo.progressType);
                if (mTranBuffProgress != null)
                {
                    mTranBuffProgress.gameObject.TrySetActive(true);
                    mImgBuffProgress = mTranBuffProgress.Find("Image").GetComponent<Image>();
                }
            }
            if (mImgBuffProgress != null)
            {
                // The Image is only written when the value changes, which avoids redundant writes
                // each tick.
                if (fillAmount != mImgBuffProgress.fillAmount)
                {
                    mImgBuffProgress.fillAmount = fillAmount;
                }
            }
        }
        else
        {
            if (mTranBuffProgress != null)
            {
                ExtendFuncHelper.TrySetActive(mTranBuffProgress.gameObject, false);
            }
            mTranBuffProgress = null;
            mImgBuffProgress = null;
        }

    }
    /// <summary>
    /// Cached transform and image of the visible auto-cast bar; both are null whenever no bar is
    /// shown.
    /// </summary>
    private Transform mTranBuffProgress;
    private Image mImgBuffProgress;

    /// <summary>
    /// Shows the tracked buff's remaining fraction as the fill and its remaining seconds rounded
    /// up, so 2.3 seconds reads "3S"; a disabled buff or a negative RestProgress hides the widget.
    /// </summary>
    private void UpdateActiveBuffProgress()
    {
        if (mActiveBuff != null && mActiveBuff.Enabled && mActiveBuff.RestProgress >= 0)
        {
            mImgActiveBuffProgress.fillAmount = (float)mActiveBuff.RestProgress;
            mTxtActiveBuffProgess.text = string.Format("{0}S", Mathf.CeilToInt((float)mActiveBuff.RestTime));
            ExtendFuncHelper.TrySetActive(mGoActiveBuffProgress, true);
        }
        else
        {
            ExtendFuncHelper.TrySetActive(mGoActiveBuffProgress, false);
        }
    }

    /// <summary>
    /// The stealth effect is created once and then replayed or hidden; mLastStealthStatus holds
    /// last tick's state so only changes trigger it.
    /// </summary>
    UIEffect mStealEffect = null;
    private bool mLastStealthStatus = false;
    private void UpdateUIEffect()
    {
        if (Driver.singleton.mViewGame.MyViewActor.Actor is IKiller)
        {
            IKiller kille = Driver.singleton.mViewGame.MyViewActor.Actor as IKiller;
            // Entering stealth starts the effect, creating it on the first entry and replaying it
            // afterwards; leaving stealth hides it. No action is taken while the state is
            // unchanged.
            if (!mLastStealthStatus && kille.Stealthing)
            {
                if (mStealEffect == null)
                {
                    mStealEffect = UIEffect.ShowEffect(mTranUIEffect, "UI_steal", false);
                }
                else
                {
                    mStealEffect.Play();
                }
            }
            else if (mLastStealthStatus && !kille.Stealthing)
            {
                if (mStealEffect != null)
                {
                    mStealEffect.Hide();
                }
            }

            mLastStealthStatus = kille.Stealthing;
        }
    }

    /// <summary>
    /// Called by the "game_inited" event and again from OnShow to set up pieces that depend on the
    /// running game.
    /// </summary>
    private void OnGameInited()
    {
        ViewGame viewGame = Driver.singleton.mViewGame;
        TouchScreenInput touchInput = viewGame.Input.TouchInput;
        if (touchInput != null)
        {
            // The touch input treats the knob's resting point, converted to screen space through
            // the UI camera, as the centre for move gestures.
            touchInput.MoveCenterPoint = RectTransformUtility.WorldToScreenPoint(UIManager.m_uiCamera, mStickOriginWorldPos);
        }

        OnGameProgressUpdate();

        if (viewGame.IsRecord)
        {
            ExtendFuncHelper.TrySetActive(mGoRecord, true);
        }
        m_goQuickInput.TrySetActive(mIsShowQuickInput);
    }

    private void OnActorCountChange()
    {
        // Rebuilds the grid data whenever the actor count changes, keeping the local player first.
        mPlayerDataGrid.Data = GetSortedViewSurvivors();
    }

    /// <summary>
    /// Slot 0 renders InputType.Skill and slot 1 renders InputType.Skill2, both in OnOperableUpdate
    /// and in ShowSkillRender.
    /// </summary>
    private ItemSkillRender[] mSkillRenders = new ItemSkillRender[2];
    /// <summary>
    /// The previous tick's item and actor actions, used to flash a button only when its action
    /// appears after being absent.
    /// </summary>
    private ConfigSkillCastLine mPrevOpItem;
    private ConfigSkillCastLine mPrevOpActor;
    /// <summary>
    /// The array is indexed by the InputType enum value, and a null entry means that input has no
    /// current action. It must be at least as long as the largest index read here.
    /// </summary>
    private void OnOperableUpdate(ConfigSkillCastLine[] cfgSkillCastArr)
    {
        ConfigSkillCastLine[] cfgPassiveSkillArr = cfgSkillCastArr;

        ConfigSkillCastLine cfgOperateActor = cfgPassiveSkillArr[(int)InputType.OperateActor];
        ConfigSkillCastLine cfgOperateItem = cfgPassiveSkillArr[(int)InputType.OperateItem];

        // Only the visible role's buttons are updated; with both groups hidden, only the skill
        // slots and the previous-action fields change.
        if (mKillerOp.gameObject.activeSelf)
        {
            UpdateBtnKillerItem(cfgOperateItem);
            UpdateBtnKillerActor(cfgOperateActor);

            UpdateBtnKillerAttack(cfgPassiveSkillArr[(int)InputType.Attack]);

            // An actor action appearing where none was plays a highlight on the button, except for
            // the CastFallDown action.
            if(mPrevOpActor == null && cfgOperateActor != null && cfgOperateActor.Action != "CastFallDown")
            {
                UIEffect.ShowEffect(mImgKillerActor.transform, UIEffectShowType.SiblingBefore, "UI_button1", 1f, false, Vector3.zero, true, true, null, null, SortingOrder, null, null);
            }
            if(mPrevOpItem == null && cfgOperateItem != null)
            {
                UIEffect.ShowEffect(mImgKillerItem.transform, UIEffectShowType.SiblingBefore, "UI_button1", 1f, false, Vector3.zero, true, true, null, null, SortingOrder, null, null);
            }
        }
        else if (mSurvivorOp.gameObject.activeSelf)
        {
            UpdateBtnSurvivorItem(cfgOperateItem);
            UpdateBtnSurvivorActor(cfgOperateActor);

            if(mPrevOpActor == null && cfgOperateActor != null)
            {
                UIEffect.ShowEffect(mImgSurvivorActor.transform, UIEffectShowType.SiblingBefore, "UI_button1", 1f, false, Vector3.zero, true, true, null, null, SortingOrder, null, null);
            }
            if(mPrevOpItem == null && cfgOperateItem != null)
            {
                UIEffect.ShowEffect(mImgSurvivorItem.transform, UIEffectShowType.SiblingBefore, "UI_button2", 1f, false, Vector3.zero, true, true, null, null, SortingOrder, null, null);
            }
        }

        // A slot's data is replaced only when a config is present; otherwise it keeps its last
        // data and is just marked inoperable.
        ConfigSkillCastLine skillSkill = cfgPassiveSkillArr[(int)InputType.Skill];
        if (skillSkill != null)
        {
            mSkillRenders[0].OnSetData(skillSkill);
        }
        mSkillRenders[0].SetCanOperate(skillSkill != null);

        ConfigSkillCastLine mSkill2 = cfgPassiveSkillArr[(int)InputType.Skill2];
        if (mSkill2 != null)
        {
            mSkillRenders[1].OnSetData(mSkill2);
        }
        mSkillRenders[1].SetCanOperate(mSkill2 != null);

        // Stored for every call regardless of role, so the next call compares against this tick.
        mPrevOpItem = cfgOperateItem;
        mPrevOpActor = cfgOperateActor;
    }

    /// <summary>
    /// Name of the attack icon currently shown; the icon is reloaded only when the config names a
    /// different one.
    /// </summary>
    private string mLastAttackSpriteName = "CastAttack";
    /// <summary>
    /// With an action, the button is shown at full alpha with the survivor icon at native size and
    /// the action name; without one, it becomes fully transparent and its icon and label are
    /// hidden.
    /// </summary>
    private void UpdateBtnSurvivorActor(ConfigSkillCastLine cfg)
    {
        if (cfg != null)
        {
            mBtnSurvivorActor.alpha = 1;

            ExtendFuncHelper.TrySetActive(mImgSurvivorActor.gameObject, true);
            ExtendFuncHelper.SetSprite(mImgSurvivorActor, ResourceManager.LoadSprite("Battle", cfg.IconSurvivor));
            mImgSurvivorActor.SetNativeSize();

            ExtendFuncHelper.TrySetActive(mTxtSurvivorActor.transform.parent.gameObject, true);
            mTxtSurvivorActor.text = cfg.ActionName;
        }
        else
        {
            mBtnSurvivorActor.alpha = 0;

            ExtendFuncHelper.TrySetActive(mTxtSurvivorActor.transform.parent.gameObject, false);
            ExtendFuncHelper.TrySetActive(mImgSurvivorActor.gameObject, false);
        }
    }
    private void UpdateBtnSurvivorItem(ConfigSkillCastLine cfg)
    {
        if (cfg != null)
        {
            mBtnSurvivorItem.alpha = 1;

            ExtendFuncHelper.TrySetActive(mImgSurvivorItem.gameObject, true);
            ExtendFuncHelper.SetSprite(mImgSurvivorItem, ResourceManager.LoadSprite("Battle", cfg.IconSurvivor));
            mImgSurvivorItem.SetNativeSize();
        }
        else
        {
            // Unlike the other contextual buttons, the survivor item button only dims to 0.3
            // rather than vanishing, so its slot stays visible.
            mBtnSurvivorItem.alpha = 0.3f;

            ExtendFuncHelper.TrySetActive(mImgSurvivorItem.gameObject, false);
        }
    }

    private void UpdateBtnKillerItem(ConfigSkillCastLine cfg)
    {
        if (cfg != null)
        {
            mBtnKillerItem.alpha = 1;

            ExtendFuncHelper.TrySetActive(mImgKillerItem.gameObject, true);
            ExtendFuncHelper.SetSprite(mImgKillerItem, ResourceManager.LoadSprite("Battle", cfg.IconKiller));
            mImgKillerItem.SetNativeSize();

            ExtendFuncHelper.TrySetActive(mTxtKillerItem.transform.parent.gameObject, true);
            mTxtKillerItem.text = cfg.ActionName;
        }
        else
        {
            mBtnKillerItem.alpha = 0;

            ExtendFuncHelper.TrySetActive(mTxtKillerItem.transform.parent.gameObject, false);
            ExtendFuncHelper.TrySetActive(mImgKillerItem.gameObject, false);
        }
    }

    private void UpdateBtnKillerActor(ConfigSkillCastLine cfg)
    {
        if (cfg != null)
        {
            mBtnKillerActor.alpha = 1;

            ExtendFuncHelper.TrySetActive(mImgKillerActor.gameObject, true);
            ExtendFuncHelper.SetSprite(mImgKillerActor, ResourceManager.LoadSprite("Battle", cfg.IconKiller));
            mImgKillerActor.SetNativeSize();

            ExtendFuncHelper.TrySetActive(mTxtKillerActor.transform.parent.gameObject, true);
            mTxtKillerActor.text = cfg.ActionName;
        }
        else
        {
            mBtnKillerActor.alpha = 0;

            ExtendFuncHelper.TrySetActive(mTxtKillerActor.transform.parent.gameObject, false);
            ExtendFuncHelper.TrySetActive(mImgKillerActor.gameObject, false);
        }
    }

    /// <summary>
    /// A null config leaves the last attack icon in place. A changed icon is loaded from the
    /// SkillIcon atlas and plays a highlight effect once.
    /// </summary>
    private void UpdateBtnKillerAttack(ConfigSkillCastLine cfg)
    {
        if (cfg != null)
        {
            if (mLastAttackSpriteName != cfg.IconKiller)
            {
                mLastAttackSpriteName = cfg.IconKiller;
                ExtendFuncHelper.SetSprite(mImgKillerAttack, ResourceManager.LoadSprite("SkillIcon", cfg.IconKiller));
                mImgKillerAttack.SetNativeSize();

                UIEffect.ShowEffect(mImgKillerAttack.transform, UIEffectShowType.SiblingBefore, "UI_button2", 1f, false, Vector3.zero, true, true, null, null, SortingOrder, null, null);
            }
        }
    }

    /// <summary>
    /// Converts both screen points into the joystick's local space and moves the knob by their
    /// difference, capped at 100 units; a finger 150 units right of the centre puts the knob 100
    /// units right of its origin.
    /// </summary>
    private void OnTouchMovePosChange(Vector2 centerPos, Vector2 screenPos)
    {
        Vector2 centerLocalPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mJoystick, centerPos, UIManager.m_uiCamera, out centerLocalPos);

        Vector2 posLocalPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mJoystick, screenPos, UIManager.m_uiCamera, out posLocalPos);

        mStick.anchoredPosition = mStickOriginLocalPos + Vector2.ClampMagnitude(posLocalPos - centerLocalPos, 100.0f);
    }
    /// <summary>
    /// A null actor is ignored. Otherwise the fear display is reset for the new actor, the layout
    /// is rebuilt, and the buff effects started for the previous actor are destroyed.
    /// </summary>
    private void OnControlActorChange(ViewActor viewActor)
    {
        if (viewActor == null)
            return;

        InitFearUpdate(viewActor);

        UpdateBattleUI();

        // 释放原来的特效
        foreach (var v in mBuffUIEffectDic)
        {
            v.Value.Destroy();
        }
    }

    /// <summary>
    /// Keeps one passive render per entry of the actor's PassiveBuffPairList, reusing existing
    /// renders; each render is built from the SkillList/ItemSkill node.
    /// </summary>
    private void ShowPassitiveSkillRender(ViewActor viewActor)
    {
        if (mPassiviveSkillRenderList.Count == 0)
        {
            IActor mActor = viewActor.Actor;

            List<KeyValuePair<ConfigSkillCastLine, IBuff>> mPassiveSkillBuffPairList = mActor.PassiveBuffPairList;
            for (int i = 0; i < mPassiveSkillBuffPairList.Count; i++)
            {
                ItemPassitiveSkillRender skillRender = new ItemPassitiveSkillRender(m_tran.Find("SkillList/ItemSkill").gameObject);
                skillRender.SetData(mPassiveSkillBuffPairList[i]);
                mPassiviveSkillRenderList.Add(skillRender);
            }
        }
        else
        {
            IActor mActor = viewActor.Actor;

            List<KeyValuePair<ConfigSkillCastLine, IBuff>> mPassiveSkillBuffPairList = mActor.PassiveBuffPairList;
            // With more renders than pairs, the surplus renders get an empty (null, null) pair, so
            // a shorter list clears them instead of leaving old data.
            if (mPassiviveSkillRenderList.Count >= mPassiveSkillBuffPairList.Count)
            {
                for (int i = 0; i < mPassiveSkillBuffPairList.Count; i++)
                {
                    mPassiviveSkillRenderList[i].SetData(mPassiveSkillBuffPairList[i]);
                }

                for (int i = mPassiveSkillBuffPairList.Count; i < mPassiviveSkillRenderList.Count; i++)
                {
                    mPassiviveSkillRenderList[i].SetData(new KeyValuePair<ConfigSkillCastLine, IBuff>(null, null));
                }
            }
            else
            {
                // With fewer renders than pairs, the existing renders are refilled first and new
                // renders are added for the remaining pairs, so the list only grows.
                for (int i = 0; i < mPassiviveSkillRenderList.Count; i++)
                {
                    mPassiviveSkillRenderList[i].SetData(mPassiveSkillBuffPairList[i]);
                }

                for (int i = mPassiviveSkillRenderList.Count; i < mPassiveSkillBuffPairList.Count; i++)
                {
                    ItemPassitiveSkillRender skillRender = new ItemPassitiveSkillRender(m_tran.Find("SkillList/ItemSkill").gameObject);
                    skillRender.SetData(mPassiveSkillBuffPairList[i]);
                    mPassiviveSkillRenderList.Add(skillRender);
                }
            }
        }
    }

    /// <summary>
    /// Persists across actor changes so renders are reused; ShowSkillInfo also reads each render's
    /// skillCastLine.
    /// </summary>
    private System.Collections.Generic.List<ItemPassitiveSkillRender> mPassiviveSkillRenderList = new System.Collections.Generic.List<ItemPassitiveSkillRender>();

    /// <summary>
    /// Resets both skill slots to the actor with no data, then fills them from the actor's
    /// SkillList by looking up each id's InputType; if two ids share an InputType, the later one
    /// wins.
    /// </summary>
    private void ShowSkillRender(ViewActor viewActor)
    {
        mSkillRenders[0].SetActor(viewActor.Actor);
        mSkillRenders[0].OnSetData(null);
        mSkillRenders[1].SetActor(viewActor.Actor);
        mSkillRenders[1].OnSetData(null);

        List<int> mSkillList = viewActor.MapObj.Actor.SkillList;
        // A null SkillList leaves both slots empty; ids missing from ConfigSkillCast are skipped.
        for (int i = 0; mSkillList != null && i < mSkillList.Count; i++)
        {
            ConfigSkillCastLine cfg;
            if (ConfigMgr.GetTextCfg<ConfigSkillCast>().TryGet(mSkillList[i], out cfg))
            {
                if (cfg != null)
                {
                    if (cfg.InputType == InputType.Skill)
                    {
                        mSkillRenders[0].OnSetData(cfg);
                    }
                    else if (cfg.InputType == InputType.Skill2)
                    {
                        mSkillRenders[1].OnSetData(cfg);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each notified object gets its own arrow, cloned from the template and placed under the same
    /// parent. The arrow hides when the object is on screen in front of the camera, or when the
    /// viewport is exactly zero.
    /// </summary>
    private void OnNotifyObjectUpdate(ViewObject viewObj, Vector3 viewport)
    {
        RectTransform rt;
        if (!mNotifyArrowDic.TryGetValue(viewObj, out rt))
        {
            GameObject go = UnityEngine.Object.Instantiate(mNotifyArrow);
            rt = go.GetComponent<RectTransform>();
            ExtendFuncHelper.SetUILocation(rt, mNotifyArrow.transform.parent);
            rt.localScale = Vector3.one;

            mNotifyArrowDic[viewObj] = rt;
        }

        // The viewport is treated as on screen when z > 0 and x and y both lie in [0, 1]; anything
        // else shows the edge arrow.
        if (viewport == Vector3.zero || (viewport.z > 0 && viewport.x >= 0 && viewport.x <= 1 && viewport.y >= 0 && viewport.y <= 1))
        {
            ExtendFuncHelper.TrySetActive(rt.gameObject, false);
        }
        else
        {
            ExtendFuncHelper.TrySetActive(rt.gameObject, true);
            Vector3 eulerAngles = CalcNotifyArrowEuler(viewport);
            rt.localEulerAngles = eulerAngles;
            ExtendFuncHelper.GetRectTransform(rt.gameObject).anchoredPosition = CalcNotifyArrowPos(eulerAngles);
        }
    }
    /// <summary>
    /// Current QTE type; 0 means none, and it feeds the survivor and joystick visibility
    /// properties.
    /// </summary>
    private int mCurrentQteType = 0;
    private void OnQTEBtnShowChange(int qteType)
    {
        mCurrentQteType = qteType;
        UpdateBattleUI();
    }

    /// <summary>
    /// Turns a viewport point into a roll angle for the arrow. The yaw of the offset from screen
    /// centre gives the direction; for points behind the camera that direction is mirrored, because
    /// projected coordinates flip there.
    /// </summary>
    private Vector3 CalcNotifyArrowEuler(Vector3 viewport)
    {
        Vector3 dir = new Vector3((viewport.x - 0.5f), 0, (viewport.y - 0.5f));
        Vector3 euler = Quaternion.LookRotation(dir).eulerAngles;
        float z = 0;
        if (viewport.z > 0)
        {
            // In front of the camera: viewport (1.5, 0.5) gives an offset (1, 0), a yaw of 90 and
            // z = −90, and CalcNotifyArrowPos then places the arrow at (1280, 360) on the right
            // edge.
            z = -euler.y;
        }
        else
        {
            if (euler.y < 90)
            {
                // Behind the camera, yaw below 90 is mirrored. For example, an offset (0.5, 0.5)
                // gives a yaw of 45 and z = 135, which puts the arrow near (187, 105), lower-left
                // instead of upper-right.
                z = 180 - euler.y;
            }
            else if (euler.y > 270)
            {
                z = 540 - euler.y;
            }
            else
            {
                z = euler.y;
            }
        }
        return new Vector3(0, 0, z);
    }
    private Vector3 CalcNotifyArrowPos(Vector3 localEuler)
    {
        // Maps the roll onto the canvas rectangle: z = 0 gives (640, 720) at top centre, and z =
        // −90 gives (1280, 360) at the right edge.
        float y = (Mathf.Cos(Mathf.PI / 180 * localEuler.z) + 1) / 2;
        float x = (Mathf.Sin(-Mathf.PI / 180 * localEuler.z) + 1) / 2;

        //画布大小是1280*720
        return new Vector3(x * 1280, y * 720, 0);
    }

    /// <summary>
    /// Updates the escape HUD: the repaired count out of the total, and the gate text in one of
    /// three states (fully unlocked, partly unlocked when the stage ratio is above 0, or hidden).
    /// </summary>
    private void OnGameProgressUpdate()
    {
        mTxtFireworkMachineFixCnt.text = string.Format("<color='#00ff00'>{0}</color>/{1}", Driver.singleton.mViewGame.Game.FixedFireworkMachineCnt, Driver.singleton.mViewGame.Game.TotalFireworkMachineCnt);
        if (Driver.singleton.mViewGame.Game.UnlockGateAvailable)
        {
            ExtendFuncHelper.TrySetActive(mGoEscapeExitGateOpen, true);
            mTxtGateOpen.text = "彩虹门已完全激活";
        }
        else if (Driver.singleton.mViewGame.Game.ExitGateUnLockStageRatio > 0)
        {
            ExtendFuncHelper.TrySetActive(mGoEscapeExitGateOpen, true);
            mTxtGateOpen.text = "彩虹门已部分激活";
        }
        else
        {
            ExtendFuncHelper.TrySetActive(mGoEscapeExitGateOpen, false);
        }
    }

    /// <summary>
    /// Killer actors are skipped. For survivors the pulse effect array is reset, and the icon is
    /// shown from the current fear level with 0 as the previous level.
    /// </summary>
    private void InitFearUpdate(ViewActor actor)
    {
        if (actor == null || actor.IsKiller)
            return;
        mGoFearEffect = new UIEffect[3];
        OnFearUpdate(0, actor.Actor.Survivor.FearLvl);
    }

    /// <summary>
    /// Stores the levels for the pulse timer and refreshes the icons, but only when the local actor
    /// is a survivor; otherwise both icons are hidden.
    /// </summary>
    private void OnFearUpdate(int prevFearLvl, int nowFearLvl)
    {
        ViewActor actor = Driver.singleton.mViewGame.MyViewActor;
        if (actor != null && actor.IsSurvivor)
        {
            mNowFearLvl = nowFearLvl;
            mPrevFearLvl = prevFearLvl;
            UpdateFearIcon(nowFearLvl);
        }
        else
        {
            mImgFearIcon[0].gameObject.TrySetActive(false);
            mImgFearIcon[1].gameObject.TrySetActive(false);
        }
    }
    /// <summary>
    /// The sprite name uses level + 1, so level 0 loads "fear_1"; level 0 is drawn at 0.3 alpha,
    /// and higher levels are fully opaque.
    /// </summary>
    private void UpdateFearIcon(int nowFearLvl)
    {
        mImgFearIcon[0].gameObject.TrySetActive(true);
        mImgFearIcon[1].gameObject.TrySetActive(true);
        ExtendFuncHelper.SetSprite(mImgFearIcon[0], ResourceManager.LoadSprite("Battle", "fear_" + (nowFearLvl + 1)));
        ExtendFuncHelper.SetSprite(mImgFearIcon[1], ResourceManager.LoadSprite("Battle", "fear_" + (nowFearLvl + 1)));

        Color c = Color.white;
        c.a = (nowFearLvl == 0 ? 0.3f : 1);

        mImgFearIcon[0].color = c;
        mImgFearIcon[1].color = c;
    }

    /// <summary>
    /// Maps a fear level to a pulse band: 0 stays 0, 1 to 2 give 1, 3 to 5 give 2, and above 5
    /// gives 3. For example, level 4 gives band 2.
    /// </summary>
    private int CalcFearEffectLvl(int nowFearLvl)
    {
        int fearEffectIdx = 0;
        if (nowFearLvl > 5)
        {
            fearEffectIdx = 3;
        }
        else if (nowFearLvl > 2)
        {
            fearEffectIdx = 2;
        }
        else if (nowFearLvl > 0)
        {
            fearEffectIdx = 1;
        }

        return fearEffectIdx;
    }

    /// <summary>
    /// A previous level of 0 has no effect to hide; otherwise the previous band's pulse is hidden
    /// before the new one is shown.
    /// </summary>
    private void HideFearEffect(int prevFearLvl)
    {
        if (prevFearLvl > 0)
        {
            int fearEffectIdx = CalcFearEffectLvl(prevFearLvl);
            UIEffect effectPrev = mGoFearEffect[fearEffectIdx - 1];
            if (effectPrev != null)
            {
                effectPrev.Hide();
            }
        }
    }
    /// <summary>
    /// The pulse effect for the band is created under the fear icon on first use, stored at index
    /// band − 1, and then played.
    /// </summary>
    private void ShowFearEffect(int fearLvl)
    {
        if (fearLvl > 0)
        {
            int fearEffectIdx = CalcFearEffectLvl(fearLvl);
            UIEffect effect = mGoFearEffect[fearEffectIdx - 1];
            if (effect == null)
            {
                effect = UIEffect.ShowEffect(mGoFearIcon.transform, "UI_radar" + fearEffectIdx, Vector3.zero);
                mGoFearEffect[fearEffectIdx - 1] = effect;
            }

            effect.Play();
        }
    }
    /// <summary>
    /// The sound name appends the band number, so level 4 plays the band-2 radar sound; level 0
    /// plays nothing.
    /// </summary>
    private void PlayFearAudio(int fearLvl)
    {
        if (fearLvl > 0)
        {
            int fearEffectIdx = CalcFearEffectLvl(fearLvl);
            string fearAudio = string.Format("{0}{1}", "Battle/Survivor/aud_radar", fearEffectIdx);
            SoundManager.Instance.PlayUISound(fearAudio);
        }
    }

    /// <summary>
    /// Runs from UpdateSlow but fires only when more than 2 seconds have passed since the last
    /// pulse, hiding the previous level's effect, showing the current one and playing its sound.
    /// </summary>
    private void PlayFearEffect()
    {
        if (Time.time - mLastPlayFearEffectTime > 2f)
        {
            mLastPlayFearEffectTime = Time.time;
            HideFearEffect(mPrevFearLvl);
            ShowFearEffect(mNowFearLvl);
            PlayFearAudio(mNowFearLvl);
        }
    }

    /// <summary>
    /// Time of the last shown tip; further tips are ignored for 3 seconds after it.
    /// </summary>
    private float mLastShowSkillTipTime = 0;
    public void ShowSkillTip(string content)
    {
        if (string.IsNullOrEmpty(content))
            return;

        // Throttle example: a tip at t = 10 blocks tips until t = 13, so a tip at 12 is dropped
        // and one at 13.1 is shown.
        if (Time.time < mLastShowSkillTipTime + 3)
            return;
        mLastShowSkillTipTime = Time.time;

        mSkillTip.text = content;
        mSkillTip.CrossFadeAlpha(1, 0.1f, false);

        // The text fades in over 0.1 seconds and starts fading out after 2.7 seconds; the check on
        // mSkillTip uses Unity's destroyed-object test, so a panel torn down before the timeout is
        // skipped.
        TimerManager.SetTimeOut(2.7f, () =>
        {
            if (mSkillTip)
            {
                mSkillTip.CrossFadeAlpha(0, 0.2f, false);
            }
        });
    }

    /// <summary>
    /// After the game view moves its watch index, the displayed name is refreshed from the same
    /// survivor list that UpdateBattleUI uses.
    /// </summary>
    private void WatchNext()
    {
        Driver.singleton.mViewGame.WatchNext();

        int selectIdx = Driver.singleton.mViewGame.mWatchIndex;
        mTxtWatchPlayer.text = Driver.singleton.mViewGame.GetSurvivors()[selectIdx].Survivor.Player.PlayerName;
    }

    private void WatchPrev()
    {
        Driver.singleton.mViewGame.WatchPrev();

        int selectIdx = Driver.singleton.mViewGame.mWatchIndex;
        mTxtWatchPlayer.text = Driver.singleton.mViewGame.GetSurvivors()[selectIdx].Survivor.Player.PlayerName;
    }

    private void EndWatch()
    {
        Driver.singleton.mViewGame.StopWatchGame();
    }

    /// <summary>
    /// Flips camera rotation for free-camera watching and updates the label to match the new
    /// BanRotateCamera value.
    /// </summary>
    void SetFreeWatch()
    {
        Driver.singleton.mViewGame.Input.BanRotateCamera = !Driver.singleton.mViewGame.Input.BanRotateCamera;
        mTxtWatchMode.text = Driver.singleton.mViewGame.Input.BanRotateCamera ? "自由视角" : "跟随视角";
    }

    /// <summary>
    /// Sets rotation explicitly: true allows rotation by clearing BanRotateCamera. The label logic
    /// is the same as in the toggle above.
    /// </summary>
    void SetFreeWatch(bool isRotate)
    {
        Driver.singleton.mViewGame.Input.BanRotateCamera = !isRotate;
        mTxtWatchMode.text = Driver.singleton.mViewGame.Input.BanRotateCamera ? "自由视角" : "跟随视角";
    }

    /// <summary>
    /// Only survivors see the surrender view; the launching player's id is passed to it as the
    /// single argument.
    /// </summary>
    private void ShowSurrender(long playerId)
    {
        if (Driver.singleton.mViewGame == null || !Driver.singleton.mViewGame.MyViewActor.IsSurvivor)
            return;
        ShowView(mViewSurrender, new object[] { playerId });
    }

    // 倒计时
    void ShowCountDown(int time)
    {
        // Splits whole seconds into four digit sprites: 125 seconds gives minute 2 and second 5,
        // shown as 0, 2, 0, 5. Only times under 100 minutes keep every digit in 0 to 9.
        int minute = (time / 60);
        int second = (time % 60);
        ExtendFuncHelper.SetSprite(mMinTens, ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", minute / 10)));
        ExtendFuncHelper.SetSprite(mMinUnits, ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", minute % 10)));
        ExtendFuncHelper.SetSprite(mSecTens, ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", second / 10)));
        ExtendFuncHelper.SetSprite(mSecUnits, ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", second % 10)));
    }

    /// <summary>
    /// Collects the ConfigActorSkill line for each passive render that has a skill, using the cast
    /// line's Id as the key, and opens the info view with that list; ids with no line are left out.
    /// </summary>
    void ShowSkillInfo()
    {
        List<ConfigActorSkillLine> skills = new List<ConfigActorSkillLine>();

        for (int i = 0; i < mPassiviveSkillRenderList.Count; i++)
        {
            if (mPassiviveSkillRenderList[i].skillCastLine != null)
            {
                var id = mPassiviveSkillRenderList[i].skillCastLine.Id;
                ConfigActorSkillLine cfg;
                if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(id, out cfg))
                {
                    skills.Add(cfg);
                }
            }
        }

        // ShowView receives the list as its single argument, and an empty list is passed through
        // unchanged.
        ShowView(mViewSkillInfo, new object[] { skills });
    }
}
