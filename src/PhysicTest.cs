/*
 * Editor gizmo line-of-sight test. It rebuilds physics from the scene's MyColliders and asks
 * whether _point1 and _point2 are connected. A full line means yes; otherwise a line runs to the
 * returned pos, a red line runs from there to _point2, and _msg shows pos.
 */
using Logic;
using System.IO;
using UnityEngine;

public class PhysicTest : MonoBehaviour 
{
    public Transform _point1;
    public Transform _point2;

    /*indicator:
     *  connected!                  green line
     *  (x, y, z)                   red line   green line
     */
    public string _msg;

    private Logic.Physics mPhysics;

    /// <summary>
    /// Each collider makes a round trip through a shared stream, rewound before the write and again
    /// before the read, to turn editor data into a ColliderInfo; scene items and actors are left
    /// empty.
    /// </summary>
    private void CreatePhysics()
    {
        MyCollider[] arr = FindObjectsOfType<MyCollider>();
        ColliderInfo[] list = new ColliderInfo[arr.Length];

        using (MemoryStream ms = new MemoryStream())
        using (BinaryReader bw = new BinaryReader(ms))
        using (BinaryWriter writer = new BinaryWriter(ms))
        {
            for (int i = 0; i < arr.Length; i++)
            {
                ms.Position = 0;
                arr[i].WriteData(writer);
                ms.Position = 0;
                list[i] = new ColliderInfo();
                list[i].ReadData(bw);
            }
        }

        mPhysics = new Logic.Physics(list, new System.Collections.Generic.List<SceneItem>(), new System.Collections.Generic.List<Actor>());
    }

    void OnDrawGizmos()
    {
        if (!_point1 || !_point2)
            return;

        CreatePhysics();

        var p1 = _point1.position.ToV3();
        var p2 = _point2.position.ToV3();
        V3 pos;
        
        // pos is used only when the points are not connected.
        if (mPhysics.IsConnected(p1, p2, out pos))
        {
            _msg = "connected!";
            Gizmos.DrawLine(p1.ToVector3(), p2.ToVector3());
        }
        else
        {
            _msg = pos.ToString();
            Gizmos.DrawLine(p1.ToVector3(), pos.ToVector3());
            Gizmos.color = Color.red;
            Gizmos.DrawLine(pos.ToVector3(), p2.ToVector3());
        }
    }
}
