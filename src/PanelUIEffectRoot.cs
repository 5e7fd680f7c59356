/*
 * Panel that loads a shared UI prefab and exposes its EffectRoot child as the transform where
 * effects can be placed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelUIEffectRoot : BasePanel
{
    public Transform EffectRoot;

    public PanelUIEffectRoot()
    {
        SetPanelPrefabPath("UI/Common/PanelUIEffectRoot");
        AddPreLoadRes("UI/Common/PanelUIEffectRoot", EResType.UI);
    }

    public override void Init()
    {
        // Transform.Find returns null when the child is missing, leaving EffectRoot null.
        EffectRoot = m_tran.Find("EffectRoot");
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }
}
