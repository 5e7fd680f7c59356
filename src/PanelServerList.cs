/*
 * Lets the player pick a login server from three tabs: recent, recommended and all. Showing the
 * panel takes the current server from its first parameter and loads the server list through a
 * coroutine. UpdateView then builds the recent list and opens the recent tab, or the recommended
 * tab if the recent list is empty. Each tab fills the grid and re-checks the row matching the
 * current server. Picking a row dispatches ui_login_server_change with that server and hides the
 * panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelServerList : BasePanel
{
    /// <summary>
    /// Holds the current server; the row whose id matches it is shown selected.
    /// </summary>
    private CDict _data;

    private DataGrid m_serverList;

    private ToggleGroup m_toggleGroup;
    private Toggle m_tabRecent;
    private Toggle m_tabRecommend;
    private Toggle m_tabAll;

    /// <summary>
    /// Null until UpdateView runs, and tab clicks are ignored until then.
    /// </summary>
    private List<CDict> recentServerList;

    public PanelServerList()
    {
        SetPanelPrefabPath("UI/Login/PanelServerList");

        AddPreLoadRes("UI/Login/PanelServerList", EResType.UI);
    }

    public override void Init()
    {
        // The grid component is added at runtime and uses the serverItem child as the row
        // template.
        m_serverList = m_tran.Find("bg/serverList/content").gameObject.AddComponent<DataGrid>();
        m_serverList.SetItemRender(m_tran.Find("bg/serverList/content/serverItem").gameObject, typeof(ItemServerRender));
        m_serverList.autoSelectFirst = false;

        m_toggleGroup = m_tran.Find("bg/TabGroup").GetComponent<ToggleGroup>();
        m_tabRecent = m_tran.Find("bg/TabGroup/tabRecent").GetComponent<Toggle>();
        m_tabRecommend = m_tran.Find("bg/TabGroup/tabRecommend").GetComponent<Toggle>();
        m_tabAll = m_tran.Find("bg/TabGroup/tabAll").GetComponent<Toggle>();
    }

    public override void InitEvent()
    {
        m_serverList.onItemSelected += OnSelectedServer;

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_tran.Find("UnChange")).onPointerClick += HidePanel;

        UGUIClickHandler.Get(m_tabRecent).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabRecommend).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabAll).onPointerClick += OnClickToggle;
    }

    public override void OnShow()
    {
        if(!HasParams(1))
        {
            return;
        }
        // Only the first parameter seen is kept. Later shows keep whichever server was last
        // picked.
        if(null == _data)
        {
            _data = m_params[0] as CDict;
        }
        Driver.singleton.StartCoroutine(PanelHall.LoadServerList(UpdateView));
    }

    public override void OnHide()
    {
        // All tabs are reset on hide, and UpdateView turns one back on at the next show.
        m_tabRecent.isOn = false;
        m_tabRecommend.isOn = false;
        m_tabAll.isOn = false;
    }

    public override void OnDestroy()
    {
    }

    private void OnSelectedServer(object renderData)
    {
        if(renderData == null)
        {
            return;
        }
        
        _data = renderData as CDict;
        GameDispatcher.Dispatch<CDict>("ui_login_server_change", _data);
        HidePanel();
    }

    private void OnClickToggle(GameObject target, PointerEventData eventData)
    {
        tabClick(target.name);
    }

    private void tabClick(string name)
    {
        if(null == recentServerList)
        {
            return;
        }
        // Every tab click first clears all tabs, so exactly one tab is on afterwards when the name
        // matches. An unknown name leaves all tabs off and the grid unchanged.
        m_toggleGroup.SetAllTogglesOff();
        if(name == "tabRecent")
        {
            m_tabRecent.isOn = true;
            m_serverList.Data = recentServerList.ToArray();
            SetServerToggle();
        }else if(name == "tabRecommend")
        {
            m_tabRecommend.isOn = true;
            List<CDict> _recommendList = new List<CDict>();
            for(int i =0; i < GlobalConfig.serverlist.Length; i++)
            {
                // Servers with no recommend entry count as not recommended.
                if (GlobalConfig.serverlist[i].Bool("recommend", false))
                {
                    _recommendList.Add(GlobalConfig.serverlist[i]);
                }
            }
            m_serverList.Data = _recommendList.ToArray();
            SetServerToggle();
        }
        else if (name == "tabAll")
        {
            m_tabAll.isOn = true;
            m_serverList.Data = GlobalConfig.serverlist;
            SetServerToggle();
        }
    }

    private void SetServerToggle()
    {
        // Row toggles are cleared first, then only the first row whose id equals the current
        // server's id is turned on. An absent id on either side reads as 0.
        m_serverList.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ItemServerRender[] itemRenders = m_serverList.GetComponentsInChildren<ItemServerRender>();
        for(int i=0; null != itemRenders && i<itemRenders.Length; i++)
        {
            if(_data != null && itemRenders[i].m_renderData is CDict && ((CDict)itemRenders[i].m_renderData).Int("id", 0) == _data.Int("id", 0))
            {
                itemRenders[i].GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    private void UpdateView(CDict data = null)
    {
        recentServerList = new List<CDict>();
        var _allServerList = GlobalConfig.serverlist;
        for (int i = 0; i < GlobalConfig.recentServerIdList.Length; i++)
        {
            // Recent ids keep their stored order, and ids absent from the full server list are
            // skipped. With recent ids 3 and 7 and only server 7 listed, the recent tab shows just
            // server 7. int.Parse throws on a non-numeric id.
            int _id = int.Parse(GlobalConfig.recentServerIdList[i]);
            for (int j = 0; j < _allServerList.Length; j++)
            {
                if (_allServerList[j].Int("id", 0) == _id)
                {
                    recentServerList.Add(_allServerList[j]);
                    break;
                }
            }
        }
        if(recentServerList.Count > 0)
        {
            tabClick("tabRecent");
        }
        else
        {
            tabClick("tabRecommend");
        }
    }

    /// <summary>
    /// Row used by the server grid. It shows the new marker from the new flag, a status sprite from
    /// the Login atlas named icon plus the icon value, and the server name.
    /// </summary>
    public class ItemServerRender : ItemRender
    {
        private CDict _data;

        private Image m_iconNew;
        private Image m_iconStatus;
        private Text m_txtServer;

        public override void Awake()
        {
            this.m_iconNew = this.m_tran.Find("iconNew").GetComponent<Image>();
            this.m_iconStatus = this.m_tran.Find("iconBg/iconStatus").GetComponent<Image>();
            this.m_txtServer = this.m_tran.Find("txtServer").GetComponent<Text>();
        }

        protected override void OnSetData(object data)
        {

            this._data = data as CDict;
            if (_data == null)
            {
                return;
            }

            
            ExtendFuncHelper.TrySetActive(this.m_iconNew.gameObject, this._data.Bool("new", false));
            // With an icon value of 2 the sprite name is icon2; an absent icon gives just icon.
            ExtendFuncHelper.SetSprite(this.m_iconStatus, ResourceManager.LoadSprite("Login", string.Format("icon{0}", this._data.Str("icon", ""))));
            this.m_txtServer.text = this._data.Str("name", "");
        }
    }
}
