/*
 * Renders one skin cell of the skin grid. It loads the skin icon, logging an error when the icon
 * cannot be found, and covers skins the player does not own with a mask.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;

public partial class PanelBattleRoom
{
    class ItemSkinRender : ItemRender
    {
        Image m_imgMask;
        Image m_imgSkin;
        Image m_imgCheck;
        public Toggle m_tg;

        public override void Awake()
        {
            m_imgMask = m_tran.Find("mask").GetComponent<Image>();
            m_imgSkin = m_tran.Find("imgSkin").GetComponent<Image>();
            m_imgCheck = m_tran.Find("checkmark").GetComponent<Image>();
            m_tg = m_tran.GetComponent<Toggle>();
        }

        protected override void OnSetData(object data)
        {
            ConfigItemHeroSkinLine cur = data as ConfigItemHeroSkinLine;
            Sprite icon = ResourceManager.LoadIcon(cur.Icon);
            if (icon != null)
            {
                m_imgSkin.SetSprite(icon);
            }
            else
            {
                Logger.Error("[ConfigItemHeroSkin] 道具Id: {0}对应图标Icon配置错误", cur.Id);
            }

            bool have = ItemDataManager.haveSkin(cur.Id);
            m_imgMask.gameObject.TrySetActive(!have);
            // Raycasts on the mask and both images are on only for owned skins, so an unowned
            // cell's graphics do not catch pointer hits.
            m_imgMask.raycastTarget = have;
            m_imgSkin.raycastTarget = have;
            m_imgCheck.raycastTarget = have;
        }
    }
}
