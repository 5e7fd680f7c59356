/// <summary>
/// Shows one hero's skins as a horizontally scrolled card strip, together with the price and buy
/// controls for the hero itself. OnShow takes the hero config and a skin id. UpdateView fills the
/// prices, builds the skin list padded with a null card at each end, and computes one scroll snap
/// position per real card. Update then picks the starting card once the scroll sits at 0. Selecting
/// a card or ending a drag sets a target index and a per-frame step, and Update advances horizonPos
/// by that step until it reaches the target, then selects the card there.
/// </summary>
public class viewHeroSkin : BasePanel
{
    //购买
    private UnityEngine.GameObject m_goBuy;
    private UnityEngine.GameObject m_goMoneyGrid;
    private UnityEngine.GameObject m_goMoney1;
    private UnityEngine.GameObject m_goMoney2;
    private UnityEngine.UI.Image   m_imgMoney1;
    private UnityEngine.UI.Image   m_imgMoney2;
    private UnityEngine.UI.Text    m_txtMoney1;
    private UnityEngine.UI.Text    m_txtMoney2;
    private UnityEngine.UI.Text    m_getWay;
    private UnityEngine.UI.Button  m_btnBuy;
    //购买end

    private UnityEngine.UI.Image   m_imgCamp;
    private UnityEngine.UI.Text    m_txtName;
    private UnityEngine.UI.Toggle  m_tabSkin;
    private UnityEngine.UI.Toggle  m_tabJewelry;
    private DataGrid               m_skinList;

    /// <summary>
    /// The hero config comes from OnShow's first parameter. m_skinId is the skin to open on, where
    /// 0 means the hero's equipped skin.
    /// </summary>
    private ConfigActorLine m_cfgActor;
    private int             m_skinId;

    /// <summary>
    /// This is the mall entry for the hero, not for a skin. UpdateView builds it, and the buy
    /// button acts only on it.
    /// </summary>
    private MallInfo mallInfo;

    /// <summary>
    /// The last card handled by OnItemSelected; selecting it again is ignored. OnHide clears it, so
    /// reopening the panel handles the first selection again.
    /// </summary>
    private MallInfo                      mLastSelect; //最后一次选中的数据选中数据
    /// <summary>
    /// The on-sale skins in sort order, with a null at index 0 and at the last index.
    /// </summary>
    private System.Collections.Generic.List<MallInfo>               mallList   = new System.Collections.Generic.List<MallInfo>();
    /// <summary>
    /// Entry k is the horizonPos of the card at list index k+1, so there are mallList.Count-2
    /// entries.
    /// </summary>
    private System.Collections.Generic.List<float> perdistances = new System.Collections.Generic.List<float>();
    private string                        mLastTab   = "";
    /// <summary>
    /// This is set by UpdateView and cleared once Update has chosen the starting card.
    /// </summary>
    private bool reset = false;   //重置卡牌状态
    private bool cardmove = false;  //当前卡牌是否在移动
    /// <summary>
    /// The step is fixed when a glide starts: a tenth of the distance for a selection, or a fifth
    /// for a drag. A glide therefore takes about ten or five frames.
    /// </summary>
    private float movespeed = 0.0f;  //移动速度
    private float moveTarget = 0.0f;  // 目标位置
    /// <summary>
    /// This holds the sign of movespeed: 1 moves right, -1 moves left, and 0 means no glide.
    /// </summary>
    private int rightorleft = 0;   //move方向
    /// <summary>
    /// The list index of the card being glided to. UpdateView resets it to 0, and OnItemSelected
    /// treats 0 as the first positioning.
    /// </summary>
    private int targetIndex = 0;   //目标卡片

    public viewHeroSkin()
    {
        SetPanelPrefabPath("bg/Right/viewHeroSkin");
    }

