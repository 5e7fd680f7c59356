/*
 * Renders one cell of the battle-room hero grid. OnSetData maps the actor config line to its hero
 * item config to load the icon, and logs an error when either the config or the icon is missing.
 * The panel calls SetGray and SetNormal to show or hide a mask over heroes that cannot be picked
 * while the player is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;

public partial class PanelBattleRoom
{
    class ItemHeroRender : ItemRender
    {
        Image m_imgHero;
        /// <summary>
        /// Public so the panel can switch this cell's toggle on when it pre-selects the player's
        /// current hero.
        /// </summary>
        public Toggle m_tg;
        GameObject m_goMask;

        public override void Awake()
        {
            m_imgHero = m_tran.Find("imgHero").GetComponent<Image>();
            m_tg = m_tran.GetComponent<Toggle>();
            m_goMask = m_tran.Find("mask").gameObject;
        }

        protected override void OnSetData(object data)
        {
            ConfigActorLine cur = data as ConfigActorLine;
            ConfigItemHeroLine heroLine = ItemDataManager.GetHeroItemLine(cur.Id);
            if (heroLine != null)
            {
                Sprite icon = ResourceManager.LoadIcon(heroLine.Icon);
                if (icon != null)
                {
                    m_imgHero.SetSprite(icon);
                }
                else
                {
                    Logger.Error("[ConfigItemHero]找不到英雄: {0}对应图标", heroLine.Id);
                }
            }
            else
            {
                Logger.Error("[ConfigItemHero]找不到HeroId: {0}对应配置", cur.Id);
            }
        }

        public void SetGray()
        {
            m_goMask.TrySetActive(true);
        }

        public void SetNormal()
        {
            m_goMask.TrySetActive(false);
        }
    }
}
