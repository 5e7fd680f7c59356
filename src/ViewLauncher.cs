/*
 * Drives the visuals of a launcher map object by turning logic events into hook animations and a
 * locked flag. The locked flag shows or hides a looping light effect each logic frame. Each frame
 * it also picks an X-ray material from the local player's role and the launcher status. Events
 * that arrive before the body exists are cached and replayed once the skin has loaded.
 */
using UnityEngine;

internal class ViewLauncher : ViewSceneItem {
    private Effect mLockEffect;
    private bool mLocked;
    private double mSurvivorSaveAnimationTime;

    public ViewLauncher(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj) {
        ConfigFightMisc configFight = Logic.ConfigMgr.FightMisc;
        // Read once at construction; Save divides it by the rescued actor's current action length
        // to scale the help animation.
        mSurvivorSaveAnimationTime = configFight["SurvivorSaveAnimationTime"].ValueDouble;
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o) {
        if (MapObj == null || MapObj.Removed) {
            return;
        }
        // Without a body there is nothing to animate, so the event is stored and replayed later by
        // CastCahceEvent in OnSkinLoaded.
        if (Body == null) {
            SaveCacheEvent(this, eventType, o);
            return;
        }
        switch (eventType) {
        case Logic.LogicGame.EventType.LauncherBroken:
            Broken();
            break;
        case Logic.LogicGame.EventType.ActorBeSave:
            Save((Logic.Actor)o.ToObj());
            break;
        case Logic.LogicGame.EventType.ActorBeHook:
            Hook();
            break;
        case Logic.LogicGame.EventType.KeepHooking:
            KeepHooking();
            break;
        case Logic.LogicGame.EventType.ActorDie:
            Die();
            break;
        case Logic.LogicGame.EventType.LauncherRenew:
            Renew();
            break;
        }
    }

    protected override void OnSkinLoaded() {
        base.OnSkinLoaded();
        mSkin.SetBoundToMax();
        // The effect starts hidden; UpdateEffect shows or hides it every logic frame from mLocked,
        // so the handlers only flip the flag.
        mLockEffect = Effect.ShowEffectLoop("effect_starLight", ExtraTran, Vector3.zero);
        mLockEffect.Hide();
        // Cached events are replayed only now, when the animation and the lock effect exist for
        // the handlers to use.
        CastCahceEvent(this);
    }

    public override void LogicFrameUpdate() {
        base.LogicFrameUpdate();
        UpdateMaterial();
        UpdateEffect();
    }

    private void UpdateEffect() {
        if (mLockEffect != null) {
            if (mLocked) {
                mLockEffect.Play();
            } else {
                mLockEffect.Hide();
            }
        }
    }

    private void UpdateMaterial() {
        if (mViewGame.MyViewActor == null) {
            return;
        }
        var launcher = mMapObj as Logic.ILauncher;
        var launcherStatus = launcher.Status;
        // A killer sees green while catching if the launcher is Normal or Breaking, and yellow if
        // it is Locked; otherwise the material is cleared. A survivor sees yellow only when
        // Locked. With neither role, the material is left unchanged.
        if (mViewGame.MyViewActor.IsKiller) {
            if (launcherStatus == Logic.LauncherStatus.Normal || launcherStatus == Logic.LauncherStatus.Breaking) {
                if (mViewGame.MyViewActor.Actor.Killer.Catching) {
                    SetMaterial("XRay_Green");
                    return;
                }
            }
            if (launcherStatus == Logic.LauncherStatus.Locked) {
                SetMaterial("XRay_Yellow");
                return;
            }
            SetMaterial(null);
        } else if (mViewGame.MyViewActor.IsSurvivor) {
            if (launcherStatus == Logic.LauncherStatus.Locked) {
                SetMaterial("XRay_Yellow");
                return;
            }
            SetMaterial(null);
        }
    }

    /// <summary>
    /// Plays the same clip as Die but leaves mLocked as it is.
    /// </summary>
    public void Broken() {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookIdle2");
        }
    }

    private void Renew() {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookIdle1");
        }
    }

    private void Save(Logic.Actor actor) {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookHelp");
            // Speed is 1.34 times config time over action duration; for example, config 2.0 and an
            // action from 1.0 to 5.0 give 1.34 × 0.5 = 0.67.
            ani["hookHelp"].speed = 1.34f * (float)(mSurvivorSaveAnimationTime / (actor.CurAction.EndTime - actor.CurAction.StartTime));
            // Each handler changes mLocked only when an animation component exists.
            mLocked = false;
        }
    }

    private void Hook() {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookUp");
            mLocked = true;
        }
    }

    private void KeepHooking() {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookIdle3");
            mLocked = true;
        }
    }

    private void Die() {
        Animation ani = mAnimation;
        if (ani != null) {
            ani.Play("hookIdle2");
            mLocked = false;
        }
    }
}
