/*
 * Shows one hero's skills as a list of rows on the left and the selected skill's details on the
 * right, and sends skill upgrade requests to the server. OnShow takes a hero id and a row name;
 * UpdateView fills one SkillInfo row per entry in the hero's skill list, then OnClickToggle
 * selects the row named by m_lastToggle and UpdateRight recomputes the flags that choose the
 * button art, gray shading and press tip. The button's press and release go to separate handlers,
 * and only release sends tos_player_hero_upskill. The "hero_skill_update" event reruns UpdateView,
 * so refreshed data reselects the same row. m_heroSkill and the flag fields are the state that
 * UpdateRight writes and the press handlers read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Logic;

public class PanelHeroSkill : BasePanel
{
    /// <summary>
    /// Number of fixed row slots in the prefab. Skills past this count in the hero's list get no
    /// row.
    /// </summary>
    private const int SKILL_NUM = 4;
    private Button m_btnBack;
    private Image m_imgUpgrade;
    private Image m_imgSkill;
    private Text m_txtName;
    private Text m_txtLevel;
    private Text m_txtCur;
    private Text m_txtNext;

    private Text m_txtLimit;
    private Text m_txtSkillPoint;
    private Text m_txtCoin;
    private Text m_txtType;

    private ToggleGroup m_tgGroup;
    private GameObject m_goNext1;
    private GameObject m_goNext2;
    private GameObject m_goMoney;
    private GameObject m_goEffect;            //动画
    /// <summary>
    /// Created on the first accepted release and reused after that. OnHide hides it and OnDestroy
    /// destroys it.
    /// </summary>
    private UIEffect mShineEffect;//点击升级动画   

    /// <summary>
    /// Color of the requirement text: gray once the hero's level meets LevelLimit, red while it
    /// does not.
    /// </summary>
    private Color ColorGray = new Color(178f / 255f, 178f / 255f, 178f / 255f);
    private Color ColorRed = new Color(255f / 255f, 74f / 255f, 64f / 255f);

    private GameObject[] m_skillGo;
    private SkillInfo[] m_skillInfo;

    private int heroId;

    /// <summary>
    /// These defaults hold until UpdateRight finds a config line for the selected skill. If the
    /// lookup fails, the flags keep the values set for the last skill that was shown.
    /// </summary>
    private bool unlockFlag = true;
    private bool upgradeFlag = true;
    private bool maxLvlFlag = true;
    private bool moneyFlag = true;
    private bool heroFlag = true;
    private bool enableFlag = true;

    /// <summary>
    /// The selected skill. It is null after OnHide until a row is selected, and the press handlers
    /// leave the button alone while it is null.
    /// </summary>
    private HeroSkill m_heroSkill;

    /// <summary>
    /// Name of the selected row object. OnClickToggle reads the number after the underscore as the
    /// slot index, so "skillInfo_2" selects slot 2.
    /// </summary>
    private string m_lastToggle = "skillInfo_0";

    public PanelHeroSkill()
    {
        SetPanelPrefabPath("UI/Hero/PanelHeroSkill");
        AddPreLoadRes("UI/Hero/PanelHeroSkill", EResType.UI);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    public override void Init()
    {
        // Each path is relative to the panel root and must match the prefab hierarchy.
        m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();
        m_imgUpgrade = m_tran.Find("bg/Right/imgUpgrade").GetComponent<Image>();
        m_imgSkill = m_tran.Find("bg/Right/Title/iconSkill").GetComponent<Image>();

        m_txtName = m_tran.Find("bg/Right/Title/txtName").GetComponent<Text>();
        m_txtLevel = m_tran.Find("bg/Right/Title/txtLevel").GetComponent<Text>();
        m_txtCur = m_tran.Find("bg/Right/ScrollRect/Content/txtCur").GetComponent<Text>();
        m_txtNext = m_tran.Find("bg/Right/ScrollRect/Content/txtNext").GetComponent<Text>();

        m_txtLimit = m_tran.Find("bg/Right/ScrollRect/Content/Title/txtLimit").GetComponent<Text>();
        m_txtSkillPoint = m_tran.Find("bg/Right/moneyGrid/money1").GetComponent<Text>();
        m_txtCoin = m_tran.Find("bg/Right/moneyGrid/money2").GetComponent<Text>();
        m_txtType = m_tran.Find("bg/Right/txtType").GetComponent<Text>();

        m_tgGroup = m_tran.Find("bg/skillList/content").GetComponent<ToggleGroup>();
        m_goNext1 = m_tran.Find("bg/Right/ScrollRect/Content/Title").gameObject;
        m_goNext2 = m_tran.Find("bg/Right/ScrollRect/Content/txtNext").gameObject;
        m_goMoney = m_tran.Find("bg/Right/moneyGrid").gameObject;
        m_goEffect = m_tran.Find("bg/Right/imgUpgrade/shineEffect").gameObject;

        // Builds one SkillInfo wrapper per slot, bound to the objects skillInfo_0 through
        // skillInfo_3.
        m_skillGo = new GameObject[SKILL_NUM];
        m_skillInfo = new SkillInfo[SKILL_NUM];
        for(int i = 0; i < SKILL_NUM; i++)
        {
            m_skillGo[i] = m_tran.Find(string.Format("bg/skillList/content/skillInfo_{0}", i)).gameObject;
            m_skillInfo[i] = new SkillInfo();
            m_skillInfo[i].Init(m_skillGo[i]);
        }
    }

    public override void InitEvent()
    {
        // Redraws the rows and reselects the current row, so level, costs and flags reflect the
        // hero's new data.
        AddEventListener("hero_skill_update", UpdateView);

        UGUIClickHandler.Get(m_btnBack, true).onPointerClick += OnClickBtnBack;

        // Press and release are handled separately so the button can show a pressed sprite. The
        // request itself goes out on release.
        UGUIUpDownHandler.Get(m_imgUpgrade).onPointerDown += OnPointerDown;
        UGUIUpDownHandler.Get(m_imgUpgrade).onPointerUp += OnPointerUp;

        for (int i = 0; i < SKILL_NUM; i++)
        {
            // Every row uses the same handler, which tells rows apart by the clicked object's
            // name.
            UGUIClickHandler.Get(m_skillGo[i], true).onPointerClick += OnClickToggle;
        }

    }

    public override void OnShow()
    {
        // Needs two parameters: a boxed int hero id and a row-name string. Without them the panel
        // keeps whatever it last showed.
        if (!HasParams(2)) return;
        heroId = (int)m_params[0];
        // viewHeroInfo passes its slot name, for example "skillItem_1". Only the part after the
        // underscore matters, so that name selects slot 1 here.
        m_lastToggle = m_params[1] as string;
        UpdateView();
        // Turns on the skill-point display elsewhere in the UI. OnHide turns it off again.
        GameDispatcher.Dispatch<bool>("ui_show_skill_point", true);
    }

    public override void OnHide()
    {
        // Clears the selection so that the next OnShow starts from the row named in its
        // parameters.
        m_heroSkill = null;
        m_tgGroup.SetAllTogglesOff();
        for (int i = 0; i < SKILL_NUM; i++)
        {
            m_skillGo[i].GetComponent<Toggle>().isOn = false;
        }

        if (mShineEffect != null)
            mShineEffect.Hide();

        GameDispatcher.Dispatch<bool>("ui_show_skill_point", false);
    }
    public override void OnDestroy()
    {
        if (mShineEffect != null)
            mShineEffect.Destroy();
    }

    private void OnClickBtnBack(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        HidePanel();
    }

    private void OnPointerDown(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // When the button is disabled, a press shows at most one tip, checked in this order: hero
        // level too low, then resources short, then max level. If level and resources both suffice
        // but the skill is locked (status 1), none of these branches applies and no tip appears.
        if (!enableFlag)
        {
            if (!heroFlag)
            {
                TipsManager.Instance.showTips("英雄等级不足");
            }
            else if (!moneyFlag)
            {
                TipsManager.Instance.showTips("消耗资源不足");
            }
            else if (maxLvlFlag)
            {
                TipsManager.Instance.showTips("技能已满级");
            }
        }
        else
        {
            // The pressed sprite matches the one UpdateRight chose: the unlock art for a skill
            // still at level 0, otherwise the upgrade art.
            if (unlockFlag && m_heroSkill != null)
            {
                m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUnlock_down"));
            }
            else if (upgradeFlag && m_heroSkill != null)
            {
                m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUpgrade_down"));
            }
        }
    }

    private void OnPointerUp(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A disabled button ignores release entirely, so no effect plays and no request is sent.
        if (!enableFlag)
            return;

        if (unlockFlag && m_heroSkill != null)
        {
            m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUnlock_up"));
        }
        else if (upgradeFlag && m_heroSkill != null)
        {
            m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUpgrade_up"));
        }

        // The shown level is not changed here. The view is redrawn by UpdateView when the
        // hero_skill_update event arrives.
        if (m_heroSkill != null)
        {
            if (mShineEffect == null)
            {
                mShineEffect = UIEffect.ShowEffect(m_goEffect.transform, "UI_shengjianniu_dianji_1", Vector2.zero);           
            }     
            mShineEffect.Play();
            AudioManager.PlayUISound("System/aud_skillUp");

            tos_player_hero_upskill msg = new tos_player_hero_upskill();
            msg.heroid = heroId;
            // The request names the skill by its slot index and its current skill id, under the
            // hero id received in OnShow.
            msg.skill_index = m_heroSkill.index;
            msg.cur_skillid = m_heroSkill.skillid;
            NetLayer.Send(msg);
        }
    }

    private void OnClickToggle(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // target is null when UpdateView calls this, so the last row name is reused and the same
        // row is reselected after a refresh.
        if (target != null)
        {
            m_lastToggle = target.name;
        }
        // The index is the text after the first underscore. A name without an underscore or with a
        // non-numeric suffix makes int.Parse or the array access throw.
        string[] strs = m_lastToggle.Split('_');
        // Clears the whole group first so that only the chosen toggle ends up on.
        m_tgGroup.SetAllTogglesOff();
        m_skillGo[int.Parse(strs[1])].GetComponent<Toggle>().isOn = true;
        // If the slot never received a skill this is null, and UpdateRight then leaves the right
        // side unchanged.
        m_heroSkill = m_skillInfo[int.Parse(strs[1])].heroSkill;
        UpdateRight(m_heroSkill);
    }

    //设置值
    private void UpdateView()
    {
        // An empty list by default, so a hero id missing from heroData hides every row.
        var skill_list = new HeroSkill[0];

        if (PlayerSystem.heroData.ContainsKey(heroId))
        {
            skill_list = PlayerSystem.heroData[heroId].skill_list;
        }


        for (int i = 0; i < SKILL_NUM; i++)
        {
            if (i < skill_list.Length)
            {
                m_skillInfo[i].SetActive(true);
                // HeroID must be set before SetValue, because SetValue reads
                // PlayerSystem.heroData[heroId].
                m_skillInfo[i].HeroID = heroId;
                m_skillInfo[i].SetValue(skill_list[i]);
            }
            else
            {
                m_skillInfo[i].SetActive(false);
            }
        }
        // Reselects the current row so the right side matches the newly written row data.
        OnClickToggle(null, null);
    }

    //右侧面板
    private void UpdateRight(HeroSkill info)
    {
        if (info == null)
            return;
        ConfigActorSkillLine line;
        // If the skill id has no config line, nothing on the right side or in the flags is
        // updated.
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillid, out line))
        {
            m_imgSkill.SetSprite(ResourceManager.LoadSprite("SkillIcon", line.SkillIcon));
            m_txtName.text = line.SkillName;
            m_txtLevel.text = string.Format("等级：{0}/{1}", info.cur_level, info.total_level);
            // The config text holds a literal backslash followed by n, which is turned into real
            // line breaks here.
            m_txtCur.text = line.SkillDesc.Replace("\\n", "\n");
            m_txtSkillPoint.text = line.SkillPoint.ToString();
            m_txtCoin.text = line.Coin.ToString();
            m_txtType.text = GetTypeName(line.SkillType);

            // Status 1 means locked. For example, status 0 at level 0 of 5 with enough resources
            // and hero level gives unlock and upgrade true, so the button is enabled and shows the
            // unlock art. Status 0 at level 3 of 3 gives maxLvl true and enable false, so the
            // button is grayed, shows the max-level art and the cost grid is hidden.
            unlockFlag = (info.status == 1 || info.cur_level == 0);
            upgradeFlag = (info.status != 1 && info.cur_level < info.total_level);
            maxLvlFlag = (info.status != 1 && info.cur_level >= info.total_level);
            moneyFlag = (PlayerSystem.roleData.skill_point >= line.SkillPoint && PlayerSystem.roleData.coin >= line.Coin);
            // The hero's level must reach both the skill's unlock level and the config LevelLimit.
            heroFlag = (PlayerSystem.heroData[heroId].level >= info.unlock_lvl && PlayerSystem.heroData[heroId].level >= line.LevelLimit);
            enableFlag = moneyFlag && heroFlag && upgradeFlag;

            //下一等级
            if (line.NextId != 0)
            {
                ConfigActorSkillLine nextLine = ConfigMgr.GetTextCfg<ConfigActorSkill>()[line.NextId];
                m_txtNext.text = nextLine.SkillDesc.Replace("\\n", "\n");

                m_txtLimit.text = string.Format("升级条件：熟练度Lv.{0}", line.LevelLimit);
                if (PlayerSystem.heroData[heroId].level >= line.LevelLimit)
                {
                    m_txtLimit.color = ColorGray;
                }
                else
                {
                    m_txtLimit.color = ColorRed;
                }

                // The next-level description and its requirement stay hidden while the unlock art
                // applies, that is for a locked skill or one at level 0.
                m_goNext1.TrySetActive(!unlockFlag);
                m_goNext2.TrySetActive(!unlockFlag);
            }
        else
            {
                m_goNext1.TrySetActive(false);
                m_goNext2.TrySetActive(false);
            }

            // Button art priority: unlock, then max level, then upgrade.
            if (unlockFlag)
            {
                m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUnlock_up"));
            }
            else if (maxLvlFlag)
            {
                m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnMaxLvl"));
            }
            else
            {
                m_imgUpgrade.SetSprite(ResourceManager.LoadSprite("Common", "btnUpgrade_up"));
            }
            // The button is gray whenever enableFlag is false, which includes max level and locked
            // skills.
            m_imgUpgrade.gameObject.SetGoGrayShader(!enableFlag);
            m_goMoney.TrySetActive(!maxLvlFlag);
        }
    }

    /// <summary>
    /// Maps SkillType 1 to 3 to its label. Any other value gives an empty string.
    /// </summary>
    private string GetTypeName(int type)
    {
        string typeStr = "";
        switch (type)
        {
            case 1:
                typeStr = "核心技能";
                break;
            case 2:
                typeStr = "专属技能";
                break;
            case 3:
                typeStr = "传承之力";
                break;
        }
        return typeStr;
    }

    /// <summary>
    /// One row of the skill list. It keeps the HeroSkill it was last given, for selection, and
    /// shows the lock icon, the max icon and an arrow when the skill can be upgraded right now.
    /// </summary>
    public class SkillInfo
    {
        private GameObject m_go;

        private Text m_txtName;
        private Text m_txtDesc;
        private Image m_imgSkill;
        private Image m_imgLight1;
        private Image m_imgLight2;
        private GameObject m_goLock;
        private GameObject m_goArrow;
        private GameObject m_goMax;

        private HeroSkill m_heroSkill;
        public HeroSkill heroSkill { get { return m_heroSkill; } }

        private int heroId;
        /// <summary>
        /// Must be set before SetValue, which reads this hero's level from PlayerSystem.heroData.
        /// </summary>
        public int HeroID
        {
            get { return heroId; }
            set { heroId = value; }
        }

        public void Init(GameObject go)
        {
            m_go = go;
            Transform tran = go.transform;

            m_txtName = tran.Find("txtName").GetComponent<Text>();
            m_txtDesc = tran.Find("btnPurple/txtDesc").GetComponent<Text>();
            m_imgSkill = tran.Find("imgSkill").GetComponent<Image>();

            m_imgLight1 = tran.Find("LightUp_1").GetComponent<Image>();
            m_imgLight2 = tran.Find("LightUp_2").GetComponent<Image>();

            m_goLock = tran.Find("iconLock").gameObject;
            m_goArrow = tran.Find("iconArrow").gameObject;
            m_goMax = tran.Find("btnPurple/iconMax").gameObject;
        }
        public void SetActive(bool active)
        {
            if (m_go != null)
                m_go.TrySetActive(active);
        }

        public void SetValue(HeroSkill info)
        {
            // The skill is stored before the config lookup, so the row can still be selected even
            // if its config line is missing.
            m_heroSkill = info;
            ConfigActorSkillLine line;
            if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillid, out line))
            {
                bool lockFlag = info.status == 1;
                bool moneyFlag = (PlayerSystem.roleData.skill_point >= line.SkillPoint && PlayerSystem.roleData.coin >= line.Coin);
                bool heroFlag = (PlayerSystem.heroData[heroId].level >= info.unlock_lvl && PlayerSystem.heroData[heroId].level >= line.LevelLimit);
                bool upgradeFlag = !lockFlag && (info.cur_level < info.total_level);
                bool maxLvlFlag = !lockFlag && (info.cur_level >= info.total_level);
                // The arrow needs enough resources, the required hero level, and an unlocked skill
                // below its total level. For example, an unlocked skill at 2 of 5 with all of
                // these met shows the arrow.
                bool arrowFlag = (!moneyFlag || !heroFlag) ? false : upgradeFlag;

                m_goLock.TrySetActive(lockFlag);
                m_goArrow.TrySetActive(arrowFlag);
                m_goMax.TrySetActive(maxLvlFlag);

                // The level text is hidden at max level, where the max icon takes its place.
                m_txtDesc.gameObject.TrySetActive(!maxLvlFlag);
                m_imgSkill.gameObject.TrySetActive(!lockFlag);
                m_imgSkill.SetSprite(ResourceManager.LoadSprite("SkillIcon", line.SkillIcon));

                // A locked skill with unlock_lvl 10 shows "Lv.10解锁"; an unlocked skill shows, for
                // example, "2/5".
                m_txtDesc.text = lockFlag ? string.Format("Lv.{0}解锁", info.unlock_lvl) : string.Format("{0}/{1}", info.cur_level, info.total_level);
                m_txtName.text = line.SkillName;

                // Skill type 3 lights both lamps; any other type turns both off.
                m_imgLight1.SetSprite(ResourceManager.LoadSprite("Common", line.SkillType == 3 ? "skill_light_up" : "skill_light_off"));
                m_imgLight2.SetSprite(ResourceManager.LoadSprite("Common", line.SkillType == 3 ? "skill_light_up" : "skill_light_off"));
            }

        }
    }

}
