/*
 * Renders one level node on the grow-up mission path from a ConfigGrowUpMissionLine. It places the
 * node left or right by SortID parity and draws the connecting line filled once the player has
 * reached NextLevel. It also shows up to three stars that reflect the level's mission states.
 * UpdateStars reads gMission set by OnSetData and runs again on each
 * "proxy_growup_mission_data_updated" event; Awake adds that listener and OnDestroy removes it. A
 * click on either icon flips isSelect and dispatches "ui_panelgrowupmission_updateselect" with
 * this item, and the panel answers by calling Select to swap the icon sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GrowUpLevelItem : ItemRender
{
    private GameObject m_goMission;
    private Image m_imgIcon0;
    private Image m_imgIcon1;
    private Image m_imgLine0;
    private Image m_imgLine1;
    private Image m_imgStar0;
    private Image m_imgStar1;
    private Image m_imgStar2; 
    private Text m_txtLevel;
    private GameObject m_objBubble;
    /// <summary>
    /// Task i of the level maps to star i here, because UpdateStars indexes this list by task
    /// position in the order the stars are added in Awake.
    /// </summary>
    private List<Image> m_starsList = new List<Image>();
    private RectTransform m_tranStars; 

    /// <summary>
    /// Anchored positions for the star group; OnSetData picks vRight for right-side nodes and vLeft
    /// otherwise.
    /// </summary>
    private Vector3 vLeft = new Vector3(-145,-138,0);
    private Vector3 vRight = new Vector3(170,-138,0);

    public ConfigGrowUpMissionLine gMission;
    /// <summary>
    /// isRight comes from SortID parity. isOpen is true once the role level reaches Level. isSelect
    /// is flipped only by clicks; Select uses its own argument and leaves this field as it is.
    /// </summary>
    private bool isRight = false;
    private bool isOpen = false;
    private bool isSelect = false;

    public override void Awake()
    {
        var trans = transform;
        m_imgIcon0 = trans.Find("icon0").GetComponent<Image>();
        m_imgIcon1 = trans.Find("icon1").GetComponent<Image>();
        m_imgLine0 = trans.Find("line0").GetComponent<Image>();
        m_imgLine1 = trans.Find("line1").GetComponent<Image>();

        m_tranStars = trans.Find("starsObj").GetComponent<RectTransform>();
        m_imgStar0 = trans.Find("starsObj/iconStar0").GetComponent<Image>();
        m_imgStar1 = trans.Find("starsObj/iconStar1").GetComponent<Image>();
        m_imgStar2 = trans.Find("starsObj/iconStar2").GetComponent<Image>();
        m_objBubble = trans.Find("starsObj/bubble").gameObject;
        m_starsList.Add(m_imgStar0);
        m_starsList.Add(m_imgStar1);
        m_starsList.Add(m_imgStar2);

        m_txtLevel = trans.Find("starsObj/txtLevel").GetComponent<Text>();
        // Listeners are added only once, here; the data listener is removed in OnDestroy through
        // Destroy.
        InitEvent();
    }

    protected override void OnSetData(object data)
    {
        gMission = data as ConfigGrowUpMissionLine;
        // Data of any other type returns here and leaves the previous level's visuals in place.
        if (gMission == null)
        {
            return;
        }
        gameObject.name = gMission.Level.ToString();
        // Example: Level 10 with role level 12 gives isOpen true; with role level 8 it is false.
        isOpen = (gMission.Level <= PlayerSystem.roleData.level) ;

        // Both icons go back to the unselected sprite each time data is set, so a reused render
        // does not keep an old highlight.
        ExtendFuncHelper.SetSprite(m_imgIcon0, ResourceManager.LoadSprite("Mission", "icon_unSelect_trojan"));
        ExtendFuncHelper.SetSprite(m_imgIcon1, ResourceManager.LoadSprite("Mission", "icon_unSelect_trojan"));
        m_txtLevel.text = gMission.Level.ToString();
        // Example: SortID 4 shows icon0, line0 and vRight; SortID 3 shows icon1, line1 and vLeft.
        isRight = (gMission.SortID % 2 == 0);

        ExtendFuncHelper.TrySetActive(m_imgIcon0.gameObject, isRight);
        ExtendFuncHelper.TrySetActive(m_imgIcon1.gameObject, !isRight);

        ExtendFuncHelper.TrySetActive(m_imgLine0.gameObject, isRight);
        ExtendFuncHelper.TrySetActive(m_imgLine1.gameObject, !isRight);

        m_tranStars.anchoredPosition = isRight?vRight:vLeft;

        if (isOpen) {
            // An open node draws its line filled only when NextLevel is also reached. Example:
            // Level 10, NextLevel 15 and role level 12 give an open node with an empty line.
            ExtendFuncHelper.SetSprite(m_imgLine0, ResourceManager.LoadSprite("Mission", gMission.NextLevel <= PlayerSystem.roleData.level ? "trojan_line" : "trojan_line_null"));
            ExtendFuncHelper.SetSprite(m_imgLine1, ResourceManager.LoadSprite("Mission", gMission.NextLevel <= PlayerSystem.roleData.level ? "trojan_line" : "trojan_line_null"));
        }
        else
        {
            ExtendFuncHelper.SetSprite(m_imgLine0, ResourceManager.LoadSprite("Mission", "trojan_line_null"));
            ExtendFuncHelper.SetSprite(m_imgLine1, ResourceManager.LoadSprite("Mission", "trojan_line_null"));
        }

        UpdateStars();
    }

    public void UpdateStars()
    {
        // Loads this level's mission config lines; each task's live state is looked up by its ID
        // below.
        var tasks = PlayerMissionData.singleton.GetLevelMissionTaskArr(gMission.Level);

        bool showBubble = false;

        for (int i = 0; i < tasks.Length; i++)
        {
            var taskData = PlayerMissionData.singleton.GetMission(tasks[i].ID);
            // Claimed tasks show a full star. Done but unclaimed tasks show an empty star and turn
            // the bubble on. Tasks with no record or any other state show an empty star.
            if (taskData != null && taskData.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                ExtendFuncHelper.SetSprite(m_starsList[i], ResourceManager.LoadSprite("Common", "starFull"));
            }
            else if (taskData != null && taskData.m_status == SyncMission.MISSION_STATE.DONE)
            {
                showBubble = true;
                ExtendFuncHelper.SetSprite(m_starsList[i], ResourceManager.LoadSprite("Common", "starEmpty"));
            }
            else
            {
                ExtendFuncHelper.SetSprite(m_starsList[i], ResourceManager.LoadSprite("Common", "starEmpty"));
            }
        }

        // The bubble is visible when at least one task of this level is done but not yet claimed.
        ExtendFuncHelper.TrySetActive(m_objBubble, showBubble);
    }

    private void InitEvent()
    {
        UGUIClickHandler.Get(m_imgIcon0).onPointerClick += OnClickGo;
        UGUIClickHandler.Get(m_imgIcon1).onPointerClick += OnClickGo;
        GameDispatcher.AddEventListener("proxy_growup_mission_data_updated", UpdateStars);
    }

    private void Destroy()
    {
        GameDispatcher.RemoveEventListener("proxy_growup_mission_data_updated", UpdateStars);
    }

    private void OnDestroy()
    {
        Destroy();
    }

    private void OnClickGo(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A locked node only shows a tip and keeps its selection flag unchanged.
        if (!isOpen)
        {
            TipsManager.Instance.showTips("尚未达到开放等级");
            return;
        }
        isSelect = !isSelect;

        // The panel's SelectLevelItem receives this event and decides whether to highlight this
        // item.
        GameDispatcher.Dispatch<bool, GrowUpLevelItem>("ui_panelgrowupmission_updateselect", isSelect, this);
    }

    public void Select(bool isSelect)
    {
        // Locked nodes ignore highlight requests, so they keep the unselected sprite that
        // OnSetData set.
        if (!isOpen) {
            return;
        }
        if (isSelect) {
            ExtendFuncHelper.SetSprite(m_imgIcon0, ResourceManager.LoadSprite("Mission", "icon_select_trojan"));
            ExtendFuncHelper.SetSprite(m_imgIcon1, ResourceManager.LoadSprite("Mission", "icon_select_trojan"));
        } else {
            ExtendFuncHelper.SetSprite(m_imgIcon0, ResourceManager.LoadSprite("Mission", "icon_unSelect_trojan"));
            ExtendFuncHelper.SetSprite(m_imgIcon1, ResourceManager.LoadSprite("Mission", "icon_unSelect_trojan"));
        }
    }
}
