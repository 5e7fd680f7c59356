/*
 * Draws a gizmo sphere at the logic position of the actor whose view body is this GameObject, with
 * a radius taken from that actor's collider radius when Start runs.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;

public class LogicActorDebug : MonoBehaviour
{
    public float Radius;
    private Actor mActor;

    void Start()
    {
        mActor = null;
        List<Actor> actors = Driver.singleton.mViewGame.Game.Actors;
        for (int i = 0; i < actors.Count; i++)
        {
            ViewActor view = actors[i].GetView<ViewActor>();
            // Returns from the whole search at the first actor that lacks a view or a body, so
            // actors after it are never checked.
            if (view == null || view.Body == null)
                return;

            if (view.Body.gameObject == gameObject)
            {
                mActor = view.MapObj as Actor;
                if (mActor == null)
                    break;

                Radius = (float)mActor.Prop.ColliderRadius;
                break;
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (mActor == null)
            return;

        // Radius is public, so an edit in the inspector after Start changes the drawn size.
        Gizmos.DrawSphere(mActor.Pos.ToVector3(), Radius);
    }
}
