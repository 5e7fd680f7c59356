/*
 * Shows recommended players in a DataGrid, plus a search box that opens a player by numeric id.
 * OnShow fills the grid from FriendModel's cached recommendation list, then requests a new one,
 * and the update event redraws it. Each row shows level, rank, portrait and name, with a follow
 * button. Selecting a row opens that player's info. Nearby and invite are hidden, and their
 * handlers only show a not-yet-available tip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class viewRcmnd : BasePanel
{
    private class ItemRcmndRender : ItemRender
    {
        private Text m_txtName;
        private LevelIcon m_levelIcon;
        private SmallRankIcon m_rankIcon;
        private headPortrait m_headPortrait;
        private Button m_btnFollow;

        private FriendData friendData;

        public override void Awake()
        {
            m_txtName = m_tran.Find("txtName").GetComponent<Text>();
            m_btnFollow = m_tran.Find("btnFollow").GetComponent<Button>();
            m_levelIcon = m_tran.Find("LevelIcon").gameObject.AddComponent<LevelIcon>();
            m_rankIcon = m_tran.Find("SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
            m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();

            // The follow handler is attached once. It uses the friendData set most recently.
            UGUIClickHandler.Get(m_btnFollow).onPointerClick += OnClickBtnFollow;
        }

        protected override void OnSetData(object data)
        {
            // Data that is not a FriendData leaves the row's previous contents and friendData
            // unchanged.
            friendData = data as FriendData;
            if (friendData == null)
                return;

            m_levelIcon.SetData(friendData.level);
            // Shows the higher of the killer and survivor ranks. The king flag is set if either
            // king value is nonzero.
            uint rank = Math.Max(friendData.rank_killer, friendData.rank_survivor);
            bool isRankKing = Math.Max(friendData.rank_survivor_king, friendData.rank_killer_king) != 0;
            m_rankIcon.SetData((int)rank, isRankKing);
            m_headPortrait.SetData(friendData.icon);
            m_txtName.text = friendData.name;
        }

        private void OnClickBtnFollow(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            FriendModel.FollowPlayer(friendData.playerId);
        }
    }
    public viewRcmnd()
    {
        SetPanelPrefabPath("bg/viewRcmnd");
    }

    public override void Init()
    {
        m_InputField = m_tran.Find("search/InputField").GetComponent<InputField>();
        // Each typed character passes through Util.OnValidateEmojiInput before it enters the
        // field.
        m_InputField.onValidateInput += Util.OnValidateEmojiInput;
        m_btnSearch = m_tran.Find("search/btnSearch").GetComponent<Button>();
        m_btnNearby = m_tran.Find("search/btnNearby").GetComponent<Button>();
        m_btnInvite = m_tran.Find("search/btnInvite").GetComponent<Button>();
        m_rcmndList = m_tran.Find("rcmndList/content").gameObject.AddComponent<DataGrid>();
        m_rcmndList.SetItemRender(m_tran.Find("rcmndList/content/rcmndItem").gameObject, typeof(ItemRcmndRender));
        // Turned off so no row starts selected. Selecting a row is what opens a player's info
        // here.
        m_rcmndList.autoSelectFirst = false;

        m_btnNearby.gameObject.TrySetActive(false);
        m_btnInvite.gameObject.TrySetActive(false);
    }

    public override void InitEvent()
    {
        AddEventListener("ui_friend_rcmnd_update", UpdateView);
        UGUIClickHandler.Get(m_btnSearch).onPointerClick += OnClickBtnSearch;
        UGUIClickHandler.Get(m_btnNearby).onPointerClick += OnClickBtnNearby;
        UGUIClickHandler.Get(m_btnInvite).onPointerClick += OnClickBtnInvite;

        // OnRcmndSelected receives the selected row's FriendData.
        m_rcmndList.onItemSelected += OnRcmndSelected;
    }

    public override void OnShow()
    {
        UpdateView();
        // The cached list is shown before a new one is requested.
        FriendModel.RequestRcmndList(false);
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {

    }

    private void OnClickBtnSearch(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Empty input shows a tip. Text that long.TryParse rejects, such as letters, a decimal
        // point or a value beyond the long range, shows an error tip.
        if (string.IsNullOrEmpty(m_InputField.text))
        {
            TipsManager.Instance.showTips("玩家ID不能为空");
        }
        else
        {
            long playerId;
            if (long.TryParse(m_InputField.text, out playerId))
            {
                // A valid id such as "12345" opens that player. The field is cleared only on
                // success, so a mistyped id stays available for editing.
                FriendModel.TryViewPlayer(playerId);
                m_InputField.text = "";
            }
            else
            {
                TipsManager.Instance.showTips("输入有误，请重试");
            }
        }
    }

    private void OnClickBtnNearby(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待");
    }

    private void OnClickBtnInvite(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待");
    }

    private void UpdateView()
    {
        m_rcmndList.Data = FriendModel.mRcmndList.ToArray();
    }

    private void OnRcmndSelected(object renderData)
    {
        // A null selection is ignored. Otherwise the row's playerId decides whose info opens.
        if (renderData == null)
            return;

        var rcmndData = renderData as FriendData;
        FriendModel.ViewPlayerInfo(rcmndData.playerId);
    }

    private InputField m_InputField;
    private Button m_btnSearch;
    private Button m_btnNearby;
    private Button m_btnInvite;
    private DataGrid m_rcmndList;
}
