/*
 * Runs the battle room, where the local player picks a hero and skin and toggles ready while a
 * countdown runs. OnShow takes the player list, room id, phase flag and time, calls Reset, then
 * fills the owned-hero grid and the killer and survivor rows. Picking a hero or skin refreshes the
 * preview model and sends the choice over NetLayer, and the HandleProto overloads apply incoming
 * toc_ messages. Update shows the wait countdown until GetReady sets readyFlag and then the formal
 * countdown, and in that phase DisableBtn locks hero choice.
 */
using System.Collections.Generic;
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelBattleRoom : BasePanel
{
    #region UI Variables

    // Top
    Image m_Tens;
    /// <summary>
    /// With m_Tens above, these are the two digit images of the on-screen countdown, whose sprites
    /// ShowCountDown swaps.
    /// </summary>
    Image m_Units;
    // Left
    Image m_imgCamp;
    Image m_imgInherit;
    Image m_imgAbility;
    Text m_txtTip;
    Text m_txtHeroName;
    Text m_txtSkillName;
    Text m_txtSkillDesc;
    Text m_txtSkillLvl;
    Text m_txtReady;
    // Right
    Button m_btnReady;
    Button m_btnSwitch;
    Toggle m_tabHero;
    Toggle m_tabSkin;
    /// <summary>
    /// Overlay on the right-hand column, shown while the player is ready or hero choice is locked,
    /// and hidden by Reset and by cancelling ready.
    /// </summary>
    GameObject m_goMask;
    GameObject m_goSkillLvl;
    GameObject m_goSkillMax;
    GameObject m_goSkillInfo;
    /// <summary>
    /// Drag surface over the preview model; a horizontal drag on it rotates the model.
    /// </summary>
    GameObject m_dragArea;
    GameObject m_heroInherit;
    GameObject m_heroAbility;
    GameObject m_goHero;
    GameObject m_goSkin;
    GameObject m_goArrow;
    RectTransform m_rectTranBtn;
    RectTransform m_rectTranSkill;
    RectTransform m_rectTranInherit;

    DataGrid m_heroList;
    DataGrid m_skinList;
    DataGrid m_skillList;
    DataGrid m_killerList;
    DataGrid m_survivorList;

    #endregion

    /// <summary>
    /// Preview of the selected skin: built in Init, advanced every frame by Update, and disposed in
    /// OnHide.
    /// </summary>
    UIModel m_UIModel;

    public PanelBattleRoom()
    {
        // The prefab and the atlases are registered for preloading; the Common and SkillIcon atlas
        // names match the ones passed to ResourceManager.LoadSprite in this class.
        SetPanelPrefabPath("UI/Main/PanelBattleRoom");

        AddPreLoadRes("UI/Main/PanelBattleRoom", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    //面板组件初始
    public override void Init()
    {
        // Every widget is looked up by its path in the prefab, so renaming or moving a node breaks
        // the matching Find here.
        m_Tens = m_tran.Find("bg/Top/countdown/tens").GetComponent<Image>();
        m_Units = m_tran.Find("bg/Top/countdown/units").GetComponent<Image>();

        m_imgCamp = m_tran.Find("bg/Info/imgCamp").GetComponent<Image>();
        m_imgInherit = m_tran.Find("bg/Left/heroInherit/bg/imgSkill").GetComponent<Image>();
        m_imgAbility = m_tran.Find("bg/Left/heroAbility/bg/imgSkill").GetComponent<Image>();
        m_txtTip = m_tran.Find("bg/Top/txtTip").GetComponent<Text>();
        m_txtHeroName = m_tran.Find("bg/Info/txtName").GetComponent<Text>();
        m_txtSkillName = m_tran.Find("bg/Left/skillInfo/txtName").GetComponent<Text>();
        m_txtSkillDesc = m_tran.Find("bg/Left/skillInfo/txtContent").GetComponent<Text>();
        m_txtSkillLvl = m_tran.Find("bg/Left/skillInfo/txtName/levelbg/Text").GetComponent<Text>();
        m_txtReady = m_tran.Find("bg/Right/btnReady/Text").GetComponent<Text>();

        m_btnReady = m_tran.Find("bg/Right/btnReady").GetComponent<Button>();
        m_btnSwitch = m_tran.Find("bg/Left/btnSwitch").GetComponent<Button>();
        m_tabHero = m_tran.Find("bg/Right/tabGroup/tabHero").GetComponent<Toggle>();
        m_tabSkin = m_tran.Find("bg/Right/tabGroup/tabSkin").GetComponent<Toggle>();
        m_goMask = m_tran.Find("bg/Right/mask").gameObject;
        m_goSkillLvl = m_tran.Find("bg/Left/skillInfo/txtName/levelbg").gameObject;
        m_goSkillMax = m_tran.Find("bg/Left/skillInfo/txtName/iconMax").gameObject;
        m_goSkillInfo = m_tran.Find("bg/Left/skillInfo").gameObject;
        m_dragArea = m_tran.Find("UnChange/model/dragArea").gameObject;
        m_heroInherit = m_tran.Find("bg/Left/heroInherit").gameObject;
        m_heroAbility = m_tran.Find("bg/Left/heroAbility").gameObject;
        m_goHero = m_tran.Find("bg/Right/heroList").gameObject;
        m_goSkin = m_tran.Find("bg/Right/skinList").gameObject;
        m_goArrow = m_tran.Find("bg/Left/btnSwitch/Arrow").gameObject;
        m_rectTranBtn = m_tran.Find("bg/Left/btnSwitch").GetComponent<RectTransform>();
        m_rectTranSkill = m_tran.Find("bg/Left/skillList").GetComponent<RectTransform>();
        m_rectTranInherit = m_tran.Find("bg/Left/heroInherit").GetComponent<RectTransform>();

        // Each list gets a DataGrid added at runtime, with cells built from the child template and
        // driven by the given render class. autoSelectFirst is off on all five grids, and
        // UpdateView and UpdateHero set the current hero and skin toggles themselves.
        m_heroList = m_tran.Find("bg/Right/heroList/content").gameObject.AddComponent<DataGrid>();
        m_heroList.SetItemRender(m_tran.Find("bg/Right/heroList/content/heroItem").gameObject, typeof(ItemHeroRender));
        m_heroList.autoSelectFirst = false;

        m_skinList = m_tran.Find("bg/Right/skinList/content").gameObject.AddComponent<DataGrid>();
        m_skinList.SetItemRender(m_tran.Find("bg/Right/skinList/content/skinItem").gameObject, typeof(ItemSkinRender));
        m_skinList.autoSelectFirst = false;

        m_skillList = m_tran.Find("bg/Left/skillList/content").gameObject.AddComponent<DataGrid>();
        m_skillList.SetItemRender(m_tran.Find("bg/Left/skillList/content/skillItem").gameObject, typeof(ItemSkillRender));
        m_skillList.autoSelectFirst = false;

        m_killerList = m_tran.Find("bg/Killer/killerList").gameObject.AddComponent<DataGrid>();
        m_killerList.SetItemRender(m_tran.Find("bg/Killer/killerList/killerItem").gameObject, typeof(ItemKillerRender));
        m_killerList.autoSelectFirst = false;

        m_survivorList = m_tran.Find("bg/Survivor/survivorList").gameObject.AddComponent<DataGrid>();
        m_survivorList.SetItemRender(m_tran.Find("bg/Survivor/survivorList/survivorItem").gameObject, typeof(ItemSurvivorRender));
        m_survivorList.autoSelectFirst = false;

        m_UIModel = new UIModel(m_tran.Find("UnChange/mainBg").gameObject, m_tran.Find("UnChange/model").gameObject, this);
    }

    //UI事件绑定初始
    public override void InitEvent()
    {
        // The first two event names are the ones ItemSkillRender dispatches on pointer down and
        // pointer up.
        AddEventListener<HeroSkill>("ui_show_skill_detail", ShowSkillInfo);
        AddEventListener("ui_hide_skill_detail", HideSkillInfo);
        AddEventListener("hero_inherit_update", UpdateInherit);
        AddEventListener<int>("UI_ABILITY_SELECT", UpdateAbility);

        // Grid selection drives the hero and skin choice; both handlers ignore a repeat of the
        // last choice.
        m_heroList.onItemSelected += OnHeroSelected;
        m_skinList.onItemSelected += OnSkinSelected;

        UGUIDragHandler.Get(m_dragArea).onDrag += OnHeroDrag;
        UGUIClickHandler.Get(m_btnReady, true).onPointerClick += OnClickBtnReady;
        UGUIClickHandler.Get(m_btnSwitch, true).onPointerClick += OnClickBtnSwitch;
        // Both tabs share one handler, which tells them apart by GameObject name.
        UGUIClickHandler.Get(m_tabHero, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabSkin, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_heroInherit, true).onPointerClick += OnClickBtnInherit;
        UGUIClickHandler.Get(m_heroAbility, true).onPointerClick += OnClickBtnAbility;

        // Embeds the chat view as a child view of this panel, passing it the room chat channel.
        ShowView(AddView<PanelChatHall>(), new object[] { 1, CHAT_CHANNEL.CC_ROOM }, false);
    }

    //面板显示
    public override void OnShow()
    {
        // Expects four params: the Player array, the room id, a phase flag and the remaining
        // seconds. If HasParams(4) fails, nothing is reset or shown.
        if (!HasParams(4)) return;

        // Reset runs first. It re-enables the ready button, which DisableBtn checks, and it loads
        // the default wait time that the params then overwrite.
        Reset();
        UpdateView(m_params[0] as Player[]);
        ROOM_ID = (int)m_params[1];
        // A phase flag of 1 loads only the wait timer. Any other value locks hero choice, marks
        // every row ready and loads the formal timer instead.
        if (System.Convert.ToInt16(m_params[2]) == 1)
        {
            m_waitTime = (int)m_params[3];
        }
        else
        {
            DisableBtn();
            GetReady();
            m_formalTime = (int)m_params[3];
        }
    }

    //面板隐藏
    public override void OnHide()
    {
        // Clearing the last-selection and last-tab caches means the first pick or tab click after
        // reopening is not skipped as a repeat.
        mLastSelectHero = null;
        mLastSelectSkin = null;
        mLastTab = null;
        m_UIModel.Dispose();
    }

    //面板销毁
    public override void OnDestroy()
    {
    }

    //面板逻辑
    public override void Update()
    {
        // Both timers count down by Time.deltaTime and are shown rounded up; for example, 9.2
        // seconds left shows 10.
        if (IsOpen())
        {
            // Before GetReady only the wait timer runs. It stops once it drops below zero, and the
            // last digit shown stays on screen.
            if (m_waitTime >= 0f && !readyFlag)
            {
                ShowCountDown(Mathf.CeilToInt(m_waitTime));
                m_waitTime -= Time.deltaTime;
            }

            // The tick sound plays only when the rounded-up second changes: going from 3.4 to 2.9
            // seconds moves the value from 4 to 3 and plays one tick. mLastTime is 0 after Reset,
            // so a first value of 0 plays no tick.
            int nextTime = Mathf.CeilToInt(m_formalTime);
            if (m_formalTime >= 0f && readyFlag)
            {
                ShowCountDown(nextTime);
                m_formalTime -= Time.deltaTime;

                if (mLastTime != nextTime)
                {
                    mLastTime = nextTime;
                    AudioManager.PlayUISound("System/aud_count");
                }
            }
            m_UIModel.Update();
        }
    }

    #region 界面方法

    void ShowSkillInfo(HeroSkill info)
    {
        // Fills and shows the detail box for a pressed skill. A skill id missing from
        // ConfigActorSkill leaves the box as it was.
        ConfigActorSkillLine line;
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillid, out line))
        {
            bool isLock = info.status == 1 || info.cur_level == 0;
            // Max means unlocked with the current level at or above the total. A 3/3 skill shows
            // the max icon and hides the level text, 2/3 shows the level text, and a locked skill
            // shows neither.
            bool isMax = !isLock && info.cur_level >= info.total_level;

            m_txtSkillName.text = line.SkillName;
            // The config text stores line breaks as a backslash followed by n; these are turned
            // into real newlines for the Text component.
            m_txtSkillDesc.text = line.SkillDesc.Replace("\\n", "\n");
            m_txtSkillLvl.text = string.Format("{0}/{1}", info.cur_level, info.total_level);
            
            m_goSkillLvl.TrySetActive(!isLock && !isMax);
            m_goSkillMax.TrySetActive(isMax && !isLock);
            
            m_goSkillInfo.TrySetActive(true);
        }
    }

    void HideSkillInfo()
    {
        m_goSkillInfo.TrySetActive(false);
    }

    void UpdateInherit()
    {
        // Reads the hero data for SelectedHeroId, so UpdateHero must set that id first. When there
        // is no data, the inherit icon is left unchanged.
        HeroData cur = PlayerSystem.heroData.GetValue(SelectedHeroId);
        if (cur == null)
            return;
        // An inherit_skill of 0 hides the icon. Otherwise the icon is shown, and its sprite is set
        // only when the skill id exists in ConfigActorSkill.
        m_imgInherit.gameObject.TrySetActive(cur.inherit_skill != 0);
        ConfigActorSkillLine line;
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(cur.inherit_skill, out line))
        {
            m_imgInherit.SetSprite(ResourceManager.LoadSprite("SkillIcon", line.SkillIcon));
            m_imgInherit.SetNativeSize();
        }
    }

    void UpdateAbility(int abilityId)
    {
        // An ability id of 0 means no ability, which hides only the icon; the slot stays so an
        // ability can be chosen.
        if (abilityId == 0)
        {
            m_imgAbility.gameObject.TrySetActive(false);
            m_heroAbility.TrySetActive(true);
        }
        else
        {
            m_imgAbility.SetSprite(ResourceManager.LoadSkillIcon(ConfigMgr.GetTextCfg<ConfigAbility>()[abilityId].AbilityIcon));
            m_imgAbility.gameObject.TrySetActive(true);
            m_heroAbility.TrySetActive(true);
        }
    }

    #endregion

    #region UI事件

    /// <summary>
    /// The last hero chosen here; OnHide clears it.
    /// </summary>
    ConfigActorLine mLastSelectHero;
    void OnHeroSelected(object renderData)
    {
        ConfigActorLine cfg = renderData as ConfigActorLine;
        // The casts to object force a reference comparison, so only the exact same config line
        // counts as a repeat and sends nothing.
        if (cfg == null || (object)cfg == (object)mLastSelectHero)
            return;
        mLastSelectHero = cfg;
        UpdateHero(cfg);

        // The choice is sent together with the skin id stored for that hero in
        // PlayerSystem.heroData.
        int skinId = PlayerSystem.heroData[cfg.Id].skin_id;
        NetLayer.Send(new tos_player_choose_hero()
        {
            room_id = ROOM_ID,
            hero_id = cfg.Id,
            skin_id = skinId,
        });
        AudioManager.PlayUISound("System/aud_choose");
    }

    ConfigItemHeroSkinLine mLastSelectSkin;
    void OnSkinSelected(object renderData)
    {
        ConfigItemHeroSkinLine cfg = renderData as ConfigItemHeroSkinLine;
        if (cfg == null || (object)cfg == (object)mLastSelectSkin)
            return;
        mLastSelectSkin = cfg;

        UpdateSkin(cfg);
        // A skin pick sends two messages: first the skin choice for its hero, then a hero choice
        // for this room carrying that hero and skin.
        NetLayer.Send(new tos_player_choose_skin()
        {
            hero_id = cfg.HeroId,
            skin_id = cfg.Id,
        });

        NetLayer.Send(new tos_player_choose_hero()
        {
            room_id = ROOM_ID,
            hero_id = cfg.HeroId,
            skin_id = cfg.Id,
        });

        AudioManager.PlayUISound("System/aud_choose");
    }

    void OnHeroDrag(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only this frame's horizontal drag distance is passed on, so vertical drags do not rotate
        // the model.
        m_UIModel.Rotation(eventData.delta.x);
    }

    void OnClickBtnReady(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The enabled check makes clicks do nothing once DisableBtn has locked the button.
        if (m_btnReady.enabled)
        {
            // clickFlag true means not ready, and each click flips it. Flipping to true cancels
            // ready and clears every hero mask. Flipping to false marks ready, masks the column
            // and grays every hero except the selected one.
            clickFlag = !clickFlag;
            m_txtReady.text = clickFlag ? "准备" : "切换英雄";
            if (clickFlag)
            {
                m_goMask.TrySetActive(false);
                for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
                {
                    (m_heroList.ItemRenders[i] as ItemHeroRender).SetNormal();
                }
                NetLayer.Send(new tos_player_cancel_ready()
                {
                    playerid = PlayerSystem.roleId,
                    roomid = ROOM_ID
                });
            }
            else
            {
                m_goMask.TrySetActive(true);
                for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
                {
                    ConfigActorLine cfg = m_heroList.ItemRenders[i].m_renderData as ConfigActorLine;
                    if (SelectedHeroId == cfg.Id)
                    {
                        (m_heroList.ItemRenders[i] as ItemHeroRender).SetNormal();
                    }
                    else
                    {
                        (m_heroList.ItemRenders[i] as ItemHeroRender).SetGray();
                    }
                }
                NetLayer.Send(new tos_player_get_ready()
                {
                    playerid = PlayerSystem.roleId,
                    roomid = ROOM_ID
                });
            }
        }
    }

    void OnClickBtnSwitch(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // expandFlag is true while the skill list is hidden and the inherit slot is shown.
        // Expanding moves the button from x 10 to 110, shows the skill list and slides it from x
        // -80 to 20, and slides the inherit slot from x 0 to -122. Collapsing reverses each move
        // over the same m_switchTime.
        if (expandFlag)
        {
            expandFlag = !expandFlag;
            // Mirrors the arrow horizontally so that it points the other way.
            m_goArrow.transform.localScale = new Vector3(-1f, 1f, 1f);

            DOTween.To(() => m_rectTranBtn.anchoredPosition, v => m_rectTranBtn.anchoredPosition = v, btnMovPos, m_switchTime);
            m_rectTranSkill.gameObject.TrySetActive(true);
            DOTween.To(() => m_rectTranSkill.anchoredPosition, v => m_rectTranSkill.anchoredPosition = v, skillMovPos, m_switchTime);
            DOTween.To(() => m_rectTranInherit.anchoredPosition, v => m_rectTranInherit.anchoredPosition = v, inheritMovPos, m_switchTime).OnComplete(
                () =>
                {
                    // The inherit slot is hidden only after its slide-out completes, so it stays
                    // visible while it moves.
                    m_rectTranInherit.gameObject.TrySetActive(false);
                });
        }
        else
        {
            expandFlag = !expandFlag;
            m_goArrow.transform.localScale = new Vector3(1f, 1f, 1f);

            DOTween.To(() => m_rectTranBtn.anchoredPosition, v => m_rectTranBtn.anchoredPosition = v, btnOriPos, m_switchTime);
            DOTween.To(() => m_rectTranSkill.anchoredPosition, v => m_rectTranSkill.anchoredPosition = v, skillOriPos, m_switchTime).OnComplete(
                () =>
                {
                    m_rectTranSkill.gameObject.TrySetActive(false);
                });

            // The inherit slot is shown before it slides back, so its movement is visible.
            m_rectTranInherit.gameObject.TrySetActive(true);
            DOTween.To(() => m_rectTranInherit.anchoredPosition, v => m_rectTranInherit.anchoredPosition = v, inheritOriPos, m_switchTime);
        }
    }

    string mLastTab;
    void OnClickToggle(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Tabs are matched by GameObject name, so the names tabHero and tabSkin must match the
        // prefab. A repeat click on the open tab does nothing.
        if (mLastTab == target.name)
            return;
        mLastTab = target.name;
        if (target.name == "tabHero")
        {
            m_goHero.TrySetActive(true);
            m_goSkin.TrySetActive(false);
        }
        else if (target.name == "tabSkin")
        {
            m_goHero.TrySetActive(false);
            m_goSkin.TrySetActive(true);
        }
    }

    void OnClickBtnInherit(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Both slot clicks open a popup panel with the selected hero id as its only param.
        UIManager.PopPanel<PanelHeroInherit>(new object[] { SelectedHeroId }, true, null, false, LayerType.TV, false, 0.5f);
    }

    void OnClickBtnAbility(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        UIManager.PopPanel<PanelHeroAbility>(new object[] { SelectedHeroId }, true, null, false, LayerType.TV, false, 0.5f);
    }

    #endregion

    #region 界面方法

    void UpdateView(Player[] players)
    {
        // If no entry matches the local role id, myInfo stays a fresh Player and viewFlag keeps
        // its previous value.
        Player myInfo = new Player();
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].playerid == PlayerSystem.roleId)
            {
                myInfo = players[i];
                // Camp 2 is the survivor side here, since it selects the survivor list and the
                // Survivor icon; viewFlag is therefore true when the local player is a survivor.
                viewFlag = players[i].camp == 2;
                break;
            }
        }

        // Only heroes of the player's camp that ItemDataManager reports as owned go into the hero
        // grid. haveList is reused across opens, which is why it is cleared first.
        ConfigActorLine[] heroList = ConfigMgr.GetTextCfg<ConfigActor>().GetActors(myInfo.camp);
        haveList.Clear();
        for (int i = 0; i < heroList.Length; i++)
        {
            if (ItemDataManager.haveHero(heroList[i].Id))
            {
                haveList.Add(heroList[i]);
            }
        }
        m_heroList.Data = haveList.ToArray();

        killers.Clear();
        survivors.Clear();
        // Every player whose camp is not 2 goes into the killer list. Killer rows get isShow false
        // when the local player is a survivor.
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].camp == 2)
            {
                SurvivorInfo survivor = new SurvivorInfo();
                survivor.playerInfo = players[i];
                survivors.Add(survivor);
            }
            else
            {
                KillerInfo killer = new KillerInfo();
                killer.playerInfo = players[i];
                killer.isShow = !viewFlag;
                killers.Add(killer);
            }
        }
        m_killerList.Data = killers.ToArray();
        m_survivorList.Data = survivors.ToArray();

        ConfigActorLine actor;
        // If the player's hero_id is a known actor, it becomes the preview and its grid cell's
        // toggle is switched on.
        if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(myInfo.hero_id, out actor))
        {
            UpdateHero(actor);

            for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
            {
                ConfigActorLine cfg = m_heroList.ItemRenders[i].m_renderData as ConfigActorLine;
                if (actor.Id == cfg.Id)
                {
                    (m_heroList.ItemRenders[i] as ItemHeroRender).m_tg.isOn = true;
                    break;
                }
            }
        }

        string welcome = "<color='#6EC2FFFF'>请选择一名挑战者</color>";
        string back = "<color='#FF3137FF'>请选择一名馆长</color>";
        // The tip line depends on the side: survivors get the blue text and everyone else the red
        // text.
        m_txtTip.text = viewFlag ? welcome : back;
    }

    /// <summary>
    /// Id of the hero shown in the preview. It is read by the inherit and ability popups, the ready
    /// masks and UpdateInherit.
    /// </summary>
    int SelectedHeroId;
    void UpdateHero(ConfigActorLine cfg)
    {
        // SelectedHeroId and the camp icon are set before the hero-data check, so they change even
        // when the hero has no HeroData and the rest of the view is left as it was.
        SelectedHeroId = cfg.Id;
        // Camp 2 loads the iconSurvivor sprite from the Common atlas, and any other camp loads
        // iconKiller.
        string camp = cfg.Camp == 2 ? "Survivor" : "Killer";
        m_imgCamp.SetSprite(ResourceManager.LoadSprite("Common", "icon" + camp));

        HeroData data = PlayerSystem.heroData.GetValue(cfg.Id);
        if (data == null)
            return;
        // The hero's stored skin drives the preview, the skin grid's contents and which skin
        // toggle is switched on.
        int selectedSkinId = PlayerSystem.heroData[SelectedHeroId].skin_id;

        ConfigItemHeroSkinLine skinLine = ConfigMgr.GetTextCfg<ConfigItemHeroSkin>()[selectedSkinId];
        UpdateSkin(skinLine);

        //更新皮肤列表
        m_skinList.Data = ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().GetLinesByHeroId(SelectedHeroId);
        for (int i = 0; i < m_skinList.ItemRenders.Count; i++)
        {
            ConfigItemHeroSkinLine itemCfg = m_skinList.ItemRenders[i].m_renderData as ConfigItemHeroSkinLine;
            if (selectedSkinId == itemCfg.Id)
            {
                (m_skinList.ItemRenders[i] as ItemSkinRender).m_tg.isOn = true;
                break;
            }
        }

        // ItemSkillRender reads each skill_list entry as a HeroSkill and skips anything else.
        m_skillList.Data = data.skill_list;

        UpdateInherit();
        UpdateAbility(PlayerSystem.heroData[SelectedHeroId].ability_id);

        Logger.Log("[PanelBattleRoom] 选择英雄Id: {0}", SelectedHeroId);
    }

    void UpdateSkin(ConfigItemHeroSkinLine cfg)
    {
        // Title and name are separated by one character coloured fully transparent, which keeps a
        // one-glyph gap between them.
        m_txtHeroName.text = string.Format("<color='#57BFFEFF'>{0}</color><color='#00000000'>空</color>{1}", cfg.Title, cfg.Name);
        m_UIModel.ShowSkinModel(cfg.Id, false, ToString());

        Logger.Log("[PanelBattleRoom] 选择皮肤Id: {0}", cfg.Id);
    }

    void UpdateHeadImg(toc_player_choose_hero proto)
    {
        // The player's record in whichever list holds it gets the new hero and skin ids. Both
        // grids are then reassigned fresh arrays to refresh the shown rows.
        for (int i = 0; i < survivors.Count; i++)
        {
            if (proto.player_id == survivors[i].playerInfo.playerid)
            {
                survivors[i].playerInfo.hero_id = proto.hero_id;
                survivors[i].playerInfo.skin_id = proto.skin_id;
                break;
            }
        }
        m_survivorList.Data = survivors.ToArray();

        for (int i = 0; i < killers.Count; i++)
        {
            if (proto.player_id == killers[i].playerInfo.playerid)
            {
                killers[i].playerInfo.hero_id = proto.hero_id;
                killers[i].playerInfo.skin_id = proto.skin_id;
                break;
            }
        }
        m_killerList.Data = killers.ToArray();
    }

    void Reset()
    {
        // Returns tabs, masks, the ready button, timers and slide positions to their starting
        // state. The wait timer starts from the Fight_Wait_Time config value, which OnShow may
        // overwrite.
        m_tabHero.isOn = true;
        m_tabSkin.isOn = false;
        m_goHero.TrySetActive(true);
        m_goSkin.TrySetActive(false);
        m_goMask.TrySetActive(false);
        m_goSkillInfo.TrySetActive(false);

        m_btnReady.enabled = true;
        Util.SetNormalShader(m_btnReady);
        clickFlag = true;
        m_txtReady.text = "准备";

        mLastTime = 0;
        m_waitTime = ConfigMgr.GetTextCfg<ConfigMisc>()["Fight_Wait_Time"].ValueInt;
        m_formalTime = 0;
        readyFlag = false;

        // The panels snap to their original positions with the skill list hidden and the inherit
        // slot shown, which is the state that expandFlag true stands for.
        expandFlag = true;
        m_rectTranBtn.anchoredPosition = btnOriPos;
        m_rectTranSkill.anchoredPosition = skillOriPos;
        m_rectTranInherit.anchoredPosition = inheritOriPos;
        m_goArrow.transform.localScale = new Vector3(1f, 1f, 1f);
        m_rectTranSkill.gameObject.TrySetActive(false);
        m_rectTranInherit.gameObject.TrySetActive(true);

        // Also clears the room chat and the invite cooldowns kept in TeamModel.
        NetChatData.ClearRoomChat();
        TeamModel.Instance.m_playerInviteCd.Clear();
    }

    void DisableBtn()
    {
        // The body runs only once per show: the enabled check skips it after the first call until
        // Reset enables the button again.
        if (m_btnReady.enabled)
        {
            m_btnReady.enabled = false;
            Util.SetGrayShader(m_btnReady);
            m_txtReady.text = "切换英雄";
            m_goMask.TrySetActive(true);
            for (int i = 0; i < m_heroList.ItemRenders.Count; i++)
            {
                ConfigActorLine cfg = m_heroList.ItemRenders[i].m_renderData as ConfigActorLine;
                if (SelectedHeroId == cfg.Id)
                {
                    (m_heroList.ItemRenders[i] as ItemHeroRender).SetNormal();
                }
                else
                {
                    (m_heroList.ItemRenders[i] as ItemHeroRender).SetGray();
                }
            }
        }
    }

    void GetReady()
    {
        // Marks every killer and survivor row ready, pairing render i with list entry i, so both
        // must keep the order UpdateView gave them. Setting readyFlag switches Update from the
        // wait timer to the formal one.
        for (int i = 0; i < m_killerList.ItemRenders.Count; i++)
        {
            (m_killerList.ItemRenders[i] as ItemKillerRender).SetNormal();
            killers[i].playerInfo.status = true;
        }
        for (int i = 0; i < m_survivorList.ItemRenders.Count; i++)
        {
            (m_survivorList.ItemRenders[i] as ItemSurvivorRender).SetNormal();
            survivors[i].playerInfo.status = true;
        }

        readyFlag = true;
    }

    void ShowCountDown(int time)
    {
        // Only two digits can be shown. A value of 100 or more changes nothing, 10 to 99 shows
        // both digits (37 loads countdown_3 and countdown_7), 0 to 9 hides the tens digit, and a
        // negative value changes nothing.
        if (time >= 100)
            return;

        if (time >= 10)
        {
            m_Tens.SetSprite(ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", time / 10)));
            m_Units.SetSprite(ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", time % 10)));
            m_Tens.gameObject.TrySetActive(true);
            m_Units.gameObject.TrySetActive(true);
        }
        else if (time >= 0)
        {
            m_Units.SetSprite(ResourceManager.LoadSprite("Common", string.Format("countdown_{0}", time)));
            m_Tens.gameObject.TrySetActive(false);
            m_Units.gameObject.TrySetActive(true);
        }
    }

    void HandleProto(toc_player_get_ready proto)
    {
        // Finds the row whose PlayerId matches, clears its gray state and records the player as
        // ready in the list entry at the same index. A player id found in neither list changes
        // nothing.
        for (int i = 0; i < m_killerList.ItemRenders.Count; i++)
        {
            ItemKillerRender cur = m_killerList.ItemRenders[i] as ItemKillerRender;
            if (cur.PlayerId == proto.playerid)
            {
                cur.SetNormal();
                killers[i].playerInfo.status = true;
                break;
            }
        }
        for (int i = 0; i < m_survivorList.ItemRenders.Count; i++)
        {
            ItemSurvivorRender cur = m_survivorList.ItemRenders[i] as ItemSurvivorRender;
            if (cur.PlayerId == proto.playerid)
            {
                cur.SetNormal();
                survivors[i].playerInfo.status = true;
                break;
            }
        }
    }

    void HandleProto(toc_player_cancel_ready proto)
    {
        // Mirror of the ready handler: the matching row is grayed and its status set to false.
        for (int i = 0; i < m_killerList.ItemRenders.Count; i++)
        {
            ItemKillerRender cur = m_killerList.ItemRenders[i] as ItemKillerRender;
            if (cur.PlayerId == proto.playerid)
            {
                cur.SetGray();
                killers[i].playerInfo.status = false;
                break;
            }
        }
        for (int i = 0; i < m_survivorList.ItemRenders.Count; i++)
        {
            ItemSurvivorRender cur = m_survivorList.ItemRenders[i] as ItemSurvivorRender;
            if (cur.PlayerId == proto.playerid)
            {
                cur.SetGray();
                survivors[i].playerInfo.status = false;
                break;
            }
        }
    }

    void HandleProto(toc_player_choose_hero proto)
    {
        // Updates only the player rows, not the local preview.
        UpdateHeadImg(proto);
    }

    void HandleProto(toc_player_sync_time proto)
    {
        // Sync type 2 resets the wait timer. Type 3 enters the formal phase by the same steps
        // OnShow takes for a phase flag other than 1. Other types are ignored.
        if (proto.typ == 2)
        {
            m_waitTime = proto.remain_time;
        }
        else if (proto.typ == 3)
        {
            DisableBtn();
            GetReady();
            m_formalTime = proto.remain_time;
        }
    }

    #endregion

    #region 私有变量

    /// <summary>
    /// Sent with every hero choice and ready message.
    /// </summary>
    int ROOM_ID;
    /// <summary>
    /// Rows shown in the two player grids, in the same order as the cells, which GetReady and the
    /// ready handlers rely on.
    /// </summary>
    List<KillerInfo> killers = new List<KillerInfo>();
    List<SurvivorInfo> survivors = new List<SurvivorInfo>();
    List<ConfigActorLine> haveList = new List<ConfigActorLine>();

    /// <summary>
    /// Duration in seconds of each slide in OnClickBtnSwitch.
    /// </summary>
    float m_switchTime = 0.3f;
    /// <summary>
    /// True while the local player is not ready; the ready button's label follows it.
    /// </summary>
    bool clickFlag = true;
    /// <summary>
    /// True when the local player is on camp 2; Reset does not touch it.
    /// </summary>
    bool viewFlag = true;
    /// <summary>
    /// True while the skill list is hidden and the inherit slot is shown.
    /// </summary>
    bool expandFlag = true;

    /// <summary>
    /// Anchored positions for the left-side slides: each Ori is the layout Reset restores, and each
    /// Mov is the layout after expanding.
    /// </summary>
    Vector2 btnOriPos = new Vector2(10f, 20f);
    Vector2 btnMovPos = new Vector2(110f, 20f);

    Vector2 skillOriPos = new Vector2(-80f, -30f);
    Vector2 skillMovPos = new Vector2(20f, -30f);

    Vector2 inheritOriPos = new Vector2(0f, -148f);
    Vector2 inheritMovPos = new Vector2(-122f, -148f);

    /// <summary>
    /// The last whole second announced with the tick sound.
    /// </summary>
    int mLastTime;
    /// <summary>
    /// Seconds left in the wait and formal countdowns; readyFlag picks which one runs.
    /// </summary>
    float m_waitTime;
    float m_formalTime;
    /// <summary>
    /// Set by GetReady and cleared by Reset.
    /// </summary>
    bool readyFlag;
    #endregion
}
