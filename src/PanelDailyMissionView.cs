/*
 * Daily mission panel. It shows today's and this week's activity totals, five daily and three
 * weekly activity reward boxes, and a scrolling grid of MissionItem rows. OnShow asks the server
 * for both activity totals and redraws at once from PlayerMissionData. The HandleProto replies
 * update only the totals and the progress bar. UpdateView rebuilds the sorted mission list and the
 * box states, and also runs on every proxy_daily_mission_data_updated event. Box indexes are read
 * back from object names, so each box's name must end with its single-digit index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelDailyMissionView : BasePanel
{
    /// <summary>
    /// Mission ids behind the five daily boxes and the three weekly boxes. A box's position in
    /// these arrays matches the digit at the end of its object name.
    /// </summary>
    public static readonly int[] GETAWRADTASKID = new int[] { 31, 32, 33, 34, 35 };
    public static readonly int[] GETWEEKLY_AWRADTASKID = new int[] { 41, 42, 43 };

    Text m_txtTodaysActiveNum;
    Image m_imgProgressBar;
    List<Image> m_imgDailyRewardBoxs;
    List<Text> m_textDailyRewardNums;
    List<Image> m_imgDailyRewardGetIcons;
    List<Image> m_imgDailyRewardNumsBg;
    List<Image> m_imgWeeklyRewardBoxs;
    List<Text> m_textWeeklyRewardNums;
    DataGrid m_missionDataGrid;
    ScrollRect m_sc;
    Text m_txtWeeklyActiveNum;
    Text m_txtWeeklyRewardNum0;
    Text m_txtWeeklyRewardNum1;
    Text m_txtWeeklyRewardNum2;
    Image m_imgWeeklyRewardBox0;
    Image m_imgWeeklyRewardBox1;
    Image m_imgWeeklyRewardBox2;
    /// <summary>
    /// Effect handles for each box. Keeping them lets a box that stays claimable replay its effect
    /// instead of creating a new one.
    /// </summary>
    UIEffect[] m_awardsEff;
    UIEffect[] m_weeklyRewardsEff;

    public PanelDailyMissionView()
    {
        SetPanelPrefabPath("DailyMissionView");
    }

    public override void Init()
    {
        m_imgDailyRewardBoxs = new List<Image>();
        m_textDailyRewardNums = new List<Text>();
        m_imgDailyRewardNumsBg = new List<Image>();
        m_imgWeeklyRewardBoxs = new List<Image>();
        m_imgDailyRewardGetIcons = new List<Image>();
        m_textWeeklyRewardNums = new List<Text>();
        // Sizes match the five daily and three weekly boxes.
        m_awardsEff = new UIEffect[5];
        m_weeklyRewardsEff = new UIEffect[3];

        m_txtTodaysActiveNum = m_tran.Find("topObj/txtActiveNum").GetComponent<Text>();
        m_imgProgressBar = m_tran.Find("topObj/progressBar").GetComponent<Image>();
        //初始化进度条
        m_imgProgressBar.fillAmount = 0f;
        for (int i = 0; i < 5; i++)
        {
            // Both placeholders take i, giving for example topObj/boxesList/boxObj2/box2. The
            // tooltip and click handlers parse the name box2.
            m_imgDailyRewardBoxs.Add(m_tran.Find(string.Format("topObj/boxesList/boxObj{0}/box{0}", i, i)).GetComponent<Image>());
            MiniTipsManager.get(m_imgDailyRewardBoxs[i].gameObject).miniTipsDataFunc = delegate (GameObject go) 
            {
                // Removing "box" from the name leaves the index, e.g. box2 gives 2. A missing
                // config line yields no tooltip.
                int index = int.Parse(go.name.Replace("box", ""));
                ConfigMissionLine missionCfg = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(GETAWRADTASKID[index]);
                if (missionCfg == null)
                {
                    return null;
                }
                return new MiniTipsData{
                    name = "活跃奖励宝箱",
                    dec = missionCfg.Desc
                }; 
            };
            m_textDailyRewardNums.Add(m_tran.Find(string.Format("topObj/boxesList/boxObj{0}/nObj0/num", i)).GetComponent<Text>());
            m_imgDailyRewardNumsBg.Add(m_tran.Find(string.Format("topObj/boxesList/boxObj{0}/nObj0/bg", i)).GetComponent<Image>());
            m_imgDailyRewardGetIcons.Add(m_tran.Find(string.Format("topObj/boxesList/boxObj{0}/imgGet", i)).GetComponent<Image>());
        }
        //初始化
        for (int i = 0; i < 5; i++)
        {
            ConfigMissionLine missionCfg = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(GETAWRADTASKID[i]);
            if (missionCfg != null)
            {
                // Each daily box label shows the Count of its mission's config line.
                m_textDailyRewardNums[i].text = missionCfg.Count.ToString();
            }
        }
        m_sc = m_tran.Find("middleObj/ScrollDataGrid").GetComponent<ScrollRect>();
        // MissionItem renders the grid's items from the content/item template. Each data entry is
        // the int mission id that MissionItem.OnSetData receives.
        m_missionDataGrid = m_tran.Find("middleObj/ScrollDataGrid/content").gameObject.AddComponent<DataGrid>();
        m_missionDataGrid.SetItemRender(m_tran.Find("middleObj/ScrollDataGrid/content/item").gameObject, typeof(MissionItem));
        m_missionDataGrid.autoSelectFirst = false;
        m_missionDataGrid.onItemSelected += OnDataGridItemSelect;

        //以下周活跃有关数据获得
        m_txtWeeklyActiveNum = m_tran.Find("bottomObj/txtWeeksActiveNum").GetComponent<Text>();
        m_txtWeeklyRewardNum0 = m_tran.Find("bottomObj/txtMission1").GetComponent<Text>();
        m_textWeeklyRewardNums.Add(m_txtWeeklyRewardNum0);
        m_txtWeeklyRewardNum1 = m_tran.Find("bottomObj/txtMission2").GetComponent<Text>();
        m_textWeeklyRewardNums.Add(m_txtWeeklyRewardNum1);
        m_txtWeeklyRewardNum2 = m_tran.Find("bottomObj/txtMission3").GetComponent<Text>();
        m_textWeeklyRewardNums.Add(m_txtWeeklyRewardNum2);
        m_imgWeeklyRewardBox0 = m_tran.Find("bottomObj/btnReward0").GetComponent<Image>();
        m_imgWeeklyRewardBox1 = m_tran.Find("bottomObj/btnReward1").GetComponent<Image>();
        m_imgWeeklyRewardBox2 = m_tran.Find("bottomObj/btnReward2").GetComponent<Image>();
        m_imgWeeklyRewardBoxs.Add(m_imgWeeklyRewardBox0);
        m_imgWeeklyRewardBoxs.Add(m_imgWeeklyRewardBox1);
        m_imgWeeklyRewardBoxs.Add(m_imgWeeklyRewardBox2);

        for(int i = 0; i < 3; i++)
        {
            ConfigMissionLine missionCfg = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(GETWEEKLY_AWRADTASKID[i]);
            if (missionCfg != null)
            {
                m_textWeeklyRewardNums[i].text = missionCfg.Count.ToString();
                // missionCfg is declared inside the loop body, so each weekly tooltip closure
                // captures its own config line. A box with no config line gets no tooltip here.
                MiniTipsManager.get(m_imgWeeklyRewardBoxs[i].gameObject).miniTipsDataFunc = delegate (GameObject go)
                {
                    return new MiniTipsData
                    {
                        name = "活跃奖励宝箱",
                        dec = missionCfg.Desc
                    };
                };
            }
        }
    }



    public override void InitEvent()
    {
        for (int i = 0; i < m_imgDailyRewardBoxs.Count; i++)
        {
            // A daily box click claims its reward only while its mission is DONE.
            UGUIClickHandler.Get(m_imgDailyRewardBoxs[i].gameObject).onPointerClick += GetActiveAward;
        }
        for (int i = 0; i < m_imgWeeklyRewardBoxs.Count; i++)
        {
            UGUIClickHandler.Get(m_imgWeeklyRewardBoxs[i]).onPointerClick += GetWeeklyActiveAward;
        }

        UGUIClickHandler.Get(m_imgWeeklyRewardBox0.gameObject).onPointerClick += OnClickWeeklyRewardBox;
        UGUIClickHandler.Get(m_imgWeeklyRewardBox1.gameObject).onPointerClick += OnClickWeeklyRewardBox;
        UGUIClickHandler.Get(m_imgWeeklyRewardBox2.gameObject).onPointerClick += OnClickWeeklyRewardBox;
        // MissionItem.HandleProto dispatches this event, so a reward response redraws the list and
        // the boxes.
        AddEventListener("proxy_daily_mission_data_updated", UpdateView);
    }
    /// <summary>
    /// 领取日常任务奖励
    /// </summary>
    /// <param name="tagert"></param>
    /// <param name="pointerEvent"></param>
    void GetActiveAward(GameObject tagert, PointerEventData pointerEvent)
    {
        // The last character of the name is the index, e.g. box4 gives 4. Names must therefore end
        // in a single digit from 0 to 4.
        int index = int.Parse(tagert.name.Substring(tagert.name.Length - 1, 1));
        SyncMission syncMission = PlayerMissionData.singleton.GetMission(GETAWRADTASKID[index]);
        if (syncMission.m_status == SyncMission.MISSION_STATE.DONE)
        {
            PlayerMissionData.getMissionReward(GETAWRADTASKID[index]);
        }
    }
    /// <summary>
    /// 领取周活跃奖励
    /// </summary>
    /// <param name="tagert"></param>
    /// <param name="pointerEvent"></param>
    void GetWeeklyActiveAward(GameObject tagert, PointerEventData pointerEvent)
    {
        // The same parse applies to weekly boxes: btnReward2 gives 2, with a valid range of 0 to
        // 2.
        int index = int.Parse(tagert.name.Substring(tagert.name.Length - 1, 1));
        SyncMission syncMission = PlayerMissionData.singleton.GetMission(GETWEEKLY_AWRADTASKID[index]);
        if (syncMission.m_status == SyncMission.MISSION_STATE.DONE)
        {
            PlayerMissionData.getMissionReward(GETWEEKLY_AWRADTASKID[index]);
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
        // Requests fresh activity totals, which arrive in the HandleProto overloads. Meanwhile
        // UpdateView redraws from the mission data already held.
        NetLayer.Send(new tos_player_daily_mission_activity()
        { });
        NetLayer.Send(new tos_player_weekly_mission_activity()
        { });
        UpdateView();
    }


    public void UpdateView()
    {
        ShowMissionItemList();
        UpdateAwardItem();
    }

    /// <summary>
    /// 更新宝箱状态
    /// </summary>
    void UpdateAwardItem()
    {
        // A missing mission returns from the whole method. That box, the later daily boxes and
        // every weekly box then keep their previous look.
        for (int i = 0; i < m_imgDailyRewardBoxs.Count; i++)
        {
            SyncMission mission = PlayerMissionData.singleton.GetMission(GETAWRADTASKID[i]);
            if (mission == null)
            {
                return;
            }
            // DONE means claimable: the activeNum_bg background, a hidden claimed mark and the box
            // effect. An existing effect is replayed rather than recreated.
            if (mission.m_status == SyncMission.MISSION_STATE.DONE)
            {
                ExtendFuncHelper.SetSprite(m_imgDailyRewardNumsBg[i], ResourceManager.LoadSprite("Mission", "activeNum_bg"));
                ExtendFuncHelper.TrySetActive(m_imgDailyRewardGetIcons[i].gameObject, false);
                if (m_awardsEff[i] != null)
                {
                    m_awardsEff[i].Play(false);
                }
                else
                {
                    m_awardsEff[i] = UIEffect.ShowEffectBefore(m_imgDailyRewardGetIcons[i].transform, "UI_xbox", 
                        new Vector3(-1,6 , 0));
                }
            }
            else if (mission.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                // GOTREWARD shows the claimed mark and destroys the effect. Any other status uses
                // the activeNum_bg1 background and no mark.
                ExtendFuncHelper.SetSprite(m_imgDailyRewardNumsBg[i], ResourceManager.LoadSprite("Mission", "activeNum_bg"));
                ExtendFuncHelper.TrySetActive(m_imgDailyRewardGetIcons[i].gameObject, true);
                if(m_awardsEff[i] != null)
                {
                    m_awardsEff[i].Destroy();
                }
            }
            else
            {
                ExtendFuncHelper.SetSprite(m_imgDailyRewardNumsBg[i], ResourceManager.LoadSprite("Mission", "activeNum_bg1"));
                ExtendFuncHelper.TrySetActive(m_imgDailyRewardGetIcons[i].gameObject, false);
                if (m_awardsEff[i] != null)
                {
                    m_awardsEff[i].Destroy();
                }
            }
        }
        for (int i = 0; i < m_imgWeeklyRewardBoxs.Count; i++)
        {
            SyncMission mission = PlayerMissionData.singleton.GetMission(GETWEEKLY_AWRADTASKID[i]);
            if (mission == null)
            {
                
                return;
            }
            // Weekly boxes follow the same three states. Their claimed mark is the box's imgGet
            // child, and they have no number background.
            if (mission.m_status == SyncMission.MISSION_STATE.DONE)
            {
                if (m_weeklyRewardsEff[i] != null)
                {
                    m_weeklyRewardsEff[i].Play(false);
                }
                else
                {
                    m_weeklyRewardsEff[i] = UIEffect.ShowEffectBefore(m_imgWeeklyRewardBoxs[i].transform.Find("imgGet"), "UI_dbox",
                        new Vector3(-1, 6, 0));

                }
            }
            else if (mission.m_status == SyncMission.MISSION_STATE.GOTREWARD)
            {
                ExtendFuncHelper.TrySetActive(m_imgWeeklyRewardBoxs[i].transform.Find("imgGet").gameObject, true);
                if (m_weeklyRewardsEff[i] != null)
                {
                    m_weeklyRewardsEff[i].Destroy();

                }

            }
            else
            {
                ExtendFuncHelper.TrySetActive(m_imgWeeklyRewardBoxs[i].transform.Find("imgGet").gameObject, false);
                if (m_weeklyRewardsEff[i] != null)
                {
                    m_weeklyRewardsEff[i].Destroy();
                }

            }
        }
        
    }
    /// <summary>
    /// 创建任务Item_Push 方式
    /// </summary>
    void ShowMissionItemList()
    {
        // Ids come back already sorted. Entries whose config has IsHide set are dropped, and the
        // order of the rest is kept.
        List<int> missionList = SortMissionCanGain();
        List<object> missionItemCfgList = new List<object>(missionList.Count);
        ConfigMission table = Logic.ConfigMgr.GetTextCfg<ConfigMission>();
        for (int i = 0; i < missionList.Count; i++)
        {
            ConfigMissionLine cfg;
            // Each listed id is expected to have a config line, since cfg is read right after
            // TryGet.
            table.TryGet(missionList[i], out cfg);
            if (!cfg.IsHide)
            {
                missionItemCfgList.Add(missionList[i]);
            }
        }
        m_missionDataGrid.Data = missionItemCfgList.ToArray();

        // A value of 1 scrolls the grid back to its top after each rebuild.
        m_sc.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 排序任务 Pull方式
    /// </summary>
    List<int> SortMissionCanGain()
    {
        List<int> dailyMissionList = PlayerMissionData.singleton.GetDailyMissionList();
        // SortMissionList reorders the list from GetDailyMissionList in place, and that same list
        // object is returned.
        SortMissionList(dailyMissionList);
        return dailyMissionList;
    }
    void OnClickWeeklyRewardBox(GameObject target, PointerEventData eventData)
    {
        string name = target.name;
        switch (name)
        {
            case "btnReward0":
                break;
            case "btnReward1":
                break;
            case "btnReward2":
                break;
            default:
                break;
        }
    }
    void OnDataGridItemSelect(object data)
    {

    }
    /// <summary>
    /// 排序
    /// </summary>
    /// <param name="dailyMissionList"></param>
    void SortMissionList(List<int> dailyMissionList)
    {
        // DONE missions go first, then DOING and CANNTDO, then every other status such as
        // GOTREWARD. Each group is ordered by config Index. Example: A DONE index 5, B DOING index
        // 1, C GOTREWARD index 0 and D DONE index 2 give D, A, B, C.
        List<int> doneList = new List<int>();
        List<int> updoneList = new List<int>();
        List<int> reward = new List<int>();
        for (int i = 0; i < dailyMissionList.Count; i++)
        {
            int missionId = dailyMissionList[i];
            SyncMission mission = PlayerMissionData.singleton.GetMission(missionId);
            if (mission.m_status == SyncMission.MISSION_STATE.DONE)
            {
                doneList.Add(missionId);
            }
            else if (mission.m_status == SyncMission.MISSION_STATE.DOING || mission.m_status == SyncMission.MISSION_STATE.CANNTDO)
            {
                updoneList.Add(missionId);
            }
            else
            {
                reward.Add(missionId);
            }
        }
        SortByIndex(doneList);
        SortByIndex(updoneList);
        SortByIndex(reward);
        // The caller's list is cleared and refilled, so the new order shows through the same
        // reference.
        dailyMissionList.Clear();
        dailyMissionList.AddRange(doneList);
        dailyMissionList.AddRange(updoneList);
        dailyMissionList.AddRange(reward);

    }
    /// <summary>
    /// 根据顺序描述排序
    /// </summary>
    /// <param name="missionList"></param>
    public static void SortByIndex(List<int> missionList)
    {
        // Ids are mapped to their config lines, sorted by Index, then written back from each
        // line's ID. The list keeps its length but now holds the configs' IDs.
        List<ConfigMissionLine> missionCfgList = new List<ConfigMissionLine>();
        for (int i = 0; i < missionList.Count; i++)
        {
            int missionId = missionList[i];
            missionCfgList.Add(PlayerMissionData.singleton.GetMissionCfg(missionId));
        }
        // Equal Index values end up in no fixed order.
        missionCfgList.Sort((a, b) => { return a.Index.CompareTo(b.Index); });
        for (int i = 0; i < missionList.Count; i++)
        {
            missionList[i] = missionCfgList[i].ID;
        }
    }

    void HandleProto(toc_player_get_mission_reward data)
    {
    }
    void HandleProto(toc_player_daily_mission_activity data)
    {
        // The fill is activity divided by 150; for example, 75 gives 0.5. Unity clamps fillAmount
        // to 0..1, so totals above 150 show a full bar.
        int num = (int)data.daily_activity;
        m_txtTodaysActiveNum.text = data.daily_activity.ToString();
        float curFill = num / 150f;
        m_imgProgressBar.fillAmount = curFill;

    }
    void HandleProto(toc_player_weekly_mission_activity data)
    {
        // The weekly total is shown only as text; it drives no progress bar.
        m_txtWeeklyActiveNum.text = data.weekly_activity.ToString();
    }



}
