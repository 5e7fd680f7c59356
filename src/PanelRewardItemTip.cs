/*
 * Shows a list of rewarded items with a particle effect and a sound. OnShow binds the ItemInfo
 * array in the first parameter to a grid of ItemRewardRender rows, and the OK button closes the
 * panel. PanelRewardHeroTip opens it from its OnHide.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelRewardItemTip : BasePanel
{
    private GameObject m_goEffect;
    private UIEffect mParticleEffect;
    private ScrollRect m_scrollRect;
    private DataGrid m_rewardList;

    public PanelRewardItemTip()
    {
        SetPanelPrefabPath("UI/Common/PanelRewardItemTip");
        AddPreLoadRes("UI/Common/PanelRewardItemTip", EResType.UI);
        AddPreLoadRes("UI/Common/ItemRewardRender", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_goEffect = m_tran.Find("bg/effectPoint").gameObject;
        m_scrollRect = m_tran.Find("bg/rewardList").GetComponent<ScrollRect>();
        m_rewardList = m_tran.Find("bg/rewardList/content").gameObject.AddComponent<DataGrid>();
        m_rewardList.SetItemRender(ResourceManager.LoadUIRef("UI/Common/ItemRewardRender"), typeof(ItemRewardRender));
        m_rewardList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("bg/btnOK")).onPointerClick += OnClickBtnOK;
    }

    public override void OnShow()
    {
        if (!HasParams(1))
        {
            return;
        }

        // The effect is created on the first show and replayed on later shows. OnHide only hides
        // it; OnDestroy destroys it.
        if (mParticleEffect == null)
        {
            mParticleEffect = UIEffect.ShowEffect(m_goEffect.transform, "UI_jiangli", Vector3.zero);
        }
        mParticleEffect.Play(false);

        AudioManager.PlayUISound("System/aud_rewardItem");
        m_rewardList.Data = m_params[0] as ItemInfo[];
        // Horizontal scrolling is on only with more than five entries: five rows stay fixed, six
        // can scroll.
        m_scrollRect.horizontal = m_rewardList.ItemRenders.Count > 5;
    }

    public override void OnHide()
    {
        if (mParticleEffect != null)
        {
            mParticleEffect.Hide();
        }
    }

    public override void OnDestroy()
    {
        if (mParticleEffect != null)
        {
            mParticleEffect.Destroy();
        }
    }

    private void OnClickBtnOK(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }

}
