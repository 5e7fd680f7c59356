/*
 * Shows a role's head icon. SetData looks up the icon id in the ConfigRoleIcon table and puts the
 * matching sprite from RoleIcon into the headImage child, and unknown ids leave the image
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;

public class headPortrait : MonoBehaviour
{
    private Image m_imgHead;

    private void Awake()
    {
        m_imgHead = transform.Find("headImage").GetComponent<Image>();
    }

    public void SetData(int roleIcon)
    {
        if (m_imgHead == null)
        {
            return;
        }
        ConfigRoleIconLine roleIconLine;
        if (ConfigMgr.GetTextCfg<ConfigRoleIcon>().TryGet(roleIcon, out roleIconLine))
        {
            m_imgHead.SetSprite(ResourceManager.LoadSprite("RoleIcon", roleIconLine.Icon));
        }
    }
}
