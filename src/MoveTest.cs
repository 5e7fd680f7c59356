/*
 * Editor gizmo that tests actor movement. On every gizmo draw it rebuilds physics from the scene's
 * MyColliders, places a Survivor's cylinder collider at startPoint with the inspector radius and
 * height, and calls Move toward endPoint. A green line and wire sphere show where the actor
 * stopped, and a red line shows what was left of the path.
 */
using Logic;
using System.IO;
using UnityEngine;

public class MoveTest : MonoBehaviour 
{
    public Transform startPoint;
    public Transform endPoint;
    public double ColliderRadius = 0.42;
    public double Height = 1.5;
    public string _msg;

    private Logic.Physics mPhysics;
    private Survivor mActor;
    /// <summary>
    /// Shared instance that is handed to the actor by name, so UpdateCylinderPos on it positions
    /// the actor's collider.
    /// </summary>
    private ColliderInfo mCollider = new ColliderInfo();


    void CreatePhysics()
    {
        MyCollider[] arr = FindObjectsOfType<MyCollider>();
        ColliderInfo[] list = new ColliderInfo[arr.Length];

        // These using statements have no braces, so their scope is the for loop; the stream is
        // rewound before each write and each read so every record is read back in full.
        using (MemoryStream ms  =new MemoryStream())
        using (BinaryReader  bw = new BinaryReader(ms))
        using (BinaryWriter writer =new BinaryWriter(ms))
        for (int i = 0; i < arr.Length; i++)
        {
            ms.Position = 0;
            arr[i].WriteData(writer);
            ms.Position = 0;
            list[i] = new ColliderInfo();
            list[i].ReadData(bw);
        }

        mPhysics = new Logic.Physics(list, new System.Collections.Generic.List<SceneItem>(), new System.Collections.Generic.List<Actor>());

        mActor = new Survivor((LogicGame)LogicGame.CreateGame(), null);
        mActor.Ref_SetValue("mCollider", mCollider);
    }

    void OnDrawGizmos()
    {
        if (!startPoint || !endPoint)
            return;

        CreatePhysics();
        mActor.Prop.ColliderRadius = ColliderRadius;
        mActor.Prop.SurvivorStandHeight = Height;
        var start = startPoint.position.ToV3();
        var end = endPoint.position.ToV3();

        mCollider.UpdateCylinderPos(start, ColliderRadius, Height);
        // start is passed by reference and holds the final position after the move.
        mPhysics.Move(ref start, end - start, mActor);
        _msg = start.ToString();


        Gizmos.color = Color.green;
        Gizmos.DrawLine(startPoint.position, start.ToVector3());
        Gizmos.DrawWireSphere(start.ToVector3(), (float)ColliderRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(start.ToVector3(), endPoint.position);
    }
}
