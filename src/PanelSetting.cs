/*
 * Drives the settings panel: it mirrors the saved volume, camera sensitivity, vibration, graphics
 * and frame choices onto its widgets and passes each user change to PlayerSetting, which saves and
 * applies it. Sliders and toggles are bound in InitEvent. OnGameSettingChange reloads every widget
 * on show and whenever the game_setting_change event fires, such as after a reset to defaults. In
 * battle the panel unlocks the cursor while open and keeps a surrender button for survivors, whose
 * label and state Update refreshes about once a second. A GM area opens the GM panel after ten
 * clicks.
 */
using FNSDK;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 调整声音和音量
/// </summary>
internal class PanelSetting : BasePanel
{
    #region 常量

    /// <summary>
    /// Graphics and frame groups each have three toggles, named 0 to 2 under their parent, and a
    /// toggle's index is the level number saved for it.
    /// </summary>
    private const int GRAPHIC_GROUP_COUNT = 3;
    private const int FRAME_GROUP_COUNT = 3;

    #endregion

    #region 界面组件定义

    private Slider mSliderVolumn;
    private Slider mSliderCameraMovementSurvivor;
    private Slider mSliderCameraMovementKiller;
    private Slider mSliderVibrate;

    private Text mTxtVolumn;
    private Text mTxtCameraMovementSurvivor;
    private Text mTxtCameraMovementKiller;
    private Text mTxtVibrate;

    private Toggle[] mToggleGraphicGroup = new Toggle[GRAPHIC_GROUP_COUNT];
    private Toggle[] mToggleFrameGroup = new Toggle[FRAME_GROUP_COUNT];

    private Button mBtnDefault;
    private Button mBtnAccount;
    private Button mBtnSurrender;
    private Text mTxtSurrender;
    private Text mTxtVersion;
    private Image mImgSurrender;

    #endregion

    /// <summary>
    /// 倒计时
    /// </summary>
    private float mNowTime;

    /// <summary>
    /// Whole-second value of mNowTime last seen by Update; a change triggers a surrender button
    /// refresh.
    /// </summary>
    private int mLastTime;

    /// <summary>
    /// GM点击次数
    /// </summary>
    private int mGMClickCount;

    public PanelSetting()
        : base()
    {
        SetPanelPrefabPath("UI/Setting/PanelSetting");
        AddPreLoadRes("UI/Setting/PanelSetting", EResType.UI);
        AddPreLoadRes("Atlas/Battle", EResType.Atlas);
    }

    public override void Init()
    {
        mSliderVolumn = m_tran.Find("bg/Volumn/Slider").GetComponent<Slider>();
        mSliderCameraMovementSurvivor = m_tran.Find("bg/SurvivorCameraMovement/Slider").GetComponent<Slider>();
        mSliderCameraMovementKiller = m_tran.Find("bg/KillerCameraMovement/Slider").GetComponent<Slider>();
        mSliderVibrate = m_tran.Find("bg/VibrateSetting/Slider").GetComponent<Slider>();
        // A whole-number slider from 0 to 1 works as an on/off switch for vibration.
        mSliderVibrate.minValue = 0;
        mSliderVibrate.maxValue = 1;
        mSliderVibrate.wholeNumbers = true;

        mTxtVolumn = m_tran.Find("bg/Volumn/Value").GetComponent<Text>();
        mTxtCameraMovementSurvivor = m_tran.Find("bg/SurvivorCameraMovement/Value").GetComponent<Text>();
        mTxtCameraMovementKiller = m_tran.Find("bg/KillerCameraMovement/Value").GetComponent<Text>();
        mTxtVibrate = m_tran.Find("bg/VibrateSetting/Slider/HandleSlideArea/Handle/Text").GetComponent<Text>();

        for (int i = 0; i < GRAPHIC_GROUP_COUNT; i++)
        {
            mToggleGraphicGroup[i] = m_tran.Find("bg/GraphicSetting/" + i).GetComponent<Toggle>();
        }

        for (int i = 0; i < FRAME_GROUP_COUNT; i++)
        {
            mToggleFrameGroup[i] = m_tran.Find("bg/FrameSetting/" + i).GetComponent<Toggle>();
        }

        mBtnDefault = m_tran.Find("bg/btnDefault").GetComponent<Button>();
        mBtnAccount = m_tran.Find("bg/btnAccount").GetComponent<Button>();
        mBtnSurrender = m_tran.Find("bg/btnSurrender").GetComponent<Button>();
        mTxtSurrender = m_tran.Find("bg/btnSurrender/Text").GetComponent<Text>();
        mTxtVersion = m_tran.Find("bg/txtVersion").GetComponent<Text>();
        mImgSurrender = m_tran.Find("bg/btnSurrender").GetComponent<Image>();
    }

