/*
 * Shows the ability list for one camp, chosen with a survivor toggle and a killer toggle, plus a
 * right-hand detail view for the selected entry. Init builds a DataGrid whose cells use
 * ItemAbilityRender. OnShow opens the survivor page through the same handler a toggle click uses,
 * and each page switch reloads the grid data and selects its first row, which fills the detail
 * view through OnItemSelected. mLastPageName records the open page, so the refresh event reloads
 * that page and a click on the open toggle does nothing. OnHide resets the toggles, the page name
 * and the grid selection for the next show.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelAbility : BasePanel
{
    Button m_btnBack;

    Toggle mToggleSurvivor;
    Toggle mToggleKiller;
    ToggleGroup mToggleGroup;

    DataGrid mAbilityDataGrid;

    GameObject mRightView;
    Image mRightSkillIcon;
    Text mRightSkillName;
    Text mRightSkillUnlockLvl;
    Text mRightSkillDesc;

    /// <summary>
    /// Holds the GameObject name of the active toggle. OnHide empties it, so the next OnShow call
    /// to OnClickToggleActor is not dropped by the same-page check.
    /// </summary>
    private string mLastPageName;

    #region override func

    public PanelAbility()
    {
        SetPanelPrefabPath("UI/Hero/PanelAbility");

        AddPreLoadRes("UI/Hero/PanelAbility", EResType.UI);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();

        mToggleSurvivor = m_tran.Find("bg/ToggleList/content/ToggleSurvivor").GetComponent<Toggle>();
        mToggleKiller = m_tran.Find("bg/ToggleList/content/ToggleKiller").GetComponent<Toggle>();
        mToggleGroup = m_tran.Find("bg/ToggleList/content").GetComponent<ToggleGroup>();
        // Starts with no toggle on; OnClickToggleActor turns on the toggle for the page it loads.
        mToggleGroup.SetAllTogglesOff();
        ExtendFuncHelper.AddMissingComponent<ToggleLine>(mToggleSurvivor.gameObject);
        ExtendFuncHelper.AddMissingComponent<ToggleLine>(mToggleKiller.gameObject);

        mAbilityDataGrid = m_tran.Find("bg/skillList/content").gameObject.AddComponent<DataGrid>();
        // Selection is made explicitly with Select(0) after the data is assigned, so automatic
        // first selection is turned off.
        mAbilityDataGrid.autoSelectFirst = false;
        mAbilityDataGrid.SetItemRender(m_tran.Find("bg/skillList/content/skillItem").gameObject, typeof(ItemAbilityRender));

        mAbilityDataGrid.onItemSelected += OnItemSelected;

        mRightView = m_tran.Find("bg/Right").gameObject;
        mRightSkillIcon = m_tran.Find("bg/Right/skillItem/bg/imgSkill").GetComponent<Image>();
        mRightSkillDesc = m_tran.Find("bg/Right/txtContent").GetComponent<Text>();
        mRightSkillName = m_tran.Find("bg/Right/txtName").GetComponent<Text>();
        mRightSkillUnlockLvl = m_tran.Find("bg/Right/txtUnLockLvl").GetComponent<Text>();
    }

    /// <summary>
    /// A null or non-ConfigAbilityLine selection hides the right view instead of leaving stale
    /// details on screen.
    /// </summary>
    private void OnItemSelected(object obj)
    {
        ConfigAbilityLine cfg = obj as ConfigAbilityLine;
        if (cfg != null)
        {
            mRightSkillIcon.SetSprite(ResourceManager.LoadSkillIcon(cfg.AbilityIcon));
            // The config text holds a literal backslash followed by n, which is turned into a real
            // line break here.
            mRightSkillDesc.text = cfg.AbilityDesc.Replace("\\n", "\n");
            mRightSkillName.text = cfg.Name;
            // The unlock label is empty once the player's level reaches UnlockLevel. For example,
            // level 5 with UnlockLevel 8 shows the formatted 8, and level 8 shows nothing. This is
            // the same test that ItemAbilityRender uses for its lock icon.
            mRightSkillUnlockLvl.text = PlayerSystem.roleData.level >= cfg.UnlockLevel ? string.Empty : string.Format("{0}级解锁", cfg.UnlockLevel);
            mRightView.TrySetActive(true);
        }
        else
        {
            mRightView.TrySetActive(false);
        }
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnBack).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(mToggleSurvivor).onPointerClick += OnClickToggleActor;
        UGUIClickHandler.Get(mToggleKiller).onPointerClick += OnClickToggleActor;

        AddEventListener("UI_ABILITY_ALL_REFRESH", UpdateAbilityList);
    }

    /// <summary>
    /// Clicking the toggle of the open page returns early, so the list is not reloaded and the
    /// current selection is kept. Any name other than ToggleSurvivor loads the killer list.
    /// </summary>
    private void OnClickToggleActor(UnityEngine.GameObject go, PointerEventData ped)
    {
        if (go.name == mLastPageName)
        {
            return;
        }

        mLastPageName = go.name;

        if (go.name == "ToggleSurvivor")
        {
            mAbilityDataGrid.Data = ConfigMgr.GetTextCfg<ConfigAbility>().GetActorAbilities(CAMP.Survivor);
            mToggleSurvivor.isOn = true;
        }
        else
        {
            mAbilityDataGrid.Data = ConfigMgr.GetTextCfg<ConfigAbility>().GetActorAbilities(CAMP.Killer);
            mToggleKiller.isOn = true;
        }
        // Selects the first row so that the right view shows its details right after a page
        // switch.
        mAbilityDataGrid.Select(0);
    }

    /// <summary>
    /// Reloads the open page's data without reselecting a row. When mLastPageName is not
    /// ToggleSurvivor, including when it is empty after OnHide, the killer list is loaded.
    /// </summary>
    private void UpdateAbilityList()
    {
        if(mLastPageName == "ToggleSurvivor")
        {
            mAbilityDataGrid.Data = ConfigMgr.GetTextCfg<ConfigAbility>().GetActorAbilities(CAMP.Survivor);
        }
        else
        {
            mAbilityDataGrid.Data = ConfigMgr.GetTextCfg<ConfigAbility>().GetActorAbilities(CAMP.Killer);
        }
    }

    /// <summary>
    /// Passes null event data to OnClickToggleActor, which only reads the GameObject.
    /// </summary>
    public override void OnShow()
    {
        //这边不需要处理参数，直接显示SKILL
        BubbleManager.SetBubble("Ability", false, true);

        //默认打开幸存者
        OnClickToggleActor(mToggleSurvivor.gameObject, null);

        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);
    }

    /// <summary>
    /// Restores the survivor toggle and clears the page name and grid selection, so the next OnShow
    /// reloads the survivor list from scratch.
    /// </summary>
    public override void OnHide()
    {
        mToggleKiller.isOn = false;
        mToggleSurvivor.isOn = true;
        mLastPageName = "";
        mAbilityDataGrid.ClearSelectedData();
    }

    public override void OnDestroy()
    {

    }

    #endregion

    #region btn

    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        // Back goes to PanelMain rather than only hiding this panel.
        UIManager.ShowPanel<PanelMain>();
    }

    #endregion
    /// <summary>
    /// Cell renderer for one ability row, also used by PanelHeroAbility's list. Awake caches the
    /// child widgets, and OnSetData fills them from a ConfigAbilityLine.
    /// </summary>
    public class ItemAbilityRender : ItemRender
    {
        private Image m_imgSkill;
        private Text m_txtName;
        private GameObject m_skillLock;
        public override void Awake()
        {
            m_imgSkill = m_tran.Find("bg/imgSkill").GetComponent<Image>();
            m_txtName = m_tran.Find("bg/namebg/Text").GetComponent<Text>();
            m_skillLock = m_tran.Find("bg/iconLock").gameObject;
        }

        protected override void OnSetData(object data)
        {
            var cfg = data as ConfigAbilityLine;
            // Expects data to be a ConfigAbilityLine. The icon comes from the SkillIcon atlas that
            // both panels preload, and SetNativeSize sizes the image to the sprite.
            m_imgSkill.SetSprite(ResourceManager.LoadSprite("SkillIcon", cfg.AbilityIcon));
            m_imgSkill.SetNativeSize();
            m_txtName.text = cfg.Name;
            // The lock icon shows while the player's level is below UnlockLevel.
            m_skillLock.TrySetActive(PlayerSystem.roleData.level < cfg.UnlockLevel);
        }
    }
}
