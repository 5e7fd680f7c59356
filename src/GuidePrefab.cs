using UnityEngine;

internal class GuidePrefab : Guide
{
    private GameObject mGo;

    public GuidePrefab(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        ResourceManager.LoadBattlePrefab(mCfg.Body, OnLoaded, EResType.Battle);
    }

    /// <summary>
    /// Loading is asynchronous. If the step finished first, the loaded object is destroyed and no position
    /// or rotation is applied.
    /// </summary>
    private void OnLoaded(GameObject go, uint crc)
    {
        if (mStatus == GuideStatus.Finish)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
            return;
        }
        mGo = go;
        mGo.transform.localPosition = mCfg.Position.ToVector3();
        mGo.transform.localEulerAngles = mCfg.Rotation.ToVector3();
    }

    protected override void OnDestroyGuide()
    {
        if (mGo != null)
        {
            Object.Destroy(mGo);
        }
        mGo = null;
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
