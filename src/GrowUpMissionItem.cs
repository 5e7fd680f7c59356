/*
 * Renders one mission row from a ConfigMissionLine, merged with the player's SyncMission record
 * from PlayerMissionData. OnSetData fills the title, the description with a done/total counter and
 * the button states by mission status. It takes the reward icon, frame and count from the first
 * item of the mission's reward config. The reward click sends a claim request only for a DONE
 * record. The go click first passes TimeCheck, which tests the mission's daily "H:M#H:M" windows,
 * then opens the configured panel and falls back to "battle".
 */
using UnityEngine;
using UnityEngine.UI;

public class GrowUpMissionItem : ItemRender
{
    private GameObject m_goMission;
    private Text m_txtTitle;
    private Text m_txtDesc;
    private Button m_btnGetReward;
    private Text m_txtGetReward;
    private Button m_btnGo;
    private Image m_imgIcon;
    private Image m_imgIconFrame;
    private Text m_txtNum;
    private GameObject m_notOpen;
    private SyncMission m_missionData;
    private ConfigMissionLine m_missionConf;
    private bool isOpen = false;
    /// <summary>
    /// Smallest number of seconds until an upcoming window start seen by TimeCheck; each check
    /// resets it to int.MaxValue.
    /// </summary>
    private int timeDis = 0;
    public override void Awake()
    { 
        var trans = transform;
        m_imgIcon = trans.Find("ItemGoods/Image").GetComponent<Image>();
        m_txtNum = trans.Find("ItemGoods/Text").GetComponent<Text>();
        m_imgIconFrame = trans.Find("ItemGoods").GetComponent<Image>();
        m_txtTitle = trans.Find("txtTitle").GetComponent<Text>();
        m_txtDesc = trans.Find("desc").GetComponent<Text>();
        m_btnGetReward = trans.Find("btnGet").GetComponent<Button>();
        m_txtGetReward = trans.Find("btnGet/Text").GetComponent<Text>();
        m_btnGo = trans.Find("btnGo").GetComponent<Button>();
        m_notOpen = trans.Find("notOpen").gameObject;
        InitEvent();
    }

    protected override void OnSetData(object data)
    {
        m_missionConf = data as ConfigMissionLine;
        if (m_missionConf == null)
        {
            return;
        }
        // Null when the player has no record for this mission; the else branch below handles that
        // case.
        SyncMission missionData = PlayerMissionData.singleton.GetMission(m_missionConf.ID);

        // GroupId is compared with the role level as the unlock level for this row.
        isOpen =  (m_missionConf.GroupId <= PlayerSystem.roleData.level);

        // Buttons start visible by isOpen only; when a record exists the status branches below
        // override both.
        ExtendFuncHelper.TrySetActive(m_notOpen, false);
        ExtendFuncHelper.TrySetActive(m_btnGetReward.gameObject, isOpen);
        ExtendFuncHelper.TrySetActive(m_btnGo.gameObject, isOpen);

        m_txtTitle.text = m_missionConf.Name;
        if (missionData != null)
        {
            // "level_up" missions show the bare description; all others append a done/total
            // counter.
            if (m_missionConf.Cond != null && m_missionConf.Cond.Equals("level_up"))
            {
                m_txtDesc.text = m_missionConf.Desc;
            }
            else
            {
                // Example: Desc "Win games", 2 done of 5, gives "Win games" and "2/5" on the next
                // line.
                m_txtDesc.text = string.Format("{0}\n{1}/{2}", m_missionConf.Desc, missionData.m_doneCount, missionData.m_configCount);
            }
            
            // DONE shows an active, ungrayed claim button and hides Go.
            if (missionData.m_status == SyncMission.MISSION_STATE.DONE)
            {
                ExtendFuncHelper.TrySetActive(m_btnGetReward.gameObject, true);
                m_btnGetReward.enabled = true;
                Util.SetGoGrayShader(m_btnGetReward.gameObject, false);
                m_txtGetReward.text = "点击领取";
                ExtendFuncHelper.TrySetActive(m_btnGo.gameObject,false);
            }
            else if (missionData.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                // A claimed reward keeps the button visible but disabled and grayed, with Go
                // hidden.
                ExtendFuncHelper.TrySetActive(m_btnGetReward.gameObject, true);
                m_btnGetReward.enabled = false;
                Util.SetGoGrayShader(m_btnGetReward.gameObject, true);
                m_txtGetReward.text = "已领取";
                ExtendFuncHelper.TrySetActive(m_btnGo.gameObject, false);
            }
            else
            {
                // Any other recorded state hides both buttons, so Go stays visible only for open
                // rows with no record.
                ExtendFuncHelper.TrySetActive(m_btnGetReward.gameObject, false);
                ExtendFuncHelper.TrySetActive(m_btnGo.gameObject, false);
            }
        }
        else
        {
            if (m_missionConf.Cond != null && m_missionConf.Cond.Equals("level_up"))
            {
                m_txtDesc.text = m_missionConf.Desc;
            }
            else
            {
                // This branch runs only when missionData is null, so the count is taken
                // from the config line.
                m_txtDesc.text = string.Format("{0}\n{1}/{2}", m_missionConf.Desc, 0, m_missionConf.Count);
            }
        }
        // Kept for OnClickGainReward, which checks its status again at click time.
        m_missionData = missionData;
        gameObject.name = m_missionConf.ID.ToString();
        // 设置道具图片
        string reward = m_missionConf.RewardId;
        // Only the first item of the reward line is shown, with its icon, a frame sprite chosen by
        // its Grade and its count.
        if (reward != null)
        {
            ConfigRewardLine rewardLineCfg;
            Logic.ConfigMgr.GetTextCfg<ConfigReward>().TryGet(reward, out rewardLineCfg);
            if (rewardLineCfg != null)
            {
                ConfigItemLine cfg = ItemDataManager.GetItem(rewardLineCfg.ItemList[0].ID);
                ExtendFuncHelper.SetSprite(m_imgIcon, ResourceManager.LoadSprite("Icon", cfg.Icon));
                ExtendFuncHelper.SetSprite(m_imgIconFrame, ResourceManager.LoadSprite("Common", string.Format("item_cell_bg_{0}", cfg.Grade)));
                m_txtNum.text = rewardLineCfg.ItemList[0].cnt.ToString();
            }
        }
    }

