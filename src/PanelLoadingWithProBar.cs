/*
 * Match loading screen that shows the mode and map name, a weighted random tip, and the killer and
 * survivor rosters, with a progress bar while it preloads resources and then loads the map scene.
 * Params are read by position: resources, finish callback, map ID, match type, game rule and a
 * player array. The bar is driven by elapsed time rather than real progress. Once the static load
 * counter reaches zero the bar climbs to full, and only then does Update run the callback, once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using System;

public class PanelLoadingWithProBar : BasePanel
{
    /// <summary>
    /// Simulated progress rises quickly up to 0.6, then slowly up to 0.95, and waits there until
    /// loading ends.
    /// </summary>
    private const float m_loadingLimit = 0.6f;
    private const float m_loadingLimitMax = 0.95f;
    private const string defaultMsg = "抵制不良游戏 拒绝盗版游戏 注意自身保护 谨防受骗上当 适度游戏益脑 沉迷游戏伤身 合理安排时间 享受健康生活";

    private Text m_txtName;
    private Text m_txtTips;
    private Slider m_proSlider;
    private GameObject m_goHandle;

    private DataGrid m_killerList;
    private DataGrid m_survivorList;

    List<KillerInfo> killers = new List<KillerInfo>();
    List<SurvivorInfo> survivors = new List<SurvivorInfo>();

    float m_value;
    /// <summary>
    /// Clamps to 0..1 and snaps values below 0.00001 to 0, keeping the field and the slider in
    /// step.
    /// </summary>
    public float sliderValue
    {
        get
        {
            return m_value;
        }
        set
        {
            if (value > 1)
            {
                value = 1;
            }
            if(value < 0.00001)
            {
                value = 0;
            }
            m_value = value;
            m_proSlider.value = value;
        }
    }

    bool m_isLoading;

    /// <summary>
    /// Static so overlapping shows of this panel share one count; only the last load to complete
    /// finishes the bar.
    /// </summary>
    static int m_loadingCount = 0;

    float m_startTime;
    System.Action m_callBack;

    /// <summary>
    /// Tip config ID to weight, rebuilt on each call of GetRandomTips.
    /// </summary>
    Dictionary<int, int> m_TipsDic = new Dictionary<int, int>();
    Logic.ConfigMapListLine mMapCfg;
    string mMapId = "";
    string mMatchType = "";
    string mGameRule = "";

    public PanelLoadingWithProBar() : base()
    {
        SetPanelPrefabPath("UI/Common/PanelLoadingWithProBar");
        AddPreLoadRes("UI/Common/PanelLoadingWithProBar", EResType.UI);
         
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Loading", EResType.Atlas);
        m_isCreateRayCaster = false;
    }

    public override void Init()
    {
        m_txtName = m_tran.Find("loadingBg/Game/txtName").GetComponent<Text>();       
        m_txtTips = m_tran.Find("loadingBg/txtTips").GetComponent<Text>();
        m_proSlider = m_tran.Find("Slider").GetComponent<Slider>();
        // The slider only displays progress, so input on it is turned off.
        m_proSlider.enabled = false;
        m_goHandle = m_tran.Find("Slider/Handle").gameObject;

        m_killerList = m_tran.Find("loadingBg/killerList").gameObject.AddComponent<DataGrid>();
        m_killerList.SetItemRender(m_tran.Find("loadingBg/killerList/killerItem").gameObject, typeof(ItemKillerRender));
        m_killerList.autoSelectFirst = false;
        m_survivorList = m_tran.Find("loadingBg/survivorList").gameObject.AddComponent<DataGrid>();
        m_survivorList.SetItemRender(m_tran.Find("loadingBg/survivorList/survivorItem").gameObject, typeof(ItemSurvivorRender));
        m_survivorList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {

    }

    public override void OnShow()
    {
        if (!HasParams())
        {
            return;
        }
		AudioManager.StopBGM();
        ExtendFuncHelper.TrySetActive(m_goHandle, true);
        sliderValue = 0;
        m_isLoading = true;
        // Start time for the time-based curve in Update; the bar was reset to zero just before.
        m_startTime = Time.timeSinceLevelLoad;

        m_loadingCount++;

        if (m_params.Length > 1)
        {
            m_callBack = (System.Action)m_params[1];
        }

        if( m_params.Length > 2 )
        {
            mMapId = m_params[2] as string;
        }
        if(m_params.Length > 3)
        {
            mMatchType = m_params[3] as string;
        }
        if( m_params.Length > 4)
        {
            mGameRule = m_params[4] as string;
        }

        // Name and tip are set only when the map ID has a config row; with no match type the mode
        // part of the name is empty.
        if (ConfigMgr.GetTextCfg<ConfigMapList>().TryGet(mMapId, out mMapCfg))
        {
            string matchName = string.Empty;
            if(!string.IsNullOrEmpty(mMatchType))
            {
                matchName = ConfigMgr.GetTextCfg<ConfigMatchId>()[mMatchType].Name;
            }
             m_txtName.text = string.Format("{0}-{1}", matchName, mMapCfg.Name);
            m_txtTips.text = GetRandomTips(mMatchType, mGameRule);
        }

        if (m_params.Length > 5)
        {
            // Killers are revealed only when the local player is in a camp other than 2; if the
            // local player is not in the array they count as a survivor and killers stay hidden.
            bool selfIsSurvivor = true;
            Player[] players = m_params[5] as Player[];
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].playerid == PlayerSystem.roleId)
                {
                    selfIsSurvivor = players[i].camp == 2;
                    break;
                }
            }
            killers.Clear();
            survivors.Clear();
            for (int i = 0; i < players.Length; ++i)
            {
                // Any camp other than 2 goes to the killer list.
                if (players[i].camp == 2)
                {
                    SurvivorInfo s = new SurvivorInfo();
                    s.playerInfo = players[i];
                    survivors.Add(s);
                }
                else
                {
                    KillerInfo k = new KillerInfo();
                    k.playerInfo = players[i];
                    k.isShow = !selfIsSurvivor;
                    killers.Add(k);
                }
            }
            m_killerList.Data = killers.ToArray();
            m_survivorList.Data = survivors.ToArray();
        }

        Logger.RecordTime("预加载资源");
        // The map scene starts loading only after the preloaded resources are ready, and takes its
        // model from mMapCfg found above.
        ResourceManager.LoadMulti((ResourceItem[])m_params[0], null, () =>
        {
            Driver.singleton.ExecuteAsync(UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(mMapCfg.Model),
            () =>
            {
                m_loadingCount--;
                if (m_loadingCount <= 0)
                {
                    GraphicSetting.ApplyGrass();
                    m_isLoading = false;
                    Logger.PrintTime("预加载资源", "");
                }
            });
        });
    }

    public override void OnHide()
    {
        m_params = null;
    }

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
        if (IsOpen())
        {
            if (m_isLoading)
            {               
                if (Driver.m_platform == EnumPlatform.web || Driver.m_platform == EnumPlatform.pc)
                {
                    if (sliderValue < m_loadingLimit)
                    {
                        sliderValue = (Time.timeSinceLevelLoad - m_startTime) * 0.2f;
                    }
                    else if (sliderValue < m_loadingLimitMax)
                    {
                        sliderValue = m_loadingLimit + (Time.timeSinceLevelLoad - m_startTime - 1.5f) * 0.02f;
                    }
                }
                else
                {
                    // Other platforms fill twice as fast as web and PC: 0.4 per second reaches 0.6
                    // at 1.5 seconds, then 0.6 plus 0.04 per second past 1.5 seconds reaches 0.95
                    // at about 10.25 seconds.
                    if (sliderValue < m_loadingLimit)
                    {
                        sliderValue = (Time.timeSinceLevelLoad - m_startTime) * 0.4f;
                    }
                    else if (sliderValue < m_loadingLimitMax)
                    {
                        sliderValue = m_loadingLimit + (Time.timeSinceLevelLoad - m_startTime - 1.5f) * 0.04f;
                    }
                }
            }
            else
            {
                // After loading, the bar adds 0.03 per frame until it reaches 1, then runs the
                // callback once and hides the handle.
                if (sliderValue < 1)
                {
                    sliderValue += 0.03f;
                }
                else if (m_callBack != null)
                {
                    m_callBack();
                    m_callBack = null;
                    ExtendFuncHelper.TrySetActive(m_goHandle, false);
                }
            }
        }
    }

    /// <summary>
    /// Marks a player as finished loading; item renders and the killers and survivors lists share
    /// indexes, so index i updates both the render and the data.
    /// </summary>
    void HandleProto(toc_player_loading_finish proto)
    {
        for (int i=0; i<m_killerList.ItemRenders.Count; ++i)
        {
            ItemKillerRender item = m_killerList.ItemRenders[i] as ItemKillerRender;
            if (item.PlayerId == proto.playerid)
            {
                item.SetNormal();
                killers[i].playerInfo.status = true;
                break;
            }
        }
        for (int i = 0; i < m_survivorList.ItemRenders.Count; ++i)
        {
            ItemSurvivorRender item = m_survivorList.ItemRenders[i] as ItemSurvivorRender;
            if (item.PlayerId == proto.playerid)
            {
                item.SetNormal();
                survivors[i].playerInfo.status = true;
                break;
            }
        }
    }

    /// <summary>
    /// Picks a tip for the match type and rule by weight. Entries are "id#weight", other shapes are
    /// skipped, and a repeated id keeps its last weight.
    /// </summary>
    string GetRandomTips(string _matchType, string _gameRule)
    {
        int sumWeight = 0;
        string[] _tmp = null;
        int cfgId;
        int weight;
        m_TipsDic.Clear();
        foreach (string s in ConfigMgr.GetTextCfg<ConfigTips>().GetContent(_matchType, _gameRule))
        {
            _tmp = s.Split('#');
            if (_tmp.Length == 2)
            {
                cfgId = int.Parse(_tmp[0]);
                weight = int.Parse(_tmp[1]);
                if (m_TipsDic.ContainsKey(cfgId))
                {
                    m_TipsDic[cfgId] = weight;
                }
                else
                {
                    m_TipsDic.Add(cfgId, weight);
                }
                sumWeight += weight;
            }
        }

        if (sumWeight <= 0)
        {
            return defaultMsg;
        }

        // Draws 1..sum and subtracts weights in dictionary order until the draw reaches zero or
        // below; e.g. weights 3 and 5 with a draw of 4 pick the second. A missing tip line or a
        // zero sum gives the default message.
        int randNum = UnityEngine.Random.Range(1, sumWeight + 1);
        foreach (KeyValuePair<int, int> kv in m_TipsDic)
        {
            randNum -= kv.Value;
            if (randNum <= 0)
            {
                ConfigTipsLinkLine cfg = Logic.ConfigMgr.GetTextCfg<ConfigTipsLink>().GetLine(kv.Key);
                if (cfg == null)
                    break;
                return cfg.Content;
            }
        }

        return defaultMsg;
    }
}
