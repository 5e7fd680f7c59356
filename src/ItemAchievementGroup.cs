/*
 * Renders one achievement entry: description, progress against the required count, badge and icon
 * sprites, a done mark or mask from the mission status, and the first reward item. Clicking
 * anywhere on the entry, including its children, opens PanelAchievementGroup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemAchievementGroup : ItemRender
{
	private Image m_imgIcon;

	private Image m_imgBadge;

	private Image m_imgDone;

	private Text m_txtPro;

	private Image m_imgBar;

	private Text m_txtDesc;

	private Text m_txtPointNum;

	private Text m_txtNum;

	private Image m_imgReward;

	private GameObject m_mask;

	private ConfigMissionLine m_data;

	public override void Awake()
	{
		m_imgIcon = m_tran.Find("icon").GetComponent<Image>();
		m_imgBadge = m_tran.Find("badge").GetComponent<Image>();
		m_imgDone = m_tran.Find("imgDone").GetComponent<Image>();
		m_txtPro = m_tran.Find("txtPro").GetComponent<Text>();
		m_imgBar = m_tran.Find("expBar").GetComponent<Image>();
		m_txtDesc = m_tran.Find("desc").GetComponent<Text>();
		m_mask = m_tran.Find("mask").gameObject;
		m_txtPointNum = m_tran.Find("rewardsObj/item0/Text").GetComponent<Text>();
		m_txtNum = m_tran.Find("rewardsObj/item1/Text").GetComponent<Text>();
		m_imgReward = m_tran.Find("rewardsObj/item1/icon").GetComponent<Image>();
		UGUIClickHandler.Get(base.gameObject, coverChildren: true).onPointerClick += OnClickGo;
	}

	private void OnClickGo(GameObject target, PointerEventData eventData)
	{
		UIManager.PopPanel<PanelAchievementGroup>();
	}

	protected override void OnSetData(object data)
	{
		m_data = (data as ConfigMissionLine);
		m_txtDesc.text = m_data.Desc;
		// With no mission record yet, progress is shown as zero.
		SyncMission mission = PlayerMissionData.singleton.GetMission(m_data.ID);
		if (mission == null)
		{
			m_txtPro.text = $"0/{m_data.Count}";
			m_imgBar.fillAmount = 0f;
		}
		else
		{
			m_txtPro.text = $"{mission.m_doneCount}/{m_data.Count}";
			// Example: 3 done of 10 gives the text 3/10 and a fill of 0.3.
			m_imgBar.fillAmount = (float)mission.m_doneCount / (float)m_data.Count;
		}
		ExtendFuncHelper.SetSprite(this.m_imgBadge, ResourceManager.LoadSprite("Achievement", m_data.Badge));
		ExtendFuncHelper.SetSprite(this.m_imgIcon, ResourceManager.LoadSprite("Achievement", m_data.Icon));
		// The done mark shows only for status DONE; the mask shows for any status ordered below
		// DONE, and neither shows when there is no mission record.
		ExtendFuncHelper.TrySetActive(m_imgDone.gameObject, mission != null && mission.m_status == SyncMission.MISSION_STATE.DONE);
		ExtendFuncHelper.TrySetActive(m_mask.gameObject, mission != null && mission.m_status < SyncMission.MISSION_STATE.DONE);
		// Only the first entry of the reward's ItemList is shown, so the list must hold at least
		// one item.
		ItemInfo[] ItemList = Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(m_data.RewardId).ItemList;
		m_txtPointNum.text = m_data.ActivityAdd.ToString();
		m_txtNum.text = ItemList[0].cnt.ToString();
		ExtendFuncHelper.SetSprite(m_imgReward, ResourceManager.LoadMoneyIcon(ItemList[0].ID));
	}
}
