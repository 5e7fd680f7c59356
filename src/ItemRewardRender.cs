/*
 * Shows a reward item cell with a frame chosen by item grade, plus icon, name and count, all
 * looked up from the item config by ID. The config found last is also what the hover tip reads.
 */
using Logic;
using UnityEngine.UI;
using UnityEngine;

public class ItemRewardRender : ItemRender
{
    private Image m_imgFrame;
    private Image m_imgIcon;
    private Text m_txtName;
    private Text m_txtNum;

    ConfigItemLine cfg;

    public override void Awake()
    {
        m_imgFrame = m_tran.Find("imgFrame").GetComponent<Image>();
        m_imgIcon = m_tran.Find("imgReward").GetComponent<Image>();
        m_txtName = m_tran.Find("txtName").GetComponent<Text>();
        m_txtNum = m_tran.Find("txtNum").GetComponent<Text>();

        // Reads cfg at hover time, so the tip follows the latest OnSetData; with no config it
        // returns null.
        MiniTipsManager.get(gameObject).miniTipsDataFunc = (GameObject go) =>
        {
            if(cfg == null)
            {
                return null;
            }
            return new MiniTipsData()
            {
                name = cfg.Name,
                dec = cfg.Descript
            };
        };
    }

    protected override void OnSetData(object data)
    {
        ItemInfo info = data as ItemInfo;
        // Data that is not ItemInfo leaves the cell unchanged; an unknown ID clears cfg but keeps
        // the previous visuals.
        if (info == null)
        {
            return;
        }

        cfg = ItemDataManager.GetItem(info.ID);
        if(cfg != null)
        {
            ExtendFuncHelper.SetSprite(m_imgFrame, ResourceManager.LoadSprite("Common", "item_cell_bg_" + cfg.Grade));
            ExtendFuncHelper.SetSprite(m_imgIcon, ResourceManager.LoadIcon(cfg.Icon));
            m_imgIcon.SetNativeSize();
            m_txtName.text = cfg.Name;
            // A single hero shows no count; any other item, or several heroes, shows cnt.
            if (cfg is ConfigItemHeroLine && info.cnt == 1)
            {
                m_txtNum.text = "";
            }
            else
            {
                m_txtNum.text = info.cnt.ToString();
            }
        }
    }
}
