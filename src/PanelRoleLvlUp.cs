/*
 * Player role level-up panel that plays two UI effects and shows either the new level number or a
 * badge. The badge appears when the level's config row defines a ribbon and is built from that
 * row. OnShow reads the current role level from PlayerSystem, looks up its ConfigRoleLevel row and
 * switches between the level view and the badge view. A click on ClickArea hides the panel, OnHide
 * hides the effects and OnDestroy destroys them.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

class PanelRoleLvlUp : BasePanel
{
    #region 成员变量
    /// <summary>
    /// Parent objects that the wave and burst effects are attached under.
    /// </summary>
    GameObject mGoWaveEffect;
    GameObject mGoBoomEffect;

    UIEffect mBoomEffect;
    UIEffect mWaveEffect;

    LvlUIWidget mImgCurLvl;

    private GameObject m_lvlUpObj;        //经验等级升级

    private GameObject m_badgeUpObj;      //称号升级
    private Image m_imgBigBadgeBase;
    private Image m_imgBadgeBase;
    private Image m_imgBadgeBg;
    private Image m_imgBadgeStar;
    private Text m_txtBadgeName;
    #endregion

    public PanelRoleLvlUp()
    {
        this.SetPanelPrefabPath("UI/Role/PanelRoleLvlUp");
        this.AddPreLoadRes("UI/Role/PanelRoleLvlUp", EResType.UI);
        this.AddPreLoadRes("UI/Role/LvlUIWidget", EResType.UI);
        this.AddPreLoadRes("Atlas/Common", EResType.Atlas);
        this.AddPreLoadRes("Atlas/RoleLvlUp", EResType.Atlas);
        this.AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas);
    }

    public override void Init()
    {
        mGoWaveEffect = m_tran.Find("lvl_up/waveEffect").gameObject;
        mGoBoomEffect = m_tran.Find("lvl_up/boomEffect").gameObject;

        mImgCurLvl = LvlUIWidget.AddLvlUIWidget(m_tran.Find("lvl_up/bg/lvl"));
        m_lvlUpObj = m_tran.Find("lvl_up/bg").gameObject;
        m_lvlUpObj.AddComponent<SortingOrderRenderer>();
        m_badgeUpObj = m_tran.Find("lvl_up/badge").gameObject;
        m_badgeUpObj.AddComponent<SortingOrderRenderer>();
        m_imgBigBadgeBase = m_tran.Find("lvl_up/badge").GetComponent<Image>();
        m_imgBadgeBase = m_tran.Find("lvl_up/badge/imgTitle").GetComponent<Image>();
        m_imgBadgeBg = m_tran.Find("lvl_up/badge/imgBg").GetComponent<Image>();
        m_imgBadgeStar = m_tran.Find("lvl_up/badge/imgStar").GetComponent<Image>();
        m_txtBadgeName = m_tran.Find("lvl_up/badge/Text").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("ClickArea")).onPointerClick += HidePanel;
    }

    public override void OnShow()
    {
        #region 动效创建
        if (mWaveEffect == null)
        {
            // The wave effect is created on the first show only and replayed on later shows.
            mWaveEffect = UIEffect.ShowEffect(mGoWaveEffect.transform, "UI_bodong", Vector3.zero);
        }
        mWaveEffect.Play(false);

        // The burst effect is destroyed and created anew on every show instead of being replayed.
        if (mBoomEffect != null)
        {
            mBoomEffect.Destroy();
        }
        mBoomEffect = UIEffect.ShowEffect(mGoBoomEffect.transform, "UI_baofa", 4, Vector3.zero, true);


        #endregion

        ConfigRoleLevelLine roleLvl = null;
        ConfigMgr.GetTextCfg<ConfigRoleLevel>().TryGet(PlayerSystem.roleData.level, out roleLvl);
        // An empty Ribbon selects the plain level view; any other value selects the badge view and
        // names the ribbon sprite.
        if(ExtendFuncHelper.IsNullOrEmpty(roleLvl.Ribbon))                      //如果称号字段空
        {
            m_lvlUpObj.TrySetActive(true);
            m_badgeUpObj.TrySetActive(false);
            AudioManager.PlayUISound("System/aud_roleUp", false);
            mImgCurLvl.Show(PlayerSystem.roleData.level);
        }
        else
        {
            m_lvlUpObj.TrySetActive(false);
            m_badgeUpObj.TrySetActive(true);
            AudioManager.PlayUISound("System/aud_roleUp", false);
            // All four badge images load from the BadgeIcon atlas preloaded in the constructor,
            // with sprite names taken from the config row.
            m_imgBigBadgeBase.SetSprite(ResourceManager.LoadSprite("BadgeIcon", roleLvl.BigBase));
            m_imgBadgeBase.SetSprite(ResourceManager.LoadSprite("BadgeIcon", roleLvl.Ribbon));
            m_imgBadgeBg.SetSprite(ResourceManager.LoadSprite("BadgeIcon", roleLvl.BadgeBase));
            m_imgBadgeStar.SetSprite(ResourceManager.LoadSprite("BadgeIcon", roleLvl.Symbol));
            m_txtBadgeName.text = roleLvl.BadgeName;
        }
    }

    public override void OnHide()
    {
        if (mWaveEffect != null)
        {
            mWaveEffect.Hide();
        }
        if (mBoomEffect != null)
        {
            mBoomEffect.Hide();
        }
    }

    public override void OnDestroy()
    {
        // The null checks let OnDestroy run even if OnShow never created the effects.
        if (mWaveEffect != null)
        {
            mWaveEffect.Destroy();
        }
        if (mBoomEffect != null)
        {
            mBoomEffect.Destroy();
        }
    }
}
