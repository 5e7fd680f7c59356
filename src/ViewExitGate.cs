/// <summary>
/// Shows an exit gate. Each logic frame it picks an X-ray material for the local player's role and
/// plays the door light animation while the gate can be unlocked. Map events start or stop a
/// looping unlock sound. When the gate opens, it plays the open animation, dispatches
/// "exitGate_open", plays a one-shot sound and places an effect at the escape point. Events that
/// arrive before Body exists are stored and handed on through CastCahceEvent after the two sound
/// emitters are created.
/// </summary>
internal class ViewExitGate : ViewSceneItem
{
    public ViewExitGate(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        mExitGate = (obj as Logic.IExitGate);
    }

    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();
        UpdateMaterial();
        UpdateAnim();
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        if (ExtraTran != null)
        {
            // Two separate child emitters give the looping unlock sound and the one-shot opened
            // sound each their own object.
            mSoundFxUnlock = new UnityEngine.GameObject("SoundFxUnlock");
            mSoundFxUnlock.transform.SetParent(ExtraTran, false);
            mSoundFxUnlock.transform.localPosition = UnityEngine.Vector3.zero;
            mSoundFxOpened = new UnityEngine.GameObject("SoundFxOpened");
            mSoundFxOpened.transform.SetParent(ExtraTran, false);
            mSoundFxOpened.transform.localPosition = UnityEngine.Vector3.zero;
        }
        CastCahceEvent(this);
    }

    private void UpdateAnim()
    {
        // This runs every logic frame, so Play is called again on each frame for as long as
        // CanUnlock returns true.
        if (mExitGate.CanUnlock() && Body != null)
        {
            UnityEngine.Animator ani = Body.GetComponent<UnityEngine.Animator>();
            ani.Play("doorLight");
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
            // For the killer, the gate shows through walls at any distance once
            // UnlockGateAvailable is set or the gate is open; otherwise it shows only inside
            // ExitGateXRayRadius.
            if (Driver.singleton.mViewGame.Game.UnlockGateAvailable || mExitGate.IsOpened)
            {
                SetMaterial("XRay_Red");
            }
            else if (myActor.Prop.ExitGateXRayRadius > 0)
            {
                Logic.V3 pos = myActor.Pos;
                // The squared distance is compared with the squared radius. A radius of 10 gives
                // 100, so an actor 8 away (64) gets XRay_Red and one 11 away (121) has the
                // material cleared.
                if (pos.DistanceSquare(MapObj.Pos) <= (myActor.Prop.ExitGateXRayRadius * myActor.Prop.ExitGateXRayRadius))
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
            // Survivors see the gate by radius alone; a role that is neither killer nor survivor
            // leaves the material unchanged.
            if (myActor.Prop.ExitGateXRayRadius > 0)
            {
                if (myActor.Pos.DistanceSquare(MapObj.Pos) <= (myActor.Prop.ExitGateXRayRadius * myActor.Prop.ExitGateXRayRadius))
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
            case Logic.LogicGame.EventType.ExitGateOpen:
                OpenGate();
                break;
            case Logic.LogicGame.EventType.ExitGateInUnlock:
                PlaySound();
                break;
            case Logic.LogicGame.EventType.ExitGateOutUnlock:
                StopSound();
                break;
        }
    }

    private void PlaySound()
    {
        SoundManager.Instance.PlayFxSound(mSoundFxUnlock, "Battle/Common/aud_openDoor", true);
    }

    private void StopSound()
    {
        SoundManager.Instance.StopFxSound(mSoundFxUnlock);
    }

    private void OpenGate()
    {
        if (Body != null)
        {
            UnityEngine.Animator ani = Body.GetComponent<UnityEngine.Animator>();
            ani.Play("openDoor");
        }
        GameDispatcher.Dispatch("exitGate_open");
        SoundManager.Instance.PlayFxSound(mSoundFxOpened, "Battle/Common/aud_doorOpen", false);
        // The effect sits at the escape point's operating position, rotated to face along that
        // point's direction.
        Effect.ShowEffect("effect_block", Effect.EffectRoot, EffectShowType.World, -1,
          false, false, mExitGate.GetEscapeOa().operatingPoint.pos.ToVector3(),
          UnityEngine.Quaternion.LookRotation(mExitGate.GetEscapeOa().operatingPoint.dir.ToVector3()).eulerAngles);
    }

    private Logic.IExitGate mExitGate;
    private UnityEngine.GameObject mSoundFxUnlock;
    private UnityEngine.GameObject mSoundFxOpened;
}
