/*
 * Renders one row of the daily mission list. OnSetData takes a mission id and looks up the
 * player's SyncMission and its ConfigMission line. When that line has a nonzero GroupId, it also
 * looks up a paired mission and shows it on a second description row. Flush chooses which of the
 * go button, claim button and done or not-done marks to show, from the status of both missions.
 * The go button only jumps when TimeCheck finds the current time inside one of the mission's daily
 * time windows, or the mission has no windows.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// MissionItem
/// </summary>
public class MissionItem : ItemRender
{
    Text m_txtMissionDesc0;
    Text m_txtMissionCount0;

    GameObject m_mission1;
    Text m_txtMissionDesc1;
    Text m_txtMissionCount1;

    Image m_imgDescBg;
    GameObject m_txtTips; 

    /// <summary>
    /// Four reward slots, rewardsObj/item0 to item3. Slot 0 shows the mission's ActivityAdd value;
    /// slots 1 to 3 show reward items.
    /// </summary>
    GameObject[] m_reward_list;

    GameObject m_btnGo;
    GameObject m_btnGetReward;
    GameObject m_imgDone;
    GameObject m_imgUnDone;

    public ConfigItemLine[] m_itemCfgs = new ConfigItemLine[2];

    SyncMission m_missionData;
    /// <summary>
    /// Null when the config has no GroupId. Flush and the claim handler test it alongside
    /// m_missionData.
    /// </summary>
    SyncMission m_parallelismMissionData;
    ConfigMissionLine missionConf;//任务表格配置信息
    ConfigMissionLine parallelismMissionConf;
    /// <summary>
    /// Smallest number of seconds from now to an upcoming window start seen by TimeCheck. It is
    /// reset to int.MaxValue on every call.
    /// </summary>
    int timeDis = 0;
    public override void Awake()
    {
        Transform trans = transform;


        m_txtMissionDesc0 = trans.Find("descObj/missionDesc/txtMissionDesc").GetComponent<Text>();
        m_txtMissionCount0 = trans.Find("descObj/missionDesc/txtMissionCount").GetComponent<Text>();

        m_mission1 = trans.Find("descObj/missionDesc1").gameObject;
        m_txtMissionDesc1 = trans.Find("descObj/missionDesc1/txtMissionDesc").GetComponent<Text>();
        m_txtMissionCount1 = trans.Find("descObj/missionDesc1/txtMissionCount").GetComponent<Text>();

        m_imgDescBg = trans.Find("desc_bg").GetComponent<Image>();
        m_txtTips = trans.Find("txt").gameObject;

        m_reward_list = new GameObject[4];
        for (int i = 0; i < m_reward_list.Length; i++)
        {
            m_reward_list[i] = trans.Find(string.Format("rewardsObj/item{0}", i)).gameObject;
        }
        m_btnGo = trans.Find("btnGo").gameObject;
        m_btnGetReward = trans.Find("btnGet").gameObject;
        ExtendFuncHelper.TrySetActive(m_btnGetReward, false);
        m_imgDone = trans.Find("imgDone").gameObject;
        m_imgUnDone = trans.Find("imgUnDone").gameObject;
        ExtendFuncHelper.TrySetActive(m_imgDone, false);
        ExtendFuncHelper.TrySetActive(m_imgUnDone, false);
        InitEvent();

    }
    /// <summary>
    /// 传进来的data:missionId 任务id
    /// </summary>
    /// <param name="data"></param>
    protected override void OnSetData(System.Object data)
    {
        // data must be a boxed int mission id; the panel fills its grid with such ints. A missing
        // mission or config line returns early and leaves the row showing its previous content.
        int missionId = (int)data;
        SyncMission mission = PlayerMissionData.singleton.GetMission(missionId);
        if (mission == null)
        {
            return;
        }
        //mission.m_iMissionId就是MissionId
        missionConf = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(mission.m_iMissionId);
        if (missionConf == null)
        {
            return;
        }
        // A nonzero GroupId names the config line of a paired mission. Its progress fills the
        // second row, and the tips text and desc_bg background are shown.
        if(missionConf.GroupId != 0)
        {
            parallelismMissionConf = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(missionConf.GroupId);
            m_parallelismMissionData = PlayerMissionData.singleton.GetMission(parallelismMissionConf.ID);
            ExtendFuncHelper.TrySetActive(m_mission1, true);
            ExtendFuncHelper.SetSprite(m_imgDescBg, ResourceManager.LoadSprite("Mission", "desc_bg"));
            m_txtMissionDesc1.text = parallelismMissionConf.Desc;
            m_txtMissionCount1.text = string.Format("{0}/{1}", m_parallelismMissionData.m_doneCount, parallelismMissionConf.Count);
            ExtendFuncHelper.TrySetActive(m_txtTips, true);
        }
        else
        {
            // Cleared so Flush and the claim handler do not see a paired mission left over from
            // earlier data set on this item.
            m_parallelismMissionData = null;
            ExtendFuncHelper.TrySetActive(m_mission1, false);
            ExtendFuncHelper.TrySetActive(m_txtTips, false);
            ExtendFuncHelper.SetSprite(m_imgDescBg, ResourceManager.LoadSprite("Mission", "desc_bg1"));
        }
        // Flush reads m_missionData and missionConf, so both must be assigned before it runs.
        m_missionData = mission;
        name = missionId.ToString();
        Flush();
        m_txtMissionDesc0.text = missionConf.Desc;
        m_txtMissionCount0.text = string.Format("{0}/{1}", m_missionData.m_doneCount, missionConf.Count);
        string rewardId = PlayerMissionData.singleton.GetMissionRewardId(missionId);
        // With no reward id, or no ConfigReward line for it, the reward slots keep their previous
        // content.
        if (rewardId != null)
        {
            ConfigRewardLine cfg;
            Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet(rewardId, out cfg);
            if (cfg != null)
            {
                SetRewardItemList(cfg.ItemList);
            }
        }
        
    }



    void InitEvent()
    {
        UGUIClickHandler.Get(m_btnGo).onPointerClick += OnClickGo;
        UGUIClickHandler.Get(m_btnGetReward).onPointerClick += OnClickGainReward;
    }
    /// <summary>
    /// 刷新
    /// </summary>
    public void Flush()
    {
        // && binds tighter than ||, so each test reads "main mission in this state, or a paired
        // mission exists and is in this state". DONE is tested first, so a claimable reward wins:
        // main GOTREWARD with paired DONE still shows the claim button.
        if (m_missionData.m_status == SyncMission.MISSION_STATE.DONE || m_parallelismMissionData != null && m_parallelismMissionData.m_status == SyncMission.MISSION_STATE.DONE)
        {
            ExtendFuncHelper.TrySetActive(m_btnGo, false);
            ExtendFuncHelper.TrySetActive(m_btnGetReward, true);
            ExtendFuncHelper.TrySetActive(m_imgDone, false);
            ExtendFuncHelper.TrySetActive(m_imgUnDone, false);
        }
        else if (m_missionData.m_status == SyncMission.MISSION_STATE.GOTREWARD || m_parallelismMissionData != null && m_parallelismMissionData.m_status == SyncMission.MISSION_STATE.GOTREWARD)
        {
            ExtendFuncHelper.TrySetActive(m_btnGo, false);
            ExtendFuncHelper.TrySetActive(m_btnGetReward, false);
            ExtendFuncHelper.TrySetActive(m_imgDone, true);
            ExtendFuncHelper.TrySetActive(m_imgUnDone, false);
        }
        else
        {
            // Neither mission is finished. A non-empty GoSystem shows the go button; otherwise the
            // not-done mark shows, so exactly one of the two is visible.
            ExtendFuncHelper.TrySetActive(m_btnGo, !ExtendFuncHelper.IsNullOrEmpty(missionConf.GoSystem));
            ExtendFuncHelper.TrySetActive(m_btnGetReward, false);
            ExtendFuncHelper.TrySetActive(m_imgDone, false);
            ExtendFuncHelper.TrySetActive(m_imgUnDone, ExtendFuncHelper.IsNullOrEmpty(missionConf.GoSystem));
        }
    }
    public void SetMissionDesc(String desc)
    {
        m_txtMissionDesc0.text = desc;
    }




    /// <summary>
    /// 设置任务图标
    /// </summary>
    /// <param name="icon"></param>
    public void SetMissionIcon(string icon)
    {
    }
    /// <summary>
    /// 点击GO跳转
    /// </summary>
    /// <param name="target"></param>
    /// <param name="eventData"></param>
    void OnClickGo(GameObject target, PointerEventData eventData)
    {
        //跳转至对应的对应方式
        string modeName = null;
        
        ConfigMissionLine missionCfg = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(m_missionData.m_iMissionId);
        if (missionCfg == null)
        {
            return;
        }
        //前往按钮
        string content = null;
        // Outside every configured time window the click does nothing.
        bool checkTime = TimeCheck(out content);
        if (!checkTime)
        {
            return;
        }
        // For these two conditions the first config parameter names the game mode to open; any
        // other condition passes a null mode.
        if (missionCfg.Cond == "game_mode" || missionCfg.Cond == "finish_game")
        {
            modeName = missionCfg.Params[0];
        }

        // If GotoPanel reports failure for the configured target, the battle panel is opened with
        // the same mode.
        if (!UIManager.GotoPanel(missionCfg.GoSystem, modeName))
        {
            UIManager.GotoPanel("battle", modeName);
        }
    }
    /// <summary>
    /// 点击领取
    /// </summary>
    /// <param name="target"></param>
    /// <param name="eventData"></param>
    void OnClickGainReward(GameObject target, PointerEventData eventData)
    {
        // The main mission is claimed when it is DONE; otherwise the paired mission is checked.
        if (m_missionData.m_status == SyncMission.MISSION_STATE.DONE)
        {
            PlayerMissionData.getMissionReward(m_missionData.m_iMissionId);
        }
        else if(m_parallelismMissionData.m_status == SyncMission.MISSION_STATE.DONE)
        {
            PlayerMissionData.getMissionReward(m_parallelismMissionData.m_iMissionId);
        }
    }
    /// <summary>
    /// 设置奖励
    /// </summary>
    /// <param name="list"></param>
    public void SetRewardItemList(ItemInfo[] list)
    {
        // Slot 0 always shows the SkillPoint sprite with the mission's ActivityAdd value.
        Image itemIcon = m_reward_list[0].transform.Find("icon").GetComponent<Image>();
        ExtendFuncHelper.SetSprite(itemIcon, ResourceManager.LoadSprite("Common", "SkillPoint"));
        Text itemNum = m_reward_list[0].transform.Find("Text").GetComponent<Text>();
        itemNum.text = missionConf.ActivityAdd.ToString();
        // Reward item i goes into slot i + 1, so the four slots hold up to three items. The icon
        // name comes from the item data.
        for (int i = 0; i < list.Length; i++)//奖励有几个就循环几次
        {
            ExtendFuncHelper.TrySetActive(m_reward_list[i+1], true);
            itemIcon = m_reward_list[i+1].transform.Find("icon").GetComponent<Image>();
            ExtendFuncHelper.SetSprite(itemIcon, ResourceManager.LoadSprite("Icon", ItemDataManager.GetItem(list[i].ID).Icon));
            itemNum = m_reward_list[i+1].transform.Find("Text").GetComponent<Text>();
            itemNum.text = list[i].cnt.ToString();
        }
        // Slots after the last item are hidden. For example, two items fill slots 1 and 2 and hide
        // slot 3.
        for (int i = list.Length+1; i < m_reward_list.Length; i++)//关闭不需要的奖励条目
        {
            ExtendFuncHelper.TrySetActive(m_reward_list[i], false);
        }
    }
    /// <summary>
    /// Turns "H:M" into that clock time today with zero seconds. For example, "20:30" gives today
    /// at 20:30:00. Both parts must parse as integers.
    /// </summary>
    private DateTime GetTime(string str)
    {
        string[] time = str.Split(':');
        int hour = int.Parse(time[0]);
        int minute = int.Parse(time[1]);
        var dateTime = TimeUtil.GetTodayTime(hour, minute, 0);
        return dateTime;
    }
    /// <summary>
    /// Returns true when the mission has no Timelimit, or when now lies inside one of its
    /// "start#end" windows. Otherwise content names a window to wait for. Example: with 10:00#11:00
    /// and 20:00#21:00 at 09:00, the result is false with "10:00-11:00". At 22:00 the second, ended
    /// window wraps to the first, which also gives "10:00-11:00".
    /// </summary>
    private bool TimeCheck(out string content)
    {
        bool suc = true;
        timeDis = int.MaxValue;
        var missionConf = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(m_missionData.m_iMissionId);
        content = "前往";
        if (missionConf == null)
        {
            return false;
        }
        if (missionConf.Timelimit == null)
        {
            return true;
        }
        for (int i = 0; i < missionConf.Timelimit.Length; i++)
        {
            string[] curTimelimit = missionConf.Timelimit[i].Split('#');
            // Entries without exactly one # are skipped and leave suc unchanged.
            if (curTimelimit.Length != 2)
            {
                continue;
            }
            var curTime = TimeUtil.GetNowTime();
            var intervalStart = GetTime(curTimelimit[0]);
            var intervalEnd = GetTime(curTimelimit[1]);
            // Both bounds are inclusive: a time equal to the start or end counts as inside.
            if (curTime < intervalStart || curTime > intervalEnd)//超出时间范围
            {
                if (curTime < intervalStart)
                {
                    // Seconds until this window starts. Content is replaced only when this start
                    // is closer than any seen so far.
                    int dis = Mathf.Abs((int)(curTime - intervalStart).TotalSeconds);
                    if (dis < timeDis)
                    {
                        content = string.Format("{0}:{1:D2}-{2}:{3:D2}", intervalStart.Hour, intervalStart.Minute, intervalEnd.Hour, intervalEnd.Minute);
                        timeDis = dis;
                    }
                }
                else
                {
                    // For a window that is already over, the following entry is shown, wrapping
                    // with modulo. A later entry in the loop may still overwrite this text.
                    int nextTest = (i + 1) % (missionConf.Timelimit.Length);
                    string[] nextTimelimit = missionConf.Timelimit[nextTest].Split('#');
                    var nextIntervalStart = GetTime(nextTimelimit[0]);
                    var nextIntervalEnd = GetTime(nextTimelimit[1]);
                    content = string.Format("{0}:{1:D2}-{2}:{3:D2}", nextIntervalStart.Hour, nextIntervalStart.Minute, nextIntervalEnd.Hour, nextIntervalEnd.Minute);
                }
                suc = false;
            }
            else//在时间范围内
            {
                suc = true;
                break;
            }
        }
        // On success content goes back to the go label, whatever earlier windows wrote.
        if (suc)
        {
            content = "前往";
        }
        return suc;
    }

    /// <summary>
    /// Raises the event that PanelDailyMissionView.InitEvent subscribes UpdateView to, so this
    /// response triggers a redraw of the whole panel.
    /// </summary>
    void HandleProto(toc_player_get_mission_reward data)
    {
        GameDispatcher.Dispatch("proxy_daily_mission_data_updated");
    }
}