    private void InitEvent()
    {
        UGUIClickHandler.Get(m_btnGo).onPointerClick += OnClickGo;
        UGUIClickHandler.Get(m_btnGetReward).onPointerClick += OnClickGainReward;
    }

    private void OnClickGainReward(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Clicks on a claimed or unfinished mission send nothing.
        if (m_missionData != null && m_missionData.m_status == SyncMission.MISSION_STATE.DONE)
            PlayerMissionData.getMissionReward(m_missionData.m_iMissionId);
    }

    private void OnClickGo(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        string roomId = null;

        //跳转相关配置
        ConfigMissionLine line = m_missionConf;
        if (null == line)
        {
            return;
        }

        string timeStr = null;
        // Navigation is blocked outside every time window; the label TimeCheck returns is not used
        // here.
        if (!TimeCheck(out timeStr))
        {
            return;
        }
        
        // For "game_mode" and "finish_game" missions the first param is passed on as the room id;
        // other missions pass null.
        if (line.Cond == "game_mode" || line.Cond == "finish_game")
        {
            roomId = line.Params[0];
        }

        // When GoSystem cannot be opened, the battle panel is opened with the same room id.
        if (!UIManager.GotoPanel(line.GoSystem, roomId))
        {
            UIManager.GotoPanel("battle", roomId);
        }
    }

    public void SetMissionIcon(string icon)
    {
        ExtendFuncHelper.SetSprite(m_imgIcon, ResourceManager.LoadIcon(icon));
        m_imgIcon.SetNativeSize();
    }

    /// <summary>
    /// Parses an "H:M" string into today's date at that time. Example: "9:30" gives today at
    /// 09:30:00.
    /// </summary>
    private System.DateTime GetTime(string str)
    {
        string[] times = str.Split(':');
        int hour = int.Parse(times[0]);
        int minute = int.Parse(times[1]);
        System.DateTime timeNow = TimeUtil.GetTodayTime(hour, minute, 0);
        return timeNow;
    }

    /// <summary>
    /// Returns true when there are no usable windows or the current time falls inside one. content
    /// is the default label on success. Otherwise it holds the window to show, formatted with
    /// two-digit minutes, such as "9:05-10:00".
    /// </summary>
    private bool TimeCheck(out string content)
    {
        bool flag = true;
        timeDis = int.MaxValue;
        ConfigMissionLine line = m_missionConf;

        content = "前往";
        if (null == line)
        {
            return false;
        }
        // Each entry is "start#end"; an entry that does not split into exactly two parts is
        // skipped, and an empty Timelimit leaves flag true.
        for (int k = 0; k < line.Timelimit.Length; k++)
        {
            string[] timeString = line.Timelimit[k].Split('#');
            if (timeString.Length == 2)
            {
                System.DateTime timeNow = TimeUtil.GetNowTime();
                System.DateTime t0 = GetTime(timeString[0]);
                System.DateTime t1 = GetTime(timeString[1]);

                if (timeNow < t0 || timeNow > t1)
                {
                    flag = false;
                    // Before a window opens, the one starting soonest wins. Example: at 08:00,
                    // windows 09:00-10:00 and 12:00-13:00 give 3600 and 14400 seconds, so the
                    // label reads "9:00-10:00".
                    if (timeNow < t0)
                    {
                        int dis = Mathf.Abs((int)((timeNow - t0).TotalSeconds));
                        if (dis < timeDis)
                        {
                            content = string.Format("{0}:{1:D2}-{2}:{3:D2}", t0.Hour, t0.Minute, t1.Hour, t1.Minute);
                            timeDis = dis;
                        }
                    }
                    else
                    {
                        // After a window has closed, the label shows the next entry, wrapping
                        // around. Example: with three windows and k = 2, index is 0.
                        int index = (k + 1) % line.Timelimit.Length;
                        string[] time = line.Timelimit[index].Split('#');
                        System.DateTime t2 = GetTime(time[0]);
                        System.DateTime t3 = GetTime(time[1]);
                        content = string.Format("{0}:{1:D2}-{2}:{3:D2}", t2.Hour, t2.Minute, t3.Hour, t3.Minute);
                    }
                }
                else
                {
                    // Being inside any window ends the scan with success, whatever earlier windows
                    // reported.
                    flag = true;
                    break;
                }
            }
        }
        if (flag)
        {
            content = "前往";
        }
        return flag;
    }
}
