/*
 * Builds an invite panel whose list grid shows the player's friends. Init looks up four tab
 * toggles and adds a DataGrid that uses the memberItem child as the template for ItemInvite rows.
 * InitEvent hooks toggle clicks and two events, so it relies on the fields Init has already set.
 * Showing the panel or either event reloads the friend list into the grid; only the friend tab
 * fills it, and the other tabs show a tip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelInviteInfo : BasePanel {
    private Toggle m_toggleFriends;
    private Toggle m_toggleCrops;
    private Toggle m_toggleRecent;
    private Toggle m_toggleNearBy;
    private DataGrid mInviteListGrid;   
    public PanelInviteInfo()
    {
        SetPanelPrefabPath("UI/Main/PanelInviteInfo");
        AddPreLoadRes("UI/Main/PanelInviteInfo", EResType.UI);
    }

    public override void Init()
    {
        m_toggleFriends = m_tran.Find("Right/ToggleGroup/ToggleFriend").GetComponent<Toggle>();
        m_toggleCrops = m_tran.Find("Right/ToggleGroup/ToggleCorps").GetComponent<Toggle>();
        m_toggleRecent = m_tran.Find("Right/ToggleGroup/ToggleRecent").GetComponent<Toggle>();
        m_toggleNearBy = m_tran.Find("Right/ToggleGroup/ToggleNearby").GetComponent<Toggle>();

        // The grid is added at runtime, so it exists only after Init has run.
        mInviteListGrid = m_tran.Find("Right/memberList/content").gameObject.AddComponent<DataGrid>();
        mInviteListGrid.SetItemRender(m_tran.Find("Right/memberList/content/memberItem").gameObject, typeof(ItemInvite));
        // No row is selected automatically when data is assigned.
        mInviteListGrid.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_toggleFriends, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_toggleCrops, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_toggleRecent, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_toggleNearBy, true).onPointerClick += OnClickToggle;
        AddEventListener("ui_friend_follow_update", UpdateInvite);
        AddEventListener("UI_UPDATE_TEAM", UpdateInvite);
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        // Branches on the clicked object's name, so a renamed toggle in the prefab matches no
        // branch.
        if (target.name == "ToggleFriend")
        {
            List<FriendData> list = FriendModel.GetFriendList();
            mInviteListGrid.Data = list.ToArray();
        }
        else if (target.name == "ToggleCorps")
        {
            TipsManager.Instance.showTips("暂未开启");
        }
        else if (target.name == "ToggleRecent")
        {
            TipsManager.Instance.showTips("暂未开启");
        }
        else if (target.name == "ToggleNearby")
        {
            TipsManager.Instance.showTips("暂未开启");
        }
    }
    /// <summary>
    /// Replaces the grid data with a new array copied from the current friend list.
    /// </summary>
    private void UpdateInvite()
    {
        List<FriendData> list = FriendModel.GetFriendList();
        mInviteListGrid.Data = list.ToArray();
    }

    public override void OnDestroy()
    {
        // Destroys each rendered row's object before the data is cleared.
        for (int i = 0; i < mInviteListGrid.ItemRenders.Count; i++)
        {
            GameObject.Destroy(mInviteListGrid.ItemRenders[i].gameObject);
        }
        mInviteListGrid.Data = null;
    }

    public override void OnHide()
    {
    }

    public override void OnShow()
    {
        UpdateInvite();
    }
}
