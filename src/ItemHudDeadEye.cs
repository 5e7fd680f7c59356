/*
 * Draws fill bars above a survivor's head, one per killer, showing that survivor's dead-eye
 * progress. The item has no timed expiry: it lives while at least one killer has DeadEyeWorking
 * and destroys itself when none does. When the local player is a killer, only that killer's bar is
 * shown, and it is hidden whenever a line-of-sight check fails; the check is refreshed at most
 * every 0.5 s. Any other viewer sees one bar per entry in the survivor's progress list. Bars are
 * built lazily from the template given to SetTemplateGo, which must be set before the first bar is
 * needed.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class ItemHudDeadEye : ItemHud
{
    /// <summary>
    /// Links a killer to the fill image and root object of that killer's bar.
    /// </summary>
    struct DeadEyeUI
    {
        public IActor Killer;
        public Image HitIcon;
        public GameObject ParentGo;
    }

    private GameObject mTemplateGo;
    private ISurvivor mSurvivor;

    /// <summary>
    /// One entry per killer, found by a linear search in GetUIByKiller and cleared in Destroy.
    /// </summary>
    private List<DeadEyeUI> mKillerDeadEyeUIList;

    private float mLastCheckConnectTime;
    /// <summary>
    /// Cached line-of-sight result, reused between the 0.5 s checks.
    /// </summary>
    private bool mIsConnected;

    private GameObject mContainerGo;

    public override void Init(Transform transform, ViewObject viewObject, object data)
    {
        base.Init(transform, viewObject, data);
        mHudType = HUD_TYPE.DEADEYE;
        mSurvivor = mViewObj.MapObj.Actor.Survivor;
        // Setting the end time to float.MaxValue disables the base time-based expiry; the
        // CanUpdate override below decides the item's lifetime instead.
        mEndTime = float.MaxValue;
        mKillerDeadEyeUIList = new List<DeadEyeUI>();
        mLastCheckConnectTime = 0f;
    }

    public void SetTemplateGo(GameObject go)
    {
        mTemplateGo = go;
    }

    protected override Vector3 CalcWorldPos()
    {
        // Anchors the bars 2 units above the body position.
        return mViewObj.Body.position + new Vector3(0, 2, 0);
    }

    protected override bool CanUpdate()
    {
        // Returns true as soon as any killer's dead eye is working; if the game is missing or no
        // killer qualifies, the item destroys itself and skips this frame.
        ViewGame viewGame = Driver.singleton.mViewGame;
        if(viewGame != null && viewGame.Game != null)
        {
            List<Killer> killers = viewGame.Game.Killers;
            for (int n = 0; n < killers.Count; n++)
            {
                if (killers[n].DeadEyeWorking)
                    return true;
            }
        }

        Destroy();
        return false;
    }

    protected override void OnUpdate()
    {
        ViewGame game = Driver.singleton.mViewGame;
        if (game != null && game.Game != null)
        {
            if (game.MyViewActor is ViewKiller)
            {
                // The timer starts at 0, so the first check runs once more than 0.5 s have passed
                // since level load, and later checks follow at 0.5 s intervals.
                if (Time.timeSinceLevelLoad - mLastCheckConnectTime > 0.5f)
                {
                    mLastCheckConnectTime = Time.timeSinceLevelLoad;
                    mIsConnected = Driver.singleton.mViewGame.Game.Physics.IsConnected(mWorldPos.ToV3(), Driver.singleton.mViewGame.MyViewActor.HeadPosition.ToV3());
                }

                DeadEyeUI ui = GetUIByKiller(game.MyViewActor.Actor.Killer);

                float prog = 0;
                for (int m = 0; m < mSurvivor.DeadEyeProgressList.Count; m++)
                {
                    if(mSurvivor.DeadEyeProgressList[m].Key == game.MyViewActor.Actor.Killer)
                    {
                        prog = (float)mSurvivor.DeadEyeProgressList[m].Value;
                        break;
                    }
                }
                // The bar is hidden when the target is behind the camera (z <= 0), out of line of
                // sight, or has no progress recorded for this killer.
                if (mViewPort.z <= 0 || !mIsConnected || prog <= 0)
                {
                    ExtendFuncHelper.TrySetActive(ui.ParentGo, false);
                }
                else 
                {
                    // The fill is progress divided by the maximum; for example, 30 of 100 gives
                    // 0.3.
                    ui.HitIcon.fillAmount = (float)(prog / mSurvivor.Prop.DeadEyeProgressMax);

                    ExtendFuncHelper.TrySetActive(ui.ParentGo, true);
                    // Screen coordinates start at the bottom-left, so subtracting (640, 360)
                    // re-bases them on the centre; screen (960, 540) becomes local (320, 180).
                    ui.ParentGo.transform.localPosition = mScreenPos - new Vector3(640, 360, 0);
                }
            }
            else
            {
                // This branch does no line-of-sight check; each killer's bar depends only on the
                // camera side and that killer's progress.
                for(int n = 0; n < mSurvivor.DeadEyeProgressList.Count; n++)
                {
                    DeadEyeUI ui = GetUIByKiller(mSurvivor.DeadEyeProgressList[n].Key);
                    if (mViewPort.z > 0 && mSurvivor.DeadEyeProgressList[n].Value > 0)
                    {
                        ui.HitIcon.fillAmount = (float)(mSurvivor.DeadEyeProgressList[n].Value / mSurvivor.Prop.DeadEyeProgressMax);

                        ExtendFuncHelper.TrySetActive(ui.ParentGo, true);
                        ui.ParentGo.transform.localPosition = mScreenPos - new Vector3(640, 360, 0);
                    }
                    else
                    {
                        ExtendFuncHelper.TrySetActive(ui.ParentGo, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the cached bar for the actor, creating and caching a new one the first time that
    /// actor appears.
    /// </summary>
    private DeadEyeUI GetUIByKiller(IActor actor)
    {
        for (int n = 0; n < mKillerDeadEyeUIList.Count; n++)
            if (mKillerDeadEyeUIList[n].Killer == actor)
                return mKillerDeadEyeUIList[n];

        DeadEyeUI ui = CreateUI(actor);
        mKillerDeadEyeUIList.Add(ui);

        return ui;
    }

    private DeadEyeUI CreateUI(IActor actor)
    {
        DeadEyeUI ui = new DeadEyeUI();
        ui.Killer = actor;

        // The first bar reuses the "bg" child of a newly instantiated container. Later bars clone
        // that "bg" under the container, so destroying the container removes them all.
        if (mContainerGo == null)
        {
            mContainerGo = GameObject.Instantiate(mTemplateGo);
            mContainerGo.name = "dead_eye_main";
            ExtendFuncHelper.TrySetActive(mContainerGo, true);
            ExtendFuncHelper.SetUILocation(ExtendFuncHelper.GetRectTransform(mContainerGo), mParentTrans, 0, 0);

            ui.HitIcon = mContainerGo.transform.Find("bg/fore").GetComponent<Image>();
            ui.ParentGo = mContainerGo.transform.Find("bg").gameObject;
        }
        else
        {
            GameObject hitGo = GameObject.Instantiate(mContainerGo.transform.Find("bg").gameObject);
            ExtendFuncHelper.SetUILocation(ExtendFuncHelper.GetRectTransform(hitGo), mContainerGo.transform, 0, 0);
            ui.HitIcon = hitGo.transform.Find("fore").GetComponent<Image>();
            ui.ParentGo = hitGo;
        }
        return ui;
    }

    public override void Destroy()
    {
        base.Destroy();
        GameObject.Destroy(mContainerGo);
        // The list is cleared together with the container, so a later GetUIByKiller cannot return
        // a bar whose objects were destroyed.
        mKillerDeadEyeUIList.Clear();
    }
}
