/*
 * Fills a hero info section with the hero's class icon and label, name, level and experience bar,
 * and up to four skill slots. The data comes from a ConfigActorLine passed to OnShow together with
 * the player's HeroData for that hero. UpdateView reruns on the "hero_info_update" and
 * "hero_skill_update" events. Clicking a slot opens PanelHeroSkill with the hero id and the slot's
 * object name, which that panel uses to preselect the skill, and the story button opens a text
 * popup with the hero's background.
 */
using Logic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class viewHeroInfo : BasePanel
{

    /// <summary>
    /// Slot count. It matches the four slot objects found in Init.
    /// </summary>
    private const int SKILL_NUM = 4;

    private Image m_imgType;
    private Text m_txtType;
    private Text m_txtName;
    private Text m_txtLevel;
	private Text m_txtProgress;
    private RectTransform m_expBar;
    private RectTransform m_expFill;
    private Button m_btnStory;

    private GameObject[] m_skillGo;
    private SkillItem[] m_skillItem;

    private float m_Value;

    /// <summary>
    /// Clamps the fill ratio to the range 0 to 1, treats anything below 0.00001 as 0, and moves the
    /// fill by bar width times the ratio. For example, a bar 300 wide with 45 of 90 exp gives 0.5,
    /// so the fill's x becomes 150. An exp of 120 out of 100 is clamped to 1.
    /// </summary>
    private float ExpBar
    {
        get
        {
            return m_Value;
        }
        set
        {
            if (value > 1.0f)
            {
                value = 1.0f;
            }
            if (value < 0.00001f)
            {
                value = 0f;
            }
            m_Value = value;
            Vector3 pos = m_expFill.localPosition;

            // Only the fill's x position is moved. Its size is left unchanged.
            pos.x = m_expBar.sizeDelta.x * m_Value;

            m_expFill.localPosition = pos;
        }
    }

    /// <summary>
    /// Both arrays are indexed by Type minus 1 and are in the same order, so Type must be between 1
    /// and 8.
    /// </summary>
    private string[] typeIcon = new string[] { "iconHeroProvoke", "iconHeroPower", "iconHeroSurvival", "iconHeroSpy", "iconHeroTrail", "iconHeroHunt", "iconHeroGuard", "iconHeroDisturb" };
    private string[] typeName = new string[] { "挑衅者", "能力者", "生存者", "侦察者", "寻迹者", "追猎者", "守护者", "干扰者" };

    private ConfigActorLine m_cfg;

    public viewHeroInfo()
    {
        SetPanelPrefabPath("bg/Right/viewHeroInfo");
    }

    public override void Init()
    {
        m_imgType = m_tran.Find("heroType").GetComponent<Image>();
        m_txtType = m_tran.Find("heroType/Text").GetComponent<Text>();
        m_txtName = m_tran.Find("heroName").GetComponent<Text>();

        m_txtLevel = m_tran.Find("heroPro/txtLevel").GetComponent<Text>();
        m_txtProgress = m_tran.Find("heroPro/txtProgress").GetComponent<Text>();
        m_expBar = m_tran.Find("heroPro/ExpBar").GetComponent<RectTransform>();
        m_expFill = m_tran.Find("heroPro/ExpBar/Fill").GetComponent<RectTransform>();
        m_btnStory = m_tran.Find("heroStory").GetComponent<Button>();

        m_skillGo = new GameObject[SKILL_NUM];
        m_skillItem = new SkillItem[SKILL_NUM];
        for (int i = 0; i < SKILL_NUM; i++)
        {
            // The slot names skillItem_0 to skillItem_3 are passed to PanelHeroSkill, which uses
            // the number after the underscore as the slot index.
            m_skillGo[i] = m_tran.Find(string.Format("heroSkill/skillList/content/skillItem_{0}", i)).gameObject;
            m_skillItem[i] = new SkillItem();
            m_skillItem[i].Init(m_skillGo[i]);
        }
    }

    public override void InitEvent()
    {
        AddEventListener("hero_info_update", UpdateView);
        AddEventListener("hero_skill_update", UpdateView);

        UGUIClickHandler.Get(m_btnStory, true).onPointerClick += OnClickBtnStory;

        for (int i = 0; i < SKILL_NUM; i++)
        {
            UGUIClickHandler.Get(m_skillGo[i], true).onPointerClick += OnClickGoSkill;
        }
    }

    public override void OnShow()
    {
        // Expects a ConfigActorLine as the first parameter. Any other type becomes null through
        // the as cast, and UpdateView then returns without drawing.
        if (HasParams(1))
        {
            m_cfg = m_params[0] as ConfigActorLine;
            UpdateView();
        }
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {

    }

    private void OnClickBtnStory(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Turns literal backslash-n sequences in the story text into line breaks before showing
        // the popup.
        UIManager.ShowRuleIntro("英雄背景故事", m_cfg.Story.Replace("\\n", "\n"), true, true, 1.3f, 800f, 560f);
    }

    private void OnClickGoSkill(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // For example, clicking skillItem_2 opens the skill panel with slot 2 selected.
        UIManager.PopPanel<PanelHeroSkill>(new object[] { m_cfg.Id, target.name });
    }

    //设置值
    private void UpdateView()
    {
        if (m_cfg == null)
            return;

        // Type 1 selects iconHeroProvoke. A Type outside 1 to 8 throws on the array index.
        m_imgType.SetSprite(ResourceManager.LoadSprite("Common", typeIcon[m_cfg.Type - 1]));
        m_imgType.SetNativeSize();
        m_txtType.text = typeName[m_cfg.Type - 1];
        m_txtName.text = m_cfg.Name;

        // Returns null when the player does not own this hero.
        HeroData heroData = PlayerSystem.heroData.GetValue(m_cfg.Id, null);
        // A hero the player does not own shows class and name only; level and exp are cleared and
        // skill slots hidden.
        if (heroData == null)
        {
            m_txtLevel.text = string.Empty;
            m_txtProgress.text = string.Empty;
            ExpBar = 0f;
            for (int i = 0; i < SKILL_NUM; i++)
            {
                m_skillItem[i].SetActive(false);
            }
            return;
        }

        // Camp 2 reads the survivor level table and camp 1 the killer table. Any other camp, or a
        // missing table line, only logs an error and leaves the progress text and bar at their
        // previous values.
        if (heroData.camp == 2)
        {
            ConfigLevelSurvivorLine line = ConfigMgr.GetTextCfg<ConfigLevelSurvivor>().GetLine(heroData.heroid, heroData.level);
            if (line != null)
            {
                m_txtProgress.text = string.Format("{0}/{1}", heroData.exp, line.NeedExp);
                // The experience ratio, which the ExpBar setter clamps.
                ExpBar = (float)heroData.exp / (float)line.NeedExp;
            }
            else
            {
                Logger.Error("[ConfigSurvivorLevel]未配置英雄id: {0}对应等级: {1}", heroData.heroid, heroData.level);
            }
        }
        else if (heroData.camp == 1)
        {
            ConfigLevelKillerLine line = ConfigMgr.GetTextCfg<ConfigLevelKiller>().GetLine(heroData.heroid, heroData.level);
            if (line != null)
            {
                m_txtProgress.text = string.Format("{0}/{1}", heroData.exp, line.NeedExp);
                ExpBar = (float)heroData.exp / (float)line.NeedExp;
            }
            else
            {
                Logger.Error("[ConfigKillerLevel]未配置英雄id: {0}对应等级: {1}", heroData.heroid, heroData.level);
            }
        }
        else
        {
            Logger.Error("[HeroData]中英雄: {0}的阵营id: {1}不存在", heroData.heroid, heroData.camp);
        }

        // The level and skill slots are updated even if the experience lookup failed.
        m_txtLevel.text = string.Format("Lv.{0}", heroData.level.ToString());
        for (int i = 0; i < SKILL_NUM; i++)
        {
            if (i < heroData.skill_list.Length)
            {
                m_skillItem[i].SetActive(true);
                // HeroID is set before SetValue because SetValue reads the hero's level by this
                // id.
                m_skillItem[i].HeroID = m_cfg.Id;
                m_skillItem[i].SetValue(heroData.skill_list[i]);
            }
            else
            {
                m_skillItem[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// One skill slot in the hero info section. It shows the lock icon, the max icon or the level
    /// text, and a bubble when the skill can be upgraded right now. Unlike the skill panel's rows,
    /// it does not keep the skill it shows.
    /// </summary>
    public class SkillItem
    {
        private GameObject m_go;

        private Text m_txtLevel;
        private Image m_imgSkill;
        private GameObject m_goLock;
        private GameObject m_goMax;
        private GameObject m_goLevel;
        private GameObject m_goBubble;

        private int heroId;
        public int HeroID
        {
            get { return heroId; }
            set { heroId = value; }
        }

        public void Init(GameObject go)
        {
            m_go = go;
            Transform tran = go.transform;

            m_txtLevel = tran.Find("bg/levelbg/Text").GetComponent<Text>();
            m_imgSkill = tran.Find("bg/imgSkill").GetComponent<Image>();

            m_goLock = tran.Find("bg/iconLock").gameObject;
            m_goMax = tran.Find("bg/iconMax").gameObject;
            m_goLevel = tran.Find("bg/levelbg").gameObject;
            m_goBubble = tran.Find("bg/bubble").gameObject;
        }

        public void SetActive(bool active)
        {
            if (m_go != null)
                m_go.TrySetActive(active);
        }

        public void SetValue(HeroSkill info)
        {
            ConfigActorSkillLine line;
            if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillid, out line))
            {
                bool lockFlag = info.status == 1;
                bool moneyFlag = (PlayerSystem.roleData.skill_point >= line.SkillPoint && PlayerSystem.roleData.coin >= line.Coin);
                // Reads PlayerSystem.heroData by heroId, so HeroID must be set first.
                bool heroFlag = (PlayerSystem.heroData[heroId].level >= info.unlock_lvl && PlayerSystem.heroData[heroId].level >= line.LevelLimit);
                bool upgradeFlag = !lockFlag && (info.cur_level < info.total_level);
                bool maxLvlFlag = !lockFlag && (info.cur_level >= info.total_level);
                // Same rule as the arrow in the skill panel: enough resources, the required hero
                // level, and an unlocked skill below its total level.
                bool bubbleFlag = (!moneyFlag || !heroFlag) ? false : upgradeFlag;

                m_goLock.TrySetActive(lockFlag);
                m_goMax.TrySetActive(maxLvlFlag);
                // The level badge is hidden at max level, where the max icon is shown instead.
                m_goLevel.TrySetActive(!maxLvlFlag);
                m_goBubble.TrySetActive(bubbleFlag);

                m_txtLevel.text = string.Format("{0}/{1}", info.cur_level, info.total_level);
                m_imgSkill.SetSprite(ResourceManager.LoadSprite("SkillIcon", line.SkillIcon));
                // Resizes the icon to the loaded sprite's own size.
                m_imgSkill.SetNativeSize();
            }
        }
    }
}
