/*
 * Renders one hero cell. Awake caches child objects by fixed paths, and OnSetData fills them from
 * a ConfigActorLine. The name and big icon come from the hero item config for the actor's Id. The
 * level badge, ownership overlays and upgrade bubble come from the player's HeroData for the same
 * Id. The bubble shows when at least one of the hero's skills could be upgraded right now.
 */
using UnityEngine;
using UnityEngine.UI;
public class ItemHeroRender : ItemRender
{

    private GameObject m_goLevel;
    private GameObject m_goMask;
    private GameObject m_goNothave;
    private GameObject m_goBubble;

    private Image m_imgIcon;
    private Text m_txtName;
    private Text m_txtLevel;

    /// <summary>
    /// Each Find path must match the prefab hierarchy. A wrong path makes Find return null, and the
    /// .gameObject or GetComponent call then throws.
    /// </summary>
    public override void Awake()
    {
        m_goLevel   = m_tran.Find("scaleGo/Top/bgLevel").gameObject;
        m_goMask    = m_tran.Find("scaleGo/Top/mask").gameObject;
        m_goNothave = m_tran.Find("scaleGo/Top/notHave").gameObject;
        m_goBubble  = m_tran.Find("scaleGo/Top/bubble").gameObject;

        m_imgIcon = m_tran.Find("scaleGo/Top/Icon").GetComponent<Image>();
        m_txtName = m_tran.Find("scaleGo/btnBuy/Text").GetComponent<Text>();
        m_txtLevel = m_tran.Find("scaleGo/Top/bgLevel/txtLevel").GetComponent<Text>();
    }

    /// <summary>
    /// A missing hero config or icon only logs an error and skips that part. The player-state
    /// section below still runs.
    /// </summary>
    protected override void OnSetData(object data)
    {
        ConfigActorLine configHero = data as ConfigActorLine;
        ConfigItemHeroLine line = ItemDataManager.GetHeroItemLine(configHero.Id);

        if (line != null)
        {
            m_txtName.text = line.Name;
            Sprite icon = ResourceManager.LoadHeadIcon(line.BigIcon);
            if (icon != null)
            {
                m_imgIcon.SetSprite(icon);
            }
            else
            {
                Logger.Error("[ConfigItemHero]找不到英雄: {0}对应大图", line.Id);
            }
        }
        else
        {
            Logger.Error("[ConfigItemHero]找不到HeroId: {0}对应配置", configHero.Id);
        }

        HeroData heroData = PlayerSystem.heroData.GetValue(configHero.Id);
        if (heroData != null)
        {
            m_goLevel.TrySetActive(true);

            m_txtLevel.text = heroData.level.ToString();
            bool have = ItemDataManager.haveHero(configHero.Id);
            m_goMask.TrySetActive(!have);
            m_goNothave.TrySetActive(!have);
            // The bubble is cleared first, so a cell that showed it before does not keep it. The
            // loop below turns it back on only when a skill qualifies.
            m_goBubble.TrySetActive(false);

            // Stops at the first skill that qualifies. A skill qualifies when its status is not 1,
            // the player has enough skill points and coins, the hero level reaches both unlock_lvl
            // and LevelLimit, and cur_level is below total_level. Example: level 10, unlock_lvl 5,
            // LevelLimit 8, cur 2 of 5, with enough points and coins, shows the bubble. Skills
            // with no config entry are skipped.
            for (int i = 0; i < heroData.skill_list.Length; i++)
            {
                HeroSkill hskill = heroData.skill_list[i];
                ConfigActorSkillLine skillConfig;
                if (Logic.ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(hskill.skillid, out skillConfig))
                {
                    bool skillMax = hskill.status == 1;
                    bool skillCost = PlayerSystem.roleData.skill_point >= skillConfig.SkillPoint && (PlayerSystem.roleData.coin >= skillConfig.Coin);
                    bool skillLevel = heroData.level >= hskill.unlock_lvl && heroData.level >= skillConfig.LevelLimit;
                    bool skillCurMax = !skillMax && hskill.cur_level < hskill.total_level;
                    bool areaBubble = skillCost && skillLevel && skillCurMax;

                    if (areaBubble)
                    {
                        m_goBubble.TrySetActive(true);
                        break;
                    }
                }
            }
        }
        else
        {
            // Without HeroData only the badge and bubble are hidden. The mask and not-owned
            // overlays keep whatever state they last had.
            m_goLevel.TrySetActive(false);
            m_goBubble.TrySetActive(false);
        }
    }
}
