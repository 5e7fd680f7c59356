/// <summary>
/// Shows a fireworks machine: a looping top flash, a repair progress light or a broken light driven
/// by RepairRatio, an X-ray material for the local player, and repair and explosion effects.
/// OnSkinLoaded reads two effect names from the config Param and creates the effects. The progress
/// and break Animators are captured in setup callbacks and frozen, so UpdateEffect can set their
/// frame directly each logic frame. Repair events loop or stop a sound, the repaired event swaps
/// the effects for a light effect and a spotlight, and the explode event plays an effect that
/// Repaired may later destroy.
/// </summary>
internal class ViewFireworksMachine : ViewSceneItem
{
    public ViewFireworksMachine(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        mFWM = (obj as Logic.FireworksMachine);
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        mSkin.SetBoundToMax();
        //烟花机特效
        ConfigSceneItemLine cfg = MapObj.SceneItem.Cfg;
        // Param must hold at least two comma-separated names: the first is the looping flash shown
        // now, and the second is the light effect shown by Repaired. With fewer entries the
        // indexing throws.
        string[] strs = cfg.Param.Split(',');
        mEffectFlashName = strs[0];
        mEffectLightName = strs[1];
        mEffecTopFlash = Effect.ShowEffectLoop(mEffectFlashName, ExtraTran, UnityEngine.Vector3.zero, (go, o) =>
        {
            GraphicSetting.ApplyFireworkMachineEffect(Body);
        });
        mEffectProgress = Effect.ShowEffect("effect_progress", ExtraTran, EffectShowType.Parent, -1,
          false, false, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, null, null, SetupEffectProgress);
        mEffectBreak = Effect.ShowEffect("effect_machineBreak", ExtraTran, EffectShowType.Parent, -1,
          false, false, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, null, null, SetupEffectBreak);
        if (ExtraTran != null)
        {
            mSoundFx = new UnityEngine.GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = UnityEngine.Vector3.zero;
        }
        CastCahceEvent(this);
    }

    private void SetupEffectProgress(UnityEngine.GameObject go, object param)
    {
        mEffectProgressAnim = go.transform.Find("deng_down").GetComponent<UnityEngine.Animator>();
        // Speed 0 stops the Animator from advancing, so the only frame shown is the one
        // UpdateEffect sets through Play with a normalized time.
        mEffectProgressAnim.speed = 0;
    }

