/*
 * Lets the local player preview a head icon from ConfigRoleIcon and request it. On show,
 * UpdateView sorts the configs by SortOrder, keeps only entries with CanPlayerUse, puts owned
 * icons before locked ones, fills the grid and preselects the icon in use. Selecting a grid item
 * fills the right-hand preview and decides whether the OK button is usable. OK sends
 * tos_player_set_icon, and the resulting role_info_update event closes the panel.
 */
using DG.Tweening;
using Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PanelChangeHead : BasePanel
{
    private GameObject m_goLock;
    private Image m_imgHead;
    private Text m_txtName;
    private Text m_txtContent;
    private Text m_txtOK;
    private Button m_btnOK;

    private DataGrid m_headList;

    /// <summary>
    /// Icon id sent by OK. UpdateView sets it to the current icon, and each selection replaces it.
    /// </summary>
    private int SelectedIconId;

    /// <summary>
    /// UpdateView rebuilds this list in place. After the first show it holds only usable entries,
    /// in display order.
    /// </summary>
    private List<ConfigRoleIconLine> cfgs;                                                             //全部头像配置
    //排序用的
    private List<ConfigRoleIconLine> unlockList;
    private List<ConfigRoleIconLine> lockedList;

    public PanelChangeHead()
    {
        SetPanelPrefabPath("UI/PlayerInfo/PanelChangeHead");

        // Preloads the panel prefab and the RoleIcon atlas that the head sprites are loaded from.
        AddPreLoadRes("UI/PlayerInfo/PanelChangeHead", EResType.UI);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_goLock = m_tran.Find("bg/Right/headPortrait/iconLock").gameObject;
        m_imgHead = m_tran.Find("bg/Right/headPortrait/headImage").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/Right/headPortrait/txtName").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/Right/txtContent").GetComponent<Text>();
        m_txtOK = m_tran.Find("bg/Right/btnOK/Text").GetComponent<Text>();
        m_btnOK = m_tran.Find("bg/Right/btnOK").GetComponent<Button>();


        m_headList = m_tran.Find("bg/headList/content").gameObject.AddComponent<DataGrid>();
        m_headList.SetItemRender(m_tran.Find("bg/headList/content/headItem"), typeof(ItemHeadRender));
        // Automatic first selection is off so that UpdateView can select the icon currently in use
        // instead.
        m_headList.autoSelectFirst = false;
        cfgs = Logic.ConfigMgr.GetTextCfg<ConfigRoleIcon>().All.ToList();

        unlockList = new List<ConfigRoleIconLine>();
        lockedList = new List<ConfigRoleIconLine>();
    }

    public override void InitEvent()
    {
        AddEventListener("role_info_update", HidePanel);   
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_btnOK).onPointerClick += OnClickBtnOK;

        m_headList.onItemSelected += OnHeadSelected;
    }

    public override void OnShow()
    {
        UpdateView();
    }

    public override void OnHide()
    {
        // Clearing the selection on hide lets the next show select afresh.
        m_headList.ClearSelectedData();
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// OnHeadSelected disables m_btnOK for an icon already in use or not owned. This handler checks
    /// that flag before sending.
    /// </summary>
    private void OnClickBtnOK(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (m_btnOK.enabled)
        {
            NetLayer.Send(new tos_player_set_icon() { icon = SelectedIconId });
        }
    }

    private void OnHeadSelected(object renderData)
    {
        if (renderData == null) return;
        var cfg = renderData as ConfigRoleIconLine;
        SelectedIconId = cfg.ID;
        ConfigItemLine item = ItemDataManager.GetItem(cfg.ItemId);
        m_imgHead.SetSprite(ResourceManager.LoadSprite("RoleIcon", cfg.Icon));
        m_txtName.text = item.Name;
        m_txtContent.text = cfg.Desc;
        ExtendFuncHelper.TrySetActive(m_goLock, isLock(cfg));
        bool isOwn = !isLock(cfg);
        bool isUsing = PlayerSystem.roleData.icon == cfg.ID;
        // Three states. The icon in use shows "使用中" with a grey, disabled button. An owned icon
        // shows "更换" with a normal, enabled button. An unowned icon shows "未获得", grey and
        // disabled.
        if (isUsing)
        {
            m_txtOK.text = "使用中";
            Util.SetGrayShader(m_btnOK);
            m_btnOK.enabled = false;
        }
        else if (isOwn)
        {
            m_txtOK.text = "更换";
            Util.SetNormalShader(m_btnOK);
            m_btnOK.enabled = true;
        }
        else
        {
            m_txtOK.text = "未获得";
            Util.SetGrayShader(m_btnOK);
            m_btnOK.enabled = false;
        }
    }

    private void UpdateView()
    {
        // Orders by SortOrder ascending, then splits into owned and locked while keeping that
        // order within each group. List.Sort is not stable, so entries with equal SortOrder may
        // swap.
        cfgs.Sort((a, b) => a.SortOrder - b.SortOrder);
        unlockList.Clear();
        lockedList.Clear();
        for(int i = 0; i < cfgs.Count; i++)
        {
            if (cfgs[i].CanPlayerUse)
            {
                if (isLock(cfgs[i]))
                {
                    lockedList.Add(cfgs[i]);
                }
                else
                {
                    unlockList.Add(cfgs[i]);
                }
            }
        }
        cfgs.Clear();
        cfgs.AddRange(unlockList);
        cfgs.AddRange(lockedList);
        m_headList.Data = cfgs.ToArray();
        SelectedIconId = PlayerSystem.roleData.icon;
        // If the current icon id is 0, the first entry is selected. Otherwise the entry with the
        // matching id is selected, and if none matches nothing is selected.
        if (SelectedIconId != 0)
        {
            for (int i = 0; i < cfgs.Count; i++)
            {
                if (cfgs[i].ID == SelectedIconId)
                {
                    m_headList.Select(i);
                    break;
                }
            }
        }
        else
        {
            m_headList.Select(0);
        }
        return;
    }

    private class ItemHeadRender : ItemRender
    {
        private Text m_txtName;
        private Image m_imgHead;
        private GameObject m_goLock;

        public override void Awake()
        {
            m_txtName = m_tran.Find("headPortrait/namebg/Text").GetComponent<Text>();
            m_imgHead = m_tran.Find("headPortrait/headImage").GetComponent<Image>();
            m_goLock = m_tran.Find("headPortrait/iconLock").gameObject;

        }
        protected override void OnSetData(object data)
        {
            ConfigRoleIconLine cfg = data as ConfigRoleIconLine;
            if (cfg == null) return;
            // Names each item object after its icon id.
            gameObject.name = cfg.ID.ToString();
            ConfigItemLine item = ItemDataManager.GetItem(cfg.ItemId);
            m_txtName.text = item.Name;
            m_imgHead.SetSprite(ResourceManager.LoadSprite("RoleIcon", cfg.Icon));
            ExtendFuncHelper.TrySetActive(m_goLock, isLock(cfg));
        }
    }

    /// <summary>
    /// An icon counts as unlocked only while the player owns its item permanently.
    /// </summary>
    private static bool isLock(ConfigRoleIconLine cfg)
    {
        return !ItemDataManager.haveItemForever(cfg.ItemId);
    }
}
