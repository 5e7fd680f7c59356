/*
 * Shows the events of one theme, passed by PanelEvent as the first show parameter. The header
 * shows either the time and intro text or an advert image. A grid lists the theme's events looked
 * up from ConfigEventList, keeps only those EventDataManger says to show, and orders them by
 * state. Each row sets its buttons, progress text and rewards from the event's config and state,
 * and forwards clicks to EventDataManger. The list is rebuilt from the stored theme whenever
 * "UI_EVENT_DATA_UPDATE" fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using UnityEngine.EventSystems;

/// <summary>
/// Pairs an event config row with the state read from EventDataManger when the list was built.
/// </summary>
public class EventListInfo
{
    public ConfigEventListLine cfg;
    public EnumEventState state;
}

public class PanelEventList : BasePanel {
    private Text m_txtTime;
    private Text m_txtIntro;
    private Image m_advertPic;
    private GameObject m_goEventTime;
    private GameObject m_goEventIntro;
    private DataGrid m_eventLisDataGrid;
    /// <summary>
    /// Scratch buckets reused by SortList; each call clears them before refilling.
    /// </summary>
    private List<EventListInfo> m_lstDid;
    private List<EventListInfo> m_lstDoing;
    private List<EventListInfo> m_lstUndo;
    private List<EventListInfo> m_lstDone;
    /// <summary>
    /// Rows currently given to the grid, rebuilt in place by UpdateEvent.
    /// </summary>
    private List<EventListInfo> m_lstEvent;
    /// <summary>
    /// Stored so UpdateEvent can rebuild the list on data updates without the show parameters.
    /// </summary>
    private ConfigEventThemeLine eventThemeLine;

	public PanelEventList() {
        SetPanelPrefabPath("UI/Event/PanelEventList");
        AddPreLoadRes("UI/Event/PanelEventList", EResType.UI);
        AddPreLoadRes("UI/Common/ItemRewardRender", EResType.UI);
	}
	
	public override void Init() {
        m_txtTime = m_tran.Find("bg/TopAdvert/EventTime/txtTime").GetComponent<Text>();
        m_txtIntro = m_tran.Find("bg/TopAdvert/EventIntro/txtIntro").GetComponent<Text>();
        m_advertPic = m_tran.Find("bg/TopAdvert/AdvertPic").GetComponent<Image>();
        m_goEventTime = m_tran.Find("bg/TopAdvert/EventTime").gameObject;
        m_goEventIntro = m_tran.Find("bg/TopAdvert/EventIntro").gameObject;
        m_eventLisDataGrid = m_tran.Find("bg/EventList/content").gameObject.AddComponent<DataGrid>();
        m_eventLisDataGrid.SetItemRender(m_tran.Find("bg/EventList/content/eventItem"), typeof(ItemEventList));
        m_eventLisDataGrid.autoSelectFirst = false;
        m_lstDid = new List<EventListInfo>();
        m_lstDoing = new List<EventListInfo>();
        m_lstUndo = new List<EventListInfo>();
        m_lstDone = new List<EventListInfo>();
        m_lstEvent = new List<EventListInfo>();
	}

	public override void InitEvent()
	{
	    AddEventListener("UI_EVENT_DATA_UPDATE", UpdateEvent);
	}
	
	public override void OnShow() {
        // Without a parameter the panel keeps whatever it showed before.
        if (!HasParams(1))
        {
            return;
        }
        eventThemeLine = m_params[0] as ConfigEventThemeLine;
        UpdateView(eventThemeLine);
	}
	
	public override void OnHide() {
	    
	}
	
	public override void OnDestroy() {
		
	}

    private void UpdateView(ConfigEventThemeLine cfg)
    {
        if (cfg == null) {
            return;
        }
        // The advert image is shown only when the theme has neither time text nor intro. For
        // example, empty TimeDec and Content with AdvertPic set show the image; any text hides it.
        bool hasTime = !string.IsNullOrEmpty(cfg.TimeDec);
        bool hasIntro = !string.IsNullOrEmpty(cfg.Content);
        bool hasAdvert = !string.IsNullOrEmpty(cfg.AdvertPic);
        ExtendFuncHelper.TrySetActive(m_goEventTime, hasTime);
        ExtendFuncHelper.TrySetActive(m_goEventIntro, hasIntro);
        ExtendFuncHelper.TrySetActive(m_advertPic.gameObject, !hasTime && !hasIntro && hasAdvert);
        if (!hasTime && !hasIntro && hasAdvert) {
            // The advert is loaded from the EventFrame atlas. If it is missing, an error is logged
            // and the image keeps its previous sprite.
            Sprite sprite = ResourceManager.LoadSprite("EventFrame", cfg.AdvertPic);
            if (sprite != null) {
                ExtendFuncHelper.SetSprite(m_advertPic, sprite);
            } else {
                Logger.Error("[ConfigEventTheme] 活动主题Id: {0}找不到对应活动广告图AdvertPic: {1}", cfg.ThemeId, cfg.AdvertPic);
            }
        } else {
            if (hasTime) {
                m_txtTime.text = cfg.TimeDec;
            }
            if (hasIntro) {
                m_txtIntro.text = cfg.Content.Replace("\\n", "\n");
            }
        }
        UpdateEvent();
    }

    /// <summary>
    /// Runs from UpdateView and from the data update event. Before a theme is set, or when it has
    /// no EventList, it does nothing.
    /// </summary>
    private void UpdateEvent()
    {
        if (eventThemeLine == null || eventThemeLine.EventList == null) {
            return;
        }
        m_lstEvent.Clear();
        for (int i = 0; i < eventThemeLine.EventList.Length; i++) {
            ConfigEventListLine cfg;
            // Ids missing from ConfigEventList are skipped, as are events isEventShow rejects.
            if (Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(eventThemeLine.EventList[i], out cfg)) {
                if (EventDataManger.isEventShow(cfg)) {
                    EventListInfo evtInfo = new EventListInfo();
                    evtInfo.cfg = cfg;
                    evtInfo.state = EventDataManger.GetEventState(cfg);
                    m_lstEvent.Add(evtInfo);
                }
            }
        }
        SortList(m_lstEvent);
        m_eventLisDataGrid.Data = m_lstEvent.ToArray();
        // Scrolls back to the first row after every rebuild.
        m_eventLisDataGrid.ShowItemOnTop(0);
    }

    /// <summary>
    /// Groups events in the order Did, Doing, Undo, Done, keeping config order inside each group.
    /// States outside these four, such as None, are dropped. Example: [A Done, B Did, C Undo, D
    /// Doing] becomes [B, D, C, A].
    /// </summary>
    private void SortList(List<EventListInfo> lst)
    {
        m_lstDid.Clear();
        m_lstDoing.Clear();
        m_lstUndo.Clear();
        m_lstDone.Clear();

        for (int i = 0; i < lst.Count; i++) {
            switch (lst[i].state) {
                case EnumEventState.Did:
                    m_lstDid.Add(lst[i]);
                    break;
                case EnumEventState.Doing:
                    m_lstDoing.Add(lst[i]);
                    break;
                case EnumEventState.Undo:
                    m_lstUndo.Add(lst[i]);
                    break;
                case EnumEventState.Done:
                    m_lstDone.Add(lst[i]);
                    break;
            }
        }
        lst.Clear();
        lst.AddRange(m_lstDid);
        lst.AddRange(m_lstDoing);
        lst.AddRange(m_lstUndo);
        lst.AddRange(m_lstDone);
    }

	#region ItemRenderer

    /// <summary>
    /// Row for one event: a goto button, a claim button, a status label, an undo marker, progress
    /// text and a reward grid.
    /// </summary>
    private class ItemEventList : ItemRender
    {
        Text m_txtGoto;
        Text m_txtGet;
        Text m_txtStatus;
        Text m_txtProgress;
        Text m_txtCondition;
        Image m_imgGoto;
        Button m_btnGoto;
        Button m_btnGet;
        GameObject m_btnStatus;
        GameObject m_btnUndo;
        DataGrid m_rewardList;

        private EventListInfo eventInfo;

        public override void Awake()
        {
            m_txtGoto = m_tran.Find("btnGoto/Label").GetComponent<Text>();
            m_txtGet = m_tran.Find("btnGet/Label").GetComponent<Text>();
            m_txtStatus = m_tran.Find("btnStatus/Label").GetComponent<Text>();
            m_txtProgress = m_tran.Find("progress").GetComponent<Text>();
            m_txtCondition = m_tran.Find("progress/condition").GetComponent<Text>();
            m_imgGoto = m_tran.Find("btnGoto").GetComponent<Image>();
            m_btnGoto = m_tran.Find("btnGoto").GetComponent<Button>();
            m_btnGet = m_tran.Find("btnGet").GetComponent<Button>();
            m_btnStatus = m_tran.Find("btnStatus").gameObject;
            m_btnUndo = m_tran.Find("btnUndo").gameObject;
            // Reward cells use the shared ItemRewardRender prefab that the panel constructor
            // preloads.
            m_rewardList = m_tran.Find("rewardList/content").gameObject.AddComponent<DataGrid>();
            m_rewardList.SetItemRender(ResourceManager.LoadUIRef("UI/Common/ItemRewardRender"), typeof(ItemRewardRender));
            m_rewardList.autoSelectFirst = false;

            // Existing handlers are removed first, so each click runs only the handlers added
            // here.
            UGUIClickHandler.Get(m_btnGoto, true).RemoveAllHandler();
            UGUIClickHandler.Get(m_btnGet, true).RemoveAllHandler();
            UGUIClickHandler.Get(m_btnGoto, true).onPointerClick += OnClickBtnGoto;
            UGUIClickHandler.Get(m_btnGet, true).onPointerClick += OnClickBtnGet;
        }

        protected override void OnSetData(object data)
        {
            EventListInfo evtInfo = data as EventListInfo;
            if (evtInfo == null) {
                return;
            }
            eventInfo = evtInfo;
            gameObject.name = evtInfo.cfg.Id.ToString();
            // Rows are reused for different events, so the goto button is re-enabled and turned
            // blue before the Doing case may disable and grey it.
            m_btnGoto.enabled = true;
            SetGray(m_imgGoto, false);
            if (evtInfo.cfg.GotoType == "GoTo")
            {
                m_txtGoto.text = "去完成";
            }
            else if (evtInfo.cfg.GotoType == "GoBuy")
            {
                m_txtGoto.text = "去购买";
            }
            else if (evtInfo.cfg.GotoType == "GoCharge")
            {
                m_txtGoto.text = "去充值";
            }
            else
            {
                m_txtGoto.text = "";
            }
            // Client events show only the goto button, when a GotoType exists, plus the condition
            // text, with blank progress.
            if (EventDataManger.isClient(evtInfo.cfg)) {
                ExtendFuncHelper.TrySetActive(m_btnGoto.gameObject, !string.IsNullOrEmpty(evtInfo.cfg.GotoType));
                ExtendFuncHelper.TrySetActive(m_btnGet.gameObject, false);
                ExtendFuncHelper.TrySetActive(m_btnStatus, false);
                ExtendFuncHelper.TrySetActive(m_btnUndo, false);
                m_txtProgress.text = " ";
                m_txtCondition.text = evtInfo.cfg.ConditionDec;
            } else if (EventDataManger.isTask(evtInfo.cfg)) {
                p_player_event data_event = EventDataManger.GetEventData(evtInfo.cfg.Id);
                switch (evtInfo.state) {
                    // A None state logs and returns early, leaving the button states and rewards
                    // from the row's previous data.
                    case EnumEventState.None:
                        Logger.Error("活动Id: {0}状态为EnumEventState.None", evtInfo.cfg.Id);
                        return;
                    case EnumEventState.Undo:
                        if (data_event == null) {
                            Logger.Log("活动Id: {0}未返回服务器数据", evtInfo.cfg.Id);
                        }
                        break;
                    case EnumEventState.Doing:
                        // A Doing event with no goto target shows the goto button as a disabled
                        // grey claim label; OnClickBtnGoto ignores clicks while it is disabled.
                        if (string.IsNullOrEmpty(evtInfo.cfg.GotoType))
                        {
                            m_txtGoto.text = "领取";
                            m_btnGoto.enabled = false;
                            SetGray(m_imgGoto, true);
                        }
                        break;
                    case EnumEventState.Did:
                        m_txtGet.text = "领取";
                        break;
                    case EnumEventState.Done:
                        if (EventDataManger.isRewardTake(evtInfo.cfg)) {
                            m_txtStatus.text = "已领取";
                        } else if (EventDataManger.isRewardMail(evtInfo.cfg)) {
                            m_txtStatus.text = "已发送邮箱";
                        }
                        break;
                }
                // Each of the four states shows exactly one of the four button objects.
                ExtendFuncHelper.TrySetActive(m_btnGoto.gameObject, evtInfo.state == EnumEventState.Doing);
                ExtendFuncHelper.TrySetActive(m_btnGet.gameObject, evtInfo.state == EnumEventState.Did);
                ExtendFuncHelper.TrySetActive(m_btnStatus, evtInfo.state == EnumEventState.Done);
                ExtendFuncHelper.TrySetActive(m_btnUndo, evtInfo.state == EnumEventState.Undo);
                // ProgressDec is a template split on '%' into three parts, where the middle part
                // is the separator. For example, "%/%" with progress 3 and total 10 renders a
                // yellow 3, "/", and a white 10, after a transparent "#" spacer. Undo rows show
                // blank progress.
                if (evtInfo.state != EnumEventState.Undo && evtInfo.cfg.ProgressDec.IndexOf('%') != -1) {
                    string[] arr = evtInfo.cfg.ProgressDec.Split('%');
                    if (arr.Length == 3) {
                        m_txtProgress.text = string.Format("<color='#00000000'>#</color><color='#FFD31CFF'>{0}</color>{1}<color='#FFFFFFFF'>{2}</color>", data_event.progress, arr[1], data_event.total);
                    }
                } else {
                    m_txtProgress.text = " ";
                }
                m_txtCondition.text = evtInfo.cfg.ConditionDec;
            } else {
                Logger.Error("[ConfigEventList] EventType: {0}未定义活动类型", evtInfo.cfg.EventType);
            }
            // The reward grid is filled only when RewardId resolves to a reward line.
            ConfigRewardLine cfgReward = ConfigMgr.GetTextCfg<ConfigReward>().GetLine(evtInfo.cfg.RewardId);
            if (cfgReward != null) {
                m_rewardList.Data = cfgReward.ItemList;
            }
        }

        private void OnClickBtnGoto(GameObject target, PointerEventData eventData)
        {
            // Clicks are ignored before data is set or while the button is disabled.
            if (eventInfo == null || !m_btnGoto.enabled) {
                return;
            }
            EventDataManger.GotoSystem(eventInfo.cfg);
        }

        private void OnClickBtnGet(GameObject target, PointerEventData eventData)
        {
            if (eventInfo == null || !m_btnGet.enabled) {
                return;
            }
            EventDataManger.GetReward(eventInfo.cfg.Id);
        }

        /// <summary>
        /// Switches a button between the grey and blue sprites of the Common atlas.
        /// </summary>
        private void SetGray(Image img, bool isGray) {
            ExtendFuncHelper.SetSprite(img, ResourceManager.LoadSprite("Common", isGray ? "btnGray" : "btnBlue4"));
        }
    }
	#endregion
}
