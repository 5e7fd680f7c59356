/*
 * Presents rewarded heroes and hero skins one at a time from the static ItemQueue. Each showing
 * has a rotatable model, a title effect, a camp icon and a note when a duplicate was converted
 * into another item. OnShow dequeues one item and UpdateView fills the panel from the item
 * configs. OnHide then pops a fresh copy of this panel with the same parameters while items
 * remain; otherwise, when the second parameter is true, it opens PanelRewardItemTip. For skins,
 * the equip button sends a choose-skin request, and the "ui_skin_data_update" event hides the
 * button with a confirmation tip.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelRewardHeroTip : BasePanel
{
    /// <summary>
    /// Static, so queued items outlive each panel instance in the chain that OnHide creates. Each
    /// OnShow that passes the parameter check removes exactly one item.
    /// </summary>
    public static Queue<ItemInfo> ItemQueue = new Queue<ItemInfo>();

    private GameObject m_dragArea;
    private GameObject m_heroTitle;
    private GameObject m_skinTitle;
    private GameObject m_heroEffect;
    private GameObject m_skinEffect;
    private GameObject m_goForever;
    private GameObject m_goDays;
    private GameObject m_goTips;

    private Button m_btnShare;
    private Button m_btnOK;
    private Button m_btnEquip;
    private Image m_imgCamp;
    private Text m_txtInfoBg;
    private Text m_txtName;
    private Image m_imgIcon;
    private Text m_txtTipsBg;
    private Text m_txtConvert;
    private Text m_txtNum;
    /// <summary>
    /// Effect handles are kept so the next item, OnHide or OnDestroy can reach the effect created
    /// earlier.
    /// </summary>
    private UIEffect mHeroEffect;
    private UIEffect mSkinEffect;
    private UIModel m_UIModel;
    /// <summary>
    /// Config line of the item currently displayed; the equip button reads it.
    /// </summary>
    private ConfigItemLine itemLine;

    public PanelRewardHeroTip()
    {
        SetPanelPrefabPath("UI/Common/PanelRewardHeroTip");
        AddPreLoadRes("UI/Common/PanelRewardHeroTip", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_dragArea = m_tran.Find("UnChange/model/dragArea").gameObject;
        m_heroTitle = m_tran.Find("bg/heroTitle").gameObject;
        m_skinTitle = m_tran.Find("bg/skinTitle").gameObject;
        m_heroEffect = m_tran.Find("bg/heroTitle/effectPoint").gameObject;
        m_skinEffect = m_tran.Find("bg/skinTitle/effectPoint").gameObject;
        m_goForever = m_tran.Find("bg/Info/imgForever").gameObject;
        m_goDays = m_tran.Find("bg/Info/days").gameObject;
        m_goTips = m_tran.Find("bg/Tips").gameObject;
        m_btnShare = m_tran.Find("bg/btnShare").GetComponent<Button>();
        m_btnOK = m_tran.Find("bg/btnGroup/btnOK").GetComponent<Button>();
        m_btnEquip = m_tran.Find("bg/btnGroup/btnEquip").GetComponent<Button>();
        m_imgCamp = m_tran.Find("bg/Info/imgCamp").GetComponent<Image>();
        m_txtInfoBg = m_tran.Find("bg/Info/bg").GetComponent<Text>();
        m_txtName = m_tran.Find("bg/Info/txtName").GetComponent<Text>();
        m_imgIcon = m_tran.Find("bg/Tips/Convert/txtNum/Icon").GetComponent<Image>();
        m_txtTipsBg = m_tran.Find("bg/Tips/bg").GetComponent<Text>();
        m_txtConvert = m_tran.Find("bg/Tips/Convert").GetComponent<Text>();
        m_txtNum = m_tran.Find("bg/Tips/Convert/txtNum").GetComponent<Text>();

        m_UIModel = new UIModel(m_tran.Find("UnChange/mainBg").gameObject, m_tran.Find("UnChange/model").gameObject, this);
        // Share starts hidden; its click handler only shows a not-yet-available notice.
        m_btnShare.gameObject.TrySetActive(false);
    }

    public override void InitEvent()
    {
        // After an equip request, this skin data event runs UpdateButton.
        AddEventListener("ui_skin_data_update", UpdateButton);
        UGUIDragHandler.Get(m_dragArea).onDrag += OnHeroDrag;
        UGUIClickHandler.Get(m_btnShare).onPointerClick += OnClickBtnShare;
        UGUIClickHandler.Get(m_btnOK).onPointerClick += OnClickBtnOK;
        UGUIClickHandler.Get(m_btnEquip).onPointerClick += OnClickBtnEquip;
    }

    public override void OnShow()
    {
        // OnHide reads m_params[0] through m_params[3], so without these parameters the panel does
        // nothing here.
        if (!HasParams(4))
        {
            return;
        }
        if (ItemQueue.Count == 0)
        {
            // The queue must hold items before the panel opens; an empty queue closes it at once.
            HidePanel();
        }
        else
        {
            UpdateView(ItemQueue.Dequeue());
            AudioManager.PlayUISound("System/aud_rewardHero");
            GameDispatcher.Dispatch("ui_show_reward_hero");
        }
    }

    public override void OnHide()
    {
        //隐藏时抛出事件
        GameDispatcher.Dispatch("ui_hide_reward_hero");

        if (mHeroEffect != null)
        {
            mHeroEffect.Hide();
        }
        if (mSkinEffect != null)
        {
            mSkinEffect.Hide();
        }
        // The model is disposed on every hide; UpdateView shows a new one for the next item.
        m_UIModel.Dispose();

        // Remaining queued items are shown first, each in a new PanelRewardHeroTip with the same
        // parameters. Only once the queue is empty can the item list follow.
        if (ItemQueue.Count > 0)
        {
            UIManager.PopPanel<PanelRewardHeroTip>(m_params, false, null, true, (LayerType)m_params[3]);
        }
        else if ((bool)m_params[1] == true)
        {
            // m_params[0] becomes the item tip's list and m_params[2] its second PopPanel
            // argument. m_params[3] is the layer in both branches.
            UIManager.PopPanel<PanelRewardItemTip>(new object[] { m_params[0] }
            , (bool)m_params[2], null, false, (LayerType)m_params[3]);
        }
    }

    public override void OnDestroy()
    {
        if (mHeroEffect != null)
        {
            mHeroEffect.Destroy();
        }
        if (mSkinEffect != null)
        {
            mSkinEffect.Destroy();
        }
    }

    public override void Update()
    {
        if (IsOpen())
        {
            // The model only advances while the panel is open.
            m_UIModel.Update();
        }
    }

    private void OnHeroDrag(GameObject target, PointerEventData eventData)
    {
        // Only horizontal drag distance rotates the model; vertical movement is ignored.
        m_UIModel.Rotation(eventData.delta.x);
    }

    private void OnClickBtnShare(GameObject target, PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待", Vector4.zero);
    }

    private void OnClickBtnOK(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }

    private void OnClickBtnEquip(GameObject target, PointerEventData eventData)
    {
        // Only skins can be equipped. The request carries the skin's hero id and the skin's own
        // id.
        if (itemLine != null && itemLine is ConfigItemHeroSkinLine)
        {
            var line = itemLine as ConfigItemHeroSkinLine;
            NetLayer.Send(new tos_player_choose_skin() { hero_id = line.HeroId, skin_id = line.Id });
        }
    }

    private void UpdateView(ItemInfo itemInfo)
    {
        var ifConvert = false;
        var convertNum = 0;
        ConfigItemLine convertItemLine = null;
        // When ConvertDic has an entry for this item id, only the first converted entry supplies
        // the count and icon shown in the tips area.
        if (ItemDataManager.ConvertDic.ContainsKey(itemInfo.ID))
        {
            ifConvert = true;
            var itemArr = ItemDataManager.ConvertDic[itemInfo.ID];
            convertNum = itemArr[0].cnt;
            convertItemLine = ItemDataManager.GetItem(itemArr[0].ID);
        }
        itemLine = ItemDataManager.GetItem(itemInfo.ID);
        if (itemLine is ConfigItemHeroLine)
        {
            m_heroTitle.TrySetActive(true);
            m_skinTitle.TrySetActive(false);
            m_btnEquip.gameObject.TrySetActive(false);
            // The previous effect is destroyed before a new one starts, so chained items do not
            // pile up effects.
            if (mHeroEffect != null)
            {
                mHeroEffect.Destroy();
            }
            mHeroEffect = UIEffect.ShowEffect(m_heroEffect.transform, "ui_hd_yx", 1.8f);
            ConfigActorLine actor;
            if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet((itemLine as ConfigItemHeroLine).HeroId, out actor))
            {
                // Camp value 2 selects the Survivor icon; any other value selects the Killer icon.
                var campStr = actor.Camp == 2 ? "Survivor" : "Killer";
                m_imgCamp.SetSprite(ResourceManager.LoadSprite("Common", "icon" + campStr));

                ConfigItemHeroSkinLine skinLine;
                if (ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().TryGet(actor.SkinId, out skinLine))
                {
                    // The same markup goes to both the background and name texts: a coloured
                    // title, a fully transparent character as a spacer, then the name. For a hero,
                    // the model shown is the actor's SkinId skin.
                    m_txtInfoBg.text = m_txtName.text = string.Format("<color='#57BFFEFF'>{0}</color><color='#00000000'>空</color>{1}", skinLine.Title, skinLine.Name);
                    m_UIModel.ShowSkinModel(skinLine.Id, false, this.ToString());
                }
                else
                {
                    // A missing skin config is only logged; the name texts and model keep whatever
                    // the previous item set.
                    Logger.Error("[ConfigItemHeroSkin] 皮肤Id: {0}不存在", actor.SkinId);
                }
            }

            if (ifConvert)
            {
                m_imgIcon.SetSprite(ResourceManager.LoadIcon(convertItemLine.Icon));
                m_txtTipsBg.text = string.Format("已拥有该英雄，自动转化为占位{0}", convertNum);
                m_txtConvert.text = "已拥有该英雄，自动转化为";
                m_txtNum.text = convertNum.ToString();
            }
        }
        else if (itemLine is ConfigItemHeroSkinLine)
        {
            m_heroTitle.TrySetActive(false);
            m_skinTitle.TrySetActive(true);
            // The equip button is visible only for skins.
            m_btnEquip.gameObject.TrySetActive(true);
            if (mSkinEffect != null)
            {
                mSkinEffect.Destroy();
            }
            mSkinEffect = UIEffect.ShowEffect(m_skinEffect.transform, "ui_hd_pf", 1.8f);
            ConfigActorLine actor;
            if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet((itemLine as ConfigItemHeroSkinLine).HeroId, out actor))
            {
                var campStr = actor.Camp == 2 ? "Survivor" : "Killer";
                m_imgCamp.SetSprite(ResourceManager.LoadSprite("Common", "icon" + campStr));

                var itemline = itemLine as ConfigItemHeroSkinLine;
                m_txtInfoBg.text = m_txtName.text = string.Format("<color='#57BFFEFF'>{0}</color><color='#00000000'>空</color>{1}", itemline.Title, itemline.Name);
                // For a skin, the model is that skin itself rather than the hero's default skin.
                m_UIModel.ShowSkinModel(itemline.Id, false, this.ToString());
            }

            if (ifConvert)
            {
                m_imgIcon.SetSprite(ResourceManager.LoadIcon(convertItemLine.Icon));
                m_txtTipsBg.text = string.Format("已拥有该皮肤，自动转化为占位{0}", convertNum);
                m_txtConvert.text = "已拥有该皮肤，自动转化为";
                m_txtNum.text = convertNum.ToString();
            }
        }
        else
        {
            // Items that are neither heroes nor skins are only logged; titles, texts and model
            // keep their earlier values.
            Logger.Error("道具Id: {0}不属于英雄或皮肤", itemInfo.ID);
        }
        // The permanent badge and the days display are mutually exclusive.
        var ifForever = ItemDataManager.haveItemForever(itemLine.Id);
        m_goForever.TrySetActive(ifForever);
        m_goDays.TrySetActive(!ifForever);

        // Conversion tips are shown only when ConvertDic had an entry for the item.
        m_goTips.TrySetActive(ifConvert);
    }

    private void UpdateButton()
    {
        // Raises TipsManager's forced sort order to one above this panel, so the confirmation tip
        // draws over it.
        var renderer = TipsManager.Instance.GetComponent<SortingOrderRenderer>();
        renderer.ForceOrder = SortingOrder + 1;
        renderer.ForceRebuildAll = true;

        TipsManager.Instance.showTips("已成功穿戴", Vector4.zero);
        m_btnEquip.gameObject.TrySetActive(false);
    }
}
