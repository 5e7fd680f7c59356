/// <summary>
/// A step that, on start, moves its mask image under the anti-addiction UI layer, keeping its local
/// placement, and then rebuilds all sorting-order renderers.
/// </summary>
internal class GuideWait : Guide
{
    public GuideWait(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        if (mImgMask != null)
        {
            mImgMask.transform.SetParent(UIManager.m_antiAddictionLayer, false);
        }
        SortingOrderRenderer.RebuildAll();
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
