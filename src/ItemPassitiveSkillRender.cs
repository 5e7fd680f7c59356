/*
 * Draws one passive-skill icon with a cooldown mask, bound to a skill cast config and the buff
 * behind it. SetData loads the icon from the actor skill config and hides the item when no config
 * exists. Update then sets the mask fill each frame from the buff's remaining auto-cast time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 被动技能UI管理
/// </summary>
internal class ItemPassitiveSkillRender
{
    Image mCdMask;
    Image mIcon;
    GameObject mGo;
    RectTransform m_tran;
    Logic.IBuff mBuff;
    ConfigSkillCastLine mCfg;
    public ConfigSkillCastLine skillCastLine{get { return mCfg; } }
    public ItemPassitiveSkillRender(GameObject template)
    {
        mGo = GameObject.Instantiate(template);
        m_tran = mGo.GetRectTransform();
        // The clone sits under the template's parent and stays hidden until SetData finds a skill.
        m_tran.SetUILocation(template.transform.parent, 0, 0);

        mCdMask = m_tran.Find("Icon/mask").GetComponent<Image>();
        mIcon = m_tran.Find("Icon").GetComponent<Image>();
    }

    public void SetData(KeyValuePair<ConfigSkillCastLine, Logic.IBuff> pair)
    {
        var cfg_script = pair.Key;
        this.mCfg = cfg_script;
        mBuff = pair.Value;
        ConfigActorSkillLine cfg_skill;
        if (cfg_script != null && Logic.ConfigMgr.GetTextCfg<ConfigActorSkill>().TryGet(cfg_script.Id, out cfg_skill))
        {
            mIcon.SetSprite(ResourceManager.LoadSprite("SkillIcon", cfg_skill.SkillIcon));
            mGo.TrySetActive(true);
        }
        else
        {
            // Clearing mBuff makes Update return at once for a hidden item.
            mBuff = null;
            mGo.TrySetActive(false);
        }
    }

    public void Update()
    {
        if (mBuff == null)
            return;

        // Displayed cooldown length: AutoCastCD cut to an integer, divided by 10, minus
        // DisplaySkipCD; e.g. 100 and 2 give 8.
        var left = (int)mBuff.Cfg.AutoCastCD / 10d - mBuff.Cfg.DisplaySkipCD;

        // The fill is the remaining share of that length, e.g. 4 over 8 gives 0.5. While the
        // remaining time still exceeds the length, the mask is full if the buff is disabled and
        // empty if it is enabled.
        if ((int)mBuff.Cfg.AutoCastCD > 0 && mBuff.RestAutoCastTime > 0
            && left >= mBuff.RestAutoCastTime)
        {
            double timePercent = mBuff.RestAutoCastTime / left;
            mCdMask.fillAmount = (float)timePercent;
        }
        else if (!mBuff.Enabled)
        {
            // Writes fillAmount only when it would change.
            if (mCdMask.fillAmount != 1)
                mCdMask.fillAmount = 1;
        }
        else
        {
            if (mCdMask.fillAmount != 0)
                mCdMask.fillAmount = 0;
        }
    }




}
