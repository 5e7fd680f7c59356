/*
 * Shows a paged leaderboard with a left column of board tabs, a podium for the top three, a
 * scrolling list for the remaining rows, and the local player's own rank. Tab clicks, the page
 * buttons and the all/friends toggles send tos_ranklist_get_list requests. The list reply is
 * handled by HandleProto, which stores it, pads page one to ten rows, strips the "_friend" suffix
 * into the static m_rankName, computes the page count and calls UpdateView. On page one it also
 * requests the player's own rank, and that reply fills the "my rank" area. The static m_rankName,
 * page and m_fiterAll hold the state of the last reply, and RankItem and RankTabItem read them.
 */
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class
PanelRank : BasePanel
{
    #region 界面组件
    //当前选项
    private DataGrid m_tabGrid;
    //名称
    private Text m_txtNameTop1;
    private Text m_txtNameTop2;
    private Text m_txtNameTop3;
    //分数
    private Text m_txtDataTop1;
    private Text m_txtDataTop2;
    private Text m_txtDataTop3;
    //等级
    private LevelIcon m_levelIcon1;
    private LevelIcon m_levelIcon2;
    private LevelIcon m_levelIcon3;
    //我的等级
    private LevelIcon m_myLevelIcon;
    //段位
    private SmallRankIcon m_rankIcon1;
    private SmallRankIcon m_rankIcon2;
    private SmallRankIcon m_rankIcon3;
    //我的段位
    private SmallRankIcon m_myRankIcon;
    /// <summary>
    /// Podium portraits. UpdateView renames their GameObjects to the player id, and
    /// OnClickTopHeadIcon parses that name back.
    /// </summary>
    private headPortrait m_headPort1;
    private headPortrait m_headPort2;
    private headPortrait m_headPort3;
    //我的排名
    private Text m_txtMyRank;
    //我的等级
    private Text m_txtMyLevel;
    //page
    private Text m_txtPage;
    //数据名词
    private Text m_txtDataName;
    //翻页
    private Button m_btnPrev;
    private Button m_btnNext;
    //排名数据的实际项目类型
    private Text m_txtRankDataName;
    //滚动条
    UIScrollRect _scroll_rect;
    //只看好友滤镜
    public static Toggle m_fiterAll;
    /// <summary>
    /// Both filter toggles are static so that RankTabItem can read m_fiterAll.isOn when it builds a
    /// request. When All is off, the board name gets the "_friend" suffix.
    /// </summary>
    public static Toggle m_fiterFriend;
    private RectTransform m_rectViewport;
    /// <summary>
    /// Rows below the podium, each drawn by a RankItem.
    /// </summary>
    private DataGrid m_rankItemGrid;
    #endregion
    #region 内部变量
    /// <summary>
    /// Page count derived from the last reply's total. OnClickNextBtn uses it as the upper bound.
    /// </summary>
    private uint m_maxPage;
    /// <summary>
    /// Config line looked up by the full board name of the last reply, including any "_friend"
    /// suffix.
    /// </summary>
    private ConfigRanklistLine m_rankConfig;
    /// <summary>
    /// Board name without the "_friend" suffix. A "level" or "rank" prefix switches the podium, the
    /// rows and the my-rank area to icon display, and RankItem reads it statically.
    /// </summary>
    public static string m_rankName;
    /// <summary>
    /// Last list reply. On page one it has been padded to at least ten rows.
    /// </summary>
    private toc_ranklist_get_list m_listData;
    /// <summary>
    /// Index of the tab opened by OnShow, also used by the back button to choose its destination.
    /// </summary>
    private int m_openIndex;
    /// <summary>
    /// One-based page of the last reply, shared statically.
    /// </summary>
    public static uint page = 1;
    #endregion



    public PanelRank()
    {
        // Registers the prefab and the two icon atlases for preloading before the panel is built.
        this.SetPanelPrefabPath(@"UI/Rank/PanelRank");

        this.AddPreLoadRes(@"UI/Rank/PanelRank", EResType.UI);
        this.AddPreLoadRes(@"Atlas/Icon", EResType.Atlas);
        this.AddPreLoadRes(@"Atlas/MatchRank", EResType.Atlas);

    }


    public override void Init()
    {
        // autoSelectFirst is off so binding data selects no tab. OnShow opens the wanted tab
        // itself.
        m_tabGrid      =  m_tran.Find("leftTabs/ToggleList/content").gameObject.AddComponent<DataGrid>();
        m_tabGrid.SetItemRender(m_tran.Find("leftTabs/ToggleList/content/ItemRankTabbar").gameObject, typeof(RankTabItem));
        m_tabGrid.autoSelectFirst = false;
        //
        m_rankItemGrid = m_tran.Find("rightView/ScrollView/Viewport/Content").gameObject.AddComponent<DataGrid>();
        m_rankItemGrid.SetItemRender(m_tran.Find("rightView/ScrollView/Viewport/Content/ItemRank").gameObject, typeof(RankItem));
        m_rankItemGrid.autoSelectFirst = false;
        // The scroll content is the Viewport, which holds both the "top" podium and the list
        // Content, so the podium scrolls together with the rows.
        _scroll_rect   =  m_tran.Find("rightView/ScrollView").gameObject.AddComponent<UIScrollRect>();
        _scroll_rect.horizontal = false;
        _scroll_rect.vertical = true;
        _scroll_rect.content = m_tran.Find("rightView/ScrollView/Viewport").GetComponent<RectTransform>();
        //
        m_btnPrev = m_tran.Find("rightView/page/btnPre").GetComponent<Button>();
        m_btnNext = m_tran.Find("rightView/page/btnNext").GetComponent<Button>();
        m_txtPage = m_tran.Find("rightView/page/pageNum").GetComponent<Text>() ;

        m_fiterFriend = m_tran.Find("rightView/toggleGroup/friendToggle").GetComponent<Toggle>();
        m_fiterAll    = m_tran.Find("rightView/toggleGroup/AllToggle").GetComponent<Toggle>();
        // Both toggles share one handler, and it acts only for the toggle that turns on.
        m_fiterAll   .onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(  onValueChanged));
        m_fiterFriend.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(  onValueChanged));

        //名称
        m_txtNameTop1 = m_tran.Find("rightView/ScrollView/Viewport/top/rank1/name").GetComponent<Text>();
        m_txtNameTop2 = m_tran.Find("rightView/ScrollView/Viewport/top/rank2/name").GetComponent<Text>();
        m_txtNameTop3 = m_tran.Find("rightView/ScrollView/Viewport/top/rank3/name").GetComponent<Text>();
        //数据
        m_txtDataTop1 = m_tran.Find("rightView/ScrollView/Viewport/top/rank1/num").GetComponent<Text>();
        m_txtDataTop2 = m_tran.Find("rightView/ScrollView/Viewport/top/rank2/num").GetComponent<Text>();
        m_txtDataTop3 = m_tran.Find("rightView/ScrollView/Viewport/top/rank3/num").GetComponent<Text>();
        //等级
        m_levelIcon1 = m_tran.Find("rightView/ScrollView/Viewport/top/rank1/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_levelIcon2 = m_tran.Find("rightView/ScrollView/Viewport/top/rank2/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_levelIcon3 = m_tran.Find("rightView/ScrollView/Viewport/top/rank3/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_myLevelIcon = m_tran.Find("rightView/LevelIcon").gameObject.AddComponent<LevelIcon>();
        //段位
        m_rankIcon1 = m_tran.Find("rightView/ScrollView/Viewport/top/rank1/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_rankIcon2 = m_tran.Find("rightView/ScrollView/Viewport/top/rank2/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_rankIcon3 = m_tran.Find("rightView/ScrollView/Viewport/top/rank3/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        m_myRankIcon = m_tran.Find("rightView/SmallRankIcon").gameObject.AddComponent<SmallRankIcon>();
        //头像
        m_headPort1 = m_tran.Find("rightView/ScrollView/Viewport/top/rank1/headPortrait").gameObject.AddComponent<headPortrait>();
        m_headPort2 = m_tran.Find("rightView/ScrollView/Viewport/top/rank2/headPortrait").gameObject.AddComponent<headPortrait>();
        m_headPort3 = m_tran.Find("rightView/ScrollView/Viewport/top/rank3/headPortrait").gameObject.AddComponent<headPortrait>();
        //我的排名
        m_txtMyRank = m_tran.Find("rightView/myRank").GetComponent<Text>();
        //我的等级
        m_txtMyLevel = m_tran.Find("rightView/myLevel").GetComponent<Text>();
        //数据名称
        m_txtDataName = m_tran.Find("rightView/ScrollView/Viewport/top/txt_Num").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        // Podium portraits open player info, and the prev/next buttons request adjacent pages.
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_headPort1, true).onPointerClick += OnClickTopHeadIcon;
        UGUIClickHandler.Get(m_headPort2, true).onPointerClick += OnClickTopHeadIcon;
        UGUIClickHandler.Get(m_headPort3, true).onPointerClick += OnClickTopHeadIcon;
        UGUIClickHandler.Get(m_btnPrev  , true).onPointerClick += OnClickPreBtn;
        UGUIClickHandler.Get(m_btnNext  , true).onPointerClick += OnClickNextBtn;

        AddEventListener("ui_bubble_change", UpdateBubble);
        // RankTabItem dispatches UI_RANKTAB_SELECT when its toggle is clicked.
        AddEventListener<RankTabItem>("UI_RANKTAB_SELECT", SelectRankTab);
    }
    private void SelectRankTab(RankTabItem itemSelect)
    {
        // Collapses every tab whose config Id differs from the selected one, so only that tab
        // stays expanded. The comparison is by Id, not by item reference.
        for(int i=0; i< m_tabGrid.ItemRenders.Count; i++)
        {
            if((m_tabGrid.ItemRenders[i] as RankTabItem).m_data.Id != itemSelect.m_data.Id)
            {
                (m_tabGrid.ItemRenders[i] as RankTabItem).m_toggle.ViewFlag = false;
                (m_tabGrid.ItemRenders[i] as RankTabItem).m_toggle.HideToggle();
            }
        }
    }

    public override void OnDestroy()
    {
        
    }

    public override void OnHide()
    {
        
    }

    public override void OnShow()
    {
        // Resets the filter to All on every show. If this switches the toggle on, onValueChanged
        // runs and re-requests the board when one was already loaded.
        m_fiterAll.isOn = true;
        m_fiterFriend.isOn = false;
        // Binding the menu config builds the tab renders, which the index below relies on.
        m_tabGrid.Data = ConfigMgr.GetTextCfg<ConfigRankMenu>().All;
        // The optional first parameter is the tab index to open and must index the tab list. The
        // opening tab's toggle is then clicked programmatically, which starts the first request.
        if (HasParams(1))
        {
            m_openIndex = (int)m_params[0];
        }
        else
        {
            m_openIndex = 0;
        }
        (m_tabGrid.ItemRenders[m_openIndex] as RankTabItem).m_toggle.OnClickToggleFirst((m_tabGrid.ItemRenders[m_openIndex] as RankTabItem).gameObject, null);

        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);
    }
    //展开一个排名
    public void UpdateView()
    {
        // Without data, or with an empty list, the previous view stays unchanged.
        if(m_listData == null)
        {
            return;
        }
        if(m_listData.list == null || m_listData.list.Length == 0)
        {
            return;
        }
        // Page one splits rows into the podium (indices 0 to 2) and the grid. Later pages put
        // every row in the grid.
        if(page == 1)
        {
            // A slot is filled only for a real player (id > 0). Padding rows have id -1 and clear
            // the slot.
            if(m_listData.list[0] != null && m_listData.list[0].id > 0)
            {
                // The first slot also hides its portrait when the icon is 0 or below. Slots two
                // and three set the icon without this check.
                if(m_listData.list[0].icon > 0)
                {
                    m_headPort1.gameObject.TrySetActive(true);
                    m_headPort1.SetData(m_listData.list[0].icon);
                }
                else
                {
                    m_headPort1.gameObject.TrySetActive(false);
                }
                // Stores the player id as the name for OnClickTopHeadIcon to parse.
                m_headPort1.gameObject.name = m_listData.list[0].id.ToString();
                m_txtNameTop1.text = m_listData.list[0].name;
                // A value of -1 marks a padding row and shows blank.
                m_txtDataTop1.text = m_listData.list[0].val == -1 ? "" : m_listData.list[0].val.ToString();
                // Level boards show a LevelIcon and rank boards a SmallRankIcon, both from val, in
                // place of the number. Other boards keep the number and hide both icons.
                if (m_rankName.StartsWith("level"))
                {
                    m_txtDataTop1.text = "";
                    m_levelIcon1.gameObject.TrySetActive(true);
                    m_rankIcon1 .gameObject.TrySetActive(false);
                    m_levelIcon1.SetData(m_listData.list[0].val);
                }
                else if(m_rankName.StartsWith("rank"))
                {
                    m_txtDataTop1.text = "";
                    m_levelIcon1.gameObject.TrySetActive(false);
                    m_rankIcon1.gameObject.TrySetActive(true);
                    // Boards whose name contains "killer" take the king flag from
                    // rank_killer_king, all others from rank_survivor_king. Any value above zero
                    // counts as king.
                    bool isKing = (m_rankName.Contains("killer") ? m_listData.list[0].rank_killer_king : m_listData.list[0].rank_survivor_king) > 0;
                    m_rankIcon1.SetData(m_listData.list[0].val,isKing);
                }
                else
                {
                    m_levelIcon1.gameObject.TrySetActive(false);
                    m_rankIcon1 .gameObject.TrySetActive(false);
                }
            }
            else
            {
                
                m_headPort1.gameObject.TrySetActive(false);
                m_txtNameTop1.text = "";
                m_txtDataTop1.text = "";
                m_levelIcon1.gameObject.TrySetActive(false);
                m_rankIcon1 .gameObject.TrySetActive(false);
            }

            // The length checks cover lists shorter than three. After ComplementList, page one
            // always has at least ten rows.
            if (m_listData.list.Length > 1 && m_listData.list[1] != null && m_listData.list[1].id > 0)
            {
                m_headPort2.gameObject.TrySetActive(true);
                m_headPort2.SetData(m_listData.list[1].icon);
                m_headPort2.gameObject.name = m_listData.list[1].id.ToString();
                m_txtNameTop2.text = m_listData.list[1].name;
                m_txtDataTop2.text = m_listData.list[1].val == -1 ? "" : m_listData.list[1].val.ToString();
                if (m_rankName.StartsWith("level"))
                {
                    m_txtDataTop2.text = "";
                    m_levelIcon2.gameObject.TrySetActive(true);
                    m_rankIcon2.gameObject.TrySetActive(false);
                    m_levelIcon2.SetData(m_listData.list[1].val);
                }
                else if (m_rankName.StartsWith("rank"))
                {
                    m_txtDataTop2.text = "";
                    m_levelIcon2.gameObject.TrySetActive(false);
                    m_rankIcon2.gameObject.TrySetActive(true);
                    bool isKing = (m_rankName.Contains("killer") ? m_listData.list[1].rank_killer_king : m_listData.list[1].rank_survivor_king) > 0;
                    m_rankIcon2.SetData(m_listData.list[1].val, isKing);
                }
                else
                {
                    m_levelIcon2.gameObject.TrySetActive(false);
                    m_rankIcon2.gameObject.TrySetActive(false);
                }
            }
            else
            {
                m_headPort2.gameObject.TrySetActive(false);
                m_txtNameTop2.text = "";
                m_txtDataTop2.text = "";
                m_levelIcon2.gameObject.TrySetActive(false);
                m_rankIcon2.gameObject.TrySetActive(false);
            }

            if (m_listData.list.Length > 2 && m_listData.list[2] != null && m_listData.list[2].id > 0)
            {
                m_headPort3.gameObject.TrySetActive(true);
                m_headPort3.SetData(m_listData.list[2].icon);
                m_headPort3.gameObject.name = m_listData.list[2].id.ToString();
                m_txtNameTop3.text = m_listData.list[2].name;
                m_txtDataTop3.text = m_listData.list[2].val == -1 ? "" : m_listData.list[2].val.ToString();
                if (m_rankName.StartsWith("level"))
                {
                    m_txtDataTop3.text = "";
                    m_levelIcon3.gameObject.TrySetActive(true);
                    m_rankIcon3 .gameObject.TrySetActive(false);
                    m_levelIcon3.SetData(m_listData.list[2].val);
                }
                else if (m_rankName.StartsWith("rank"))
                {
                    m_txtDataTop3.text = "";
                    m_levelIcon3.gameObject.TrySetActive(false);
                    m_rankIcon3 .gameObject.TrySetActive(true);
                    bool isKing = (m_rankName.Contains("killer") ? m_listData.list[2].rank_killer_king : m_listData.list[2].rank_survivor_king) > 0;
                    m_rankIcon3.SetData(m_listData.list[2].val,isKing);
                }
                else
                {
                    m_levelIcon3.gameObject.TrySetActive(false);
                    m_rankIcon3 .gameObject.TrySetActive(false);
                }
            }
            else
            {
                m_headPort3.gameObject.TrySetActive(false);
                m_txtNameTop3.text = "";
                m_txtDataTop3.text = "";
                m_levelIcon3.gameObject.TrySetActive(false);
                m_rankIcon3.gameObject.TrySetActive(false);
            }

            // The grid gets the rows from index 3 onward, so the podium players are not repeated.
            m_rankItemGrid.Data = GetListRemoveTop3(m_listData.list).ToArray();
        }
        else
        {
            m_rankItemGrid.Data = m_listData.list;
        }
        // Runs after the grid data is set because the height depends on the new ItemRenders count.
        UpdateScrollSize();
    }
    public void UpdateScrollSize()
    {
        // Scrolls back to the top. Height is 193 plus 91 per row, with a minimum of 491. For
        // example, 7 rows give 193 + 637 = 830, and 2 rows give 375, which is raised to 491.
        _scroll_rect.content.anchoredPosition = new Vector2(0, 0);
        int height = 193 + m_rankItemGrid.ItemRenders.Count * 91;
        _scroll_rect.content.sizeDelta = new Vector2(1052, height > 491 ? height : 491);
    }
    public System.Collections.Generic.List<p_ranklist_data> GetListRemoveTop3(p_ranklist_data[] arr)
    {
        var list = new List<p_ranklist_data>();
        // Starts at index 3, so an array of three or fewer rows yields an empty list.
        for(int i =3; i < arr.Length; i++)
        {
            list.Add(arr[i]);
        }
        return list;
    }
    //处理数据包
    private void HandleProto(toc_ranklist_get_list data)
    {
        // Order matters: ComplementList pads m_listData, and m_rankName and page must be set
        // before UpdateView and the row renders read them.
        m_listData = data;
        m_rankConfig = ConfigMgr.GetTextCfg<ConfigRanklist>().GetLine(data.name);
        page = data.page;
        ComplementList();

        // Removes the 7-character "_friend" suffix so friend and global views share one board
        // name.
        m_rankName = data.name.EndsWith("_friend") ? data.name.Remove(data.name.Length - 7, 7) : data.name;
        
        // Rounds up. For example, total 25 with PageSize 10 gives 2.5 and then 3 pages. A total of
        // 0 gives 0 pages and shows "1/0".
        m_maxPage = (uint)Math.Ceiling(data.total / (float)m_rankConfig.PageSize);
        m_txtPage.text = string.Format("{0}/{1}", page, m_maxPage);
        m_txtDataName.text = m_rankConfig.DataName;

        if (page == 1)
        {
            // The player's own rank is only requested with page one, and its reply is handled by
            // the overload below.
            NetLayer.Send(new tos_ranklist_get_player_rank { name = data.name });
        }
        UpdateView();
    }
    //补全排行榜
    public void ComplementList()
    {
        // Only page one is padded, up to ten rows. Each filler has id, icon and val set to -1 and
        // rank i+1. For example, 4 real rows gain 6 fillers ranked 5 to 10.
        if(m_listData.page != 1)
        {
            return;
        }
        if(m_listData.list.Length >= 10)
        {
            return;
        }
        var listArr = new List<p_ranklist_data>(m_listData.list);
        for (int i = m_listData.list.Length; i < 10; i++)
        {
            p_ranklist_data data = new p_ranklist_data();
            data.icon = -1;
            data.id = -1;
            data.name = "";
            data.rank = (uint)i + 1;
            data.val = -1;
            listArr.Add(data);
        }
        m_listData.list = listArr.ToArray();
    }
    //我的排名
    private void HandleProto(toc_ranklist_get_player_rank data)
    {
        // A rank of 0 shows the not-on-board text.
        if(data.rank == 0)
        {
            m_txtMyRank.text = string.Format("我的排名：未上榜");
        }
        else
        {
            m_txtMyRank.text = string.Format("我的排名：{0}", data.rank);
        }

        // Level boards show the local player's level from PlayerSystem rather than the reply's
        // val.
        if (m_rankName.StartsWith("level"))
        {
            m_txtMyLevel.text = "我的等级：";
            m_myLevelIcon.gameObject.TrySetActive(true);
            m_myRankIcon.gameObject.TrySetActive(false);
            m_myLevelIcon.SetData(PlayerSystem.roleData.level);
        }
        else if (m_rankName.StartsWith("rank"))
        {
            m_txtMyLevel.text = "我的段位：";
            m_myLevelIcon.gameObject.TrySetActive(false);
            m_myRankIcon.gameObject.TrySetActive(true);
            // The king flag comes from the local role data, chosen by "killer" in the name as on
            // the podium.
            bool isKing = (m_rankName.Contains("killer") ? PlayerSystem.roleData.rank_killer_king : PlayerSystem.roleData.rank_survivor_king) > 0;
            m_myRankIcon.SetData(data.val,isKing);
        }
        else
        {
            // Other boards label the value with the DataName of the config line for the reply's
            // board name.
            m_txtMyLevel.text = string.Format("我的{0}：{1}", ConfigMgr.GetTextCfg<ConfigRanklist>().GetLine(data.name).DataName, data.val);
            m_myLevelIcon.gameObject.TrySetActive(false);
            m_myRankIcon.gameObject.TrySetActive(false);
        }
    }




    //排行榜类型被切换
    private void OnTabDataGridItemSelect(object data)
    {
        
    }

    private void onValueChanged(bool isOn)
    {
        // When the two toggles swap, the one turning off returns here, so only one request is
        // sent.
        if(!isOn)
        {
            return;
        }
        // No request is sent until a board has been loaded. The filter picks the plain or
        // "_friend" name, starting at page one.
        if(!string.IsNullOrEmpty(m_rankName))
        {
            NetLayer.Send(new tos_ranklist_get_list { name = m_fiterAll.isOn ? m_rankName : string.Format("{0}_friend", m_rankName), page = 1 });
        }
    }

    private void OnClickBtnBack(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Tab index 1 returns to PanelMatching, and any other index returns to PanelMain.
        if(m_openIndex == 1)
        {
            UIManager.ShowPanel<PanelMatching>();
        }
        else
        {
            UIManager.ShowPanel<PanelMain>();
        }
    }

    private void OnClickTopHeadIcon(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The portrait's name was set to the player id in UpdateView.
        FriendModel.ViewPlayerInfo(long.Parse(target.name));
    }

    private void OnClickPreBtn(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Requests the previous page only from page 2 upward, keeping the current filter.
        if (page - 1 >= 1)
        {
            NetLayer.Send(new tos_ranklist_get_list { name = m_fiterAll.isOn ? m_rankName : string.Format("{0}_friend", m_rankName), page = page - 1 });
        }
    }

    private void OnClickNextBtn(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Requests the next page only while it does not exceed m_maxPage.
        if(page + 1 <= m_maxPage)
        {
            NetLayer.Send(new tos_ranklist_get_list { name = m_fiterAll.isOn ? m_rankName : string.Format("{0}_friend", m_rankName), page = page + 1 });
        }
    }

    private void UpdateBubble()
    {
        
    }
}
