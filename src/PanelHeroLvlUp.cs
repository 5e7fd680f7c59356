/*
 * Hero level-up panel that takes a HeroData as its first show parameter, skins its background and
 * title for the hero's camp and shows the hero's level. A click on ClickArea looks up the hero's
 * level row in the survivor or killer level config. If the row lists an unlock skill that has not
 * yet been shown, the skill name appears and the level, skill and split-line blocks slide left
 * together; the next click hides the panel. Reset on each show puts the blocks back and hides the
 * skill parts, and OnHide clears viewSkill so the sequence starts over.
 */
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelHeroLvlUp : BasePanel
{
    #region 成员变量
    private Image m_imgBg;
    private Image m_imgTitle;
    private RectTransform m_rectTranLevel;
    private RectTransform m_rectTranSkill;
    private RectTransform m_RectTranSplit;
    private LvlUIWidget m_ImgCurLvl;
    private SkillUIWidget m_ImgSkill;
    private HeroData heroData;
    /// <summary>
    /// Set once the unlock skill has been revealed, so the following click hides the panel instead
    /// of revealing it again.
    /// </summary>
    private bool viewSkill;
    /// <summary>
    /// Each moved position is 190 units left of its origin: the level block goes from x 0 to -190
    /// and the skill block from 520 to 330. The three parts keep their spacing while sliding.
    /// </summary>
    private Vector2 m_lvlOriginPos = new Vector2(0, 15);
    private Vector2 m_lvlMovedPos = new Vector2(-190, 15);

    private Vector2 m_skillOriginPos = new Vector2(520, -22);
    private Vector2 m_skillMovedPos = new Vector2(330, -22);

    private Vector2 m_splitOriginPos = new Vector2(368, -20);
    private Vector2 m_splitMovedPos = new Vector2(178, -20);

    private float m_duration = 1.0f;
    #endregion


    public PanelHeroLvlUp()
    {
        // Preloads the panel prefab, both widget prefabs, the Common atlas that holds the digit
        // sprites and the RoleLvlUp atlas used for the camp backgrounds and titles.
        SetPanelPrefabPath("UI/Role/PanelHeroLvlUp");
        AddPreLoadRes("UI/Role/PanelHeroLvlUp", EResType.UI);
        AddPreLoadRes("UI/Role/LvlUIWidget", EResType.UI);
        AddPreLoadRes("UI/Role/SkillUIWidget", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleLvlUp", EResType.Atlas);
    }

    public override void Init()
    {
        m_imgBg = m_tran.Find("lvl_up/bg").GetComponent<Image>();
        m_imgTitle = m_tran.Find("lvl_up/title").GetComponent<Image>();
        m_rectTranLevel = m_tran.Find("lvl_up").GetComponent<RectTransform>();
        m_rectTranSkill = m_tran.Find("skill").GetComponent<RectTransform>();
        m_RectTranSplit = m_tran.Find("split_line").GetComponent<RectTransform>();
        // Either widget is null if its parent is missing or already holds a widget of that kind.
        m_ImgCurLvl = LvlUIWidget.AddLvlUIWidget(m_tran.Find("lvl_up/lvl"));
        m_ImgSkill = SkillUIWidget.AddSkillUIWidget(m_tran.Find("skill"));
        DOTween.Init();
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("ClickArea")).onPointerClick += OnClickNextStep;
    }

    public override void OnShow()
    {
        // If the parameter check fails, nothing is reset and heroData keeps its previous value.
        if (!HasParams(1)) return;
        Reset();
        heroData = m_params[0] as HeroData;
        if (heroData.camp == (int) CAMP.Survivor)
        {
            m_imgBg.SetSprite(ResourceManager.LoadSprite("RoleLvlUp", "survivor_center_bg"));
            m_imgBg.SetNativeSize();
            m_imgBg.rectTransform.anchoredPosition  =  new Vector2(0, -48);
            m_imgTitle.SetSprite(ResourceManager.LoadSprite("RoleLvlUp", "survivor_lvlup_title"));
            m_imgTitle.SetNativeSize();
        }
        else if (heroData.camp == (int) CAMP.Killer)
        {
            m_imgBg.SetSprite(ResourceManager.LoadSprite("RoleLvlUp", "killer_center_bg"));
            m_imgBg.SetNativeSize();
            m_imgBg.rectTransform.anchoredPosition = new Vector2(0, -33);
            m_imgTitle.SetSprite(ResourceManager.LoadSprite("RoleLvlUp", "killer_lvlup_title"));
            m_imgTitle.SetNativeSize();
        }
        else
        {
            // An unknown camp is only logged; the background and title keep their previous sprites
            // and the level is still shown.
            Logger.Error("[HeroData]中英雄: {0}的阵营id: {1}不存在",  heroData.heroid, heroData.camp);
        }
        m_ImgCurLvl.Show(heroData.level);
    }

    public override void OnHide()
    {
        viewSkill = false;
    }

    public override void OnDestroy()
    {
    }

    #region UI触发事件
    private void OnClickNextStep(GameObject target, PointerEventData eventData)
    {
        // Any camp other than Survivor reads the killer level config.
        if (heroData.camp == (int) CAMP.Survivor)
        {
            var heroCfg = ConfigMgr.GetTextCfg<ConfigLevelSurvivor>();
            var levelData = heroCfg.GetLine(heroData.heroid, heroData.level);
            // With no config row the click is ignored and the panel stays open.
            if (levelData == null) return;
            if (levelData.UnlockSkill == null || viewSkill)
            {
                HidePanel();
                return;
            }

            viewSkill = true;
            // The second element of UnlockSkill is passed as the skill id.
            m_ImgSkill.Show(levelData.UnlockSkill[1]);
            UnLockSkill();
        }
        else
        {
            var heroCfg = ConfigMgr.GetTextCfg<ConfigLevelKiller>();
            var levelData = heroCfg.GetLine(heroData.heroid, heroData.level);
            if (levelData == null)
            {
                return;
            }

            if (levelData.UnlockSkill == null || viewSkill)
            {
                HidePanel();
                return;
            }

            viewSkill = true;
            m_ImgSkill.Show(levelData.UnlockSkill[1]);
            UnLockSkill();
        }
    }
    #endregion
    private void Reset()
    {
        m_rectTranLevel.anchoredPosition = m_lvlOriginPos;
        m_rectTranSkill.anchoredPosition = m_skillOriginPos;
        m_RectTranSplit.anchoredPosition = m_splitOriginPos;

        m_rectTranSkill.gameObject.TrySetActive(false);
        m_RectTranSplit.gameObject.TrySetActive(false);
    }

    /// <summary>
    /// Shows the skill and split line, then tweens all three blocks to their moved positions over
    /// m_duration seconds with an in-out quadratic ease.
    /// </summary>
    private void UnLockSkill()
    {
        m_rectTranSkill.gameObject.TrySetActive(true);
        m_RectTranSplit.gameObject.TrySetActive(true);
        DOTween.To(() => m_rectTranLevel.anchoredPosition, v => m_rectTranLevel.anchoredPosition = v, m_lvlMovedPos,
            m_duration).SetEase(Ease.InOutQuad);
        DOTween.To(() => m_rectTranSkill.anchoredPosition, v => m_rectTranSkill.anchoredPosition = v, m_skillMovedPos,
            m_duration).SetEase(Ease.InOutQuad);
        DOTween.To(() => m_RectTranSplit.anchoredPosition, v => m_RectTranSplit.anchoredPosition = v, m_splitMovedPos,
            m_duration).SetEase(Ease.InOutQuad);

    }
}
