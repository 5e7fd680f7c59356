/*
 * Shows a skill's name in a small widget loaded under a given parent. Creation uses the same null
 * and duplicate-child guard and load-callback setup as LvlUIWidget, caching the txtName Text.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class SkillUIWidget
{
    public GameObject GameObject { get; private set; }
    private Text m_txtName;

    public static SkillUIWidget AddSkillUIWidget(Transform tran)
    {
        if (tran == null)
        {
            return null;
        }
        Transform target = tran.Find("SkillUIWidget");
        if (target != null)
        {
            return null;
        }
        return new SkillUIWidget(tran);
    }

    public SkillUIWidget(Transform parentRect)
    {
        ResourceManager.LoadUI("UI/Role/SkillUIWidget",
                go => {
                    GameObject = go;
                    RectTransform rect =  go.GetRectTransform();
                    ExtendFuncHelper.SetUILocation(rect, parentRect, 0, 0);
                    m_txtName = rect.Find("txtName").GetComponent<Text>();
                },
                false
            );
    }

    public void Show(int skillId)
    {
        // Does nothing until the prefab has loaded, and keeps the previous name when the id has no
        // ConfigActorSkill row.
        if (null != GameObject)
        {
            ConfigActorSkillLine skillCfg;
            if (ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(skillId, out skillCfg))
            {
                m_txtName.text = skillCfg.SkillName;
            }
        }
    }
}
