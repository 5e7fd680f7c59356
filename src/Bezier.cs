using UnityEngine;

/// <summary>
/// Cubic Bezier curve from a start point to an end point. Each end has a handle, given as an offset
/// from its own point; with zero handles the curve is the straight segment, eased at both ends.
/// </summary>
class Bezier
{
    private Vector3 mP0;
    private Vector3 mP1;
    private Vector3 mP2;
    private Vector3 mP3;

    public void SetBezier(Vector3 start, Vector3 end, Vector3 startHandle, Vector3 endHandle)
    {
        mP0 = start;
        mP1 = start + startHandle;
        mP2 = end + endHandle;
        mP3 = end;
    }

    /// <summary>
    /// t runs from 0 (start) to 1 (end).
    /// </summary>
    public Vector3 GetPointAtTime(float t)
    {
        float u = 1 - t;
        return u * u * u * mP0 + 3 * u * u * t * mP1 + 3 * u * t * t * mP2 + t * t * t * mP3;
    }
}