    public override void InitEvent()
    {
        for (int i = 0; i < GRAPHIC_GROUP_COUNT; i++)
        {
            // Copying the loop variable gives each lambda its own level; capturing i directly
            // would make every handler see the value after the loop ends.
            int index = i;
            UGUIClickHandler.Get(mToggleGraphicGroup[i], true).onPointerClick +=
                (g, e) =>
                {
                    PlayerSetting.Instance.ChangeGraphicSetting(index);
                };
        }

        for (int i = 0; i < FRAME_GROUP_COUNT; i++)
        {
            int index = i;
            UGUIClickHandler.Get(mToggleFrameGroup[i], true).onPointerClick +=
                (g, e) =>
                {
                    PlayerSetting.Instance.ChangeFrameSetting(index);
                };
        }

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(mBtnDefault, true).onPointerClick += SetToDefault;

        UGUIClickHandler.Get(mBtnAccount, true).onPointerClick += (g, e) =>
        {
            SdkManager.Instance.JmAccountSetting();
        };

        UGUIClickHandler.Get(mBtnSurrender, true).onPointerClick += OnClickBtnSurrender;
        UGUIClickHandler.Get(m_tran.Find("bg/GM")).onPointerClick += OnGMClick;
        UGUIClickHandler.Get(m_tran.Find("bg/VibrateSetting/ClickArea")).onPointerClick += OnClickSwitch;

        // Slider handlers pass normalizedValue, so PlayerSetting always receives 0..1 whatever the
        // slider's range, while the value text shows the raw slider value.
        mSliderVolumn.onValueChanged.AddListener(ChangeVolumn);
        mSliderCameraMovementSurvivor.onValueChanged.AddListener(ChangeCameraMovementSurvivor);
        mSliderCameraMovementKiller.onValueChanged.AddListener(ChangeCameraMovementKiller);
        mSliderVibrate.onValueChanged.AddListener(ChangeVibrate);

        AddEventListener("game_setting_change", OnGameSettingChange);
    }

    public override void OnShow()
    {
        if (Driver.singleton.InBattle())
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        mTxtVersion.text = Global.currentVersion;
        if (GlobalConfig.tSwitch.btn_acc)
        {
            mBtnAccount.gameObject.TrySetActive(true);
        }
        else
        {
            mBtnAccount.gameObject.TrySetActive(false);
        }

        // SetBtnSurrender runs here directly because Update's first frame sees the ceiling of 0,
        // equal to the reset mLastTime, and skips the refresh.
        OnGameSettingChange();
        SetBtnSurrender();
        this.mNowTime = 0;
        mLastTime = 0;
    }

