/*
 * Shows one mall item as a gift to send to a friend. OnShow reads a MallInfo from the first panel
 * parameter and fills in its big icon, grade frame, name and price. It then loads the friend list
 * into a grid whose rows are ItemFriendRender. A row's send button opens a confirm panel from the
 * static info and static price text set by the outer panel, then dispatches "ui_send_skin_update",
 * which this panel listens to in order to hide itself. The search button filters the cached friend
 * list by a substring of the name.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelSendSkin : BasePanel 
{
    /// <summary>
    /// Row renderer for one friend: child parts are found or added in Awake and filled in OnSetData
    /// when the grid assigns a FriendData.
    /// </summary>
    class ItemFriendRender : ItemRender
    {
        private Text    m_txtName;
        private LevelIcon m_levelIcon;

        private headPortrait m_headPortrait;

        private FriendData friendInfo;

        public override void Awake()
        {
            m_txtName       = m_tran.Find("txtName").GetComponent<Text>();
            // LevelIcon and headPortrait are added as new components on the row's children, so
            // each row owns its own instances.
            m_levelIcon = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
            m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();

            UGUIClickHandler.Get(m_tran.Find("btnSend")).onPointerClick += OnClickBtnSend;
        }

        protected override void OnSetData(object data)
        {
            friendInfo = data as FriendData;

            // A value that is not a FriendData leaves the previous text and icons in place and
            // friendInfo null, so the send button then does nothing.
            if (friendInfo == null)
                return;

            m_txtName.text      = friendInfo.name;
            m_levelIcon.SetData(friendInfo.level);
            m_headPortrait.SetData(friendInfo.icon);
        }

        private void OnClickBtnSend(GameObject target, PointerEventData eventData)
        {
            if (null == friendInfo)
            {
                return;
            }

            // Passes the item, the first price's money type, and the displayed price parsed back
            // from text, so a discount shown by OnShow is the amount sent. Then a count of 1, a
            // flag and the target player id. int.Parse throws if that text is not an integer.
            UIManager.PopPanel<PanelConfirmTip>(new object[] { info,info.mallData.Price[0].moneyType, int.Parse(PanelSendSkin.m_txtMoney.text), 1,  true,friendInfo.playerId }, true, null, false, LayerType.TV, false, 0.5f);
            // Dispatched right after the confirm panel is opened, not after it finishes; the outer
            // panel hides itself on this event.
            GameDispatcher.Dispatch("ui_send_skin_update");
        }
    }

    private const int mallCount = 1;
    private Image m_imgIcon;//icon
    private Image m_imgFrame;//frame
    private Image m_imgMoney;//货币icon
    private Text  m_txtName;//名称
    private Text m_txtCash;//花费
    /// <summary>
    /// Static so the nested row renderer can read the shown price; it holds whatever OnShow last
    /// wrote.
    /// </summary>
    private static Text m_txtMoney;//花费数量

    private InputField  m_input;
    private DataGrid    m_friendList;
    /// <summary>
    /// Static for the same reason as m_txtMoney; set in OnShow from the first panel parameter.
    /// </summary>
    private static MallInfo info;

    /// <summary>
    /// Full friend list cached by OnShow; searches filter this copy and do not refetch.
    /// </summary>
    private List<FriendData> result = new List<FriendData>();
    
    public PanelSendSkin()
    {
        SetPanelPrefabPath("UI/Mall/PanelSendSkin");

        AddPreLoadRes("UI/Mall/PanelSendSkin", EResType.UI,0);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }
    
    public override void Init()
    {
        m_imgIcon = m_tran.Find("bg/skinItem/Icon").GetComponent<Image>();
        m_imgFrame = m_tran.Find("bg/skinItem/bgFrame").GetComponent<Image>();
        m_imgMoney = m_tran.Find("bg/priceCash/Image").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/skinItem/Name/Text").GetComponent<Text>();
        m_txtCash = m_tran.Find("bg/priceCash/Text").GetComponent<Text>();
        m_txtMoney = m_tran.Find("bg/priceCash/Num").GetComponent<Text>();

        m_input = m_tran.Find("bg/search/InputField").GetComponent<InputField>();
        // Emoji filtering is hooked into the search field's per-character validation.
        m_input.onValidateInput += Util.OnValidateEmojiInput;

        m_friendList = m_tran.Find("bg/friendList/content").gameObject.AddComponent<DataGrid>();
        m_friendList.SetItemRender(m_tran.Find("bg/friendList/content/friendItem").gameObject, typeof(ItemFriendRender));
        m_friendList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        // Hides this panel once a row has dispatched the send event.
        AddEventListener("ui_send_skin_update", HidePanel);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_tran.Find("bg/search/btnSearch")).onPointerClick += OnClickBtnSearch;
    }

    public override void OnShow()
    {
        // When HasParams(1) fails, nothing is refreshed, including the friend list.
        if (!HasParams(1))
            return;
        info = m_params[0] as MallInfo;
        if (info == null)
        {
            return;
        }
        // The frame sprite is applied only when the big icon loads; a missing icon logs an error
        // with the item id and leaves both images unchanged.
        Sprite sp = ResourceManager.LoadHeadIcon(info.itemData.BigIcon);
        Sprite sp1 = ResourceManager.LoadSprite("Common", "heroItem_bg_" + info.itemData.Grade);
        if (sp != null)
        {
            m_imgIcon.SetSprite(sp);
            m_imgFrame.SetSprite(sp1);
            m_imgFrame.SetNativeSize();
        }
        else
        {
            Logger.Error("道具Id: {0}找不到对应商城大图BigIcon", info.itemData.Id);
        }
        
        // Only skin items set the name, as the name followed by the title in a cyan color tag;
        // other item types keep the previous text.
        if(info.itemData is ConfigItemHeroSkinLine) 
        {
            ConfigItemHeroSkinLine skinData = info.itemData as ConfigItemHeroSkinLine;
            m_txtName.text = string.Format("{0} <color='#67EFFFFF'>{1}</color>", skinData.Name,skinData.Title);
        }        
        bool isDiscount = PanelMall.IsDiscount(info.mallData);
        // Only a single-price entry is shown; any other count logs a config error and leaves the
        // money icon, amount and currency name as they were.
        if (info.mallData.Price.Length == 1)
        {
            ConfigItemLine resData = ItemDataManager.GetItem((int)info.mallData.Price[0].moneyType);
            m_imgMoney.SetSprite(ResourceManager.LoadIcon(resData.Icon));
            m_txtMoney.text = info.mallData.Price[0].price.ToString();
            m_txtCash.text = resData.Name;
            if (isDiscount)
            {
                if (info.mallData.Discount.Length == 1)
                {
                    // A discount replaces the amount only in the price's own currency: price 100
                    // in currency A with discount 80 in A shows 80, but a discount of 80 in
                    // currency B keeps 100.
                    bool isCash = info.mallData.Discount[0].moneyType == info.mallData.Price[0].moneyType;
                    m_txtMoney.text = isCash ? info.mallData.Discount[0].price.ToString() : info.mallData.Price[0].price.ToString();

                }
                else
                {
                    Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", info.mallData.Id);
                }
            }

        }
        else
        {
            Logger.Error("[ConfigMall] 商品Id: {0}出售价格配置出错", info.mallData.Id);
        }
        // Refetches friends and clears the search box so each show starts from the unfiltered
        // list.
        result = FriendModel.GetFriendList();
        m_input.text = "";
        UpdateFriend();
    }
    
    public override void OnHide()
    {
    }
    
    public override void OnDestroy()
    {
    }

    private void OnClickBtnSearch(GameObject target, PointerEventData eventData)
    {
        UpdateFriend(m_input.text);
    }

    //更新好友列表
    private void UpdateFriend(string _input =null)
    {
        // Null or empty input shows the whole cached list. Otherwise names are matched with
        // string.Contains, which is ordinal and case-sensitive: "an" matches "Dan" but not "AN".
        if (string.IsNullOrEmpty(_input))
        {
            m_friendList.Data = result.ToArray();
        }
        else
        {
            List<FriendData> newlist = new List<FriendData>();
            for (int i = 0; i < result.Count; i++)
            {
                if(result[i].name.Contains(_input))
                {
                    newlist.Add(result[i]);
                }
            }
            m_friendList.Data = newlist.ToArray();

            // An empty match still clears the grid, then a tip asks the player to enter a correct
            // friend name.
            if(newlist.Count==0)
            {
                TipsManager.Instance.showTips("无法搜索到好友，请输入正确的好友名字");
            }
        }
    }
}
