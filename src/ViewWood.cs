/*
 * Presents a wooden board scene item. After the skin loads, it places a sound anchor under
 * ExtraTran. WoodGroundDown plays the drop animation and sound, and WoodBreak plays the break
 * sound and effect. Events that arrive before Body exists are stored through SaveCacheEvent, and
 * CastCahceEvent runs once the skin is loaded.
 */
using DG.Tweening;
using UnityEngine;

internal class ViewWood : ViewSceneItem {
    private Logic.Wood mWood;
    private GameObject mBrokenWoods;
    private GameObject mSoundFx;

    public ViewWood(ViewGame viewGame, Logic.IMapObj obj)
        : base(viewGame, obj) {
        mWood = obj as Logic.Wood;
    }

    protected override void OnSkinLoaded() {
        base.OnSkinLoaded();
        if (ExtraTran != null) {
            mSoundFx = new GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = Vector3.zero;
        }

        // Runs after the skin and sound anchor are set up, so stored events act on a loaded body.
        CastCahceEvent(this);
    }



    public void WoodDestroy() {
        if (mSoundFx != null) {
            SoundManager.Instance.PlayFxSoundAtPos(mSoundFx.transform.position, "Battle/Common/aud_woodBreak");
        }

        if (Body != null) {
            if (mWood.Status == Logic.BoardStatus.Destoryed) {
                // The effect is placed at the body's position and rotation, and its callback
                // deactivates the skin.
                Effect.ShowEffect("effect_breakWood", Effect.EffectRoot, EffectShowType.NORMAL, 2.8f, false, true, Body.position, Body.eulerAngles, 
                    null, null, 
                    (go, o) => {
                    mSkin.DeactiveSkin();
                    });
            }
        } 
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o) {
        // Events for a missing or removed object are ignored.
        if (MapObj == null || MapObj.Removed) {
            return;
        }
        if (Body == null) {
            // While Body is not loaded, the event is stored instead of handled.
            SaveCacheEvent(this, eventType, o);
            return;
        }

        switch (eventType) {
            case Logic.LogicGame.EventType.WoodGroundDown:
                GroundDown();
                break;
            case Logic.LogicGame.EventType.WoodBreak:
                WoodDestroy();
                break;
        }
    }

    private void GroundDown() {
        Animation animation  = null;
        if (Body != null) {
            animation = Body.GetComponent<Animation>();
            if (animation != null) {
                // The animation plays only when the wood's status is GroundDown; the sound below
                // plays regardless.
                if (mWood.Status == Logic.BoardStatus.GroundDown) {
                    animation.Play("dropWood");
                }
            }
        } 
        
        SoundManager.Instance.PlayMixFxSound(mSoundFx, "Battle/Common/aud_woodDown");
    }
}
