/*
 * Shows the inheritable skills of every hero in the selected hero's camp, lets the player pick
 * one, and sends a request to equip it on that hero. OnShow stores the hero id in the static
 * SelectedHeroId, builds the skill list with GetInheritByCamp, and preselects the hero's current
 * inherit skill. Selecting a grid item runs OnSkillSelected, which fills the detail pane through
 * UpdateView. The OK button sends the chosen pair to the server, and the panel closes when the
 * hero_inherit_update event fires. Both the item renderer and the sort read SelectedHeroId, so it
 * must be set before the list is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;

public class PanelHeroInherit : BasePanel
{
    /// <summary>
    /// Row model for one inheritable skill. A skill counts as locked when status is 1 or curLvl is
    /// 0, and sortOrder is filled in by GetInheritByCamp.
    /// </summary>
    private class InheritSkill
    {
        public int heroId;
        public int skillId;
        public int curLvl;
        public int totalLvl;
        public int status;
        public int sortOrder;
    }

    /// <summary>
    /// Grid cell for one InheritSkill, showing its icon, name, level and lock, forbid or max
    /// badges.
    /// </summary>
    private class ItemSkillRender : ItemRender
    {
        private Image  m_imgSkill;
        private Text   m_txtName;
        private Text   m_txtLevel;
        private GameObject   m_goLock;
        private GameObject   m_goForbid;
        private GameObject   m_goLevel;
        private GameObject   m_goMax;

        public override void Awake()
        {

            m_imgSkill    = m_tran.Find("bg/imgSkill").GetComponent<Image>();

            m_txtName     = m_tran.Find("bg/namebg/Text").GetComponent<Text>();
            m_txtLevel    = m_tran.Find("bg/levelbg/Text").GetComponent<Text>();

            m_goLock      = m_tran.Find("bg/iconLock").gameObject;
            m_goForbid    = m_tran.Find("bg/iconForbid").gameObject;
            m_goLevel     = m_tran.Find("bg/levelbg").gameObject;
            m_goMax       = m_tran.Find("bg/iconMax").gameObject;
        }

        protected override void OnSetData(object data)
        {
            InheritSkill info = data as InheritSkill;

            if (info == null) return;

            // The skill id becomes the object name, so each cell can be told apart in the
            // hierarchy.
            gameObject.name = info.skillId.ToString();

            ConfigActorSkillLine skill;
            if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillId, out skill))
            {
                bool  haveHero   = ItemDataManager.haveHero(info.heroId);
                bool  locked     = info.status == 1 || info.curLvl == 0;
                // A skill that belongs to the hero being edited is forbidden. This reads the
                // static SelectedHeroId, so OnShow has to set it before assigning Data.
                bool  forbid     = info.heroId == PanelHeroInherit.SelectedHeroId;
                bool  maxLevel   = info.curLvl >= info.totalLvl && !locked;

                // The forbid badge replaces the lock badge, so the two never show together. The
                // lock badge also shows for usable skills whose hero is not owned.
                ExtendFuncHelper.TrySetActive(m_goLock, !forbid && (locked || !haveHero));
                ExtendFuncHelper.TrySetActive(m_goForbid, forbid);

                // Locked skills hide both the level text and the max badge. For example, curLvl 3
                // with totalLvl 3 on an unlocked skill shows only the max badge.
                ExtendFuncHelper.TrySetActive(m_goLevel, !maxLevel && !locked);
                ExtendFuncHelper.TrySetActive(m_goMax, maxLevel && !locked);

                ExtendFuncHelper.SetSprite(m_imgSkill, ResourceManager.LoadSprite("SkillIcon", skill.SkillIcon));
                m_imgSkill.SetNativeSize();
                m_txtName.text  = skill.SkillName;
                m_txtLevel.text = string.Format("{0}/{1}", info.curLvl, info.totalLvl);
            }
        }
    }

    /// <summary>
    /// Static so that ItemSkillRender, a nested class with no panel reference, can compare each
    /// skill's owner against it.
    /// </summary>
    public static int SelectedHeroId;
    /// <summary>
    /// Set by OnSkillSelected and sent by OnClickBtnOK.
    /// </summary>
    private int   SelectedSkillId;

    private Text   m_txtName;
    private Text   m_txtStatus;
    private Text   m_txtContent;
    private Text   m_txtSource;
    private Button m_btnOK;

    private DataGrid m_skillList;

    public PanelHeroInherit()
    {
    	SetPanelPrefabPath("UI/Hero/PanelHeroInherit");
        AddPreLoadRes("UI/Hero/PanelHeroInherit"       , EResType.UI);
        AddPreLoadRes("Atlas/SkillIcon", EResType.Atlas);
    }

    public override void Init()
    {
        m_txtName      = m_tran.Find("bg/Right/txtName").GetComponent<Text>();
        m_txtStatus    = m_tran.Find("bg/Right/txtStatus").GetComponent<Text>();
        m_txtContent   = m_tran.Find("bg/Right/txtContent").GetComponent<Text>();
        m_txtSource    = m_tran.Find("bg/Right/txtSource").GetComponent<Text>();
        m_btnOK        = m_tran.Find("bg/Right/btnOK").GetComponent<Button>();

        m_skillList    = m_tran.Find("bg/skillList/content").gameObject.AddComponent<DataGrid>();
        m_skillList.SetItemRender(m_tran.Find("bg/skillList/content/skillItem").gameObject, typeof(ItemSkillRender));
        // Auto-selection is off because OnShow picks the initial item itself from the hero's saved
        // inherit skill.
        m_skillList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        // The OK click does not hide the panel itself. It closes only when this event arrives.
        AddEventListener("hero_inherit_update", HidePanel);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")             ).onPointerClick += HidePanel;

  		UGUIClickHandler.Get(m_btnOK, true).onPointerClick += OnClickBtnOK;

        m_skillList.onItemSelected += OnSkillSelected;
    }

    public override void OnShow()
    {
        if (HasParams(1))
       {
            // m_params[0] is the hero id. It must be stored before GetInheritByCamp and the Data
            // assignment, because both read SelectedHeroId.
            SelectedHeroId = (int)m_params[0];

            ConfigActorLine hero;
            if (ConfigMgr.GetTextCfg<ConfigActor>().TryGet(SelectedHeroId, out hero))
            {
                InheritSkill[] skills = GetInheritByCamp(hero.Camp).ToArray();

                m_skillList.Data = skills;

                // An inherit_skill of 0 means none is equipped. Otherwise the matching row is
                // selected, and if no row matches, nothing is selected.
                int inheritSkillId = PlayerSystem.heroData[SelectedHeroId].inherit_skill;
                if (inheritSkillId == 0)
                {
                    // 自动选择第一个
                    m_skillList.Select(0);
                }
                else
                {
                    for (int index = 0; index < skills.Length; ++index)
                    {
                        if (skills[index].skillId == inheritSkillId)
                        {
                            m_skillList.Select(index);
                            break;
                        }
                    }
                }
            }
        }
    }

    public override void OnHide()
    {
        // Clears the selection so the next OnShow starts without a stale item.
        m_skillList.ClearSelectedData();
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// Sends the current hero and selected skill. The button is only shown for usable skills (see
    /// UpdateView).
    /// </summary>
    private void OnClickBtnOK(GameObject target, PointerEventData eventData)
    {
        tos_player_hero_equip_inherit send = new tos_player_hero_equip_inherit();
        send.heroid  = SelectedHeroId;
        send.skillid = SelectedSkillId;

        NetLayer.Send(send);
    }

    private void OnSkillSelected(object renderData)
    {
        if (renderData == null) return;

        SelectedSkillId = (renderData as InheritSkill).skillId;

        UpdateView(renderData as InheritSkill);
    }

    private void UpdateView(InheritSkill info)
    {
        if (info == null) return;

        ConfigActorSkillLine skill;
        if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillId, out skill))
        {
            bool  haveHero  = ItemDataManager.haveHero(info.heroId);
            bool  locked    = info.status == 1 || info.curLvl == 0;
            bool  forbid    = info.heroId == SelectedHeroId;

            // OK appears only when the skill is unlocked, comes from another hero and that hero is
            // owned.
            ExtendFuncHelper.TrySetActive(m_btnOK.gameObject, !locked && !forbid && haveHero);

            m_txtName.text      = skill.SkillName;
            // The config text stores line breaks as a literal backslash-n, which is turned into a
            // real newline here.
            m_txtContent.text   = skill.SkillDesc.Replace("\\n", "\n");
            m_txtSource.text    = string.Format("技能来源：{0}", ConfigMgr.GetTextCfg<ConfigActor>()[info.heroId].Name);

            // Only one status message shows, chosen in this order: forbid first, then hero not
            // owned, then skill locked, else empty.
            if (forbid)
            {
                m_txtStatus.text = "无法使用";
            }
            else if (!haveHero)
            {
                m_txtStatus.text = "英雄未解锁";
            }
            else if (locked)
            {
                m_txtStatus.text = "技能未解锁";
            }
            else
            {
                m_txtStatus.text = "";
            }
        }
    }

    /// <summary>
    /// Collects every skill with SkillType 3 from heroes of the given camp, puts usable ones before
    /// unusable ones, then reorders the usable ones by level, highest first.
    /// </summary>
    private List<InheritSkill> GetInheritByCamp(int _camp)
    {
        List<InheritSkill> returnVal = new List<InheritSkill>();

        int sortOrder       = 0;
        int heroCountTotal  = PlayerSystem.heroData.Values.Count;
        foreach (HeroData heroData in PlayerSystem.heroData.Values)
        {
            if (heroData.camp != _camp) continue;

            for (int index = 0; index < heroData.skill_list.Length; ++index)
            {
                ConfigActorSkillLine skillCfg;
                // Only skills that exist in ConfigActorSkill with SkillType 3 are listed. Other
                // skills of the hero are skipped.
                if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(heroData.skill_list[index].skillid, out skillCfg) &&
                    skillCfg.SkillType == 3)
                {
                    InheritSkill inheritSkill     = new InheritSkill();
                    inheritSkill.heroId  = heroData.heroid;
                    inheritSkill.skillId = heroData.skill_list[index].skillid;
                    inheritSkill.curLvl  = heroData.skill_list[index].cur_level;
                    inheritSkill.totalLvl = heroData.skill_list[index].total_level;
                    inheritSkill.status  = heroData.skill_list[index].status;

                    bool  haveHero      = ItemDataManager.haveHero(inheritSkill.heroId);
                    bool  locked        = inheritSkill.status == 1 || inheritSkill.curLvl == 0;
                    bool  forbid        = inheritSkill.heroId == SelectedHeroId;

                    ++sortOrder;
                    // 能使用的英雄技能排在前面，不能使用的排在后面
                    inheritSkill.sortOrder = haveHero && !locked && !forbid ? sortOrder : (sortOrder + heroCountTotal);

                    returnVal.Add(inheritSkill);
                }
            }
        }

        // An ascending sort on sortOrder. Subtraction is enough here because the values stay
        // small.
        returnVal.Sort(
            delegate(InheritSkill a, InheritSkill b)
            {
                return a.sortOrder - b.sortOrder;
            }
        );

        // 能使用的技能按等级降序显示
        for (int i = 0; i < returnVal.Count; ++i)
        {
            // Entries above heroCountTotal are treated as unusable and keep their place. Usable
            // entries are swapped into descending curLvl order. For levels [2,5,3], i=0 gives
            // [5,2,3], then i=1 gives [5,3,2].
            if (returnVal[i].sortOrder > heroCountTotal) continue;

            for (int j = i + 1; j < returnVal.Count; ++j)
            {
                if (returnVal[j].sortOrder > heroCountTotal) continue;

                if (returnVal[i].curLvl < returnVal[j].curLvl)
                {
                    InheritSkill temp = returnVal[j];
                    returnVal[j]      = returnVal[i];
                    returnVal[i]      = temp;
                }
            }
        }

        return returnVal;
    }
}
