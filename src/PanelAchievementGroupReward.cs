/*
 * Panel listing the achievement-point reward tiers of one group, each drawn by
 * ItemAchievementReward in a grid, with a crest and a description for that group. The group id
 * arrives as the first show parameter; the close button hides the panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelAchievementGroupReward : BasePanel
{
	private Text m_txtTitle;

	private Image m_imgIcon;

	private Text m_txtDesc;

	private DataGrid m_grid;

	private int m_groupId;

	public PanelAchievementGroupReward()
	{
		base.SetPanelPrefabPath("UI/Achievement/PanelAchievementGroupReward");
		base.AddPreLoadRes("UI/Achievement/PanelAchievementGroupReward", EResType.UI);
		base.AddPreLoadRes("Atlas/Common", EResType.Atlas);
		base.AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
	}

	public override void Init()
	{
		m_imgIcon = m_tran.Find("mainView/campIcon").GetComponent<Image>();
		m_txtDesc = m_tran.Find("mainView/desc").GetComponent<Text>();
		m_grid = m_tran.Find("mainView/ScrollDataGrid/content").gameObject.AddComponent<DataGrid>();
		m_grid.SetItemRender(m_tran.Find("mainView/ScrollDataGrid/content/item").gameObject, typeof(ItemAchievementReward));
		m_grid.autoSelectFirst = false;
	}

	public override void InitEvent()
	{
		UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += OnClickBtnClose;
	}

	private void OnClickBtnClose(GameObject target, PointerEventData eventData)
	{
		HidePanel();
	}

	public override void OnDestroy()
	{
	}

	public override void OnHide()
	{
	}

	public override void OnShow()
	{
		// Without at least one parameter, the panel keeps whatever it showed before.
		if (!base.HasParams(1))
		{
			return;
		}
		m_groupId = (int)m_params[0];
		// Group 1 maps to the killer crest and name, 2 to the survivor ones, and any other id to
		// the common ones, matching ItemAchievementReward's choice of points.
		string crestName = (m_groupId != 1) ? ((m_groupId != 2) ? "iconCommon" : "iconSurvivor") : "iconKiller";
		string text = (m_groupId != 1) ? ((m_groupId != 2) ? "通用" : "挑战者") : "馆长";
		m_txtDesc.text = $"达成{text}类型成就，积累成就点即可领取奖励";
		ExtendFuncHelper.SetSprite(this.m_imgIcon, ResourceManager.LoadSprite("Common", crestName));
		m_grid.Data = Logic.ConfigMgr.GetTextCfg<ConfigAchieveReward>().GetAchieveRewardByGroupId(m_groupId).ToArray();
	}
}
