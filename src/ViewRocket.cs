/*
 * Shows a rocket map object. It plays a looping sound when someone enters, opens the rocket and
 * attaches a fly effect on use, and on destruction stops the sound, plays a break sound and spawns
 * a break effect. SyncSurvivorPos moves the body with the survivor while flying. Each logic frame,
 * a local survivor gets a blue X-ray material on an unused rocket within RocketXRayRadius. Events
 * that arrive before the body exists are cached and replayed after the skin loads.
 */
using UnityEngine;

internal class ViewRocket : ViewSceneItem {
    private Effect mFlyEffect;
    private GameObject mSoundFx;

    public ViewRocket(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj) {
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o) {
        if (MapObj == null || MapObj.Removed) {
            return;
        }
        if (Body == null) {
            SaveCacheEvent(this, eventType, o);
            return;
        }
        switch (eventType) {
        case Logic.LogicGame.EventType.InRocket:
            PlaySound();
            break;
        case Logic.LogicGame.EventType.UseRocket:
            Use();
            break;
        case Logic.LogicGame.EventType.DestroyRocket:
            Destroy();
            break;
        }
    }

    protected override void OnSkinLoaded() {
        base.OnSkinLoaded();
        if (ExtraTran != null) {
            // The sound object exists only when ExtraTran is set; PlaySound and Destroy hand it
            // to the sound manager without a check.
            mSoundFx = new GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = Vector3.zero;
        }
        // Replayed after the sound object is created, so a cached InRocket or DestroyRocket can
        // hand it to the sound manager.
        CastCahceEvent(this);
    }

    private void PlaySound() {
        SoundManager.Instance.PlayMixFxSound(mSoundFx, "Battle/Common/aud_rocket", "", true, true);
    }

    private void Use() {
        if (Body != null) {
            // The body is moved to the logic pose before the open animation and fly effect start.
            UpdatePosAndDirNow();
            mAnimation.Play("openRocket");
            Transform rocketBody = Body.Find("huojian_root/huojian_body");
            mFlyEffect = Effect.ShowEffectLoop("effect_rocketFly", rocketBody, Vector3.zero);
        }
    }

    private void Destroy() {
        SoundManager.Instance.StopFxSound(mSoundFx);
        if (mSoundFx != null) {
            // The break sound is placed at the sound object's world position, so it needs mSoundFx
            // to exist.
            SoundManager.Instance.PlayFxSoundAtPos(mSoundFx.transform.position, "Battle/Common/aud_ballonBreak");
        }
        if (Body != null) {
            mSkin.DeactiveSkin();
            mFlyEffect.Destroy();
            Effect.ShowEffectRecycleWorldSpace("effect_rocketBreak", 3.0f, Body.position, Body.eulerAngles);
        }
    }

    public void SyncSurvivorPos(Vector3 pos, Vector3 euler) {
        if (Body != null) {
            Body.position = pos;
            Body.eulerAngles = euler;
            // The fly clip is queued only when nothing is playing, so openRocket finishes first.
            if (!mAnimation.isPlaying) {
                mAnimation.PlayQueued("flyRocket");
            }
        }
    }

    public override void LogicFrameUpdate() {
        base.LogicFrameUpdate();
        UpdateMaterial();
    }

    private void UpdateMaterial() {
        if (mViewGame.MyViewActor == null) {
            return;
        }
        var actor = mViewGame.MyViewActor.Actor;
        var rocket = MapObj as Logic.IRocket;
        var used = rocket.Used;
        if (mViewGame.MyViewActor.IsKiller) {
            // For a killer the material is never touched, so it keeps whatever was last set.
            return;
        }
        if (mViewGame.MyViewActor.IsSurvivor) {
            // A radius of zero or less turns the highlight off; with radius 10, distance 10 is
            // blue (inclusive) and 10.5 is not.
            if (!used && actor.Prop.RocketXRayRadius > 0) {
                var dist = actor.Pos.Distance(MapObj.Pos);
                if (dist <= actor.Prop.RocketXRayRadius) {
                    SetMaterial("XRay_Blue");
                } else {
                    SetMaterial(null);
                }
            } else {
                SetMaterial(null);
            }
        }
    }
}