    private void SetupEffectBreak(UnityEngine.GameObject go, object param)
    {
        mEffectBreakAnim = go.transform.Find("deng_down").GetComponent<UnityEngine.Animator>();
        mEffectBreakAnim.speed = 0;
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
            case Logic.LogicGame.EventType.FireworkMachineInRepair:
                PlaySound();
                break;
            case Logic.LogicGame.EventType.FireworkMachineOutRepair:
                StopSound();
                break;
            case Logic.LogicGame.EventType.FireworkMachineRepaired:
                Repaired();
                break;
            case Logic.LogicGame.EventType.FireworkMachineExplode:
                Explode();
                break;
        }
    }

    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();
        UpdateMaterial();
        UpdateEffect();
    }

    private void UpdateMaterial()
    {
        if (mViewGame.MyViewActor == null)
        {
            return;
        }

        Logic.IFireworksMachine fwm = (mMapObj as Logic.IFireworksMachine);
        Logic.FireworksMachineStatus status = fwm.Status;
        Logic.IActor myActor = mViewGame.MyViewActor.Actor;
        if (mViewGame.MyViewActor.IsKiller)
        {
            // This uses plain distance, not squared: with a radius of 8, a killer 5 away from a
            // machine being repaired sees it in red.
            if (status == Logic.FireworksMachineStatus.Repairing && myActor.Prop.RepairingFireworksMachineXRayRadius > 0)
            {
                Logic.V3 pos = myActor.Pos;
                if (pos.Distance(MapObj.Pos) <= myActor.Prop.RepairingFireworksMachineXRayRadius)
                {
                    SetMaterial("XRay_Red");
                    return;
                }
            }

            // Apart from that case, the killer sees every machine that is not Repaired in blue,
            // except while Killer.Catching is true.
            if (!mViewGame.MyViewActor.Actor.Killer.Catching && status != Logic.FireworksMachineStatus.Repaired)
            {
                SetMaterial("XRay_Blue");
            }
            else
            {
                SetMaterial(null);
            }
        }
        else if (mViewGame.MyViewActor.IsSurvivor)
        {
            if (status == Logic.FireworksMachineStatus.Repairing && myActor.Prop.RepairingFireworksMachineXRayRadius > 0)
            {
                Logic.V3 pos = myActor.Pos;
                if (pos.Distance(MapObj.Pos) <= myActor.Prop.RepairingFireworksMachineXRayRadius)
                {
                    SetMaterial("XRay_Red");
                    return;
                }
            }

            if (status != Logic.FireworksMachineStatus.Repaired)
            {
                // A survivor sees an unrepaired machine in blue if it is within
                // FireworksMachineXRayRadius, or if its index in RecallFireworksMachines passes
                // InRange against RecallFireworksMachine. IndexOf gives -1 for a machine not in
                // that list.
                if (myActor.Prop.FireworksMachineXRayRadius > 0)
                {
                    if (myActor.Pos.Distance(MapObj.Pos) <= myActor.Prop.FireworksMachineXRayRadius)
                    {
                        SetMaterial("XRay_Blue");
                        return;
                    }
                }
                if (myActor.Prop.RecallFireworksMachine > 0)
                {
                    if (Logic.LogicUtil.InRange((int)myActor.Prop.RecallFireworksMachine, myActor.Survivor.RecallFireworksMachines.IndexOf(fwm)))
                    {
                        SetMaterial("XRay_Blue");
                        return;
                    }
                }
            }
            // Repaired machines, and machines matching none of the rules above, lose the X-ray
            // material.
            SetMaterial(null);
        }
    }

    private void UpdateEffect()
    {
        // Both Animators are set only by the setup callbacks, so nothing is driven until both have
        // run.
        if (mEffectBreakAnim == null || mEffectProgressAnim == null) return;

        if (mFWM.Status == Logic.FireworksMachineStatus.Broken)
        {
            mEffectBreak.Play(false);
            // RepairRatio is used as the normalized time, so a ratio of 0.4 freezes deng_down at
            // 40% of its length.
            mEffectBreakAnim.Play("deng_down", 0, (float)mFWM.RepairRatio);
            mEffectProgress.Hide();
        }
        else if (mFWM.Status == Logic.FireworksMachineStatus.Normal || mFWM.Status == Logic.FireworksMachineStatus.Repairing)
        {
            // Normal and Repairing show the progress light instead. Repaired matches neither
            // branch, so nothing here changes after repair.
            mEffectBreak.Hide();
            mEffectProgress.Play(false);
            mEffectProgressAnim.Play("deng_down", 0, (float)mFWM.RepairRatio);
        }
    }

    private void PlaySound()
    {
        // The repair loop sound plays on the machine's emitter, and StopSound on the same object
        // ends it.
        SoundManager.Instance.PlayFxSound(mSoundFx, "Battle/Common/aud_fireworks", true);
    }

    private void StopSound()
    {
        SoundManager.Instance.StopFxSound(mSoundFx);
    }

    public void Repaired()
    {
        GameDispatcher.Dispatch("fireworksMachine_repaired");
        Effect.ShowEffectLoop(mEffectLightName, ExtraTran, new UnityEngine.Vector3(0, 0, 0));
        mAnimation.Play("fireworksMachine_qiu");
        Effect.ShowEffectRecycle("effect_complete", ExtraTran, 5, new UnityEngine.Vector3(0, 0, 0));
        // The flash, explosion and break effects are removed. The progress effect is left in
        // place, and UpdateEffect no longer touches it.
        mEffecTopFlash.Destroy();
        if (mEffectExplode != null)
        {
            mEffectExplode.Destroy();
        }
        mEffectBreak.Destroy();
        //烟花机上方聚光灯
        UnityEngine.Light spotLight = new UnityEngine.GameObject("spotlight").AddComponent<UnityEngine.Light>();
        spotLight.transform.SetParent(ExtraTran, false);
        // The yellow spot light lights only the Building layers within 10 units. Placed 5 units
        // above ExtraTran and rotated 90 degrees about X, it points straight down.
        spotLight.renderMode = UnityEngine.LightRenderMode.Auto;
        spotLight.type = UnityEngine.LightType.Spot;
        spotLight.bounceIntensity = 0f;
        spotLight.color = UnityEngine.Color.yellow;
        spotLight.cullingMask = Layer.Mask_Building;
        spotLight.range = 10f;
        spotLight.intensity = 4f;
        spotLight.spotAngle = 60;
        spotLight.transform.localPosition = new UnityEngine.Vector3(0, 5, 0);
        spotLight.transform.localRotation = UnityEngine.Quaternion.Euler(90, 0, 0);
    }

    public void Explode()
    {
        // The effect is kept in mEffectExplode so Repaired can destroy it if repair finishes while
        // it still plays; its lifetime is FireworksMachineStiffTime from config.
        mEffectExplode = Effect.ShowEffectRecycle("effect_deviceExplode", Body,
            (float)Logic.ConfigMgr.FightMisc["FireworksMachineStiffTime"].ValueDouble, UnityEngine.Vector3.zero);
    }

    private Logic.IFireworksMachine mFWM;
    private Effect mEffecTopFlash;
    private Effect mEffectBreak;
    private Effect mEffectProgress;
    private Effect mEffectExplode;
    private UnityEngine.Animator mEffectProgressAnim;
    private UnityEngine.Animator mEffectBreakAnim;
    private string mEffectFlashName;
    private string mEffectLightName;
    private UnityEngine.GameObject mSoundFx;
}
