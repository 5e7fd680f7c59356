/*
 * Drives the client-side presentation of one survivor from its logic object. On each logic frame,
 * LogicFrameUpdate maps the survivor's status, move state and current action to Animator bools. It
 * scales Animator.speed so clips match configured movement speeds or action durations, then
 * refreshes the material, the shape-shifting skin, footprints, the away marker, the shake-off
 * balloon and the dead-eye HUD. The per-render-frame Update turns the body toward the logic facing
 * at constant speed, keeps a rocket in use following the body, fades stealth alpha and repeats
 * hurt voice clips. Logic events arrive through MapObjEventCallBack and trigger one-off
 * animations, effects, sounds and the delayed result screen. Sound clip paths and animation
 * reference values are read from configuration once in the constructor, while the sound anchor
 * objects exist only after OnSkinLoaded has run with an ExtraTran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

// 求生者
class ViewSurvivor : ViewActor
{
    /// <summary>
    /// Restarted every logic frame toward the logic facing and sampled at constant angular speed in
    /// both LogicFrameUpdate and Update, so the body turns smoothly between logic frames; several
    /// handlers pin it by starting it with equal ends.
    /// </summary>
    private SimpleTweenRotation mRotationTween;
    private float mRotateSpeed = 72.0f; // 转身速度
    private Effect mEffBehit;
    private Effect mDecal;
    private Effect mEffAfk;
    private Effect mShakeOffEffect;
    /// <summary>
    /// Applied only when the local player is the catcher and is in first-person view; see
    /// DoUpdateLiftedPos.
    /// </summary>
    private Vector3 mCatchOffsetPos = new Vector3(0.1f, 0, 0); //角色当前位置被第一人称主角抓取的时候角色位置的纠正偏移值

    // 配置用
    private string dropWoodClip = "";
    private string runItemClip = ""; 
    private string behitClip = "";
    private string hurtClip = ""; 
    private string closetClip = "";
    /// <summary>
    /// Assigned only in OnSkinLoaded when ExtraTran exists; UpdateVoice does nothing while it is
    /// null.
    /// </summary>
    private ISurvivor mSurvivor;
    /// <summary>
    /// Sound anchors are parented under ExtraTran in OnSkinLoaded and stay null until then.
    /// </summary>
    private GameObject mSoundFx;
    private GameObject mSoundHurt;
    private GameObject mSoundShake;
    /// <summary>
    /// Seconds accumulated since the last hurt clip; compared against Interval in UpdateVoice.
    /// </summary>
    private float playTime;
    private float Interval;
    /// <summary>
    /// Tracks whether the looping balloon sound is playing, so Play and Stop are each issued once
    /// per transition instead of every frame.
    /// </summary>
    private bool isShakeOff = false;

    /// <summary>
    /// Feeds the "_alpha" shader float during stealth fades; started at a constant 1 so the first
    /// fade begins from full opacity.
    /// </summary>
    private SimpleTweenFloat mAlphaTween;

    //配置参数
    private double mSurvivorWalkAnimationSpeed;
    private double mSurvivorRunAnimationSpeed;
    private double mSurvivorCrawlAnimationSpeed;
    private double mSurvivorCrouchAnimationSpeed;
    private double mSurvivorOpenClosetAnimationTime;
    private double mSurvivorSaveAnimationTime;
    private double mSurvivorAcrossWindowAnimationTime;
    private double mSurvivorAcrossWindowMinAnimationTime;

    /// <summary>
    /// The as cast yields null when the map object is not an ISurvivor.
    /// </summary>
    public ISurvivor Survivor
    {
        get
        {
            return mMapObj as ISurvivor;
        }
    }

    /// <summary>
    /// Builds the normal skin from the first Skins entry and, when present, the high skin from the
    /// first HighSkins entry. Then it resolves the role's sound clips and caches the animation
    /// reference values.
    /// </summary>
    public ViewSurvivor(ViewGame viewGame, IMapObj obj) : base(viewGame, obj)
    {
        mRotationTween = new SimpleTweenRotation();
        mAlphaTween = new SimpleTweenFloat();
        // A 1-to-1 tween makes CurValue read 1 before any stealth change occurs.
        mAlphaTween.Start(1.0f, 1.0f, SimpleTweenMethod.Liner, -1);
        ConfigItemHeroSkinLine line = mMapObj.Actor.CfgSkin;

        mSkinTP = new Skin(line.Skins[0], mViewGame.LayerActors);

        if (line.HighSkins != null && line.HighSkins.Length > 0)
            mHighSkinTP = new Skin(line.HighSkins[0], mViewGame.LayerActors);

        // Falls back to the "Boy" sound set when the role has no sound set configured.
        string sound = mMapObj.Actor.Cfg.RoleSoundFx;
        if (string.IsNullOrEmpty(sound))
            sound = "Boy";

        ConfigRoleSoundFxLine line2;
        if (ConfigMgr.GetTextCfg<ConfigRoleSoundFx>().TryGet(sound, out line2))
        {
            // The upper bound of the integer overload of Random.Range is exclusive, so this picks
            // an index from 0 to Behit.Length - 1. The hit clip is
            // fixed once for the lifetime of this view.
            int total = UnityEngine.Random.Range(0, line2.Behit.Length);
            // Each path is the fixed prefix followed by the config value, e.g. a DropWood value of
            // "2" gives "Battle/Survivor/aud_dropWood2".
            dropWoodClip = string.Format("{0}{1}", "Battle/Survivor/aud_dropWood", line2.DropWood);
            runItemClip = string.Format("{0}{1}", "Battle/Survivor/aud_runItem", line2.RunItem);
            behitClip = string.Format("{0}{1}", "Battle/Survivor/aud_behit", line2.Behit[total]);
            hurtClip = string.Format("{0}{1}", "Battle/Survivor/aud_hurt", line2.Injured);
            // Built on the same aud_behit prefix as the hit clip, differing only by the Closet
            // value.
            closetClip = string.Format("{0}{1}", "Battle/Survivor/aud_behit", line2.Closet);

            // Starting playTime equal to Interval means the first injured frame already pushes it
            // past Interval, so the first hurt clip plays immediately.
            playTime = Interval = line2.Interval;
        }


        //配置
        ConfigFightMisc misc = ConfigMgr.FightMisc;
        // Looked up by key once; later config changes do not reach an existing view.
        mSurvivorWalkAnimationSpeed = misc["SurvivorWalkAnimationSpeed"].ValueDouble; //初始化roleOne走路动作速度
        mSurvivorRunAnimationSpeed = misc["SurvivorRunAnimationSpeed"].ValueDouble; //初始化roleOne跑步动作速度
        mSurvivorCrawlAnimationSpeed = misc["SurvivorCrawlAnimationSpeed"].ValueDouble;
        mSurvivorCrouchAnimationSpeed = misc["SurvivorCrouchAnimationSpeed"].ValueDouble;
        mSurvivorOpenClosetAnimationTime = misc["SurvivorOpenClosetAnimationTime"].ValueDouble; //初始化开柜子动作播放时间
        mSurvivorSaveAnimationTime = misc["SurvivorSaveAnimationTime"].ValueDouble; //初始化求生者救援队友播放动画时间
        mSurvivorAcrossWindowAnimationTime = misc["AcrossWindowAnimationTime"].ValueDouble; //初始化求生者翻窗动静时间
        mSurvivorAcrossWindowMinAnimationTime = misc["AcrossWindowMinAnimationTime"].ValueDouble; //初始化求生者疾跑翻窗动静时间
    }



    /// <summary>
    /// Puts the loaded body on the Survivor layer before the base handling runs. It then schedules
    /// music and creates the three sound anchor objects.
    /// </summary>
    protected override void OnSkinLoaded()
    {
        ExtendFuncHelper.SetLayer(mSkin.mBody, Layer.Survivor);
        //传递上层函数
        base.OnSkinLoaded();

        // Except under the "Teach_1" rule type, battle music starts three seconds after the skin
        // loads; every survivor view schedules its own call.
        if (MapObj.Game.CfgGameRule.Type != "Teach_1")
        {
            TimerManager.SetTimeOut(3, delegate
            {
                AudioManager.PlayBGM("BGM/aud_battleBGM");
            }, false);
        }

        // Without ExtraTran, both the anchors and mSurvivor stay null, so UpdateVoice stays silent
        // for this view.
        if (ExtraTran != null)
        {
            mSurvivor = Actor.Survivor;
            mSoundFx = new GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = Vector3.zero;

            mSoundHurt = new GameObject("SoundHurt");
            mSoundHurt.transform.SetParent(ExtraTran, false);
            mSoundHurt.transform.localPosition = Vector3.zero;

            mSoundShake = new GameObject("SoundShake");
            mSoundShake.transform.SetParent(ExtraTran, false);
            mSoundShake.transform.localPosition = Vector3.zero;
        }
        CastCahceEvent(this);
    }

    /// <summary>
    /// Runs once per logic frame. It updates facing, derives every Animator bool from logic state,
    /// picks Animator.speed from the playing state, then runs the per-frame visual refreshers in a
    /// fixed order.
    /// </summary>
    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();

        if (Body == null)
            return;

        // While view position sync is stopped, the rotation tween is pinned to the current
        // rotation. While caught, rotation is left entirely to UpdateLiftedRot.
        if (Survivor.StopViewPosSync)
        {
            mRotationTween.Start(Body.rotation, Body.rotation, SimpleTweenMethod.Liner, -1);
        } else if (!IsCaught())
        {
            // Applies the interpolated rotation first, then restarts from it toward the new logic
            // direction. A direction change mid-turn therefore continues from where the body
            // currently points.
            Body.rotation = mRotationTween.CurValueConstSpeed(mRotateSpeed);
            mRotationTween.Start(Body.rotation, UnityEngine.Quaternion.LookRotation(Actor.CurDir.ToVector3()), SimpleTweenMethod.Liner, -1);
        }

        ISurvivor logicObj = Actor.Survivor;
        Animator anim = mSkin.mAnimator;
        // "move" covers any non-run movement such as walking or crouch-walking; running drives the
        // separate "run" bool.
        bool isMove = IsMoving && logicObj.MoveState != SurvivorMoveState.Run;
        bool isStruggling = false;
        // Struggling is shown only when the catcher's view is not in first person; then a lifted
        // survivor plays "move" whenever the carrying killer moves.
        if (logicObj.Catcher != null
            && ExtendFuncHelper.GetView<ViewKiller>(logicObj.Catcher) != null
            && ExtendFuncHelper.GetView<ViewKiller>(logicObj.Catcher).CurPv != PersionView.FP)
        {
            ViewKiller killer = ExtendFuncHelper.GetView<ViewKiller>(logicObj.Catcher);
            isStruggling = logicObj.Status == SurvivorStatus.Lifted && killer.IsMoving;
        }

        ISurvivor cureTargetSurvivor = logicObj.CureTarget;
        SurvivorStatus effectiveStatus = logicObj.Status;

        // After escaping, the pose keeps the status held before the escape, so the Animator does
        // not switch states during the exit.
        if (effectiveStatus == SurvivorStatus.Escaped) effectiveStatus = logicObj.BeforeEscapeStatus;

        anim.SetBool("move", isMove ? true : isStruggling);
        anim.SetBool("run", IsMoving && logicObj.MoveState == SurvivorMoveState.Run);
        // For any status and move state, at most one of isIdle, isCrouch and isHurt is true. For
        // example, Injured with Crouch sets only isCrouch, and Injured otherwise sets only isHurt.
        anim.SetBool("isIdle", effectiveStatus == SurvivorStatus.Normal && logicObj.MoveState != SurvivorMoveState.Crouch);
        anim.SetBool("isCrouch", (effectiveStatus == SurvivorStatus.Normal || effectiveStatus == SurvivorStatus.Injured) && logicObj.MoveState == SurvivorMoveState.Crouch);
        anim.SetBool("isHurt", effectiveStatus == SurvivorStatus.Injured && logicObj.MoveState != SurvivorMoveState.Crouch);
        anim.SetBool("isFall", effectiveStatus == SurvivorStatus.Fall);
        anim.SetBool("openGate", logicObj.isOpenGate);
        anim.SetBool("hookHelp", logicObj.isSaving);
        anim.SetBool("fireWork", logicObj.CurAction != null && logicObj.CurAction.ActionMethodName == "ActionRepair");

        // Unlike the bools above, these use the raw Status and not effectiveStatus.
        anim.SetBool("beHook", logicObj.Status == SurvivorStatus.HangUp);

        anim.SetBool("struggle", Survivor.ShakeOffSwitch);

        // CureTarget is read only when IsCuringOther is true, because && short-circuits.
        anim.SetBool("cureHurt", logicObj.IsCuringOther && cureTargetSurvivor.Status == SurvivorStatus.Injured);
        anim.SetBool("cureFall", logicObj.IsCuringOther && cureTargetSurvivor.Status == SurvivorStatus.Fall);
        anim.SetBool("beCure", logicObj.IsBeOtherCuring && logicObj.Status == SurvivorStatus.Injured);

        anim.SetBool("beCaught", logicObj.Status == SurvivorStatus.Lifted);

        anim.SetBool("break", logicObj.CurAction != null && logicObj.CurAction.ActionMethodName == "ActionBreakLauncher");

        anim.SetBool("drink", logicObj.IsCuringSelf && logicObj.CanDrinkStatus);

        // 行走动作播放速度与角色速度成正比，动画播放偏离默认速度则会导致动画与地面贴合度不匹配，会有滑步问题
        AnimatorStateInfo stateInfo0 = anim.GetCurrentAnimatorStateInfo(0);
        AnimatorStateInfo stateInfo2 = anim.GetCurrentAnimatorStateInfo(2);
        int hash0 = stateInfo0.shortNameHash;
        int hash2 = stateInfo2.shortNameHash;

        // Layer 2 states (window vault, hook rescue, closet) are checked before layer 0
        // locomotion, so an action clip's speed wins while both layers play.
        if (hash2 == AnimConst.WALK_WINDOW)
        {
            // Scales the clip so it ends when the logic action ends. A configured clip time of 1.0
            // s and an AcrossWindowTime of 0.5 s give speed 2.
            anim.speed = (float)(mSurvivorAcrossWindowAnimationTime / logicObj.Prop.AcrossWindowTime);
        }
        else if (hash2 == AnimConst.RUN_WINDOW)
        {
            anim.speed = (float)(mSurvivorAcrossWindowMinAnimationTime / logicObj.Prop.AcrossWindowTimeMin);
        }
        else if (hash2 == AnimConst.HOOK_HELP)
        {
            // The action duration is EndTime minus StartTime; with no current action the speed
            // stays 1.
            anim.speed = logicObj.CurAction != null ? (float)(mSurvivorSaveAnimationTime / (logicObj.CurAction.EndTime - logicObj.CurAction.StartTime)) : 1f;
        }
        else if (hash2 == AnimConst.WALK_CLOSET)
        {
            // The effective closet duration is OpenClosetTime times OpenClosetTimeFactor. A 1.2 s
            // clip with a 2 s × 0.8 duration gives speed 0.75.
            anim.speed = (float)(mSurvivorOpenClosetAnimationTime / (logicObj.Prop.OpenClosetTime * logicObj.Prop.OpenClosetTimeFactor));
        }
        else if (hash0 == AnimConst.WALK || hash0 == AnimConst.WALK_HURT)
        {
            // Logic speed times SpeedFactor is clamped by the configured array, then divided by
            // the reference speed. For example, 3 × 1.2 = 3.6 within the clamp against a reference
            // of 3 gives speed 1.2, which keeps feet from sliding.
            anim.speed = (float)(LogicUtil.Clamp(logicObj.Prop.WalkSpeed * logicObj.Prop.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorWalkSpeed"].ValueArray) / mSurvivorWalkAnimationSpeed);
        }
        else if (hash0 == AnimConst.RUN || hash0 == AnimConst.RUN_HURT)
        {
            anim.speed = (float)(LogicUtil.Clamp(logicObj.Prop.RunSpeed * logicObj.Prop.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorRunSpeed"].ValueArray) / mSurvivorRunAnimationSpeed);
        }
        else if (hash0 == AnimConst.CROUCH_WALK)
        {
            anim.speed = (float)(LogicUtil.Clamp(logicObj.Prop.CrouchMoveSpeed * logicObj.Prop.SpeedFactor, ConfigMgr.FightMisc["ClampSurvivorCrouchSpeed"].ValueArray) / mSurvivorCrouchAnimationSpeed);
        }
        else if (hash0 == AnimConst.CRAWL)
        {
            // Crawl is the only locomotion speed here that is not clamped.
            anim.speed = (float)(logicObj.Prop.CrawlSpeed * logicObj.Prop.SpeedFactor / mSurvivorCrawlAnimationSpeed);
        }
        else
        {
            anim.speed = 1.0f;
        }

        // Only the 0/1 flag from GetAbilityInfo is used here: the in-hand item renders while the
        // first Skill2 ability still has energy or uses left.
        int abilityId;
        int abilityLeft_;
        GetAbilityInfo(logicObj, out abilityId, out abilityLeft_);
        mSkin.IsInHandRender = abilityLeft_ != 0;

        // These refreshers run on every logic frame, after the Animator has been updated.
        UpdateMaterial();
        UpdateRender();
        UpdateDecal();
        UpdateAfk();
        UpdateShakeOffEffect();
        UpdateDeadEyeUI();
    }

    /// <summary>
    /// Runs every logic frame and dispatches the dead-eye HUD request on each frame while any
    /// killer's DeadEyeWorking is set. The request goes out only when the local player is this
    /// survivor or is a killer, and keepPrev is passed as true.
    /// </summary>
    private void UpdateDeadEyeUI()
    {
        ViewGame viewGame = Driver.singleton.mViewGame;
        if (viewGame.MyViewActor != null)
        {
            List<Killer> killerList = viewGame.Game.Killers;
            bool needShowDeadEyeUI = false;
            for (int i = 0; i < killerList.Count; ++i)
            {
                if (killerList[i].DeadEyeWorking)
                {
                    needShowDeadEyeUI = true;
                    break;
                }    
            }
            if (needShowDeadEyeUI)
            {
                // && binds tighter than ||, so this reads as (local view is this survivor) or
                // (local view is a killer).
                if (viewGame.MyViewActor is ViewSurvivor && viewGame.MyViewActor == this ||
                    viewGame.MyViewActor is ViewKiller)
                {
                    GameDispatcher.Dispatch("UI_ITEM_HUB_CREATE", new ViewGame.EventParam() { ViewObj = this, hudType = HUD_TYPE.DEADEYE, keepPrev = true });
                }
            }
        }
    }

    /// <summary>
    /// Walks SkillList in order to the first skill whose config has InputType.Skill2. An energy
    /// skill reports charge from its remaining energy, and a counted skill from its remaining uses.
    /// A Skill2 with neither ends the scan with zeros. Skills missing from config are skipped, and
    /// both outputs stay 0 when nothing matches.
    /// </summary>
    internal static void GetAbilityInfo(ISurvivor survivor, out int abilityId, out int abilityLeft)
    {
        abilityId = 0;
        abilityLeft = 0;
        for (int i = 0; i < survivor.SkillList.Count; ++i)
        {
            ConfigSkillCastLine line;
            if (ConfigMgr.GetTextCfg<ConfigSkillCast>().TryGet(survivor.SkillList[i], out line))
            {
                if (line != null && line.InputType == InputType.Skill2)
                {//只显示第一个技能
                    float abilityComsumed;
                    if (line.Energy != null && line.Energy.max > 0)
                    {
                        abilityComsumed = (float)survivor.SkillRemainEnergy(line.Id);
                        abilityId = line.Id;
                        // abilityLeft is a 0/1 flag, not an amount: remaining energy 0.0 yields 0,
                        // and 12.5 yields 1.
                        abilityLeft = (abilityComsumed == 0) ? 0 : 1;
                        return;
                    }
                    else if (line.Count > 0)
                    {
                        int abilityCount = survivor.SkillRemainCount(line.Id);
                        abilityId = line.Id;
                        abilityLeft = (abilityCount == 0) ? 0 : 1;
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called every render frame. While injured or fallen, it replays the hurt clip each time more
    /// than Interval seconds have accumulated, resetting the count to 0 on each play.
    /// </summary>
    private void UpdateVoice()
    {
        if (mSurvivor == null)
            return;
        if (mSurvivor.Status == SurvivorStatus.Injured || mSurvivor.Status == SurvivorStatus.Fall)
        {
            // With Interval 3, the first injured frame takes playTime past 3 and plays a clip. The
            // next clip plays once a further 3 s have passed. Time outside these states is not
            // counted, but playTime is not reset either.
            playTime += Time.deltaTime;
            if (playTime > Interval)
            {
                playTime = 0;
                SoundManager.Instance.PlayMixFxSound(mSoundHurt, hurtClip);
            }
        }
    }

    /// <summary>
    /// Handles three cases each logic frame. While ShakeOffSwitch is on, the balloon is shown and
    /// scaled by progress. When the switch is off and the ratio is back to 0, the effect is
    /// destroyed. Otherwise it is hidden so it can reappear.
    /// </summary>
    private void UpdateShakeOffEffect()
    {
        if (MapObj.Actor.Survivor.ShakeOffSwitch)
        {
            // Scale grows linearly from 0.8 at ratio 0; a ratio of 0.5 gives 0.8 + 0.4 = 1.2, and
            // 1 gives 1.6.
            float scale = 0.8f + 0.8f * (float)MapObj.Actor.Survivor.ShakeOffRatio;
            if (mShakeOffEffect == null)
            {
                // Created once on the head bone with a local offset, and turned -90° about X in
                // the load callback. Later frames reuse it.
                mShakeOffEffect = Effect.ShowEffect("ballon", GetBipTran("Bip_Head"), EffectShowType.Parent, -1, true, true, new Vector3(0.02f, 0.14f, 0.0f), Vector3.zero, null, null, delegate(GameObject go, object arg)
                {
                    go.transform.localEulerAngles = new Vector3(-90.0f, 0, 0);
                }, null);
            }
            mShakeOffEffect.Scale = scale;
            mShakeOffEffect.UpdateLayer();
            mShakeOffEffect.Play();
            PlaySoundShakeOff();
        }
        else if (MapObj.Actor.Survivor.ShakeOffRatio == 0 && mShakeOffEffect != null)
        {
            // Destroying here means the next shake-off creates a fresh effect; the hide branch
            // below keeps it for reuse.
            mShakeOffEffect.Destroy();
            mShakeOffEffect = null;
            StopSoundShakeOff();
        }
        else
        {
            if (mShakeOffEffect != null) mShakeOffEffect.Hide();
            StopSoundShakeOff();
        }
    }

    /// <summary>
    /// Starts the looping balloon sound on the shake anchor only on the first call after a stop.
    /// </summary>
    private void PlaySoundShakeOff()
    {
        if (isShakeOff)
            return;
        isShakeOff = true;
        SoundManager.Instance.PlayMixFxSound(mSoundShake, "Battle/Common/aud_ballon", "", true);
    }

    /// <summary>
    /// Stops the balloon sound only if it was started, so calling this every frame is cheap.
    /// </summary>
    private void StopSoundShakeOff()
    {
        if (!isShakeOff)
            return;
        isShakeOff = false;
        SoundManager.Instance.StopFxSound(mSoundShake);
    }

    /// <summary>
    /// Shows a looping marker above an away survivor, only to a local survivor player; no local
    /// view, or a killer view, returns early.
    /// </summary>
    private void UpdateAfk()
    {
        if (mViewGame.MyViewActor == null || mViewGame.MyViewActor.IsKiller)
        {
            return;
        }
        if (Survivor.IsAfk)
        {
            if (mEffAfk == null)
            {
                mEffAfk = Effect.ShowEffectLoop("decal2", ExtraTran, default(Vector3));
            }
            mEffAfk.Play();
            // The marker sits 2.15 units up and is moved back 0.7 on local z while the survivor
            // hides in a closet.
            mEffAfk.SetLocalPosition(new Vector3(0, 2.15f, mSurvivor.IsHideCloset ? -0.7f : 0));
        }
        else
        {
            if (mEffAfk != null)
            {
                mEffAfk.Hide();
            }
        }
    }

    /// <summary>
    /// One-shot balloon-burst effect at the head for 3 s, plus its sound, when the logic reports a
    /// completed shake-off.
    /// </summary>
    private void ShakeOff()
    {
        Effect.ShowEffectOnce("ballonBreak", GetBipTran("Bip_Head"), 3f, new Vector3(0.0f, 0, 0));
        SoundManager.Instance.PlayMixFxSound(mSoundFx, "Battle/Common/aud_ballonBreak");
    }

    /// <summary>
    /// Last lifetime pushed to the footprint particle systems, so they are rewritten only when the
    /// value changes.
    /// </summary>
    private float mDecalLiftTime;
    /// <summary>
    /// Footprints are emitted only for a local killer, and only while this survivor runs and moves,
    /// is not in a closet and is not on a rocket. In every other case emission is switched off and
    /// the effect object is kept.
    /// </summary>
    private void UpdateDecal()
    {
        if (mViewGame.MyViewActor == null || !mViewGame.MyViewActor.IsKiller
            || Survivor.MoveState != SurvivorMoveState.Run || !IsMoving || Survivor.IsHideCloset
            || Survivor.UsingRocket != null)
        {
            if (mDecal != null && mDecal.Emission)
            {
                mDecal.Emission = false;
            }
            return;
        }

        // Lifetime is the survivor's FootMarkDuation scaled by the local killer's
        // FootMarkDuationFactor as a percentage. For example, 5 × 80 / 100 = 4 s before the clamp.
        float decalLiftTime = (float)(Survivor.Prop.FootMarkDuation * mViewGame.MyViewActor.Actor.Prop.FootMarkDuationFactor / 100.0f);
        decalLiftTime = (float)LogicUtil.Clamp(decalLiftTime, ConfigMgr.FightMisc["ClampDecalLiftTime"].ValueArray);
        // A non-positive lifetime after clamping disables footprints, just as the visibility
        // checks above do.
        if (decalLiftTime <= 0)
        {
            if (mDecal != null && mDecal.Emission)
            {
                mDecal.Emission = false;
            }
            return;
        }
        
        if (mDecal == null)
        {
            mDecal = Effect.ShowEffectLoop("decal", ExtraTran, default(Vector3));
        }

        if (!mDecal.Emission && decalLiftTime > 0)
        {
            mDecal.Emission=true;
        }

        // Rewriting startLifetime only when the value changes avoids touching every particle
        // system each frame.
        if (decalLiftTime != mDecalLiftTime)
        {
            mDecalLiftTime = decalLiftTime;
            if (mDecal.PsArr != null)
            {
                for (int i = 0; i < mDecal.PsArr.Length; ++i)
                {
                    mDecal.PsArr[i].startLifetime = mDecalLiftTime;
                }
            }
        }
    }

    /// <summary>
    /// Chooses an overlay material as seen by the local player, and the first matching branch wins.
    /// Dead or escaped survivors are skipped, so the "RongJie" material set by Die or Escape is
    /// left alone.
    /// </summary>
    private void UpdateMaterial()
    {
        if (mViewGame.MyViewActor == null)
        {
            return;
        }

        // isSelf excludes this survivor from the x-ray cases when it is the local player's own
        // character.
        bool isSelf = mViewGame.MyViewActor == this;
        SurvivorStatus logicStatus = Actor.Survivor.Status;
        if (logicStatus == SurvivorStatus.Dead || logicStatus == SurvivorStatus.Escaped)
        {
            return;
        }

        IActor main = mViewGame.MyViewActor.Actor;

        if (mViewGame.MyViewActor.IsSurvivor)
        {
            SurvivorStatus mainStatus = mViewGame.MyViewActor.Actor.Survivor.Status;

            if (Survivor.Stealthing)
            {
                SetMaterial("Stealth");
            }
            else if (!isSelf && (logicStatus == SurvivorStatus.Normal || logicStatus == SurvivorStatus.Injured) && (mainStatus == SurvivorStatus.Fall || mainStatus == SurvivorStatus.HangUp))
            {
                // When the local survivor is downed or hooked, every standing or injured teammate
                // is outlined.
                SetMaterial("XRay_Green");
            }
            else if (!isSelf && logicStatus == SurvivorStatus.Fall)
            {
                SetMaterial("XRay_Blue");
            }
            else if (!isSelf && logicStatus == SurvivorStatus.HangUp)
            {
                SetMaterial("XRay_Yellow");
            }
            else if (!isSelf && main.Prop.SurvivorXRayRadius > 0 && main.Pos.Distance(Actor.Pos) <= main.Prop.SurvivorXRayRadius * main.Prop.SurvivorXRayRadiusFactor / 100.0f)
            {
                SetMaterial("XRay_Green");
            }
            else if (!isSelf && main.Prop.InjuredSurvivorXRayRadius > 0 && logicStatus == SurvivorStatus.Injured
                && main.Pos.Distance(Actor.Pos) <= main.Prop.InjuredSurvivorXRayRadius)
            {
                SetMaterial("XRay_Blue");
            }
            else if (!isSelf && Actor.Prop.BeSurvivorXRayRadius > 0 && main.Pos.Distance(Actor.Pos) <= Actor.Prop.BeSurvivorXRayRadius)
            {
                SetMaterial("XRay_Green");
            }
            else if (CurMaterialName() != "RongJie")
            {
                // When nothing matched, the overlay is cleared unless the current material is
                // "RongJie".
                SetMaterial(null);
            }
        }
        else if (mViewGame.MyViewActor.IsKiller)
        {
            // From the killer's side there is no isSelf check and no "RongJie" exception. It also
            // adds a case that reveals survivors being cured within BeCuringSurvivorXRayRadius.
            if (Survivor.Stealthing)
            {
                SetMaterial("Stealth");
            }
            else if (logicStatus == SurvivorStatus.HangUp)
            {
                SetMaterial("XRay_Yellow");
            }
            else if (main.Prop.SurvivorXRayRadius > 0 && main.Pos.Distance(Actor.Pos) <= main.Prop.SurvivorXRayRadius * main.Prop.SurvivorXRayRadiusFactor / 100.0f)
            {
                SetMaterial("XRay_Green");
            }
            else if (main.Prop.InjuredSurvivorXRayRadius > 0 && logicStatus == SurvivorStatus.Injured
              && main.Pos.Distance(Actor.Pos) <= main.Prop.InjuredSurvivorXRayRadius)
            {
                SetMaterial("XRay_Blue");
            }
            else if (main.Prop.BeCuringSurvivorXRayRadius > 0 && Survivor.IsBeCuring && main.Pos.Distance(Actor.Pos) <= main.Prop.BeCuringSurvivorXRayRadius)
            {
                SetMaterial("XRay_Blue");
            }
            else if (Actor.Prop.BeKillerXRayRadius > 0 && main.Pos.Distance(Actor.Pos) <= Actor.Prop.BeKillerXRayRadius)
            {
                SetMaterial("XRay_Green");
            }
            else
            {
                SetMaterial(null);
            }
        }
    }

    /// <summary>
    /// Last shape-shifting name applied; UpdateRender acts only when the logic name differs from
    /// it.
    /// </summary>
    private string mLastShapeShiftingName;
    /// <summary>
    /// Swaps between the survivor's own render and a prop skin when the logic shape-shifting name
    /// changes. Dead or escaped survivors and views without ExtraTran are skipped.
    /// </summary>
    private void UpdateRender()
    {
        // 如果已进入/死亡，则特殊控制
        switch (Actor.Survivor.Status)
        {
            case SurvivorStatus.Dead:
            case SurvivorStatus.Escaped:
                return;
        }

        if (ExtraTran == null)
        {
            return;
        }

        // 镜像/隐身
        if (mLastShapeShiftingName != Actor.Survivor.ShapeShiftingName)
        {
            mLastShapeShiftingName = Actor.Survivor.ShapeShiftingName;
            // A non-null name disposes any previous prop skin, loads the named one under ExtraTran
            // and hides the survivor's own render.
            if (mLastShapeShiftingName != null)
            {
                if (mSkinSceneItem != null)
                {
                    mSkinSceneItem.Dispose();
                }
                mSkinSceneItem = new Skin(mLastShapeShiftingName, ExtraTran);
                mSkinSceneItem.LoadSkin();
                IsRender = false;
            }
            else
            {
                // A null name shows the survivor again and disposes the prop skin.
                IsRender = true;
                if (mSkinSceneItem != null)
                {
                    mSkinSceneItem.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Restores the survivor's render and disposes the prop skin on DamageOnGameHide.
    /// mLastShapeShiftingName is not reset, so UpdateRender will not reload the prop until the
    /// logic name changes again.
    /// </summary>
    private void ForceRecoverSkinFromShapeShifting()
    {
        IsRender = true;
        if (mSkinSceneItem != null)
        {
            mSkinSceneItem.Dispose();
        }
    }

    /// <summary>
    /// Previous Stealthing value, used to start a fade only on the frame stealth toggles.
    /// </summary>
    private bool mLastStealthing;
    private void UpdateStealth()
    {
        if (mLastStealthing != Survivor.Stealthing)
        {
            float toAlpha = 1;
            if (Survivor.Stealthing)
            {
                // Leaving stealth fades to 1. Entering stealth fades to 0.3 when the local player
                // is a survivor, or to 0 otherwise.
                toAlpha = (mViewGame.MyViewActor != null && mViewGame.MyViewActor.IsSurvivor) ? 0.3f : 0;
            }
            // The 0.3 s fade starts from the current alpha, so toggling mid-fade continues
            // smoothly instead of jumping.
            mAlphaTween.Start(mAlphaTween.CurValue, toAlpha, SimpleTweenMethod.Liner, 0.3f);
        }
        mLastStealthing = Survivor.Stealthing;

        if (!mAlphaTween.IsFinish)
        {
            for (int i = 0; i < mSkin.mRenderers.Length; ++i)
            {
                if (mSkin.mRenderers[i] == null)
                {
                    continue;
                }

                // Unity's Renderer.material returns this renderer's own material instance, so the
                // alpha change affects only this survivor.
                mSkin.mRenderers[i].material.SetFloat("_alpha", mAlphaTween.CurValue);
            }
        }
    }
    /// <summary>
    /// While caught, the position tween is pinned to the current position so base smoothing does
    /// not pull the body away from the catcher-driven pose.
    /// </summary>
    protected override void StartTweenPosition()
    {
        if (IsCaught())
        {
            mPosTween.Start(Body.position, Body.position, SimpleTweenMethod.Liner, -1);
            return;
        }
        base.StartTweenPosition();
    }

    /// <summary>
    /// Runs every render frame: rotation smoothing, rocket following, stealth fade and hurt voice.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // Uses the same conditions as LogicFrameUpdate, so rotation is never driven here while
        // sync is stopped or the survivor is carried.
        if (Body != null && !Survivor.StopViewPosSync && !IsCaught())
        {
            Body.rotation = mRotationTween.CurValueConstSpeed(mRotateSpeed);
        }

        UpdateOnRocket();
        UpdateStealth();
        UpdateVoice();
    }

    /// <summary>
    /// Skips base positioning while caught, because position then comes from UpdateLiftedPos.
    /// </summary>
    protected override void UpdatePosition()
    {
        if ((!IsCaught()))
        {
            // Restores the Survivor layer, which DoUpdateLiftedRotate may have switched to
            // FPCamera during a first-person carry.
            if (Body != null && Body.gameObject.layer != Layer.Survivor)
            {
                ExtendFuncHelper.SetLayer(Body, Layer.Survivor);
            }
            base.UpdatePosition();
        }
    }

    /// <summary>
    /// Entry point for the catcher's carried position; it is ignored unless the survivor is Lifted
    /// and has a body.
    /// </summary>
    public void UpdateLiftedPos(Vector3 pos)
    {
        if (IsCaught() && Body != null)
        {
            DoUpdateLiftedPos(pos);
        }
    }

    /// <summary>
    /// Entry point for the carried rotation, with the same Lifted and body conditions as
    /// UpdateLiftedPos.
    /// </summary>
    public void UpdateLiftedRot(Vector3 euler)
    {
        if (IsCaught() && Body != null)
        {
            DoUpdateLiftedRotate(euler);
        }
    }

    /// <summary>
    /// After the base snap, clears mMoveOffset and pins the rotation tween, so no leftover
    /// interpolation continues past the snapped pose.
    /// </summary>
    protected override void UpdatePosAndDirNow()
    {
        base.UpdatePosAndDirNow();
        mMoveOffset = Vector3.zero;
        if (Body != null)
        {
            mRotationTween.Start(Body.rotation, Body.rotation, SimpleTweenMethod.Liner, -1);
        }
    }

    /// <summary>
    /// Maps a fear level to an effect name: levels 7 through 1 are listed explicitly, and any other
    /// value returns the same name as level 1.
    /// </summary>
    private string GetFearEffectName(int fearLvl)
    {
        switch (fearLvl)
        {
            case 7:
                return "UI4_chaliya_toushepingzhang";
            case 6:
                return "UI4_anna_shengwushoulei_fusu";
            case 5:
                return "UI4_anna_shengwushoulei_jinliao";
            case 4:
                return "UI4_anna_shengwushoulei_fusu";
            case 3:
                return "UI4_chaliya_toushepingzhang";
            case 2:
                return "UI4_anna_shengwushoulei_fusu";
            case 1:
                return "UI4_anna_shengwushoulei_jinliao";
        }
        return "UI4_anna_shengwushoulei_jinliao";
    }

    /// <summary>
    /// Only the Lifted status counts as caught; hooked or closet-caught survivors are not included.
    /// </summary>
    private bool IsCaught()
    {
        return Survivor.Status == SurvivorStatus.Lifted;
    }

    /// <summary>
    /// The base handler runs first. Every case below, including death, escape, leave and game
    /// result, is skipped while MapObj or Body is null.
    /// </summary>
    protected override void MapObjEventCallBack(LogicGame.EventType eventType, UnionParam other)
    {
        base.MapObjEventCallBack(eventType, other);
        if (MapObj == null || Body == null)
        {
            return;
        }
        switch (eventType)
        {
            case LogicGame.EventType.ActorBeHook:
                BeHook();
                break;
            case LogicGame.EventType.KeepHooking:
                KeepHooking();
                break;
            case LogicGame.EventType.ActorSave:
                Save();
                break;
            case LogicGame.EventType.ActorBeSave:
                BeSave();
                break;
            case LogicGame.EventType.ActorBeDropDown:
                FallDown();
                break;
            case LogicGame.EventType.ActorCatch:
                BeCaught();
                break;
            case LogicGame.EventType.ActorClosetCatch:
                ClosetBeCaught();
                break;
            case LogicGame.EventType.ActorBeHit:
                // The payload type depends on the event: a bool for hit direction and lock death,
                // a string animation suffix for wood and window, and an int previous fear level.
                BeHit(other.ToBool());
                break;
            case LogicGame.EventType.ActorCrossWood:
                CrossWood(other.ToStr());
                break;
            case LogicGame.EventType.ActorCrossWindow:
                CrossWindow(other.ToStr());
                break;
            case LogicGame.EventType.ActorEscape:
                Escape();
                break;
            case LogicGame.EventType.ActorFearChange:
                Fear(other.ToInt());
                break;
            case LogicGame.EventType.ActorPutDownWood:
                PutDownWood(other.ToStr());
                break;
            case LogicGame.EventType.ActorDie:
                Die(other.ToBool());
                break;
            case LogicGame.EventType.ActorLeave:
                PlayerLeave();
                break;
            case LogicGame.EventType.OpenCloset:
                EnterCloset();
                break;
            case LogicGame.EventType.LeaveCloset:
                LeaveCloset();
                break;
            case LogicGame.EventType.ClosetOccupied:
                ClosetOccupied();
                break;
            case LogicGame.EventType.ExitGateOpen:
                OpenExitGate();
                break;
            case LogicGame.EventType.ExitGateOpenFinish:
                OpenExitGateFinish();
                break;
            case LogicGame.EventType.GameResult:
                ShowGameResult();
                break;
            case LogicGame.EventType.UseRocket:
                UseRocket();
                break;
            case LogicGame.EventType.ShakeOff:
                ShakeOff();
                break;
            case LogicGame.EventType.LaunchSurrender:
                LaunchSurrender();
                break;
            case LogicGame.EventType.UpdateSurrender:
                UpdateSurrender();
                break;
            case LogicGame.EventType.EndLockView:
                EndLockView();
                break;
            case LogicGame.EventType.DamageOnGameHide:
                ForceRecoverSkinFromShapeShifting();
                break;
        }
    }

    /// <summary>
    /// The local player's own view dispatches "game_end" at once. The result screen opens after
    /// BalanceDelayTime, and the timer id is stored in mBalanceDelayTimerIdList.
    /// </summary>
    private void ShowGameResult()
    {
        if (mViewGame.MyViewActor == this)
        {
            GameDispatcher.Dispatch("game_end");
        }

        mBalanceDelayTimerIdList.Add(TimerManager.SetTimeOut(ConfigMgr.FightMisc["BalanceDelayTime"].ValueFloat, delegate
        {
            mViewGame.ShowGameResult(this, false);
        }, false));

        return;
    }

    /// <summary>
    /// Plays a hit reaction chosen by status: an injured survivor plays BEHIT, and a fallen one
    /// plays the forward or backward fall by hit side. Other statuses get no clip. The hit sound
    /// plays even without a body.
    /// </summary>
    private void BeHit(bool hitFront)
    {
        if (Body != null)
        {
            ISurvivor logic = mMapObj.Actor.Survivor;
            Animator anim = mSkin.mAnimator;
            if (logic.Status == SurvivorStatus.Injured)
            {
                anim.Play(AnimConst.BEHIT);
            }
            else if (logic.Status == SurvivorStatus.Fall)
            {
                anim.Play(hitFront ? AnimConst.FALL_FORWARD : AnimConst.FALL_BACK);
            }

            //播放被击中后的特效
            string effectName = String.Empty;

            // Swing damage uses the "effect_behit" effect; every other damage type uses
            // "effect_daylight_hit", shown 1.3 units up.
            switch (logic.LastDamageType)
            {
                case DamageType.Swing:
                    effectName = "effect_behit";
                    break;
                default:
                    effectName = "effect_daylight_hit";
                    break;
            }
            Effect.ShowEffectRecycle(effectName, ExtraTran, 1, new Vector3(0, 1.3f, 0));
        }
        SoundManager.Instance.PlayMixFxSound(mSoundFx, behitClip);
    }

    /// <summary>
    /// While the catcher's direction is not locked, the body follows the carried position. A local
    /// first-person catcher adds mCatchOffsetPos; anyone else sets the position and also pins the
    /// position tween so base smoothing does not fight it. A locked catcher direction leaves the
    /// position unchanged.
    /// </summary>
    private void DoUpdateLiftedPos(Vector3 pos)
    {
        if (ExtendFuncHelper.GetView<ViewKiller>(Survivor.Catcher) == mViewGame.MyViewActor
            && !Survivor.Catcher.IsLockCurDir && mViewGame.MyViewActor.CurPv == PersionView.FP)
        {
            pos += mCatchOffsetPos;
            Body.position = pos;
        }else if (!Survivor.Catcher.IsLockCurDir)
        {
            var euler = ExtendFuncHelper.GetView<ViewKiller>(Survivor.Catcher).Body.eulerAngles;
            mPosTween.Start(pos, pos, SimpleTweenMethod.Liner, -1);

            Body.position = pos;
        }

    }

    /// <summary>
    /// A local first-person catcher moves the body to the FPCamera layer. Other viewers keep it on
    /// the Survivor layer and apply the carried yaw with pitch zeroed, also pinning the rotation
    /// tween. Nothing changes while the catcher's direction is locked.
    /// </summary>
    private void DoUpdateLiftedRotate(Vector3 euler)
    {
        if (ExtendFuncHelper.GetView<ViewKiller>(Survivor.Catcher) == mViewGame.MyViewActor
            && !Survivor.Catcher.IsLockCurDir && mViewGame.MyViewActor.CurPv == PersionView.FP)
        {
            if (Body != null && Body.gameObject.layer != Layer.FPCamera)
            {
                ExtendFuncHelper.SetLayer(Body, Layer.FPCamera);

                // The euler angles are applied only on the frame the layer switches, i.e. once at
                // the start of a first-person carry.
                Body.localEulerAngles = euler;
            }
        }else if (!Survivor.Catcher.IsLockCurDir)
        {
            if (Body != null)
            {
                if (Body.gameObject.layer !=  Layer.Survivor)
                {
                    ExtendFuncHelper.SetLayer(Body, Layer.Survivor);
                }
            }

            if (Body != null)
            {
                // Zeroing x keeps the carried body upright: a catcher pitch of (20, 90, 0) becomes
                // (0, 90, 0).
                euler.x = 0;
                Quaternion baseRotQuat = Quaternion.Euler(euler);
                Body.rotation = baseRotQuat;
                mRotationTween.Start(baseRotQuat, baseRotQuat, SimpleTweenMethod.Liner, -1);
            }
        }
    }

    /// <summary>
    /// Only the local player's own survivor dispatches "fear_update", passing the previous level
    /// from the event and the current FearLvl.
    /// </summary>
    private void Fear(int prevFearLvl) 
    {
        if (this != mViewGame.MyViewActor)
        {
            return;
        }

        int fearLvl = Survivor.FearLvl;

        GameDispatcher.Dispatch("fear_update", prevFearLvl, fearLvl);
    }

    /// <summary>
    /// In LockView watch mode, stops watching when the survivor at mOriginalIndex in GetSurvivors()
    /// is this view and still has a body.
    /// </summary>
    private void EndLockView()
    {
        if (Driver.singleton.mViewGame.WatchType == WatchType.LockView)
        {
            ViewSurvivor viewSurvivor = Driver.singleton.mViewGame.GetSurvivors()[Driver.singleton.mViewGame.mOriginalIndex];
            if (viewSurvivor == this && viewSurvivor.Body != null)
            {
                Driver.singleton.mViewGame.StopWatchGame(true);
            }
        }
    }

    /// <summary>
    /// Plays the death dissolve. A lock death first plays HOOK_IDLE2 and uses "effect_disappear";
    /// any other death uses "effect_disappear2". The local player then loses input, and the result
    /// screen opens after BalanceDelayTime.
    /// </summary>
    private void Die(bool isLockDie)
    {
        if (Body != null)
        {
            String effName = "";
            if (isLockDie)
            {
                mSkin.mAnimator.Play(AnimConst.HOOK_IDLE2);
                effName = "effect_disappear";
            }
            else
            {
                effName = "effect_disappear2";
            }

            SetMaterial("RongJie");
            mSkin.PlayAnim(AnimConst.RONG_JIE_OUT);

            // Hiding happens in the callback handed to ShowEffect, not immediately in this method.
            Effect.ShowEffect(effName, GetBipTran("Bip_Spine"), EffectShowType.Parent, 4.5f, true, false, Vector3.zero, Vector3.zero, delegate (object o)
            {
                IsRender = false;
            }, null, null, null);
            SoundManager.Instance.PlayFxSound(GetBipTran("Bip_Spine").gameObject, "Battle/Common/aud_disappear", false);
        }
        else
        {
            // Without a body, the skin is hidden directly, with no dissolve.
            mSkin.IsRender = false;
        }

        if (mViewGame.MyViewActor == this)
        {
            mViewGame.Input.BanInput = true;
        }
        // When the game allows view voting, skill button 1002 is switched on.
        if (mViewGame.Game.CanViewVote)
        {
            mViewGame.PlayerOp.SkillButton(1002, true);
        }

        if (mViewGame.MyViewActor == this)
        {
            GameDispatcher.Dispatch("game_end");
        }
        // The result call flags whether the current game mode is GameHide.
        mBalanceDelayTimerIdList.Add(TimerManager.SetTimeOut(ConfigMgr.FightMisc["BalanceDelayTime"].ValueFloat, delegate 
        {
                mViewGame.ShowGameResult(this, Driver.singleton.mViewGame.Game.CurGameMode is GameHide);
            
        }, false));

    }

    /// <summary>
    /// Snaps the body to the catcher's position and facing. A local first-person catcher sees
    /// CAUGHT2; everyone else sees CAUGHT.
    /// </summary>
    public void BeCaught()
    {
        if (Body != null && Survivor.Catcher != null)
        {
            Body.position = Survivor.Catcher.Pos.ToVector3();
            Body.rotation = Quaternion.LookRotation(Survivor.Catcher.CurDir.ToVector3());
            bool isFP = mViewGame.MyViewActor == ExtendFuncHelper.GetView<ViewKiller>(Survivor.Catcher) && mViewGame.MyViewActor.CurPv == PersionView.FP;
            Animator anim = mSkin.mAnimator;
            anim.Play(isFP ? AnimConst.CAUGHT2 : AnimConst.CAUGHT);
        }
    }

    /// <summary>
    /// Unlike BeCaught, keeps the survivor's own position and only turns it toward the catcher.
    /// SHOCK_CLOSET is shown to a local first-person catcher, OPEN_CLOSET2 to others.
    /// </summary>
    public void ClosetBeCaught()
    {
        if (Body != null)
        {
            Body.position = MapObj.Pos.ToVector3();
            Body.rotation = Quaternion.LookRotation(Survivor.Catcher.CurDir.ToVector3());
            bool isFP = mViewGame.MyViewActor == ExtendFuncHelper.GetView<ViewKiller>(Survivor.Catcher) && mViewGame.MyViewActor.CurPv == PersionView.FP;
            Animator anim = mSkin.mAnimator;
            anim.Play(isFP ? AnimConst.SHOCK_CLOSET : AnimConst.OPEN_CLOSET2);
        }
    }

    /// <summary>
    /// Levels pitch and roll before playing HOOK_UP, then snaps position and direction.
    /// </summary>
    private void BeHook()
    {
        if (Body != null)
        {
            ResetLocalEulerXZ();
            
            Animator anim = mSkin.mAnimator;
            anim.Play(AnimConst.HOOK_UP);
            UpdatePosAndDirNow();
        }
    }

    /// <summary>
    /// Same as BeHook, but plays HOOK_IDLE1.
    /// </summary>
    private void KeepHooking()
    {
        if (Body != null)
        {
            ResetLocalEulerXZ();

            Animator anim = mSkin.mAnimator;
            anim.Play(AnimConst.HOOK_IDLE1);
            UpdatePosAndDirNow();
        }
    }

    /// <summary>
    /// Keeps only yaw: local angles of (10, 90, 5) become (0, 90, 0).
    /// </summary>
    private void ResetLocalEulerXZ()
    {
        Vector3 euler = Body.localEulerAngles;
        euler.x = 0.0f;
        euler.z = 0.0f;
        Body.localEulerAngles = euler;
    }

    private void Save()
    {

    }

    /// <summary>
    /// Plays HOOK_DOWN and snaps position and direction when freed from a hook.
    /// </summary>
    private void BeSave()
    {
        if (Body != null)
        {   
            Animator anim = mSkin.mAnimator;
            anim.Play(AnimConst.HOOK_DOWN);
            UpdatePosAndDirNow();
        }
    }

    /// <summary>
    /// Only levels pitch and roll; the fall animation itself comes from the isFall bool.
    /// </summary>
    private void FallDown()
    {
        if (Body != null)
        {
            ResetLocalEulerXZ();
        }
    }

    /// <summary>
    /// The clip is played by its state name; the snap keeps the body aligned with the logic
    /// position at the closet.
    /// </summary>
    private void EnterCloset()
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            anim.Play("walkCloset");
            UpdatePosAndDirNow();
        }
    }

    /// <summary>
    /// Same as EnterCloset, using the "outCloset" state.
    /// </summary>
    private void LeaveCloset()
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            anim.Play("outCloset");
            UpdatePosAndDirNow();
        }
    }

    /// <summary>
    /// Plays OPEN_CLOSET3 when a survivor finds the closet already taken; the closet clip plays
    /// even without a body.
    /// </summary>
    private void ClosetOccupied()
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            anim.Play(AnimConst.OPEN_CLOSET3);
        }
        SoundManager.Instance.PlayMixFxSound(mSoundFx, closetClip);
    }

    /// <summary>
    /// The state name comes from the move state plus the suffix, e.g. running with suffix "L" plays
    /// "runWoodL". Only a running cross plays the run-item sound.
    /// </summary>
    private void CrossWood(string animSuffix)
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            anim.Play(mMapObj.Actor.Survivor.MoveState == SurvivorMoveState.Run ? "runWood" + animSuffix : "walkWood" + animSuffix);
            UpdatePosAndDirNow();
        }

        if (mMapObj.Actor.Survivor.MoveState == SurvivorMoveState.Run)
        {
            SoundManager.Instance.PlayMixFxSound(mSoundFx, runItemClip);
        }
    }

    private void CrossWindow(string animSuffix)
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            // Played on layer 2 from time 0; LogicFrameUpdate reads layer 2 to match the vault's
            // speed to AcrossWindowTime or AcrossWindowTimeMin.
            anim.Play(mMapObj.Actor.Survivor.MoveState == SurvivorMoveState.Run ? "runWindow" + animSuffix : "walkWindow" + animSuffix, 2, 0f);
            UpdatePosAndDirNow();
        }

        if (mMapObj.Actor.Survivor.MoveState == SurvivorMoveState.Run)
        {
            SoundManager.Instance.PlayMixFxSound(mSoundFx, runItemClip);
        }
    }

    /// <summary>
    /// Plays the same dissolve material and clip as Die, with the effect reset to ExtraTran's
    /// origin. It does not hide the render itself. It also turns off footprint emission, since
    /// UpdateMaterial and UpdateRender stop acting once the survivor has escaped.
    /// </summary>
    private void Escape()
    {
        Logger.Log("Player Escape");
        SetMaterial("RongJie");
        mSkin.PlayAnim(AnimConst.RONG_JIE_OUT, AnimCtrlPart.Main);
        Effect.ShowEffectOnce("effect_disappear", ExtraTran, 4.5f, Vector3.zero, delegate(GameObject go, object arg)
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);
        });
        if (mViewGame.MyViewActor == this)
        {
            GameDispatcher.Dispatch("game_end");
        }

        mBalanceDelayTimerIdList.Add(TimerManager.SetTimeOut(ConfigMgr.FightMisc["BalanceDelayTime"].ValueFloat, delegate
        {
            mViewGame.ShowGameResult(this, false);
        }, false));

        if (mViewGame.MyViewActor == this)
        {
            mViewGame.Input.BanInput = true;
        }
        if (mDecal != null && mDecal.Emission)
        {
            mDecal.Emission = false;
        }
        if (mViewGame.Game.CanViewVote)
        {
            mViewGame.PlayerOp.SkillButton(1002, true);
        }
    }

    /// <summary>
    /// Unlike death or escape, shows the result screen immediately with no BalanceDelayTime delay.
    /// </summary>
    private void PlayerLeave()
    {
        if (mViewGame.MyViewActor == this)
        {
            GameDispatcher.Dispatch("game_end");
        }

        mViewGame.ShowGameResult(this, false);
    }


    /// <summary>
    /// Plays "dropWood" plus the suffix; the sound plays even without a body.
    /// </summary>
    private void PutDownWood(string animSuffix)
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            anim.Play("dropWood" + animSuffix);
        }

        SoundManager.Instance.PlayMixFxSound(mSoundFx, dropWoodClip);
    }

    /// <summary>
    /// The result value is not read. Cure actions play CURE_BREAK and any other action plays
    /// OPERAT_BREAK, so CurAction must be set whenever a body exists.
    /// </summary>
    public override void OnQTEResult(bool result)
    {
        if (Body != null)
        {
            Animator anim = mSkin.mAnimator;
            if (Survivor.CurAction.ActionMethodName == "ActionCure")
            {
                anim.Play(AnimConst.CURE_BREAK);
            }
            else
            {
                anim.Play(AnimConst.OPERAT_BREAK);
            }
        }
    }

    /// <summary>
    /// Feeds the catcher's movement direction into the blend floats; it returns early when the skin
    /// or Animator is not ready.
    /// </summary>
    public void SyncCatchingDir(float dirLeftRight, float dirForwardBack)
    {
        if (mSkin == null || mSkin.mAnimator == null)
        {
            return;
        }
        Animator anim = mSkin.mAnimator;
        anim.SetFloat("dirLeftRight", dirLeftRight);
        anim.SetFloat("dirForwardBack", dirForwardBack);
    }

    /// <summary>
    /// Plays the ATTACK4 state on this survivor's Animator, in step with the catcher's attack.
    /// </summary>
    public void SyncCatchingAttack()
    {
        Animator anim = mSkin.mAnimator;
        anim.Play(AnimConst.ATTACK4);
    }

    /// <summary>
    /// Snaps position and direction before OPEN_ROCKET, so the clip starts from the logic pose.
    /// </summary>
    private void UseRocket()
    {
        if (Body != null)
        {
            UpdatePosAndDirNow();
            Animator anim = mSkin.mAnimator;
            anim.Play(AnimConst.OPEN_ROCKET);
        }
    }

    /// <summary>
    /// Runs every render frame. While a rocket is in use, the "rocket" bool stays on and the rocket
    /// view is given the body's position and angles, so the rocket follows the survivor.
    /// </summary>
    private void UpdateOnRocket()
    {
        if (Body != null)
        {
            if (MapObj.Actor.Survivor.UsingRocket != null)
            {
                mSkin.mAnimator.SetBool("rocket", true);
                ViewRocket viewRocket = ExtendFuncHelper.GetView<ViewRocket>(MapObj.Actor.Survivor.UsingRocket);
                viewRocket.SyncSurvivorPos(Body.position, Body.eulerAngles);
            }
            else
            {
                mSkin.mAnimator.SetBool("rocket", false);
            }
        }
    }

    private void OpenExitGate()
    {
    }

    private void OpenExitGateFinish()
    {
    }

    /// <summary>
    /// Forwards the surrender start with this player's id.
    /// </summary>
    private void LaunchSurrender()
    {
        GameDispatcher.Dispatch("launch_surrender", Actor.Player.PlayerId);
    }

    /// <summary>
    /// Forwards a surrender update with no arguments.
    /// </summary>
    private void UpdateSurrender()
    {
        GameDispatcher.Dispatch("update_surrender");
    }
}
