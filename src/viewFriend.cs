/*
 * Lists either followed players or fans in a looping DataGrid, chosen by the tab name given as the
 * first show parameter. OnShow builds rows from FriendModel's cached lists at once, then requests
 * a fresh list. The follow and fans update events rebuild the rows through UpdateView. Each row
 * wraps a FriendData in a FriendInfo that records which list it came from. The row render uses
 * that flag to choose its visible buttons and whether the follow button follows or unfollows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class viewFriend : BasePanel
{
    /// <summary>
    /// isFollowList is true for entries from the follow list and false for entries from the fans
    /// list.
    /// </summary>
    private class FriendInfo
    {
        public FriendData m_data;
        public bool isFollowList;
    }

    private class ItemFriendRender : ItemRender
    {
        /// <summary>
        /// Status text colors, written as 0–255 channel values divided by 255.
        /// </summary>
        private Color offline = new Color(200 / 255.0f, 200 / 255.0f, 188 / 255.0f);
        private Color online = new Color(70 / 255.0f, 1, 100 / 255.0f);
        private Color infight = new Color(1, 210 / 255.0f, 70 / 255.0f);

        private LevelIcon m_levelIcon;
        private SmallRankIcon m_rankIcon;
        private headPortrait m_headPortrait;
        private Text m_txtName;
        private Text m_txtStatus;
        private Text m_txtFollow;
        private Button m_btnHead;
        private Button m_btnRecall;
        private Button m_btnChat;
        private Button m_btnGift;
        private Button m_btnDaily;
        private Button m_btnFollow;

        private FriendInfo friendInfo;

        public override void Awake()
        {
            m_levelIcon = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
            m_rankIcon = m_tran.Find("SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
            m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();
            m_txtName = m_tran.Find("txtName").GetComponent<Text>();
            m_txtStatus = m_tran.Find("txtStatus").GetComponent<Text>();
            m_txtFollow = m_tran.Find("btnFollow/Label").GetComponent<Text>();
            m_btnHead = m_tran.Find("headPortrait").GetComponent<Button>();
            m_btnRecall = m_tran.Find("btnGroup/btnRecall").GetComponent<Button>();
            m_btnChat = m_tran.Find("btnGroup/btnChat").GetComponent<Button>();
            m_btnGift = m_tran.Find("btnGroup/btnGift").GetComponent<Button>();
            m_btnDaily = m_tran.Find("btnGroup/btnDaily").GetComponent<Button>();
            m_btnFollow = m_tran.Find("btnFollow").GetComponent<Button>();

            // Recall and gift stay hidden, since nothing in the render shows them again. Their
            // handlers only show a not-yet-available tip.
            m_btnRecall.gameObject.TrySetActive(false);
            m_btnGift.gameObject.TrySetActive(false);

            // Handlers are attached once per render object. They read friendInfo at click time, so
            // they act on whatever data was set last.
            InitEvent();
        }

        protected override void OnSetData(object data)
        {
            friendInfo = data as FriendInfo;
            if (friendInfo == null)
                return;

            m_levelIcon.SetData(friendInfo.m_data.level);
            // Shows the higher of the killer and survivor ranks, e.g. killer 3 and survivor 7
            // gives 7. The king flag is set if either king value is nonzero.
            uint rank = Math.Max(friendInfo.m_data.rank_killer, friendInfo.m_data.rank_survivor);
            bool isRankKing = Math.Max(friendInfo.m_data.rank_killer_king, friendInfo.m_data.rank_survivor_king) != 0;
            m_rankIcon.SetData((int)rank, isRankKing);
            m_headPortrait.SetData(friendInfo.m_data.icon);

            m_txtName.text = friendInfo.m_data.name;
            // Uses the unfollow label on the follow list and the follow label on the fans list.
            m_txtFollow.text = friendInfo.isFollowList ? "取消关注" : "关注";
            SetStatus(friendInfo.m_data);
            Util.SetGoGrayShader(m_btnDaily.gameObject, friendInfo.m_data.isSend);

            // Chat shows only for mutual friends. The daily button shows only on the follow list,
            // and is enabled there only until the gift is sent. The follow button shows on the
            // follow list and, on the fans list, only for fans where isFriend is false.
            m_btnChat.gameObject.TrySetActive(friendInfo.m_data.isFriend);
            m_btnDaily.enabled = friendInfo.isFollowList && !friendInfo.m_data.isSend;
            m_btnDaily.gameObject.TrySetActive(friendInfo.isFollowList);
            m_btnFollow.gameObject.TrySetActive(friendInfo.isFollowList || !friendInfo.m_data.isFriend);
        }

        private void InitEvent()
        {
            UGUIClickHandler.Get(m_btnHead).onPointerClick += OnClickBtnHead;
            UGUIClickHandler.Get(m_btnRecall).onPointerClick += OnClickBtnRecall;
            UGUIClickHandler.Get(m_btnChat).onPointerClick += OnClickBtnChat;
            UGUIClickHandler.Get(m_btnGift).onPointerClick += OnClickBtnGift;
            UGUIClickHandler.Get(m_btnDaily).onPointerClick += OnClickBtnDaily;
            UGUIClickHandler.Get(m_btnFollow).onPointerClick += OnClickBtnFollow;
        }

        private void SetStatus(FriendData friendData)
        {
            // Any state other than the three handled leaves the previous text and color unchanged.
            var state = FriendModel.GetState(friendData);
            switch (state)
            {
                case FRIEND_STATE.OFFLINE:
                    m_txtStatus.text = string.Format("最近登录\n{0}", TimeUtil.LastLoginString(friendData.logout_time));
                    m_txtStatus.color = offline;
                    break;
                case FRIEND_STATE.ONLINE:
                    m_txtStatus.text = "在线";
                    m_txtStatus.color = online;
                    break;
                case FRIEND_STATE.INFIGHT:
                    m_txtStatus.text = "游戏中";
                    m_txtStatus.color = infight;
                    break;
            }
        }

        private void OnClickBtnHead(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            FriendModel.ViewPlayerInfo(friendInfo.m_data.playerId);
        }

        private void OnClickBtnRecall(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }

        private void OnClickBtnChat(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            PanelChatSmall.Chat(friendInfo.m_data);
        }

        private void OnClickBtnGift(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }

        private void OnClickBtnDaily(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Sends only when OnSetData enabled the button, which means a follow-list entry whose
            // gift is not yet sent.
            if (m_btnDaily.enabled)
                FriendModel.SendDailyGift(friendInfo.m_data.playerId);
        }

        private void OnClickBtnFollow(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Unfollowing asks for confirmation first, with the stronger warning when the player
            // is a mutual friend. On the fans list the click follows at once.
            if (friendInfo.isFollowList)
            {
                string sLostFriend = "取消关注将失去好友关系，是否确定取消？";
                string sUnfollow = "确定取消关注吗？";
                var tips = friendInfo.m_data.isFriend ? sLostFriend : sUnfollow;
                // The callback runs only on confirmation. It reads friendInfo when it runs, not
                // when the dialog opens.
                UIManager.ShowTipPanel(tips, () =>
                {
                    FriendModel.UnFollowPlayer(friendInfo.m_data.playerId);
                });
            }
            else
            {
                FriendModel.FollowPlayer(friendInfo.m_data.playerId);
            }
        }
    }

    public viewFriend()
    {
        SetPanelPrefabPath("bg/viewFriend");
    }

    public override void Init()
    {
        m_friendList = m_tran.Find("friendList/content").gameObject.AddComponent<DataGrid>();
        m_friendList.SetItemRender(m_tran.Find("friendList/content/friendItem").gameObject, typeof(ItemFriendRender));
        // No row starts selected, and rows are recycled while scrolling.
        m_friendList.autoSelectFirst = false;
        m_friendList.useLoopItems = true;
    }

    public override void InitEvent()
    {
        // Either event rebuilds the rows from whichever list the current tab reads.
        AddEventListener("ui_friend_follow_update", UpdateView);
        AddEventListener("ui_friend_fans_update", UpdateView);
    }

    public override void OnShow()
    {
        // Without a tab-name parameter, the view keeps its old rows and sends no request.
        if (!HasParams(1))
            return;

        mTabName = m_params[0] as string;
        // Cached data is shown first, before the fresh list is requested.
        UpdateView();

        if (mTabName == "tabFollow")
        {
            FriendModel.RequestFollowList(false);
        }
        else if (mTabName == "tabFans")
        {
            FriendModel.RequestFansList(false);
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void UpdateView()
    {
        List<FriendInfo> friendList = new List<FriendInfo>();
        // Any tab name other than the two handled yields an empty array, which clears the grid.
        if (mTabName == "tabFollow")
        {
            for (int i = 0; i < FriendModel.mFollowList.Count; i++)
            {
                FriendInfo info = new FriendInfo();
                info.m_data = FriendModel.mFollowList[i];
                info.isFollowList = true;
                friendList.Add(info);
            }
        }
        else if (mTabName == "tabFans")
        {
            for (int j = 0; j < FriendModel.mFansList.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.m_data = FriendModel.mFansList[j];
                info.isFollowList = false;
                friendList.Add(info);
            }
        }
        m_friendList.Data = friendList.ToArray();
    }

    private DataGrid m_friendList;
    private string mTabName;
}
