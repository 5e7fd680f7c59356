/*
 * Popup that presents one achievement. SetAchievement fills the name, description, badge and icon
 * from the mission config and plays the "UI_huodechengjiu" effect on the badge. OnShow takes the
 * id from the first parameter. Each click on ClickArea removes the next id waiting in
 * AchievementDataMananger.singleton.doneList and shows it, and the panel hides once that list is
 * empty. The effect is created once and reused, hidden with the panel and destroyed with it.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Playables;

public class PanelAchievementGet : BasePanel
{
    private int m_id;
    private Image m_imgIcon;
    private Image m_imgBadge;
    private Text m_txtName;
    private Text m_txtDesc;
    UIEffect m_eff;
    public PanelAchievementGet()
	{
	    SetPanelPrefabPath("UI/Achievement/PanelAchievementGet");

		AddPreLoadRes("UI/Achievement/PanelAchievementGet", EResType.UI,  0);
        AddPreLoadRes("Atlas/Common", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/BadgeIcon", EResType.Atlas, 0);
        AddPreLoadRes("Atlas/Achievement", EResType.Atlas, 0);
    }
	
	override public void Init()
	{
	    m_txtName = m_tran.Find("badge/name").GetComponent<Text>();
	    m_txtDesc = m_tran.Find("badge/desc").GetComponent<Text>();
	    m_imgIcon = m_tran.Find("badge/imgIcon").GetComponent<Image>();
	    m_imgBadge = m_tran.Find("badge/imgBg").GetComponent<Image>();
	}

    override public void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("ClickArea"))
           .onPointerClick += Hide;
    }
	
	override public void OnDestroy()
	{
        if (m_eff != null)
        {
            m_eff.Destroy();
        }
	}

    override public void OnHide()
    {
        if (m_eff != null)
        {
            m_eff.Hide();
        }
    }

	override public void OnShow()
	{
	    if (!HasParams(1))
	        return;
        SetAchievement((int)m_params[0]);
    }

    public void SetAchievement(int id)
    {
        m_id = id;
        ConfigMissionLine line = Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine( m_id);
        m_txtName.text = line.Name;
        m_txtDesc.text = line.Desc;
        m_imgBadge.SetSprite(ResourceManager.LoadSprite("Achievement", line.Badge), "");
        m_imgIcon.SetSprite(ResourceManager.LoadSprite("Achievement", line.Icon), "");
        // The effect is created on first use only, and later calls replay it instead of stacking
        // new ones.
        if (m_eff == null)
            m_eff = UIEffect.ShowEffectAfter(m_imgBadge.transform, "UI_huodechengjiu", new Vector3(0, -34, 0));
        m_eff.Play(false);
        // The component is added once, and later achievements shown in the same popup reuse it.
        if (m_imgIcon.gameObject.GetComponent<SortingOrderRenderer>() == null)
        {
            m_imgIcon.gameObject.AddComponent<SortingOrderRenderer>().ForceRebuildAll = true;
        }
    }

    private void Hide(GameObject target, PointerEventData pvd)
    {
        // Index 0 is read before it is removed, so queued ids are shown in list order.
        if (AchievementDataMananger.singleton.doneList.Count > 0)
        {
            SetAchievement(AchievementDataMananger.singleton.doneList[0]);
            AchievementDataMananger.singleton.doneList.RemoveAt(0);
        }
        else
        {
            HidePanel();
        }
         
    }
}
