/*
 * Axis-aligned box stored as Min and Max corners. The containment and overlap tests read only x
 * and z, so y plays no part. FullContain needs the other box wholly inside on both axes.
 * IsIntersect counts touching edges as overlap.
 */
using Logic;

struct AABB
{
    public V3 Min;
    public V3 Max;
    public V3 Center { get { return (Min + Max) * 0.5; } }
    public V3 Extent { get { return (Max - Min) * 0.5; } }

    public AABB(double centerX, double centerY, double extentX, double extentY)
    {
        Min = (V3)new V2(centerX - extentX, centerY - extentY);
        Max = (V3)new V2(centerX + extentX, centerY + extentY);
    }

    public AABB(V3 min, V3 max)
    {
        Min = min;
        Max = max;
    }

    public AABB(V3 point)
    {
        Min = Max = point;
    }

    public bool FullContain(AABB aabb)
    {
        if (aabb.Min.x < Min.x || aabb.Max.x > Max.x || aabb.Min.z < Min.z || aabb.Max.z > Max.z)
            return false;
        return true;
    }

    public bool IsIntersect(AABB aabb)
    {
        if (aabb.Max.x < Min.x || aabb.Min.x > Max.x)
            return false;
        if (aabb.Max.z < Min.z || aabb.Min.z > Max.z)
            return false;
        return true;
    }
}
