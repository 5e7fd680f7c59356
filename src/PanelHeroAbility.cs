/*
 * Popup for choosing the ability of one hero, listing all abilities of that hero's camp with
 * details and a confirm button. OnShow takes the hero id from its first parameter and builds the
 * list, preselecting the hero's current ability or else the first row. Each selection stores
 * mSelectedAbilityId and redraws the right side. OK sends tos_player_choose_ability only for an
 * unlocked ability. The UI_ABILITY_SELECT event redraws the view for the given ability and closes
 * the popup.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelHeroAbility : BasePanel
{
    Text m_txtName;
    Text m_txtStatus;
    Text m_txtContent;
    Button m_btnOK;
    DataGrid m_skillList;

    //当前操作的技能
    private int mSelectedAbilityId;

    /// <summary>
    /// Keeps its previous value when OnShow gets no parameter, so the last hero shown is used
    /// again.
    /// </summary>
    private int mHeroId;

    #region override func

    public PanelHeroAbility()
    {
        SetPanelPrefabPath("UI/Hero/PanelHeroAbility");
        AddPreLoadRes("UI/Hero/PanelHeroAbility", EResType.UI);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_txtName = m_tran.Find("bg/Right/txtName").GetComponent<Text>();
        m_txtStatus = m_tran.Find("bg/Right/txtStatus").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/Right/txtContent").GetComponent<Text>();
        m_btnOK = m_tran.Find("bg/Right/btnOK").GetComponent<Button>();
        
        m_skillList = m_tran.Find("bg/skillList/content").gameObject.AddComponent<DataGrid>();
        m_skillList.SetItemRender(m_tran.Find("bg/skillList/content/skillItem").gameObject, typeof(PanelAbility.ItemAbilityRender));
        m_skillList.autoSelectFirst = true;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_btnOK).onPointerClick += OnClickBtnOK;

        // Each selection, including the one made in UpdateAbilityList, updates mSelectedAbilityId
        // and the detail view.
        m_skillList.onItemSelected += OnSkillSelected;

        AddEventListener("UI_ABILITY_ALL_REFRESH", UpdateAbilityList);
        AddEventListener<int>("UI_ABILITY_SELECT", OnChooseAbility);
    }

    public override void OnShow()
    {
        if (HasParams(1))
        {
            //标记下当前操作的角色ID
            mHeroId = (int)m_params[0];
        }

        UpdateAbilityList();
    }

    /// <summary>
    /// The camp comes from the hero's ConfigActor entry. An ability_id of 0 means the hero has no
    /// ability chosen yet.
    /// </summary>
    private void UpdateAbilityList()
    {
        //根据当前操作角色类型获取UI显示的技能表现。
        CAMP camp = (CAMP)ConfigMgr.GetTextCfg<ConfigActor>()[mHeroId].Camp;

        //设置效果列表
        m_skillList.Data = ConfigMgr.GetTextCfg<ConfigAbility>().GetActorAbilities(camp);

        int curSelectabilityID = PlayerSystem.heroData[mHeroId].ability_id;

        if(curSelectabilityID != 0)
        {
            // Selects by the ability's config line rather than by index, so the hero's current
            // ability is highlighted.
            m_skillList.Select(ConfigMgr.GetTextCfg<ConfigAbility>()[curSelectabilityID]);
        }
        else
        {
            //默认选择第一个
            m_skillList.Select(0);
        }
    }

    public override void OnHide()
    {
        // Clears the selection so the next UpdateAbilityList selection is applied from scratch.
        m_skillList.ClearSelectedData();
    }

    public override void OnDestroy()
    {

    }

    #endregion

    #region btn func

    private void OnClickBtnOK(GameObject target, PointerEventData eventData)
    {
        // Only abilities in the player's unlock list are sent. UpdateView also hides this button
        // for locked ones.
        if (PlayerSystem.UnlockAbilityIdList.Contains(mSelectedAbilityId))
        {
            NetLayer.Send(new tos_player_choose_ability() { ability_id = mSelectedAbilityId, hero_id = mHeroId });
        }
    }

    #endregion

    #region pravite

    private void OnSkillSelected(object renderData)
    {
        if (renderData == null)
        {
            // A null selection, such as one after the selection is cleared, leaves the view as it
            // was.
            return;
        }

        //刷新界面信息
        mSelectedAbilityId = (renderData as ConfigAbilityLine).Id;
        UpdateView(renderData as ConfigAbilityLine);
    }

    private void UpdateView(ConfigAbilityLine cfg)
    {
        if (cfg == null)
        {
            return;
        }
        
        m_txtName.text = cfg.Name;
        m_txtContent.text = cfg.AbilityDesc.Replace("\\n", "\n");
        // Lock status here comes from UnlockAbilityIdList, not from the level comparison that
        // PanelAbility uses.
        m_txtStatus.text = PlayerSystem.UnlockAbilityIdList.Contains(cfg.Id) ? string.Empty : string.Format("{0}级解锁", cfg.UnlockLevel);
        bool res = PlayerSystem.UnlockAbilityIdList.Contains(cfg.Id);
        m_btnOK.gameObject.TrySetActive(res);
    }

    //选中技能
    private void OnChooseAbility(int abilityId)
    {
        // Runs when UI_ABILITY_SELECT arrives: shows the given ability's details, then closes the
        // popup.
        UpdateView(ConfigMgr.GetTextCfg<ConfigAbility>()[abilityId]);

        HidePanel();
    }

    #endregion
}
