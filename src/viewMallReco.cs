/*
 * Empty mall view that only sets its prefab path; every lifecycle override does nothing.
 */
using FNSDK;
using UnityEngine;
using UnityEngine.UI;

// 商城推荐
public class viewMallReco : BasePanel 
{
    public viewMallReco()
    {
        SetPanelPrefabPath("bg/viewMallReco");
    }

    public override void Init()
    {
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
