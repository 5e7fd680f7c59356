/*
 * Renders one cell of the achievement grid from a ConfigMissionLine, combined with the player's
 * SyncMission record for that line's ID. OnSetData sets the name, progress text, progress bar,
 * icon, badge, mask, bubble and done mark; the grid reuses cells, so both branches set each of
 * these again. Clicking a cell whose mission is DONE claims its reward through PlayerMissionData.
 * Any other click opens PanelAchievementGroup with the line's GroupId and TeamId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemAchievement : ItemRender
{
    private Image m_imgIcon;
    private Image m_imgBadge;
    private Image m_imgDone;
    private Text m_txtPro;
    private Image m_imgBar;
    private Text m_txtName;
    private Image m_mask;
    private ConfigMissionLine m_data;
    private SyncMission syncMission;
    private GameObject m_goBubble;

    public override void Awake()
    {
        m_imgIcon = m_tran.Find("icon").GetComponent<Image>();
        m_imgBadge = m_tran.Find("badge").GetComponent<Image>();
        m_imgDone = m_tran.Find("imgDone").GetComponent<Image>();
        m_txtPro = m_tran.Find("txtPro").GetComponent<Text>();
        m_imgBar = m_tran.Find("expBar").GetComponent<Image>();
        m_txtName = m_tran.Find("txtName").GetComponent<Text>();
        m_mask = m_tran.Find("mask").GetComponent<Image>();
        m_goBubble = m_tran.Find("bubble").gameObject;
        UGUIClickHandler.Get(gameObject, true).onPointerClick += OnClickGo;
    }

    private void OnClickGo(GameObject target, PointerEventData eventData)
    {
        // A finished but unclaimed mission turns the click into a reward claim, and the group
        // panel is not opened.
        if (syncMission != null && syncMission.m_status == SyncMission.MISSION_STATE.DONE)
        {
            PlayerMissionData.getMissionReward(syncMission.m_iMissionId);
            return;
        }
        // The two values arrive in PanelAchievementGroup.OnShow as m_params[0] and m_params[1].
        UIManager.PopPanel<PanelAchievementGroup>(new object[] {m_data.GroupId, m_data.TeamId});
    }

    protected override void OnSetData(object data)
    {
        m_data = data as ConfigMissionLine;
        m_txtName.text = m_data.Name;
        syncMission = PlayerMissionData.singleton.GetMission(m_data.ID);
        // No server record yet: shows zero progress and the mask, and sets icon and badge for
        // this line, since cells are reused.
        if (syncMission == null)
        {
            m_txtPro.text = string.Format("0/{0}", m_data.Count);
            m_imgIcon.SetSprite(ResourceManager.LoadSprite("Achievement", m_data.Icon), "");
            List<ConfigMissionLine> teamList = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetListByTypeAndGroupAndTeam((int)PlayerMissionData.MISSION_TYPE.ACHIEVEMENT, m_data.GroupId, m_data.TeamId);
            // If the team has a single line, the badge name is used as it is. Otherwise it is
            // parsed as an integer, raised by one and capped at 3, so "1" gives "2" and "3" stays
            // "3". In that case Badge must be numeric.
            m_imgBadge.SetSprite(ResourceManager.LoadSprite("Achievement", teamList.Count == 1 ? m_data.Badge : Math.Min(int.Parse(m_data.Badge) + 1,3).ToString()), "");
            m_imgBar.fillAmount = 0;
            m_goBubble.TrySetActive(false);
            m_imgDone.gameObject.TrySetActive(false);
            m_mask.gameObject.TrySetActive(true);
            return;
        }
        m_txtPro.text = string.Format("{0}/{1}", syncMission.m_doneCount, m_data.Count);
        // The float cast keeps the ratio fractional: 3 done out of 10 gives 0.3, not integer 0.
        m_imgBar.fillAmount = syncMission.m_doneCount/(float)(m_data.Count);
        m_goBubble.TrySetActive(syncMission != null && syncMission.m_status == SyncMission.MISSION_STATE.DONE);
        m_imgIcon.SetSprite(ResourceManager.LoadSprite("Achievement", m_data.Icon), "");
        // The mask covers only the line with Index 1, and only while its status value is below 2.
        m_mask.gameObject.TrySetActive(m_data.Index == 1 && syncMission != null && (int)syncMission.m_status < 2);
        bool showLayer = false;
        List<ConfigMissionLine> list = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetListByTypeAndGroupAndTeam((int)PlayerMissionData.MISSION_TYPE.ACHIEVEMENT, m_data.GroupId, m_data.TeamId);
        showLayer = list.Count == 1;
        // Once this line's reward is claimed, the done mark appears only if every line of the same
        // group and team has also been claimed. A line with no record counts as unclaimed.
        if (syncMission.m_status == SyncMission.MISSION_STATE.GOTREWARD)
        {
            bool all = true;
            for (int i = 0; i < list.Count; i++)
            {
                SyncMission snc = PlayerMissionData.singleton.GetMission(list[i].ID);
                if (snc == null || snc.m_status != SyncMission.MISSION_STATE.GOTREWARD)
                {
                    all = false;
                }
            }
            m_imgDone.gameObject.TrySetActive(all);
            // Claimed lines always use the badge sprite named "1" and ignore Badge.
            m_imgBadge.SetSprite(ResourceManager.LoadSprite("Achievement", "1"), "");
        }
        else
        {
            m_imgDone.gameObject.TrySetActive(false);
            // Uses the same badge rule as the no-record branch, with the team count held in
            // showLayer.
            m_imgBadge.SetSprite(ResourceManager.LoadSprite("Achievement", showLayer ? m_data.Badge : Math.Min(int.Parse(m_data.Badge) + 1,3).ToString()), "");
        }
    }
}
