/// <summary>
/// Shows an exit hole whose visibility, effect and sound follow the logic Status. It gains a red
/// X-ray material when the local player is within ExitHoleXRayRadius. The status is applied once
/// when the skin loads and again on each ExitHoleStatusChange event. Events that arrive before Body
/// exists are stored and passed on through CastCahceEvent.
/// </summary>
internal class ViewExitHole : ViewSceneItem
{
    public ViewExitHole(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        mExitHole = (obj as Logic.IExitHole);
    }

    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();
        UpdateMaterial();
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        if (ExtraTran != null)
        {
            mSoundFx = new UnityEngine.GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = UnityEngine.Vector3.zero;
            // This applies the hole's current status at load time instead of waiting for the next
            // change event, and it happens only when ExtraTran exists.
            ExitHoleStatusChange();
        }
        CastCahceEvent(this);
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
        if (MapObj == null || MapObj.Removed)
        {
            return;
        }

        if (Body == null)
        {
            SaveCacheEvent(this, eventType, o);
            return;
        }
        switch (eventType)
        {
            case Logic.LogicGame.EventType.ExitHoleStatusChange:
                ExitHoleStatusChange();
                break;
        }
    }

    private void ExitHoleStatusChange()
    {
        if (mExitHole == null)
        {
            return;
        }

        switch (mExitHole.Status)
        {
            case Logic.ExitHoleStatus.HIDE:
                IsRender = false;
                break;
            case Logic.ExitHoleStatus.SHOW:
                IsRender = true;
                break;
            // OPEN does not change IsRender, so the hole keeps the visibility that SHOW or HIDE
            // last set while the looping effect and sound start.
            case Logic.ExitHoleStatus.OPEN:
                Effect.ShowEffectLoop("effect_exitHole", Body, UnityEngine.Vector3.zero);
                SoundManager.Instance.PlayFxSound(mSoundFx, "Battle/Common/aud_exitHole", true);
                break;
        }
    }

    private void UpdateMaterial()
    {
        if (mViewGame.MyViewActor == null)
        {
            return;
        }
        Logic.IActor myActor = mViewGame.MyViewActor.Actor;
        if (mViewGame.MyViewActor.IsKiller)
        {
            if (myActor.Prop.ExitHoleXRayRadius > 0)
            {
                Logic.V3 pos = myActor.Pos;
                // Squared values are compared: with a radius of 6 the limit is 36, so an actor 5
                // away (25) sees the hole in red.
                if (pos.DistanceSquare(MapObj.Pos) <= (myActor.Prop.ExitHoleXRayRadius * myActor.Prop.ExitHoleXRayRadius))
                {
                    SetMaterial("XRay_Red");
                }
                else
                {
                    SetMaterial(null);
                }
            }
            else
            {
                SetMaterial(null);
            }
        }
        else if (mViewGame.MyViewActor.IsSurvivor)
        {
            // Survivors use the same radius rule; any other role leaves the material as it was.
            if (myActor.Prop.ExitHoleXRayRadius > 0)
            {
                if (myActor.Pos.DistanceSquare(MapObj.Pos) <= (myActor.Prop.ExitHoleXRayRadius * myActor.Prop.ExitHoleXRayRadius))
                {
                    SetMaterial("XRay_Red");
                }
                else
                {
                    SetMaterial(null);
                }
            }
            else
            {
                SetMaterial(null);
            }
        }
    }

    private Logic.IExitHole mExitHole;
    private UnityEngine.GameObject mSoundFx;
}
