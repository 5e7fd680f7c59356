/*
 * Fills one list entry from a KillerInfo. It loads the head icon for the player's skin from the
 * hero-skin config, shows the name, and marks the local player with a checkmark and name color. It
 * also shows or hides the hero image by isShow and tints the entry by status. Awake must run
 * before OnSetData, since it caches the child objects under bg that every later call uses. The
 * iconKiller1 marker follows status through SetNormal and SetGray, while iconKiller2 is only
 * switched on in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;

public class ItemKillerRender : ItemRender
{
    private Image m_imgHero;
    private Text m_txtName;

    private GameObject m_goKiller1;
    private GameObject m_goKiller2;
    private GameObject m_goCheckmark;
    /// <summary>
    /// Name colors as RGB: roleColor is (1, 202/255 ≈ 0.79, 25/255 ≈ 0.10) for the local player,
    /// and otherColor is (1, 49/255 ≈ 0.19, 55/255 ≈ 0.22) for everyone else.
    /// </summary>
    private Color roleColor = new Color(1, 202 / 255f, 25 / 255f);
    private Color otherColor = new Color(1, 49 / 255f, 55 / 255f);

    public long PlayerId;

    public override void Awake()
    {
        m_imgHero = m_tran.Find("bg/imgHero").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/txtName").GetComponent<Text>();
        m_goKiller1 = m_tran.Find("bg/iconKiller1").gameObject;
        m_goKiller2 = m_tran.Find("bg/iconKiller2").gameObject;

        m_goCheckmark = m_tran.Find("bg/checkmark").gameObject;

        ExtendFuncHelper.TrySetActive(m_goKiller1, false);
        ExtendFuncHelper.TrySetActive(m_goKiller2, true);
        ExtendFuncHelper.TrySetActive(m_goCheckmark, false);

    }

    protected override void OnSetData(object data)
    {
        KillerInfo info = data as KillerInfo;
        // Data of another type leaves the entry and PlayerId as they were.
        if (info == null) return;

        PlayerId = info.playerInfo.playerid;

        ConfigItemHeroSkinLine config;
        if (ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().TryGet(info.playerInfo.skin_id, out config))
        {
            Sprite handleIcon = ResourceManager.LoadHeadIcon(config.HeadIcon);
            if (handleIcon != null)
            {
                m_imgHero.SetSprite(handleIcon);
            }
            else
            {
                Logger.Error("[ConfigItemHeroSkin] 皮肤: {0}对应备战头像HeadIcon不存在", config.Id);
            }
        }
        else
        {
            Logger.Error("[ConfigItemHeroSkin] 皮肤Id: {0}不存在", info.playerInfo.skin_id);
        }
        m_txtName.text = info.playerInfo.name;

        if (info.playerInfo.playerid == PlayerSystem.roleId)
        {
            ExtendFuncHelper.TrySetActive(m_goCheckmark, true);
            m_txtName.color = roleColor;
        }
        else
        {
            ExtendFuncHelper.TrySetActive(m_goCheckmark, false);
            m_txtName.color = otherColor;
        }
        ExtendFuncHelper.TrySetActive(m_imgHero.gameObject, info.isShow);

        // A true status gives a white hero tint with iconKiller1 shown; false gives gray with it
        // hidden.
        if (info.playerInfo.status) SetNormal();
        else SetGray();
    }

    public void SetGray()
    {
        m_imgHero.color = Color.gray;
        ExtendFuncHelper.TrySetActive(m_goKiller1, false);
    }

    public void SetNormal()
    {
        m_imgHero.color = Color.white;
        ExtendFuncHelper.TrySetActive(m_goKiller1, true);
    }

}
