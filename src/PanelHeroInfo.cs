/*
 * Hero detail screen with a rotatable model, info and skin sub-views, and tabs for the inherited
 * skill and the ability. OnShow expects five parameters: an actor config, a skin id, a list of
 * actor ids, a list of skin ids in the same order, and the current index. Previous and next move
 * curIndex cyclically through actorIDs and take the skin at the same index. OnHeroSelected sets
 * the static SelectedHeroId, which the tab refresh methods and the inherit and ability popups
 * read, and pushes the config to both views. OnHide hides the views and disposes the model.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelHeroInfo : BasePanel
{
    #region Views
    Button m_btnBack;
    Button m_btnRule;
    Button m_btnPre;
    Button m_btnNext;
    GameObject m_dragArea;
    GameObject m_heroInherit;
    GameObject m_heroAbility;
    GameObject m_heroProps;
    Image m_imgInherit;
    Image m_imgAbility;
    #endregion
    viewHeroInfo m_viewHeroInfo;
    viewHeroSkin m_viewHeroSkin;
    /// <summary>
    /// Public and static, so the model is reachable through the class. Init replaces it and OnHide
    /// disposes it.
    /// </summary>
    public static UIModel m_UIModel;
    /// <summary>
    /// actorIDs and skinIDs are read in parallel by curIndex.
    /// </summary>
    List<int> actorIDs;
    List<int> skinIDs;
    int curIndex;
    int m_SelectedHero;

    /// <summary>
    /// Static copy of m_SelectedHero, passed to popups and read by UpdateInherit and UpdateAbility.
    /// </summary>
    public static int SelectedHeroId;

    public PanelHeroInfo()
    {
        SetPanelPrefabPath("UI/Hero/PanelHeroInfo");

        this.AddPreLoadRes("UI/Hero/PanelHeroInfo", EResType.UI);
        this.AddPreLoadRes("UI/Mall/ItemMallHeroRender", EResType.UI);
        this.AddPreLoadRes("Atlas/Common", EResType.Atlas);
        this.AddPreLoadRes("Atlas/Icon", EResType.Atlas);
        this.AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();
        m_btnRule = m_tran.Find("UnChange/btnRule").GetComponent<Button>();
        m_btnPre = m_tran.Find("bg/btnGroup/btnPre").GetComponent<Button>();
        m_btnNext = m_tran.Find("bg/btnGroup/btnNext").GetComponent<Button>();
        m_dragArea = m_tran.Find("UnChange/model/dragArea").gameObject;
        m_heroInherit = m_tran.Find("bg/tabbar/heroInherit").gameObject;
        m_heroAbility = m_tran.Find("bg/tabbar/heroAbility").gameObject;
        m_heroProps = m_tran.Find("bg/tabbar/heroProps").gameObject;
        m_imgInherit = m_tran.Find("bg/tabbar/heroInherit/bg/imgSkill").GetComponent<Image>();
        m_imgAbility = m_tran.Find("bg/tabbar/heroAbility/bg/imgSkill").GetComponent<Image>();

        m_viewHeroInfo = AddView<viewHeroInfo>();
        m_viewHeroSkin = AddView<viewHeroSkin>();
        m_UIModel = new UIModel(m_tran.Find("UnChange/mainBg").gameObject, m_tran.Find("UnChange/model").gameObject, this);
        // Empty until OnShow supplies a list, so IndexOf in the previous and next handlers returns
        // -1 before then.
        actorIDs = new List<int>();
    }

    public override void InitEvent()
    {
        AddEventListener("hero_inherit_update", UpdateInherit);
        AddEventListener<int>("UI_ABILITY_SELECT", UpdateAbility);

        UGUIClickHandler.Get(m_btnBack).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_btnRule).onPointerClick += OnClickBtnRule;
        UGUIClickHandler.Get(m_btnPre).onPointerClick += OnClickBtnPre;
        UGUIClickHandler.Get(m_btnNext).onPointerClick += OnClickBtnNext;
        UGUIDragHandler.Get(m_dragArea).onDrag += OnHeroDrag;
        UGUIClickHandler.Get(m_heroInherit).onPointerClick += OnClickBtnInherit;
        UGUIClickHandler.Get(m_heroAbility).onPointerClick += OnClickBtnAbility;
        UGUIClickHandler.Get(m_heroProps).onPointerClick += OnClickBtnProps;
    }

    public override void OnShow()
    {
        // Without five parameters nothing changes, and the previously shown hero stays.
        if (HasParams(5))
        {
            ConfigActorLine actorLine = m_params[0] as ConfigActorLine;
            int skinId = (int)m_params[1];
            actorIDs = m_params[2] as List<int>;
            skinIDs = m_params[3] as List<int>;
            curIndex = (int)m_params[4];
            OnHeroSelected(actorLine, skinId);
            // A length mismatch is only logged. The previous and next handlers check curIndex
            // against skinIDs.Count and fall back to skin 0.
            if (actorIDs.Count != skinIDs.Count)
            {
                Logger.Error("[PanelHeroInfo] 传入参数有误");
            }
        }
    }

    public override void OnHide()
    {
        HideAllPanel();
        m_UIModel.Dispose();
    }

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
        // Forwards the frame update to the model only while the panel is open.
        if (IsOpen())
            m_UIModel.Update();
    }
    #region btn hander
    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }

    private void OnClickBtnRule(GameObject target, PointerEventData eventData)
    {
        ConfigRuleIntroLine line;
        if (ConfigMgr.GetTextCfg<ConfigRuleIntro>().TryGet("ActorRule", out line))
        {
            UIManager.ShowRuleIntro(line.Title, line.Content.Replace("\\n", "\n"), line.LeftAlign, line.CanScroll);
        }
    }

    /// <summary>
    /// Steps back with wraparound. With three ids, index 0 becomes 2. If the current hero is not in
    /// actorIDs, the index is untouched and the same hero is reloaded with skin 0.
    /// </summary>
    private void OnClickBtnPre(GameObject target, PointerEventData eventData)
    {
        int skinId = 0;
        if (actorIDs.IndexOf(m_SelectedHero) != -1)
        {
            if (curIndex == 0)
            {
                curIndex = actorIDs.Count - 1;
            }
            else
            {
                curIndex--;
            }
            m_SelectedHero = actorIDs[curIndex];
            // A skin list shorter than the actor list gives skin 0 for indexes past its end.
            if (curIndex < skinIDs.Count)
            {
                skinId = skinIDs[curIndex];
            }
        }
        ConfigActorLine cfg;
        if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(m_SelectedHero, out cfg))
        {
            OnHeroSelected(cfg, skinId);
        }
    }

    /// <summary>
    /// Steps forward with wraparound. With three ids, index 2 becomes 0.
    /// </summary>
    private void OnClickBtnNext(GameObject target, PointerEventData eventData)
    {
        int skinId = 0;
        if (actorIDs.IndexOf(m_SelectedHero) != -1)
        {
            if (curIndex == actorIDs.Count - 1)
            {
                curIndex = 0;
            }
            else
            {
                curIndex++;
            }
            m_SelectedHero = actorIDs[curIndex];
            if (curIndex < skinIDs.Count)
            {
                skinId = skinIDs[curIndex];
            }
        }
        ConfigActorLine cfg;
        if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(m_SelectedHero, out cfg))
        {
            OnHeroSelected(cfg, skinId);
        }
    }

    /// <summary>
    /// Both id fields are set before UpdateInherit and UpdateAbility run, because those methods
    /// read SelectedHeroId.
    /// </summary>
    private void OnHeroSelected(ConfigActorLine _cfg, int _skinId = 0)
    {
        m_SelectedHero = _cfg.Id;
        SelectedHeroId = _cfg.Id;

        UpdateInherit();
        // Unlike UpdateInherit, this indexes heroData directly with the hero id.
        UpdateAbility(PlayerSystem.heroData[SelectedHeroId].ability_id);

        ShowView(m_viewHeroInfo, new object[] { _cfg });
        ShowView(m_viewHeroSkin, new object[] { _cfg, _skinId });
    }

    private void OnClickBtnAbility(GameObject target, PointerEventData eventData)
    {
        // The id goes in as parameter 0, which PanelHeroAbility.OnShow reads as its hero id.
        UIManager.PopPanel<PanelHeroAbility>(new object[] { SelectedHeroId });
    }

    private void OnHeroDrag(GameObject target, PointerEventData eventData)
    {
        // Horizontal drag distance turns the model.
        m_UIModel.Rotation(eventData.delta.x);
    }

    private void OnClickBtnInherit(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelHeroInherit>(new object[] { SelectedHeroId });
    }

    private void OnClickBtnProps(GameObject target, PointerEventData eventData)
    {
        TipsManager.Instance.showTips("暂未开放 敬请期待");
    }
    #endregion
    #region private func

    private void UpdateInherit()
    {
        HeroData heroData = ExtendFuncHelper.GetValue(PlayerSystem.heroData, SelectedHeroId);
        // A null hero entry ends the update and leaves the inherit icon as it was.
        if (heroData == null)
        {
            return;
        }

        // An inherit_skill of 0 hides the icon. The sprite changes only when the skill id is found
        // in ConfigActorSkill.
        m_imgInherit.gameObject.TrySetActive(heroData.inherit_skill != 0);

        ConfigActorSkillLine actorSkillCfg;
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(heroData.inherit_skill, out actorSkillCfg))
        {
            m_imgInherit.SetSprite(ResourceManager.LoadSprite("SkillIcon", actorSkillCfg.SkillIcon));
            m_imgInherit.SetNativeSize();
        }
    }

    /// <summary>
    /// Called both from OnHeroSelected and by the UI_ABILITY_SELECT event, which passes the chosen
    /// ability id.
    /// </summary>
    private void UpdateAbility(int abilityId)
    {
        // An abilityId of 0 hides only the icon; the tab stays so an ability can be chosen.
        if(abilityId != 0)
        {
            m_imgAbility.SetSprite(ResourceManager.LoadSkillIcon(ConfigMgr.GetTextCfg<ConfigAbility>()[abilityId].AbilityIcon));
            m_imgAbility.gameObject.TrySetActive(true);
            m_heroAbility.TrySetActive(true);
        }
        else
        {
            m_imgAbility.gameObject.TrySetActive(false);
            m_heroAbility.TrySetActive(true);
        }
    }
    
    private void HideAllPanel()
    {
        // Hides both sub-views along with the panel.
        m_viewHeroInfo.HidePanel();
        m_viewHeroSkin.HidePanel();
    }
    #endregion
}
