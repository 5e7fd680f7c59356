/*
 * Runs a custom-room lobby screen. The room leader picks a game rule and a map from two drop-down
 * lists, adds AI players and starts the match, and each of these steps sends a request through
 * NetLayer. The screen redraws from CustomRoomModel whenever "UI_UPDATE_ROOM" fires or the panel
 * is shown: UpdateView reads the current rule and map, UpdateMateView lays out the two camps for
 * that rule, and SetMate fills the seat items. ItemRoomMate draws one seat and sends seat-change
 * or remove requests, or opens a player menu. ItemRoomModelRender draws one rule or map entry and
 * highlights the one that matches the room's current state. InitEvent binds to objects that Init
 * looks up, so Init has to run first.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelCustomRoom : BasePanel
{
    /// <summary>
    /// Drop-down holding the rule list. Its activeSelf is the open/closed state that OnRuleBtnClick
    /// toggles.
    /// </summary>
    private GameObject m_objModel1;
    private GameObject m_ruleBtn;
    private GameObject m_ruleBtnArrow;
    private Text m_ruleBtnTxt;
    /// <summary>
    /// Drop-down holding the map list, toggled by OnMapBtnClick the same way.
    /// </summary>
    private GameObject m_objModel2;
    private GameObject m_mapBtn;
    private GameObject m_mapBtnArrow;
    private Text m_mapBtnTxt;
    private GameObject m_objUpClickArea1;//游戏规则点击面积
    private GameObject m_objUpClickArea2;//地图点击面积
    private DataGrid m_ruleGrid;
    private DataGrid m_mapGrid;

    /// <summary>
    /// Current rule entry. Its model field is a ConfigCustomRoom Type. OnMapBtnClick uses it to
    /// look up map names, and OnMapSelected sends it as the gamerule. UpdateView overwrites it from
    /// the room model.
    /// </summary>
    private RoomModelData model_1_selected = new RoomModelData();
    /// <summary>
    /// Current map entry. Its model field is the map's index in the rule's MapName array, stored as
    /// a string.
    /// </summary>
    private RoomModelData model_2_selected = new RoomModelData();

    /// <summary>
    /// Six seat items with camp 2, filled by SetMate from players whose pos is 1 to 6.
    /// </summary>
    public List<ItemRoomMate> m_listLeft;
    /// <summary>
    /// Four seat items with camp 1. A player's server pos is shifted by d_value to find the index
    /// in this list.
    /// </summary>
    public List<ItemRoomMate> m_listRight;
    private RectTransform m_vsTran;
    private RectTransform m_leftMateTran;
    private RectTransform m_rightMateTran;
    /// <summary>
    /// Icon that opens and closes the AI button group m_objAIBtns. Only the room leader can use it.
    /// </summary>
    private GameObject m_objShowAddAIBtns;
    private GameObject m_objAIBtns;
    private GameObject m_btnAddAISurvivor;
    private GameObject m_btnAddAIKiller;
    private GameObject m_btnAddAIAll;
    private GameObject m_objUpClickArea3;//添加AI点击面积

    private Button m_btnViewerPanel;
    private Image m_imgBtnView;
    private Text m_txtViewerNum;  
    public GameObject m_btnStart;
    /// <summary>
    /// Number of camp-2 positions that come before camp 1, set by UpdateMateView: 6 for Classic_1,
    /// otherwise 4. For example, in Classic_1 a camp-1 player at pos 7 lands in m_listRight[7 - 1 -
    /// 6], which is index 0.
    /// </summary>
    int d_value;

    #region 面板基本方法
    /// <summary>
    /// Registers the prefab and preloads both it and the MatchBg atlas. SetMate and
    /// ItemRoomModelRender later load sprites from that atlas.
    /// </summary>
    public PanelCustomRoom()
    {
        SetPanelPrefabPath("UI/CustomRoom/PanelCustomRoom");
        AddPreLoadRes("UI/CustomRoom/PanelCustomRoom", EResType.UI);
        AddPreLoadRes("Atlas/MatchBg", EResType.Atlas);
    }

    /// <summary>
    /// Finds every child by a fixed hierarchy path, so renaming a node in the prefab breaks this
    /// lookup.
    /// </summary>
    public override void Init()
    {
        m_objModel1 = m_tran.Find("bg/model").gameObject;
        m_ruleBtn = m_tran.Find("bg/modelBtn/btnModel").gameObject;
        m_ruleBtnArrow = m_tran.Find("bg/modelBtn/btnModel/imgArrow").gameObject;
        m_ruleBtnTxt = m_tran.Find("bg/modelBtn/btnModel/Text").GetComponent<Text>();
        m_objUpClickArea1 = m_tran.Find("bg/clickArea1").gameObject;

        m_objModel2 = m_tran.Find("bg/map").gameObject;
        m_mapBtn = m_tran.Find("bg/mapBtn/btnMap").gameObject;
        m_mapBtnArrow = m_tran.Find("bg/mapBtn/btnMap/imgArrow").gameObject;
        m_mapBtnTxt = m_tran.Find("bg/mapBtn/btnMap/Text").GetComponent<Text>();
        m_objUpClickArea2 = m_tran.Find("bg/clickArea2").gameObject;

        // Both lists use ItemRoomModelRender items. An entry's type field tells the renderer
        // whether it is a rule or a map.
        m_ruleGrid = m_tran.Find("bg/model/content").gameObject.AddComponent<DataGrid>();
        var item1 = m_tran.Find("bg/model/content/item").gameObject;
        m_ruleGrid.SetItemRender(item1, typeof(ItemRoomModelRender));
        m_ruleGrid.autoSelectFirst = false;
        m_mapGrid = m_tran.Find("bg/map/content").gameObject.AddComponent<DataGrid>();
        var item2 = m_tran.Find("bg/map/content/item").gameObject;
        m_mapGrid.SetItemRender(item2, typeof(ItemRoomModelRender));
        m_mapGrid.autoSelectFirst = false;

        m_vsTran = m_tran.Find("bg/imgVs").GetComponent<RectTransform>();
        m_leftMateTran = m_tran.Find("bg/TeammateList").GetComponent<RectTransform>();
        m_rightMateTran = m_tran.Find("bg/KillerList").GetComponent<RectTransform>();
        m_listLeft = new List<ItemRoomMate>();
        // Seat items are added as components at runtime. Each gets its camp and its list index,
        // which ItemRoomMate uses to work out the seat it requests.
        for (int i = 0; i < 6; i++)
        {
            var item = m_tran.Find(string.Format("bg/TeammateList/content/teammateItem{0}", i)).gameObject.AddComponent<ItemRoomMate>();
            item.camp = 2;
            item.index = i;
            m_listLeft.Add(item);
        }
        m_listRight = new List<ItemRoomMate>();
        for (int i = 0; i < 4; i++)
        {
            var item = m_tran.Find(string.Format("bg/KillerList/content/teammateItem{0}", i)).gameObject.AddComponent<ItemRoomMate>();
            item.camp = 1;
            item.index = i;
            m_listRight.Add(item);
        }

        m_objShowAddAIBtns = m_tran.Find("bg/iconAddAI").gameObject;
        m_objAIBtns = m_tran.Find("bg/addAIButton").gameObject;
        m_btnAddAISurvivor = m_tran.Find("bg/addAIButton/btnAddAISurvivor").gameObject;
        m_btnAddAIKiller = m_tran.Find("bg/addAIButton/btnAddAIKiller").gameObject;
        m_btnAddAIAll = m_tran.Find("bg/addAIButton/btnAddAll").gameObject;
        m_objUpClickArea3 = m_tran.Find("bg/clickArea3").gameObject;

        m_btnViewerPanel = m_tran.Find("bg/btnViewer").GetComponent<Button>();
        m_imgBtnView = m_tran.Find("bg/btnViewer").GetComponent<Image>();
        m_txtViewerNum = m_tran.Find("bg/btnViewer/Text").GetComponent<Text>();
        m_btnStart = m_tran.Find("bg/btnStartMatch").gameObject;
    }

    /// <summary>
    /// Each drop-down button and the click area shown with that list call the same toggle handler,
    /// so a click on the click area closes an open list.
    /// </summary>
    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_ruleBtn, true).onPointerClick += OnRuleBtnClick;
        UGUIClickHandler.Get(m_mapBtn, true).onPointerClick += OnMapBtnClick;
        m_ruleGrid.onItemSelected += OnModelSelected;
        m_mapGrid.onItemSelected += OnMapSelected;
        UGUIClickHandler.Get(m_objUpClickArea1, true).onPointerClick += OnRuleBtnClick;
        UGUIClickHandler.Get(m_objUpClickArea2, true).onPointerClick += OnMapBtnClick;
        UGUIClickHandler.Get(m_objShowAddAIBtns, true).onPointerClick += OnShowAddAIBtnsClick;
        UGUIClickHandler.Get(m_objUpClickArea3, true).onPointerClick += OnShowAddAIBtnsClick;
        UGUIClickHandler.Get(m_btnAddAISurvivor, true).onPointerClick += OnAddAiSurvivorClick;
        UGUIClickHandler.Get(m_btnAddAIKiller, true).onPointerClick += OnAddAiKillerClick;
        UGUIClickHandler.Get(m_btnAddAIAll, true).onPointerClick += OnAddAiAllClick;

        UGUIClickHandler.Get(m_btnViewerPanel, true).onPointerClick += OnShowViewerPanel;
        UGUIClickHandler.Get(m_btnStart, true).onPointerClick += OnStartGame;

        // Server-driven room changes redraw the whole panel through UpdateView.
        AddEventListener("UI_UPDATE_ROOM", UpdateView);

        // Embeds the hall chat view, opened with the arguments 2 and the team channel.
        var chatPanel = AddView<PanelChatHall>();
        ShowView(chatPanel, new object[] { 2, CHAT_CHANNEL.CC_TEAM }, false);
    }
    #endregion

    #region 按钮点击处理
    /// <summary>
    /// Sends the start request with the local player's current camp. SetMate shows the start button
    /// only to the room leader.
    /// </summary>
    private void OnStartGame(GameObject target, PointerEventData eventData)
    {
        var temp = CustomRoomModel.Instance.GetPlayer(PlayerSystem.roleId);
        var camp = temp.camp;
        var data = new tos_player_start_match
        {
            match_type = "custom",
            camp = camp
        };
        NetLayer.Send(data);
    }

    private void OnShowViewerPanel(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelCustomRoomViewer>(null, true, null, false, LayerType.TV);
    }

    //添加AI生还者
    private void OnAddAiSurvivorClick(GameObject target, PointerEventData eventData)
    {
        // Closes the AI popup and its click area before sending, so the popup does not stay open
        // after a choice.
        if (m_objAIBtns.activeSelf)
        {
            m_objUpClickArea3.TrySetActive(false);
            m_objAIBtns.TrySetActive(false);
        }
        var data = new tos_player_room_add_ai
        {
            camp = 2,
            room_id = CustomRoomModel.Instance.roomId
        };
        NetLayer.Send(data);
    }
    //添加AI监管者
    private void OnAddAiKillerClick(GameObject target, PointerEventData eventData)
    {
        // Same flow as the survivor button, but the request carries camp 1.
        if (m_objAIBtns.activeSelf)
        {
            m_objUpClickArea3.TrySetActive(false);
            m_objAIBtns.TrySetActive(false);
        }
        var data = new tos_player_room_add_ai
        {
            camp = 1,
            room_id = CustomRoomModel.Instance.roomId
        };
        NetLayer.Send(data);
    }
    //一键添加AI
    private void OnAddAiAllClick(GameObject target, PointerEventData eventData)
    {
        // One request asks for AI across the room, so no camp is sent, only the room id.
        if (m_objAIBtns.activeSelf)
        {
            m_objUpClickArea3.TrySetActive(false);
            m_objAIBtns.TrySetActive(false);
        }
        var data = new tos_player_room_all_ai
        {
            room_id = CustomRoomModel.Instance.roomId
        };
        NetLayer.Send(data);
    }
    //点开AI按钮
    private void OnShowAddAIBtnsClick(GameObject target, PointerEventData eventData)
    {
        // Non-leaders get no response. The popup and its click area are always shown or hidden
        // together.
        if (!CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId))
        {
            return;
        }
        if (m_objAIBtns.activeSelf)
        {
            m_objUpClickArea3.TrySetActive(false);
            m_objAIBtns.TrySetActive(false);
        }
        else
        {
            m_objUpClickArea3.TrySetActive(true);
            m_objAIBtns.TrySetActive(true);

        }
    }
    /// <summary>
    /// 模式按钮点击处理
    /// </summary>
    private void OnRuleBtnClick(GameObject target, PointerEventData eventData)
    {
        // Only the leader can open the list. The map list is closed and its arrow reset first, so
        // at most one list is open at a time.
        if (!CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId))
        {
            return;
        }
        m_objUpClickArea2.TrySetActive(false);
        m_objModel2.TrySetActive(false);
        m_mapBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;

        if (m_objModel1.activeSelf)
        {
            m_objUpClickArea1.TrySetActive(false);
            m_objModel1.TrySetActive(false);
            m_ruleBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;
        }
        else
        {
            m_objUpClickArea1.TrySetActive(true);
            m_objModel1.TrySetActive(true);
            // The arrow turns 180 degrees while the list is open and goes back to zero when it
            // closes.
            m_ruleBtnArrow.GetRectTransform().localEulerAngles = new Vector3(0, 0, 180);

            // Rebuilds the list from every ConfigCustomRoom line each time it opens. Each entry's
            // model is the config Type, which is the value sent as gamerule and compared against
            // the room's gameRule.
            var datas = new List<RoomModelData>();
            var confs = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().All;
            for (int i = 0; i < confs.Length; i++)
            {
                RoomModelData temp = new RoomModelData();
                temp.type = RoomModelType.Model;
                temp.name = confs[i].Name;
                temp.model = confs[i].Type;
                datas.Add(temp);
            }
            m_ruleGrid.Data = datas.ToArray();
        }
    }

    /// <summary>
    /// 地图按钮点击处理
    /// </summary>
    private void OnMapBtnClick(GameObject target, PointerEventData eventData)
    {
        if (!CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId))
        {
            return;
        }
        // Mirrors OnRuleBtnClick with the two lists swapped: the rule list closes before the map
        // list toggles.
        m_objUpClickArea1.TrySetActive(false);
        m_objModel1.TrySetActive(false);
        m_ruleBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;

        if (m_objModel2.activeSelf)
        {
            m_objUpClickArea2.TrySetActive(false);
            m_objModel2.TrySetActive(false);
            m_mapBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;
        }
        else
        {
            m_objUpClickArea2.TrySetActive(true);
            m_objModel2.TrySetActive(true);
            m_mapBtnArrow.GetRectTransform().localEulerAngles = new Vector3(0, 0, 180);

            var datas = new List<RoomModelData>();
            // The map names come from the rule held in model_1_selected. Each entry's model is its
            // array index as text, so the third name gets "2", which ItemRoomModelRender parses
            // back to compare with mapIndex.
            var names = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(model_1_selected.model).MapName;
            for (int i = 0; i < names.Length; i++)
            {
                RoomModelData temp = new RoomModelData();
                temp.type = RoomModelType.Map;
                temp.name = names[i];
                temp.model = i.ToString();
                datas.Add(temp);
            }
            m_mapGrid.Data = datas.ToArray();
        }
    }
    #endregion

    #region 响应游戏规则选择
    private void OnModelSelected(object renderData)
    {
        // A null selection is ignored and the list stays open.
        if (renderData == null)
            return;
        m_objUpClickArea1.TrySetActive(false);
        m_objModel1.TrySetActive(false);
        m_ruleBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;

        model_1_selected = renderData as RoomModelData;

        // Changing the rule resets the map to the first entry of the new rule's MapName, so the
        // request sends map_id "0".
        var mapNames = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(model_1_selected.model).MapName;
        var select2 = new RoomModelData();
        select2.type = RoomModelType.Map;
        select2.name = mapNames[0];
        select2.model = "0";
        model_2_selected = select2;

        var gameRule = model_1_selected.model;

        var data = new tos_player_room_choose_gamerule
        {
            room_id = CustomRoomModel.Instance.roomId,
            gamerule = gameRule,
            map_id = "0"
        };
        NetLayer.Send(data);
        // UpdateView redraws from CustomRoomModel, so it also replaces model_1_selected with the
        // rule stored there.
        UpdateView();
    }
    #endregion

    #region 响应地图选择
    private void OnMapSelected(object renderData)
    {
        if (renderData == null)
            return;
        m_objUpClickArea2.TrySetActive(false);
        m_objModel2.TrySetActive(false);
        m_mapBtnArrow.GetRectTransform().localEulerAngles = Vector3.zero;

        model_2_selected = renderData as RoomModelData;

        // Keeps the current rule and sends only the newly picked map index.
        var gameRule = model_1_selected.model;

        var data = new tos_player_room_choose_gamerule
        {
            room_id = CustomRoomModel.Instance.roomId,
            gamerule = gameRule,
            map_id = model_2_selected.model
        };
        NetLayer.Send(data);
    }
    #endregion

    #region 响应屏幕任意界面。
    /// <summary>
    /// Switches to the main panel, tells the server this player is leaving the room, then hides
    /// this panel.
    /// </summary>
    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
        NetLayer.Send(new tos_player_leave_room
        {
            room_id = CustomRoomModel.Instance.roomId
        });
        HidePanel();
    }
    #endregion

    public override void OnDestroy()
    {

    }

    public override void OnHide()
    {
        // Closes the small chat panel if it is open.
        if (UIManager.IsOpen<PanelChatSmall>())
        {
            UIManager.GetPanel<PanelChatSmall>().HidePanel();
        }
        UIManager.ShowMiniTipPanel(null, Vector2.zero);
        // The invite-info panel is hidden unless the match-room panel is open.
        if (!UIManager.IsOpen<PanelMatchRoom>())
        {
            UIManager.GetPanel<PanelInviteInfo>().HidePanel();
        }
    }

    /// <summary>
    /// Opens the invite-info panel, redraws the room, sends false on "ui_show_btn_group", and
    /// closes any of the listed panels that are open.
    /// </summary>
    public override void OnShow()
    {
        UIManager.PopPanel<PanelInviteInfo>();
        UpdateView();
        GameDispatcher.Dispatch<bool>("ui_show_btn_group", false);

        if (UIManager.IsOpen<PanelChatSmall>())
        {
            UIManager.GetPanel<PanelChatSmall>().HidePanel();
        }

        if (UIManager.IsOpen<PanelMatchRoom>())
        {
            UIManager.GetPanel<PanelMatchRoom>().HidePanel();
        }
        if (UIManager.IsOpen<PanelEvent>())
        {
            UIManager.GetPanel<PanelEvent>().HidePanel();
        }
        if (UIManager.IsOpen<PanelEventList>())
        {
            UIManager.GetPanel<PanelEventList>().HidePanel();
        }
        if (UIManager.IsOpen<PanelMonthSign>())
        {
            UIManager.GetPanel<PanelMonthSign>().HidePanel();
        }
        if (UIManager.IsOpen<PanelSelectCamp>())
        {
            UIManager.GetPanel<PanelSelectCamp>().HidePanel();
        }
    }

    /// <summary>
    /// 显示当前模式和地图
    /// </summary>
    public void UpdateView()
    {
        // Reads the config line for the room's current rule. Its Name becomes the rule button
        // label, and the map label comes from the room model's mapIndex.
        var conf = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(CustomRoomModel.Instance.gameRule);
        m_ruleBtnTxt.text = conf.Name;
        var temp = new RoomModelData();
        temp.type = RoomModelType.Model;
        temp.name = conf.Name;
        temp.model = conf.Type;
        model_1_selected = temp;
        m_mapBtnTxt.text = CustomRoomModel.Instance.GetMapName(CustomRoomModel.Instance.mapIndex);
        UpdateMateView();
    }

    //更新队伍信息
    public void UpdateMateView()
    {
        // Classic_1 shows six camp-2 seats and two camp-1 seats; any other rule shows four of
        // each. The lists and the VS image are moved to fit the seats that are visible.
        if (CustomRoomModel.Instance.gameRule.Equals("Classic_1"))//是否是标准模式
        {
            m_leftMateTran.anchoredPosition = new Vector2(-381, -19);
            m_rightMateTran.anchoredPosition = new Vector2(157, -19);
            m_vsTran.anchoredPosition = new Vector2(-36f, 8f);
            m_listLeft[4].gameObject.TrySetActive(true);
            m_listLeft[5].gameObject.TrySetActive(true);
            m_listRight[2].gameObject.TrySetActive(false);
            m_listRight[3].gameObject.TrySetActive(false);
            d_value = 6;
        }
        else
        {
            m_leftMateTran.anchoredPosition = new Vector2(-468, -19);
            m_rightMateTran.anchoredPosition = new Vector2(82, -19);
            m_vsTran.anchoredPosition = new Vector2(-191f, 8f);

            m_listLeft[4].gameObject.TrySetActive(false);
            m_listLeft[5].gameObject.TrySetActive(false);
            m_listRight[2].gameObject.TrySetActive(true);
            m_listRight[3].gameObject.TrySetActive(true);
            d_value = 4;
            
        }
        // SetMate must run after d_value is set, because it uses d_value to index the camp-1 list.
        SetMate();
    }

    public void SetMate()
    {
        // Becomes true when the local player is among the camp-3 entries, which chooses the viewer
        // button sprite.
        bool isInvited = false;
        // Every seat is reset to empty first, so seats that players have left show as empty after
        // the redraw.
        for (int i = 0; i < m_listLeft.Count; i++)
        {
            m_listLeft[i].SetData(null);
        }
        for (int i = 0; i < m_listRight.Count; i++)
        {
            m_listRight[i].SetData(null);
        }

        int watcherCount = 0;
        for (int i = 0; i < CustomRoomModel.Instance.RoomMateList.Count; i++)
        {
            RoomPlayer temp = CustomRoomModel.Instance.RoomMateList[i];
            if (temp.camp == 2)
            {
                // pos is 1-based across both camps, so a camp-2 player at pos 1 goes to index 0.
                m_listLeft[temp.pos - 1].SetData(temp);
            }
            else if (temp.camp == 1)
            {
                // Camp-1 positions come after the camp-2 ones. For example, outside Classic_1, pos
                // 5 maps to 5 - 1 - 4, which is index 0.
                m_listRight[temp.pos - 1 - d_value].SetData(temp);
            }
            else if (temp.camp == 3)//观战者
            {
                // Camp-3 players get no seat. They are only counted for the viewer label.
                watcherCount++;
                if (PlayerSystem.roleId == temp.playerid)
                {
                    isInvited = true;
                }
            }
        }
        
        // Shows the viewer count against a fixed limit of 10, for example "3/10".
        m_txtViewerNum.text = string.Format("{0}/10", watcherCount);
        // Uses custom_btn1 while the local player is counted among the camp-3 players, otherwise
        // custom_btn2.
        m_imgBtnView.SetSprite(isInvited ? ResourceManager.LoadSprite("MatchBg", "custom_btn1"):ResourceManager.LoadSprite("MatchBg", "custom_btn2"));

        m_btnStart.TrySetActive(CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId));
    }



    /// <summary>
    /// When the room is dismissed, shows a tip, returns to the main panel and hides this one.
    /// </summary>
    private void HandleProto(toc_player_dismiss_room data)
    {
        TipsManager.Instance.showTips("房主已解散房间");
        UIManager.ShowPanel<PanelMain>();
        HidePanel();
    }

}


/// <summary>
/// Draws one seat. camp and index are set by PanelCustomRoom.Init and decide which seat a click
/// requests.
/// </summary>
public class ItemRoomMate : ItemRender
{
    private Image m_imgInviteIcon;
    private Text mTxtName;
    private LevelIcon m_levelIcon;
    private headPortrait m_headPortrait;
    private GameObject m_objRemove;
    private GameObject mLeaderGo;
    private RoomPlayer mData;
    public int camp;
    public int index;

    /// <summary>
    /// A click on the head portrait or on the item itself goes to OnClickGo. The close button goes
    /// to OnClickRemoveAi.
    /// </summary>
    public override void Awake()
    {
        m_imgInviteIcon = m_tran.Find("imgLock").GetComponent<Image>();
        mTxtName = m_tran.Find("Text").GetComponent<Text>();
        m_levelIcon = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();
        mLeaderGo = m_tran.Find("headPortrait/isLeader").gameObject;
        m_objRemove = m_tran.Find("btnClose").gameObject;

        UGUIClickHandler.Get(m_headPortrait.gameObject, true).onPointerClick += OnClickGo;
        UGUIClickHandler.Get(gameObject, true).onPointerClick += OnClickGo;
        UGUIClickHandler.Get(m_objRemove, true).onPointerClick +=  OnClickRemoveAi;
    }

    protected override void OnSetData(object data)
    {
        // If SetData arrives before Awake has run, Awake is called here so the child references
        // exist.
        if (mTxtName == null)
            Awake();
        // A null seat is drawn as empty, with an invite icon chosen by this item's camp and no
        // leader, remove button or level icon.
        if (data == null)
        {
            mData = null;
            mTxtName.text = "空位";
            m_imgInviteIcon.gameObject.TrySetActive(true);
            m_imgInviteIcon.SetSprite(ResourceManager.LoadSprite("Common", camp == 1 ? "invite_killer" : "invite_survivor"));
            mLeaderGo.TrySetActive(false);
            m_objRemove.TrySetActive(false);
            m_levelIcon.gameObject.TrySetActive(false);
        }
        else
        {
            mData = data as RoomPlayer;         
            // playerid 0 is drawn as an invite prompt instead of a player.
            if (mData.playerid != 0)
            {
                m_imgInviteIcon.gameObject.TrySetActive(false);

                // A negative player id shows head icon 99 instead of the player's icon.
                m_headPortrait.SetData(mData.playerid < 0 ? 99 : mData.icon);
                    
                mTxtName.text = mData.name;
                mLeaderGo.TrySetActive(CustomRoomModel.Instance.IsRoomLeader(mData.playerid));
                m_levelIcon.SetData(mData.level);
                m_levelIcon.gameObject.TrySetActive(true);
                // The remove button appears only for negative ids, and only when the local player
                // leads the room.
                m_objRemove.TrySetActive(mData.playerid < 0 && CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId));
            }
            else
            {  
                mTxtName.text = "点击右侧面板\n邀请队友";
                m_imgInviteIcon.gameObject.TrySetActive(true);
                // The invite sprite here depends on TeamModel's camp, not on this seat's camp.
                m_imgInviteIcon.SetSprite(ResourceManager.LoadSprite("Common", TeamModel.Instance.Camp == 1 ? "invite_killer" : "invite_survivor"));

                mLeaderGo.TrySetActive(false);
                m_levelIcon.gameObject.TrySetActive(false);
            }
        }
    }

    private void OnClickGo(GameObject target, PointerEventData eventData)
    {
        // Clicking an empty seat asks to move there. Camp-1 seats are offset by PlayerMax[1] from
        // the rule config, and the sent pos is 1-based. For example, if PlayerMax[1] is 4, camp-1
        // index 0 becomes realIndex 4 and pos 5.
        if (mData == null)
        {
            var pos = Logic.ConfigMgr.GetTextCfg<ConfigCustomRoom>().GetLine(CustomRoomModel.Instance.gameRule);
            var realIndex = camp == 1 ? pos.PlayerMax[1] + index : index;
            var data = new tos_player_room_change_camp
            {
                camp = camp,
                pos = realIndex+1,
            };
            NetLayer.Send(data);
        }
        else
        {
            // Only positive ids open a menu. The leader gets a kick option for players other than
            // themselves; everyone else gets the info option only. The menu opens 6 units to the
            // right of the clicked object.
            if (mData.playerid > 0)
            {
                string[] contents;
                if (CustomRoomModel.Instance.IsRoomLeader(PlayerSystem.roleId) && mData.playerid != PlayerSystem.roleId)
                {
                    contents = new string[] { PopMenuItem.KickRoomOut, PopMenuItem.CheckInfo };
                    PopMenu.ShowPopMenu(mData.playerid, target.transform.position + new Vector3(6, 0, 0), contents);
                    return;
                }
                contents = new string[] { PopMenuItem.CheckInfo };
                PopMenu.ShowPopMenu(mData.playerid, target.transform.position + new Vector3(6, 0, 0), contents);
            }
        }
    }

    private void OnClickRemoveAi(GameObject target, PointerEventData eventData)
    {
        // Nothing is sent for an empty seat or a playerid 0 seat. Otherwise the seat's camp and
        // player id go to the server.
        if (mData != null && mData.playerid != 0)
        {
            var data = new tos_player_remove_room_player
            {
                room_id = CustomRoomModel.Instance.roomId,
                camp = camp,
                playerid = mData.playerid
            };
            NetLayer.Send(data);
        }
    }
}

/// <summary>
/// Draws one entry in the rule or map list and marks the entry that matches the room's current
/// state.
/// </summary>
public class ItemRoomModelRender : ItemRender
{
    public Text m_txtName;
    public GameObject arrow;
    public Toggle toggle;
    public Image m_imgBg;
    /// <summary>
    /// The arrow child is optional. When it is missing, the arrow field stays null and OnSetData
    /// skips rotating it.
    /// </summary>
    public override void Awake()
    {       
        m_txtName = m_tran.Find("Label").GetComponent<Text>();
        m_imgBg = m_tran.Find("Background").GetComponent<Image>();
        var tempArrow = m_tran.Find("arrow");
        if (tempArrow != null)
            arrow = tempArrow.gameObject;

        toggle = m_tran.GetComponent<Toggle>();

    }

    protected override void OnSetData(object data)
    {
        var info = data as RoomModelData;
        m_txtName.text = info.name;
        
        if (arrow != null)
        {
            arrow.GetRectTransform().localEulerAngles = new Vector3(0, 0, 90);
        }
        // A rule entry counts as selected when its Type equals the room's gameRule. A map entry
        // counts as selected when its parsed index equals the room's mapIndex. For example, the
        // entry with model "2" is highlighted when mapIndex is 2.
        var isSelect =  ((info.type == RoomModelType.Model && info.model == CustomRoomModel.Instance.gameRule) || (info.type == RoomModelType.Map && int.Parse(info.model) == CustomRoomModel.Instance.mapIndex));
        // The selected entry gets the custom_bg3 background and every other entry gets custom_bg2.
        m_imgBg.SetSprite(ResourceManager.LoadSprite("MatchBg", isSelect? "custom_bg3":"custom_bg2"));
    }
}
