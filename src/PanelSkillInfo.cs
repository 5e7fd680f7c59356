/*
 * Shows a scrollable list of skill details passed in when the panel opens, one row per skill line.
 * Init binds a DataGrid to the list content with ItemInfoRender as the row template. OnShow feeds
 * the grid and sends a skill-button command to the running game view, and OnHide sends a different
 * one. The panel closes on the "ui_hide_skill_detail" event or on a press anywhere in the click
 * area. Each row fills icon, name, description and level text, then fixes its height a little
 * later from the laid-out description.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSkillInfo : BasePanel
{
    private DataGrid mInfoGrid;

    public PanelSkillInfo()
    {
        SetPanelPrefabPath("SkillInfo");
    }

    public override void Init()
    {
        //初始化详情面板
        mInfoGrid = m_tran.Find("InfoList/content").gameObject.AddComponent<DataGrid>();
        mInfoGrid.SetItemRender(m_tran.Find("InfoList/content/InfoItem"), typeof(ItemInfoRender));
        // Rows are for display only, so the grid does not select the first row on its own.
        mInfoGrid.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        AddEventListener("ui_hide_skill_detail", HidePanel);

        // Existing click handlers on the area are removed. Closing is hooked to pointer-down, so
        // the panel hides as soon as the press starts.
        UGUIClickHandler.Get(m_tran.Find("ClickArea")).RemoveAllHandler();
        UGUIUpDownHandler.Get(m_tran.Find("ClickArea")).onPointerDown += HidePanel;
    }

    public override void OnShow()
    {
        if (!HasParams(1))
        {
            return;
        }

        // The first parameter must be a List of ConfigActorSkillLine. The grid gets an array copy
        // of that list.
        var skillList = m_params [0] as System.Collections.Generic.List<ConfigActorSkillLine>;

        mInfoGrid.Data = skillList.ToArray();

        if (Driver.singleton.mViewGame != null)
        {
            // 992 is sent on show and 990 on hide. These commands only go out while a game view
            // exists.
            Driver.singleton.mViewGame.PlayerOp.SkillButton(992, true);
        }
    }

    public override void OnHide()
    {
        if (Driver.singleton.mViewGame != null)
        {
            Driver.singleton.mViewGame.PlayerOp.SkillButton(990, true);
        }
    }

    public override void OnDestroy()
    {

    }

    private class ItemInfoRender : ItemRender
    {
        /// <summary>
        /// Extra height added under the description text when the row's minimum height is computed.
        /// </summary>
        private const float mSpace = 45;

        private Image m_imgIcon;
        private Text m_txtName;
        private Text m_txtLvl;
        private Text m_txtDesc;
        private GameObject m_goLvl;
        private GameObject m_goMax;
        private RectTransform m_rectTran;
        private LayoutElement m_layoutElement;

        public override void Awake()
        {
            m_imgIcon = m_tran.Find("bg/Icon").GetComponent<Image>();
            m_txtName = m_tran.Find("txtName").GetComponent<Text>();
            m_txtLvl = m_tran.Find("txtName/levelbg/Text").GetComponent<Text>();
            m_txtDesc = m_tran.Find("txtContent").GetComponent<Text>();
            m_goLvl = m_tran.Find("txtName/levelbg").gameObject;
            m_goMax = m_tran.Find("txtName/iconMax").gameObject;

            m_rectTran = m_tran.Find("txtContent").GetComponent<RectTransform>();
            m_layoutElement = m_tran.GetComponent<LayoutElement>();
        }

        protected override void OnSetData(object data)
        {
            ConfigActorSkillLine skillLine = data as ConfigActorSkillLine;
            if (skillLine == null)
            {
                return;
            }

            int skillLvl = skillLine.SkillLevel;
            int maxSkillLvl = Logic.ConfigMgr.GetTextCfg<ConfigActorSkill>().GetMaxSkillLevel(skillLine.Id);
            // Any level at or above the configured maximum counts as maxed. For example, 3 of 3
            // hides the level badge and shows the max icon instead.
            bool isMaxLevel = skillLvl >= maxSkillLvl;

            ExtendFuncHelper.SetSprite(m_imgIcon, ResourceManager.LoadSprite("SkillIcon", skillLine.SkillIcon), "");
            m_imgIcon.SetNativeSize();
            m_txtName.text = skillLine.SkillName;
            // Config text stores line breaks as the two characters backslash and n, so they are
            // turned into real newlines here.
            m_txtDesc.text = skillLine.SkillDesc.Replace("\\n", "\n");
            m_txtLvl.text = string.Format("{0}/{1}", skillLvl, maxSkillLvl);

            ExtendFuncHelper.TrySetActive(m_goLvl, !isMaxLevel);
            ExtendFuncHelper.TrySetActive(m_goMax, isMaxLevel);

            // The description's height is only correct after the text has been laid out, so the
            // row height is read 0.1 s later. For example, a text height of 60 gives a minHeight
            // of 105.
            TimerManager.SetTimeOut(0.1f, delegate()
                {
                    m_layoutElement.minHeight = m_rectTran.sizeDelta.y + mSpace;
                },false);
        }
    }
}
