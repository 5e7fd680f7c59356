/*
 * Renders one achievement-point reward tier: its reward items in a nested grid, and the player's
 * points for the tier's group against the points the tier needs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemAchievementReward : ItemRender
{
	private Text m_txtNum;

	private DataGrid m_grid;

	private Image m_imgDown;

	private GameObject m_objUndone;

	private ConfigAchieveRewardLine m_data;

	public override void Awake()
	{
		m_txtNum = m_tran.Find("txtPointNum").GetComponent<Text>();
		m_imgDown = m_tran.Find("imgDone").GetComponent<Image>();
		m_objUndone = m_tran.Find("txtUndone").gameObject;
		m_grid = m_tran.Find("rewardList/content").gameObject.AddComponent<DataGrid>();
		m_grid.SetItemRender(m_tran.Find("rewardList/content/ItemRewardRender").gameObject, typeof(ItemRewardRender));
		m_grid.autoSelectFirst = false;
	}

	protected override void OnSetData(object data)
	{
		m_data = (data as ConfigAchieveRewardLine);
		m_grid.Data = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(m_data.Reward).ItemList;
		// GroupId 1 reads the killer points, 2 the survivor points, and any other value the common
		// points.
		int num = (m_data.GroupId != 1) ? ((m_data.GroupId == 2) ? AchievementDataMananger.singleton.achievementPointSurvivor : AchievementDataMananger.singleton.achievementPointCommon) : AchievementDataMananger.singleton.achievementPointKiller;
		m_txtNum.text = $"成就点：{num}/{m_data.AchievePoint}";
		// Exactly one of the done image and the undone text is shown; for example, 40 of 50 points
		// shows undone, and 50 or more shows done.
		ExtendFuncHelper.TrySetActive(this.m_imgDown.gameObject, num >= m_data.AchievePoint);
		ExtendFuncHelper.TrySetActive(m_objUndone, num < m_data.AchievePoint);
	}
}
