/*
 * Scene marker for an operating area: a box plus a point and a facing direction, drawn as gizmos
 * relative to the object's position and rotation. An object placed by hand stays in editor mode,
 * which forces unit local scale and zero local rotation and draws every time gizmos are drawn.
 * LoadFromOA fills the fields from an OperatingAreaInfo and switches the marker to drawing only
 * while selected.
 */
using Logic;
using UnityEngine;

public class MonoOperatingArea : MonoBehaviour
{
    static readonly Color OAColor = new Color(1, 0, 0, 0.4f);
    public int Id;
    public bool Enable = true;
    public string AreaType = string.Empty;
    public string AreaAnim = string.Empty;
    public Vector3 AreaSize = Vector3.one;
    public Vector3 AreaCenter = new Vector3();
    public Vector3 Point = new Vector3();
    public Vector3 PointDir = new Vector3();


    [HideInInspector]
    public string[] Tags = new string[0];

    
    /// <summary>
    /// True until LoadFromOA runs; it decides whether drawing happens in OnDrawGizmos or only in
    /// OnDrawGizmosSelected.
    /// </summary>
    private bool mEditor = true;
    void OnDrawGizmos()
    {
        if (mEditor)
        {
            if (transform.localScale != Vector3.one)
                transform.localScale = Vector3.one;

            if (transform.localEulerAngles != Vector3.zero)
                transform.localEulerAngles = Vector3.zero;

            DoDraw();
        }
    }

    void OnDrawGizmosSelected()
    {
        if(!mEditor)
            DoDraw();
    }

    void DoDraw()
    {
        if (!Enable)
            return;

        // The gizmo matrix uses scale one, so AreaCenter, AreaSize and Point are read in unscaled
        // local space.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.color = OAColor;
        Gizmos.DrawCube(AreaCenter, AreaSize);
        Gizmos.color = Color.green;
        // PointDir holds Euler angles, turned into a 0.5 unit ray pointing along the rotated
        // forward axis.
        Gizmos.DrawRay(Point, Quaternion.Euler(PointDir) * Vector3.forward * 0.5f);
        Gizmos.DrawSphere(Point, 0.1f);
    }

    internal void LoadFromOA( OperatingAreaInfo oa )
    {
        Id = oa.id;
        AreaType = oa.areaType;
        AreaAnim = oa.areaAnim;
        // Size is max minus min and center is their midpoint; for min (0,0,0) and max (2,1,4) that
        // gives size (2,1,4) and center (1,0.5,2).
        AreaSize = (oa.max - oa.min).ToVector3();
        AreaCenter = (oa.max + oa.min).ToVector3() / 2;
        Point = oa.operatingPoint.pos.ToVector3();
        PointDir = Quaternion.LookRotation(oa.operatingPoint.dir.ToVector3()).eulerAngles;
        mEditor = false;
    }

}
