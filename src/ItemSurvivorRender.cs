/*
 * Fills one survivor list entry from a SurvivorInfo: the skin's head icon from the hero-skin
 * config, the player's name, a checkmark and roleColor for the local player, and a gray or white
 * hero tint by status. Unlike the killer entry it has no marker icons and never hides the hero
 * image. Awake caches the child objects that OnSetData relies on, so it must run first.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class ItemSurvivorRender : ItemRender
{
    private Image m_imgHero;
    private Text m_txtName;
    private GameObject m_goCheckmark;
    private Color roleColor = new Color(1, 202 / 255f, 25 / 255f);
    private Color otherColor = Color.white;

    public long PlayerId;

    public override void Awake()
    {
        m_imgHero = m_tran.Find("bg/imgHero").GetComponent<Image>();
        m_txtName = m_tran.Find("bg/txtName").GetComponent<Text>();

        m_goCheckmark = m_tran.Find("bg/checkmark").gameObject;
        ExtendFuncHelper.TrySetActive(m_goCheckmark, false);
    }

    protected override void OnSetData(object data)
    {
        SurvivorInfo info = data as SurvivorInfo;
        if (info == null) return;

        PlayerId = info.playerInfo.playerid;

        ConfigItemHeroSkinLine config;
        // If the skin id is not in the config or its head icon fails to load, an error is logged
        // and the sprite set by an earlier call stays; the name, checkmark and tint still update.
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

        if (info.playerInfo.status) SetNormal();
        else  SetGray();
    }

    public void SetGray()
    {
        m_imgHero.color = Color.gray;
    }

    public void SetNormal()
    {
        m_imgHero.color = Color.white;
    }
}
