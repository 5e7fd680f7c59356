/*
 * Each logic frame, shows a looping blocked-window effect while the window is sealed and hides it
 * otherwise. This happens only when the extra transform exists and the local view actor is a
 * survivor. The effect is created on the first seal and then replayed or hidden.
 */
using DG.Tweening;
using UnityEngine;

internal class ViewWindow : ViewSceneItem {
    private Effect mSealedEff;
    private Logic.Window mWindow;

    public ViewWindow(ViewGame viewGame, Logic.IMapObj obj)
        : base(viewGame, obj) {
        mWindow = obj as Logic.Window;
    }

    public override void LogicFrameUpdate() {
        base.LogicFrameUpdate();

        if (ExtraTran != null && mViewGame.MyViewActor != null
            && mViewGame.MyViewActor.IsSurvivor) { 
            if (mWindow.Sealed) {
                if (mSealedEff == null || !mSealedEff.Visible) {
                    if (mSealedEff == null) {
                        // The effect is created once, 1.2 units above ExtraTran, and later seals
                        // replay it.
                        mSealedEff = Effect.ShowEffectLoop("effect_windowBlock", ExtraTran, new Vector3(0, 1.2f, 0));
                    } else {
                        mSealedEff.Play();
                    }
                }
            } else {
                if (!mWindow.Sealed && mSealedEff != null && mSealedEff.Visible) {
                    mSealedEff.Hide();
                }
            }
        }
    }
}
