/*
 * Renders one skill icon in the hero's skill list and shows a lock when the skill is unavailable.
 * Pressing and releasing a cell dispatches ui_show_skill_detail and ui_hide_skill_detail, which
 * the panel listens for to open its skill detail box and close it again while the pointer is held.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;

public partial class PanelBattleRoom
{
    class ItemSkillRender : ItemRender
    {
        Image m_imgSkill;
        GameObject m_goLock;
        HeroSkill info;

        public override void Awake()
        {
            m_imgSkill = m_tran.Find("bg/imgSkill").GetComponent<Image>();
            m_goLock = m_tran.Find("bg/iconLock").gameObject;
            UGUIUpDownHandler.Get(gameObject).onPointerDown += OnPointerClickDown;
            UGUIUpDownHandler.Get(gameObject).onPointerUp += OnPointerClickUp;
        }

        protected override void OnSetData(object data)
        {
            info = data as HeroSkill;
            if (info == null)
                return;
            ConfigActorSkillLine line;
            if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(info.skillid, out line))
            {
                // A skill counts as locked when its status is 1 or its current level is 0, the
                // same rule ShowSkillInfo applies.
                bool isLock = info.status == 1 || info.cur_level == 0;

                m_goLock.TrySetActive(isLock);
                m_imgSkill.SetSprite(ResourceManager.LoadSprite("SkillIcon", line.SkillIcon));
                m_imgSkill.SetNativeSize();
            }
        }

        void OnPointerClickDown(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Data that is not a HeroSkill leaves info null, so pressing such a cell dispatches
            // nothing.
            if (info == null)
                return;
            GameDispatcher.Dispatch("ui_show_skill_detail", info);
        }

        void OnPointerClickUp(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (info == null)
                return;
            GameDispatcher.Dispatch("ui_hide_skill_detail");
        }
    }
}