    public override void Init()
    {
        //购买
        m_goBuy = m_tran.Find("Info/btnBuy").gameObject;
        m_goMoneyGrid = m_tran.Find("Info/moneyGrid").gameObject;
        m_goMoney1 = m_tran.Find("Info/moneyGrid/money1").gameObject;
        m_goMoney2 = m_tran.Find("Info/moneyGrid/money2").gameObject;
        m_imgMoney1 = m_tran.Find("Info/moneyGrid/money1/Icon").GetComponent<UnityEngine.UI.Image>();
        m_imgMoney2 = m_tran.Find("Info/moneyGrid/money2/Icon").GetComponent<UnityEngine.UI.Image>();
        m_txtMoney1 = m_tran.Find("Info/moneyGrid/money1").GetComponent<UnityEngine.UI.Text>();
        m_txtMoney2 = m_tran.Find("Info/moneyGrid/money2").GetComponent<UnityEngine.UI.Text>();
        m_getWay = m_tran.Find("Info/GetWay").GetComponent<UnityEngine.UI.Text>();
        m_btnBuy = m_tran.Find("Info/btnBuy").GetComponent<UnityEngine.UI.Button>();
        //购买end

        m_imgCamp   = m_tran.Find("Info/txtName/imgCamp").GetComponent<UnityEngine.UI.Image>();
        m_txtName   = m_tran.Find("Info/txtName").GetComponent<UnityEngine.UI.Text>();
        m_tabSkin   = m_tran.Find("tabGroup/tabSkin").GetComponent<UnityEngine.UI.Toggle>();
        m_tabJewelry = m_tran.Find("tabGroup/tabJewelry").GetComponent<UnityEngine.UI.Toggle>();
        // The grid is added at runtime. autoSelectFirst is turned off so that Update, not the
        // grid, picks the starting card.
        m_skinList = m_tran.Find("skinList/content").gameObject.AddComponent<DataGrid>();
        m_skinList.SetItemRender(ResourceManager.LoadUIRef("UI/Mall/ItemMallHeroRender"), typeof(ItemMallHeroRender));
        m_skinList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        AddEventListener("ui_mall_data_update", UpdateMall);
        AddEventListener("ui_skin_data_update", UpdateSkin);
        // The hero model is moved away while the reward-hero display is shown and put back when
        // that display hides.
        AddEventListener("ui_hide_reward_hero", ShowModel);
        AddEventListener("ui_show_reward_hero", HideModel);
        UGUIClickHandler.Get(m_btnBuy).onPointerClick += OnClickBtnBuy;  //购买
        UGUIClickHandler.Get(m_tabSkin).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabJewelry).onPointerClick += OnClickToggle;
        UGUIDragHandler.Get(m_tran.Find("skinList")).onEndDrag += OnEndDrag;
        m_skinList.onItemSelected += OnItemSelected;
    }
    //获取更新英雄皮肤信息  
    public override void OnShow()
    {
        // Both parameters are required; otherwise the previous view stays. The second parameter
        // must be a boxed int, or the cast throws.
        if (HasParams(2))
        {
            m_cfgActor = m_params[0] as ConfigActorLine; //英雄   
            m_skinId = (int)m_params[1];//皮肤Id
            UpdateView();
        }
    }

    public override void OnHide()
    {
        mLastSelect = null;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        if(!IsOpen())
        {
            return;
        }
        //一进入从上次查看的皮肤开始
        if (reset && UnityEngine.Mathf.Abs(m_skinList.horizonPos) <= 0.00001f)
        {
            // The starting card is chosen only once the scroll is back at 0. With m_skinId 0, the
            // equipped skin is chosen. Otherwise the card whose item id matches is selected, or,
            // if it is already selected, OnItemSelected is called directly. If no card matches,
            // reset stays true and the search repeats every frame.
            if (m_skinId==0)
            {
                reset = false ;
                SelectEquipIndex();
                PlaySoundFx(m_skinList.SelectedData<object>());
                return;
            }
            else
            {
                for (int i = 0; i < m_skinList.Data.Length; i++)
                {
                    if (m_skinList.Data[i] != null)
                    {
                        int id = (m_skinList.Data[i] as MallInfo).itemData.Id;
                        if (id == m_skinId)
                        {
                            reset = false;   //设置卡牌的位置只进行一次
                            if (m_skinList.SeletedIndex != i)
                            {
                                m_skinList.Select(i);
                                PlaySoundFx(m_skinList.SelectedData<object>());
                            }
                            else
                            {
                                OnItemSelected(m_skinList.SelectedData<object>());
                                PlaySoundFx(m_skinList.SelectedData<object>());
                            }
                            return;
                        }
                    }
                } 
            }
        }
        // Three entries means a single real card between the two nulls, and it sits at index 1.
        if (reset && m_skinList.Data.Length == 3)
        {
            reset = false;
            m_skinList.Select(1);
            PlaySoundFx(m_skinList.SelectedData<object>());
        }

        if (cardmove)//如果当前卡牌正在移动
        {
            if (rightorleft > 0)
            {
                // The glide ends when the next step would reach or pass the target, or when it is
                // already within 0.00001. The position is then set exactly to the target. For
                // example, from 0 toward 0.5 with step 0.05, this takes about ten frames.
                if (m_skinList.horizonPos + movespeed >= moveTarget || UnityEngine.Mathf.Abs(m_skinList.horizonPos-moveTarget)<=0.00001f)
                {
                    m_skinList.horizonPos = moveTarget;
                    movespeed = 0.0f;
                    rightorleft = 0;
                    cardmove = false;
                    m_skinList.Select(targetIndex);
                    if (m_skinList.SeletedIndex != targetIndex)
                    {
                        m_skinList.Select(targetIndex);
                        PlaySoundFx(m_skinList.SelectedData<object>());
                    }
                }
                else
                {
                    m_skinList.horizonPos += movespeed;
                }
            }
            else if(rightorleft < 0)
            {
                // This mirrors the rightward case for negative steps, with the comparison
                // reversed.
                if (m_skinList.horizonPos + movespeed <= moveTarget|| UnityEngine.Mathf.Abs(m_skinList.horizonPos - moveTarget) <= 0.00001f)
                {
                    m_skinList.horizonPos = moveTarget;
                    movespeed = 0.0f;
                    rightorleft = 0;
                    cardmove = false;
                    m_skinList.Select(targetIndex);
                    if (m_skinList.SeletedIndex != targetIndex)
                    {
                        m_skinList.Select(targetIndex);
                        PlaySoundFx(m_skinList.SelectedData<object>());
                    }
                }
                else
                {
                    m_skinList.horizonPos += movespeed;
                }
            }
        }
    }

    private void OnItemSelected(object renderData)
    {
        // The null padding cards and a repeat of the current card are ignored.
        if (renderData == null || renderData == mLastSelect)
        {
            return;
        }

        mLastSelect = renderData as MallInfo;
        ConfigItemHeroSkinLine cfgSkin = (renderData as MallInfo).itemData as ConfigItemHeroSkinLine;

        //底部
        string campType = m_cfgActor.Camp == 2 ? "Survivor" : "Killer";
        // Camp 2 loads "iconSurvivor" from "Common"; every other camp loads "iconKiller".
        ExtendFuncHelper.SetSprite(m_imgCamp, ResourceManager.LoadSprite("Common", "icon"+campType), "");

        // The "#" between title and name is drawn fully transparent, so it only adds space.
        m_txtName.text = string.Format("<color='#57BFFEFF'>{0}</color><color='#00000000'>#</color>{1}", cfgSkin.Title, cfgSkin.Name);
        PanelHeroInfo.m_UIModel.ShowSkinModel(cfgSkin.Id, false, "PanelHeroInfo");

        //信息
        //购买
        UpdateButtom();
        //购买end
        int nowIndex = 0;
        // The card's index is found by reference. If it is not found, nowIndex stays 0.
        for (int n = 0; n < m_skinList.Data.Length; n++)
        {
            if(renderData==m_skinList.Data[n])
            {
                nowIndex = n;
                break;
            }
        }
        // On the first positioning after UpdateView, the scroll is jumped to 0 before any glide is
        // measured.
        if(targetIndex==0)
        {
            m_skinList.horizonPos = 0;
        }
        if (nowIndex != targetIndex || targetIndex == 0)//如果要切换到的卡牌和当前卡牌不是同一个卡牌，就按distance移动
        {
            // nowIndex must be at least 1 here, since real cards occupy indexes 1 to Count-2. A
            // glide starts only if the scroll is not already at that card's snap position.
            if (m_skinList.horizonPos != perdistances[nowIndex - 1] && UnityEngine.Mathf.Abs(m_skinList.horizonPos - perdistances[nowIndex - 1]) > 0.00001f)
            {
                cardmove = true;
                moveTarget = perdistances[nowIndex - 1];
                movespeed = (moveTarget - m_skinList.horizonPos) / 10;
                rightorleft = 0;
                if (movespeed != 0)
                {
                    rightorleft = (int)(movespeed / UnityEngine.Mathf.Abs(movespeed));
                }
                // targetIndex changes only when a glide starts, so selecting a card already in
                // place leaves it as it was.
                targetIndex = nowIndex;
            }
        }
    }  

    /// <summary>
    /// Finds the snap position nearest the current scroll. Index i maps to card i+1. The 999 start
    /// lets any real distance win; with no snap positions, the glide heads for 0 and targetIndex is
    /// unchanged.
    /// </summary>
    private void OnEndDrag(UnityEngine.GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //根据当前水平位置移动到最近的卡牌位置
        float distanceTemp = 999f;
        float finalposition = 0f;
        for (int i = 0; i < perdistances.Count; i++)
        {
            if (distanceTemp > UnityEngine.Mathf.Abs(m_skinList.horizonPos - perdistances[i]))
            {
                distanceTemp = UnityEngine.Mathf.Abs(m_skinList.horizonPos - perdistances[i]);
                finalposition = perdistances[i];
                targetIndex = i+1;
            }
        }
        if(distanceTemp!=0)
        {
           
            cardmove = true;
            movespeed = (finalposition - m_skinList.horizonPos)/5;
            moveTarget = finalposition;
            rightorleft = 0;
            if (movespeed != 0)
            {
                rightorleft = (int)(movespeed / UnityEngine.Mathf.Abs(movespeed));
            }
        } 
        

    }
    //购买
    private void OnClickBtnBuy(UnityEngine.GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // This returns when there is no hero mall entry or when UpdateBuy has disabled the button.
        if (mallInfo == null || !m_btnBuy.enabled)
        {
            return;
        }

        // The purchase panel opens only for a hero item whose mall type is "HERO".
        if (mallInfo.itemData is ConfigItemHeroLine && mallInfo.mallData.Type == "HERO")
        {
            UIManager.PopPanel<PanelBuyHero>(new System.Object[] { mallInfo }, true, null, false, LayerType.TV, false, 0.5f);
        }
    }

    private void OnClickToggle(UnityEngine.GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A second click on the same tab is ignored. The jewelry tab only shows a "not open yet"
        // tip while it is not interactable, which UpdateView sets.
        if (mLastTab == target.name)
        {
            return;
        }

        mLastTab = target.name;
        if (target.name == "tabSkin")
        {
            return;
        }
        else if (target.name == "tabJewelry" && !this.m_tabJewelry.interactable)
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }
    }

    private void ShowModel()
    {
        PanelHeroInfo.m_UIModel.SetPosition(PanelHeroInfo.m_UIModel.Location);
    }

    private void HideModel()
    {
        // The model is moved to a fixed position rather than disabled; ShowModel restores it from
        // Location.
        PanelHeroInfo.m_UIModel.SetPosition(new UnityEngine.Vector3(4399, 4399, 4399));
    }

    private void UpdateMall()
    {
        UpdateBuy();
        UpdateButtom();
    }

    private void UpdateSkin()
    {
        UpdateButtom();
    }

    private void UpdateBuy()
    {
        //金钱显示区域控制
        ConfigMallLine cfgMall = null;
        // A missing mall config counts as on sale. The money grid and buy button are shown and
        // enabled only when the hero is not owned forever and not flagged non-sale. The get-way
        // text shows only for an unowned non-sale hero.
        Logic.ConfigMgr.GetTextCfg<ConfigMall>().TryGet(m_cfgActor.MallId, out cfgMall);
        bool isNonSale = cfgMall != null ? cfgMall.isNonSale : false;
        bool haveHero = ItemDataManager.haveHeroForever(m_cfgActor.Id);
        ExtendFuncHelper.TrySetActive(m_goMoneyGrid, !haveHero && !isNonSale);
        ExtendFuncHelper.TrySetActive(m_goBuy, !haveHero && !isNonSale);
        m_btnBuy.enabled = !haveHero && !isNonSale;
        ExtendFuncHelper.TrySetActive(m_getWay.gameObject, haveHero ? false : isNonSale);
    }

    //更新所有皮肤的按钮
    private void UpdateButtom()
    {
        // Every card render refreshes its own button, whether or not it is selected.
        for (int i = 0; i < m_skinList.ItemRenders.Count; ++i)
        {
            ItemMallHeroRender render = m_skinList.ItemRenders[i] as ItemMallHeroRender;
            render.UpdateButtom();
        }
    }

    private void UpdateView()
    {
        if (m_cfgActor == null)
        {
            return;
        }
        ConfigMallLine cfgMall;
        // With two or more prices, only the first two are shown; with one, the second slot is
        // hidden. A discount replaces a slot's price only where its money type matches. For
        // example, prices [gold 100, diamond 10] with one discount [diamond 8] show 100 and 8.
        if (Logic.ConfigMgr.GetTextCfg<ConfigMall>().TryGet(m_cfgActor.MallId, out cfgMall))
        {
            bool isDiscount = PanelMall.IsDiscount(cfgMall);
            //货币
            if (cfgMall.Price.Length > 1)
            {
                var moneyType1 = (int)cfgMall.Price[0].moneyType;
                var icon1 = ResourceManager.LoadIcon(moneyType1.ToString());
                var moneyType2 = (int)cfgMall.Price[1].moneyType;
                var icon2 = ResourceManager.LoadIcon(moneyType2.ToString());
                ExtendFuncHelper.SetSprite(m_imgMoney1, icon1, "");
                ExtendFuncHelper.SetSprite(m_imgMoney2, icon2, "");
                this.m_txtMoney1.text = cfgMall.Price[0].price.ToString();
                this.m_txtMoney2.text = cfgMall.Price[1].price.ToString();
                ExtendFuncHelper.TrySetActive(this.m_goMoney1, true);
                ExtendFuncHelper.TrySetActive(this.m_goMoney2, true);
                if (isDiscount)
                {
                    if (cfgMall.Discount.Length > 1)
                    {
                        bool isMatch_1 = cfgMall.Discount[0].moneyType == cfgMall.Price[0].moneyType;
                        bool isMatch_2 = cfgMall.Discount[1].moneyType == cfgMall.Price[1].moneyType;
                        this.m_txtMoney1.text = isMatch_1 ? cfgMall.Discount[0].price.ToString() : cfgMall.Price[0].price.ToString();
                        this.m_txtMoney2.text = isMatch_2 ? cfgMall.Discount[1].price.ToString() : cfgMall.Price[1].price.ToString();
                    }
                    else if (cfgMall.Discount.Length == 1)
                    {
                        //目前只有多货币中使用一个货币打折的情况
                        bool isMatch_1 = cfgMall.Discount[0].moneyType == cfgMall.Price[0].moneyType;
                        bool isMatch_2 = cfgMall.Discount[0].moneyType == cfgMall.Price[1].moneyType;
                        this.m_txtMoney1.text = isMatch_1 ? cfgMall.Discount[0].price.ToString() : cfgMall.Price[0].price.ToString();
                        this.m_txtMoney2.text = isMatch_2 ? cfgMall.Discount[0].price.ToString() : cfgMall.Price[1].price.ToString();
                    }
                    else
                    {
                        Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", cfgMall.Id);
                    }
                }
            }
            else if(cfgMall.Price.Length == 1)
            {
                var icon1 = ResourceManager.LoadIcon(((int)cfgMall.Price[0].moneyType).ToString());
                ExtendFuncHelper.SetSprite(m_imgMoney1, icon1, "");
                this.m_txtMoney1.text = cfgMall.Price[0].price.ToString();
                ExtendFuncHelper.TrySetActive(this.m_goMoney1, true);
                ExtendFuncHelper.TrySetActive(this.m_goMoney2, false);
                if (isDiscount)
                {
                    if (cfgMall.Discount.Length == 1)
                    {
                        bool isMatch = cfgMall.Discount[0].moneyType == cfgMall.Price[0].moneyType;
                        this.m_txtMoney1.text = isMatch ? cfgMall.Discount[0].price.ToString() : cfgMall.Price[0].price.ToString();
                    }
                    else
                    {
                        Logger.Error("[ConfigMall] 商品Id: {0}折扣价格配置出错", cfgMall.Id);
                    }
                }
            }
            else
            {
                Logger.Error("[ConfigMall] 商品Id: {0}出售价格配置出错", cfgMall.Id);
            }
        }
        else
        {
            Logger.Error("[ConfigMall] 商品Id: {0}不存在", m_cfgActor.MallId);
        }
        //获取途径
        this.m_getWay.text = cfgMall != null ? cfgMall.GetWay : "";
        UpdateBuy();
        this.m_tabSkin.isOn = true;
        this.m_tabJewelry.interactable = false;
        // The hero item config is indexed by the mall entry's ItemId.
        var cfgItem = cfgMall != null ? Logic.ConfigMgr.GetTextCfg<ConfigItemHero>()[cfgMall.ItemId] : null;
        mallInfo = cfgMall != null ? new MallInfo { mallData = cfgMall, itemData = cfgItem } : null;
        // The panel's ToString() result is stored as panelName in each entry.
        GetMallList(m_cfgActor.Id, mallList, ToString());
        m_skinList.ClearSelectedData();
        m_skinList.Data = mallList.ToArray();
        // After the scroll reset, targetIndex 0 and reset true let Update choose the starting card
        // once horizonPos reads 0.
        m_skinList.ResetScrollPosition(0, false);
        targetIndex = 0;
        reset = true;
        perdistances.Clear();
        // One snap position per real card (Count-2 of them), spread evenly over 0 to 1. For Count
        // 4 this divides by 1 and gives one position at 0. For Count 3 the divisor is held at one,
        // so the single i=0 entry gives 0.
        for (var i = 0; i < mallList.Count - 2; i++)
        {
            perdistances.Add((1.0f/UnityEngine.Mathf.Max(mallList.Count - 3, 1))*i);
        }
    }

    //获取商品列表
    private void GetMallList(int _heroId, System.Collections.Generic.List<MallInfo> _mallList, string _panelNme = null)
    {
        // Skins of the hero with no mall entry are logged and left out. The rest go through
        // SortList.
        _mallList.Clear();
        var cfgSkins = Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().GetLinesByHeroId(_heroId);
        for (var i = 0; i < cfgSkins.Length; i++)
        {
            var cfgMAll = Logic.ConfigMgr.GetTextCfg<ConfigMall>().GetLineByItemId(cfgSkins[i].Id);
            if (cfgMAll != null)
            {
                _mallList.Add(new MallInfo { mallData = cfgMAll, itemData = cfgSkins[i], panelName = _panelNme });
            }
            else
            {
                Logger.Error("[ConfigMall] 找不到ItemId: {0}对应的配置项", cfgSkins[i].Id);
            }
        }
        //排序
        SortList(_mallList);
    }

    private static void SortList(System.Collections.Generic.List<MallInfo> list)
    {
        // The sort is ascending by SortOrder. Only entries that PanelMall.IsSale accepts are kept,
        // then a null is added at each end. For example, two on-sale skins give [null, a, b,
        // null], which is Count 4.
        list.Sort((a, b) =>
        {
            return (a.itemData as ConfigItemHeroSkinLine).SortOrder - (b.itemData as ConfigItemHeroSkinLine).SortOrder;

        });
        //不显示时间外的
        System.Collections.Generic.List<MallInfo> newSkinInfo = new System.Collections.Generic.List<MallInfo>();
        for (int i = 0; i < list.Count; i++)
        {
            if(PanelMall.IsSale(list[i].mallData))
            {
                newSkinInfo.Add(list[i]);
            }
        }
        list.Clear();
        list.Add(null);
        list.AddRange(newSkinInfo);
        list.Add(null);
    }   

    private void SelectEquipIndex()
    {
        // The equipped skin is read for PanelHeroInfo.SelectedHeroId, not for m_cfgActor.
        int skinId = PlayerSystem.heroData[PanelHeroInfo.SelectedHeroId].skin_id;
       
        if (skinId==0)
        {
            // Skin id 0 selects card 1, the first skin by sort order. The loop below does not stop
            // at a match, so every matching card is selected in turn.
            if (m_skinList.SeletedIndex != 1)
            {
                m_skinList.Select(1);
            }
            else
            {
                OnItemSelected(m_skinList.SelectedData<object>());
            }
        }
        else
        {
            for (int i = 0; i < m_skinList.Data.Length; i++)
            {
                if (m_skinList.Data[i] != null && (m_skinList.Data[i] as MallInfo).itemData.Id == skinId)
                {
                    if (m_skinList.SeletedIndex != i)
                    {
                        m_skinList.Select(i);
                    }
                    else
                    {
                        OnItemSelected(m_skinList.SelectedData<object>());
                    }
                }
            }
        }
    }

    private void PlaySoundFx(object renderData)
    {
    }
}
