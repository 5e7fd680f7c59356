/*
 * Shows a player's level either as a plain number or as a badge built from ribbon, symbol and base
 * sprites, chosen by the role level config row for that level.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class LevelIcon : MonoBehaviour
{

    private GameObject levleObj;
    private Text m_txtLevel;

    private GameObject badgeObj;
    private Image m_imgTitle;
    private Image m_imgStar;
    private Image m_imgBk;

    void Awake()
    {
        levleObj = transform.Find("levelbg").gameObject;
        m_txtLevel = transform.Find("levelbg/Text").GetComponent<Text>();

        badgeObj = transform.Find("badge").gameObject;
        m_imgTitle = transform.Find("badge/imgTitle").GetComponent<Image>();
        m_imgStar = transform.Find("badge/imgStar").GetComponent<Image>();
        m_imgBk = transform.Find("badge/imgBg").GetComponent<Image>();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(int level)
    {
        // SetData can run before Unity has called Awake, such as on an inactive object, so it
        // finds the children itself when they are missing.
        if (levleObj == null)
            Awake();

        ConfigRoleLevelLine levelLine = null;
        ConfigMgr.GetTextCfg<ConfigRoleLevel>().TryGet(level, out levelLine);
        // A level with no config row leaves the display as it was.
        if (levelLine != null)
        {
            // A null or empty Ribbon means the level has no badge, so the number is shown instead.
            if (levelLine.Ribbon == null || levelLine.Ribbon.Length <= 0)
            {
                ExtendFuncHelper.TrySetActive(badgeObj, false);
                ExtendFuncHelper.TrySetActive(levleObj, true);
                m_txtLevel.text = levelLine.Level.ToString();
            }
            else
            {
                ExtendFuncHelper.TrySetActive(badgeObj, true);
                ExtendFuncHelper.TrySetActive(levleObj, false);
                ExtendFuncHelper.SetSprite(m_imgTitle, ResourceManager.LoadSprite("BadgeIcon", levelLine.Ribbon));
                ExtendFuncHelper.SetSprite(m_imgStar, ResourceManager.LoadSprite("BadgeIcon", levelLine.Symbol));
                ExtendFuncHelper.SetSprite(m_imgBk, ResourceManager.LoadSprite("BadgeIcon", levelLine.BadgeBase));
                // Only the star is resized to its native size; title and background keep their
                // layout size.
                m_imgStar.SetNativeSize();
            }               
        }
    }
}