    public override void OnHide()
    {
        if (Driver.singleton.InBattle())
        {
            // Leaving the panel in battle locks and hides the cursor again.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// 改变声音大小
    /// </summary>
    /// <param name="val"></param>
    private void ChangeVolumn(float val)
    {
        mTxtVolumn.text = val.ToString();
        PlayerSetting.Instance.ChangeVolumn(mSliderVolumn.normalizedValue);
    }

    private void ChangeCameraMovementSurvivor(float val)
    {
        mTxtCameraMovementSurvivor.text = val.ToString();
        PlayerSetting.Instance.ChangeCameraMovementSurvivor(mSliderCameraMovementSurvivor.normalizedValue);
    }

    private void ChangeCameraMovementKiller(float val)
    {
        mTxtCameraMovementKiller.text = val.ToString();
        PlayerSetting.Instance.ChangeCameraMovementKiller(mSliderCameraMovementKiller.normalizedValue);
    }

    private void ChangeVibrate(float val)
    {
        // The assignment matters when called from OnClickSwitch: it moves the slider, which raises
        // onValueChanged and re-enters this method once with the same value; that second
        // assignment changes nothing, so no further event follows.
        mSliderVibrate.value = val;
        mTxtVibrate.text = mSliderVibrate.normalizedValue == 0f ? "关" : "开";
        PlayerSetting.Instance.ChangeVibrate(mSliderVibrate.normalizedValue);
    }

    private void OnGameSettingChange()
    {
        var setting = PlayerSetting.Instance.ReadSetting(PlayerSettingConst.Volumn);
        // Assigning normalizedValue raises onValueChanged when the value differs, so the listeners
        // from InitEvent write the same value back through PlayerSetting.
        mSliderVolumn.normalizedValue = setting;
        mTxtVolumn.text = mSliderVolumn.value.ToString();

        setting = PlayerSetting.Instance.ReadSetting(PlayerSettingConst.SensitivitySurvivor);
        mSliderCameraMovementSurvivor.normalizedValue = setting;
        mTxtCameraMovementSurvivor.text = mSliderCameraMovementSurvivor.value.ToString();

        setting = PlayerSetting.Instance.ReadSetting(PlayerSettingConst.SensitivityKiller);
        mSliderCameraMovementKiller.normalizedValue = setting;
        mTxtCameraMovementKiller.text = mSliderCameraMovementKiller.value.ToString();

        setting = PlayerSetting.Instance.ReadSetting(PlayerSettingConst.Vibrate);
        mSliderVibrate.normalizedValue = setting;
        mTxtVibrate.text = mSliderVibrate.normalizedValue == 0f ? "关" : "开";

        // The stored level is used directly as an array index, so it must be 0, 1 or 2; the cast
        // truncates the saved float.
        var level = (int) PlayerSetting.Instance.ReadSetting(PlayerSettingConst.GraphicSetting);
        mToggleGraphicGroup[level].isOn = true;

        level = (int) PlayerSetting.Instance.ReadSetting(PlayerSettingConst.FrameSetting);
        mToggleFrameGroup[level].isOn = true;
    }

    public override void Update()
    {
        if (IsOpen() && Driver.singleton.InBattle())
        {
            // mNowTime only paces the refreshes: at 0.3 s the ceiling is 1, differs from 0 and
            // triggers a refresh; the next comes once time passes 1.0. The label itself reads
            // RemainCDTime from the game.
            var time = Mathf.CeilToInt(mNowTime);
            if (time != mLastTime)
            {
                mLastTime = time;
                SetBtnSurrender();
            }

            mNowTime += Time.deltaTime;
        }
    }

    private void SetBtnSurrender()
    {
        // Only a survivor in battle sees the button; RemainCDTime 4.2 shows a 5-second countdown,
        // and zero or less shows the plain surrender label.
        if (Driver.singleton.InBattle() && Driver.singleton.mViewGame.MyViewActor.IsSurvivor)
        {
            if (Driver.singleton.mViewGame.Game.RemainCDTime <= 0)
            {
                mTxtSurrender.text = "发起投降";
            }
            else
            {
                mTxtSurrender.text = string.Format("投降({0}s)", Mathf.CeilToInt((float) Driver.singleton.mViewGame.Game.RemainCDTime));
            }
            
            mBtnSurrender.gameObject.TrySetActive(true);
            // Enabled state and grey sprite both follow CanSurrender; OnClickBtnSurrender reads
            // the enabled flag back to decide whether to act.
            mBtnSurrender.enabled = Driver.singleton.mViewGame.Game.CanSurrender;
            SetGray(mImgSurrender, !Driver.singleton.mViewGame.Game.CanSurrender);
        }
        else
        {
            mBtnSurrender.gameObject.TrySetActive(false);
            mBtnSurrender.enabled = false;
        }
    }

    /// <summary>
    /// 恢复默认
    /// </summary>
    /// <param name="go"></param>
    /// <param name="pvd"></param>
    private void SetToDefault(GameObject go, PointerEventData pvd)
    {
        PlayerSetting.Instance.SetToDefault();
    }

    private void OnGMClick(GameObject target, PointerEventData eventData)
    {
        // The count is kept across shows of the panel and resets after each tenth click.
        mGMClickCount++;
        if (mGMClickCount >= 10)
        {
            GMPanel.Show(Driver.singleton.gameObject);
            mGMClickCount = 0;
        }
    }
    
    private void OnClickSwitch(GameObject go, PointerEventData pvd)
    {
        // Flips vibration between the slider's two whole values.
        if (mSliderVibrate.value == 1)
        {
            ChangeVibrate(0);
        }
        else
        {
            ChangeVibrate(1);
        }
    }

    private void OnClickBtnSurrender(GameObject target, PointerEventData eventData)
    {
        if (!mBtnSurrender.enabled)
        {
            // A disabled button after the cooldown means the surrender condition is not met, so a
            // tip explains it; during the cooldown the click does nothing.
            if (Driver.singleton.InBattle() && Driver.singleton.mViewGame.Game.RemainCDTime <= 0)
            {
                TipsManager.Instance.showTips("投降条件：所有挑战者处于不可行走状态");
            }

            return;
        }

        if (Driver.singleton.mViewGame != null)
        {
            // The surrender is sent as skill button 1001 through the player's operation interface,
            // then the panel closes.
            Driver.singleton.mViewGame.PlayerOp.SkillButton(1001, true);
        }

        HidePanel();
    }

    /// <summary>
    /// Grey and yellow sprites from the Common atlas mark a disabled and an enabled button.
    /// </summary>
    private void SetGray(Image img, bool isGray)
    {
        img.SetSprite(ResourceManager.LoadSprite("Common", isGray ? "btnGray" : "btnYellow4"));
    }
}
