/*
 * Editor gizmo that tests bullet movement. On every gizmo draw it rebuilds a physics world from
 * all MyCollider components in the scene, then moves a test bullet from startPoint toward
 * endPoint. If the move reports a connection, one green line spans the whole path; otherwise green
 * covers the distance travelled, red covers the rest, and _msg shows where the bullet stopped.
 */
using Logic;
using UnityEngine;

public class BulletMoveTest : MonoBehaviour 
{
    public Transform startPoint;
    public Transform endPoint;

    /*indicator:
     *  connected!                  green line
     *  (x, y, z)                   red line   green line
     */
    public string _msg;

    private Logic.Physics mPhysics;
    private Bullet mBullet;

    /// <summary>
    /// Each collider makes a round trip through one shared MemoryStream. The stream is rewound
    /// before writing so each record starts at 0, then rewound again so the reader reads back
    /// exactly what was just written, giving a ColliderInfo built from the editor data.
    /// </summary>
    private void CreatePhysics()
    {
        MyCollider[] arr = GameObject.FindObjectsOfType<MyCollider>();
        ColliderInfo[] list = new ColliderInfo[arr.Length];

        using (var ms = new System.IO.MemoryStream())
        using (var bw = new System.IO.BinaryReader(ms))
        using (var writer = new System.IO.BinaryWriter(ms))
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

        // Scene item and actor lists are empty, so only the static colliders are tested.
        mPhysics = new Logic.Physics(list, new System.Collections.Generic.List<SceneItem>(), new System.Collections.Generic.List<Actor>());


        // Private fields mCfg and mCollider are set by name so the bullet has a config and a
        // collider without a full game setup.
        mBullet = new Bullet((LogicGame)LogicGame.CreateGame(), null);
        mBullet.Ref_SetValue("mCfg", new ConfigBulletLine());
        mBullet.Cfg.SizeForBuilding = 0;
        mBullet.Ref_SetValue("mCollider", new ColliderInfo());
    }

    void OnDrawGizmos()
    {
        if (!startPoint || !endPoint)
            return;

        CreatePhysics();
        var start = startPoint.position.ToV3();
        var end = endPoint.position.ToV3();

        // Places a 0.1 x 0.3 x 0.1 box at the start, turned toward the horizontal direction of the
        // move.
        mBullet.Collider.UpdateCubePos(start, new V3(0.1, 0.3, 0.1), (V2)(end - start));
        MapObj connectObj;
        V3 pos = start;

        // pos starts at start and is updated by reference to where the bullet ended up.
        if (mPhysics.BulletMove(ref pos, end - start, mBullet, out connectObj))
        {
            _msg = "connected!";
            Gizmos.color = Color.green;
            Gizmos.DrawLine(startPoint.position, endPoint.position);
        }
        else
        {
            _msg = pos.ToString();
            Gizmos.color = Color.green;
            Gizmos.DrawLine(startPoint.position, pos.ToVector3());
            Gizmos.color = Color.red;
            Gizmos.DrawLine(pos.ToVector3(), endPoint.position);
        }
    }
}
