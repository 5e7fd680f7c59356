/*
 * Presents one logic actor in the scene. The actor keeps separate first-person, third-person and
 * scene-item skins, and ChangeSkinPersionView makes one of them the active skin. Each logic frame,
 * StartTweenPosition sets a tween target from the logic position; for the controlling local player
 * it may add a predicted offset. Each render frame, UpdatePosition moves the body along that
 * tween. Logic events are routed by MapObjEventCallBack into animations, effects, buff visuals and
 * UI messages; events that arrive before a body exists are cached instead. Once the skin loads,
 * the local player may get a timed entrance sequence.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;

internal class ViewActor : ViewObject
{
    /// <summary>
    /// Candidate skins; ChangeSkinPersionView assigns one of them to the base class's active mSkin.
    /// </summary>
    protected Skin mSkinFP;

    protected Skin mSkinTP;

    /// <summary>
    /// Used in place of mSkinTP only for the local player's third-person view, and only when it is
    /// set.
    /// </summary>
    protected Skin mHighSkinTP;

    protected Skin mSkinSceneItem;

    protected PersionView mCurPv;

    protected ViewQTE mViewQte;

    protected SimpleTweenPos mPosTween;

    private int mBornEffectTimerId;

    /// <summary>
    /// Set while the logic stops position sync; cleared once the logic position is more than 0.1
    /// away from the body on x or z.
    /// </summary>
    private bool mHasStoppedViewPosSync;

    /// <summary>
    /// Horizontal offset between the predicted position and the logic position;
    /// FakeStartTweenPosition shrinks it by each logic step.
    /// </summary>
    public Vector3 mMoveOffset;

    private Vector3 mLastLogicPos;

    /// <summary>
    /// Set by the ClearMoveOffset event and consumed by the next FakeStartTweenPosition, which
    /// zeroes the offset.
    /// </summary>
    private bool mClearMoveOffsetFlag;

    private BaseViewGameModeAction mViewGameModeAction;

    /// <summary>
    /// Lifts HeadPosition 2 units above the body, or above the logic position when there is no body
    /// yet.
    /// </summary>
    private Vector3 ACTOR_HEIGHT = new Vector3(0f, 2f, 0f);

    /// <summary>
    /// Holds one looping effect per buff; adding a buff again destroys the previous effect first.
    /// </summary>
    private Dictionary<Logic.IBuff, Effect> mBuffEffectDic = new Dictionary<Logic.IBuff, Effect>();

    protected List<int> mBalanceDelayTimerIdList = new List<int>();

    /// <summary>
    /// Compares only x and z of the body with the tween target, so vertical movement does not count
    /// as moving.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return Body != null && (Body.position.x != mPosTween.ToValue.x || Body.position.z != mPosTween.ToValue.z);
        }
    }

    public Logic.IActor Actor
    {
        get
        {
            return mMapObj as Logic.IActor;
        }
    }

    public bool IsKiller
    {
        get
        {
            return this is ViewKiller;
        }
    }

    public bool IsSurvivor
    {
        get
        {
            return this is ViewSurvivor;
        }
    }

    public Vector3 HeadPosition
    {
        get
        {
            return ((Body == null) ? MapObj.Pos.ToVector3() : Body.position) + ACTOR_HEIGHT;
        }
    }

    public PersionView CurPv
    {
        get
        {
            return mCurPv;
        }
    }

    /// <summary>
    /// True when no skill is steering the movement and the actor is grounded; only then is the
    /// local player's position predicted.
    /// </summary>
    public bool DisplayGoAhead
    {
        get
        {
            return Actor.SkillControlMoveDir == Logic.V3.Zero && Actor.IsGrounded;
        }
    }

    public ViewActor(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        mPosTween = new SimpleTweenPos();
        mViewQte = new ViewQTE();
        mViewGameModeAction = CreateViewGameModeAction(viewGame.Game.CurGameMode);
    }

    /// <summary>
    /// Hides the current skin, then picks the skin for the new view. If no skin matches, mSkin
    /// keeps the previous one, and the LoadSkin call below shows it again.
    /// </summary>
    public void ChangeSkinPersionView(PersionView pv)
    {
        PersionView result = mCurPv;
        mCurPv = pv;
        if (mSkin != null)
        {
            mSkin.DeactiveSkin();
        }
        if (pv == PersionView.FP && mSkinFP != null)
        {
            mSkin = mSkinFP;
        }
        else if (pv == PersionView.TP && mSkinTP != null)
        {
            if (mViewGame.MyViewActor != this)
            {
                mSkin = mSkinTP;
            }
            else
            {
                mSkin = (mHighSkinTP ?? mSkinTP);
            }
        }
        // LoadSkin clears the deactivation requested above, and either reactivates a built body or
        // starts loading one.
        LoadSkin();
        OnChangeSkinPersionView(result, pv);
    }

    protected virtual void OnChangeSkinPersionView(PersionView prevPv, PersionView pv)
    {
    }

    /// <summary>
    /// Puts the body and the tween at the logic position, so the first frames do not slide. For the
    /// local player it also closes the loading panel and chooses, from the time elapsed since
    /// birth, between the entrance sequence and the late-entry setup.
    /// </summary>
    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        mSkin.SetBoundToMax();
        Body.position = mMapObj.Pos.ToVector3();
        mPosTween.Start(mMapObj.Pos.ToVector3(), mMapObj.Pos.ToVector3());
        if (mViewGame.MyViewActor != null && mViewGame.MyViewActor == this)
        {
            UIManager.HidePanel<PanelLoadingWithProBar>();
            Logger.Log("进场特效 {0}-{1}<4 则播放", mViewGame.Game.GameTime, Actor.BornLogicTime);
            // Within 4 seconds of the born time: a first-person killer switches to third person, a
            // third-person actor that may show itself plays the entrance effect, and otherwise it
            // stays hidden. A first-person non-killer does nothing here.
            if (mViewGame.Game.GameTime - Actor.BornLogicTime < 4.0)
            {
                if (mCurPv == PersionView.FP)
                {
                    if (IsKiller)
                    {
                        mViewGame.ChangePersionView(PersionView.TP);
                    }
                }
                else if (Actor.CanShowEnterGame)
                {
                    ShowEnterGameEffect();
                }
                else
                {
                    IsRender = false;
                }
            }
            else
            {
                // Late entry: killers go straight to first person, the born buff is removed, the
                // in-hand part is loaded and visibility follows CanShowEnterGame.
                if (mMapObj is Logic.IKiller)
                {
                    mViewGame.ChangePersionView(PersionView.FP);
                }
                RemoveBornFixBuff();
                LoadInHandPart();
                IsRender = Actor.CanShowEnterGame;
            }
        }
        else
        {
            LoadInHandPart();
            IsRender = Actor.CanShowEnterGame;
        }
    }

    /// <summary>
    /// For any actor but the local player, this only shows the model. The local player gets the
    /// entrance sequence: the model is hidden for 0.1 s, the RongJie material and RONG_JIE_IN
    /// animation play with the appear effect, and a sound plays at 0.6 s. After the delay the
    /// material is restored, the born buff is removed and the in-hand part is loaded.
    /// </summary>
    public void ShowEnterGameEffect()
    {
        if (Driver.singleton.mViewGame.MyViewActor != this)
        {
            IsRender = true;
            return;
        }
        IsRender = false;
        TimerManager.SetTimeOut(0.1f, delegate
        {
            IsRender = true;
        });
        SetMaterial("RongJie");
        mSkin.PlayAnim(AnimConst.RONG_JIE_IN, AnimCtrlPart.Main);
        mSkin.PlayAnim(AnimConst.RONG_JIE_IN, AnimCtrlPart.WeaponRenderer);
        Effect.ShowEffectOnce("effect_appear", ExtraTran, 4.5f);
        TimerManager.SetTimeOut(0.6f, delegate
        {
            SoundManager.Instance.PlayUISound("Battle/Common/aud_appear");
        });
        // Killers finish after 4 s, but they then spend a further 0.3 s on the first-person camera
        // change before the buff is removed; other actors finish at 4.5 s.
        float delay = mMapObj is Logic.IKiller ? 4f : 4.5f;
        mViewGame.SceneCamera.BornRotate(delay);
        // The timer id is kept so that Dispose can cancel the end of the sequence.
        mBornEffectTimerId = TimerManager.SetTimeOut(delay, delegate
        {
            SetMaterial();
            if (mMapObj is Logic.IKiller)
            {
                mViewGame.ChangePersionView(PersionView.FP, 0.3f);
                TimerManager.SetTimeOut(0.3f, RemoveBornFixBuff);
            }
            else
            {
                RemoveBornFixBuff();
            }
            LoadInHandPart();
        });
    }

    public virtual void OnQTEResult(bool result)
    {
    }

    /// <summary>
    /// Only the hide game mode gets an extra event handler; any other mode returns null, and
    /// forwarding in MapObjEventCallBack is skipped.
    /// </summary>
    private BaseViewGameModeAction CreateViewGameModeAction(Logic.BaseGameMode gameMode)
    {
        BaseViewGameModeAction result = null;
        if (gameMode is Logic.GameHide)
        {
            return new ViewGameModeHide();
        }
        return result;
    }

    /// <summary>
    /// Does nothing without an active skin or without an in-hand config for the actor.
    /// </summary>
    private void LoadInHandPart()
    {
        if (mSkin != null && Actor.CfgInHand != null)
        {
            mSkin.LoadInHandPart(Actor.CfgInHand.ModelInHand);
        }
    }

    public Transform GetBipTran(string bipName)
    {
        if (mSkin != null)
        {
            Transform value = null;
            // A bone the model's hierarchy did not list is looked up under the body by name.
            if (!mSkin.mBipDic.TryGetValue(bipName, out value) && mSkin.mBody != null)
                value = mSkin.mBody.Find(bipName);
            return value;
        }
        return null;
    }

    /// <summary>
    /// Removes the spawn-time buff by sending the skill configured as RemoveBornFixBuffSkillId
    /// through the player's skill button; it is skipped when there is no PlayerOp.
    /// </summary>
    private void RemoveBornFixBuff()
    {
        if (mViewGame.PlayerOp != null)
        {
            mViewGame.PlayerOp.SkillButton(Logic.ConfigMgr.FightMisc["RemoveBornFixBuffSkillId"].ValueInt, true);
        }
    }

    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();

        if (Body == null)
        {
            return;
        }
        StartTweenPosition();
    }

    public override void Update()
    {
        base.Update();

        if (Body != null)
        {
            UpdatePosition();
        }
        mViewQte.Update();
    }

    /// <summary>
    /// Sets the tween target once per logic frame. A horizontal gap whose squared length exceeds 4,
    /// meaning farther than 2 units apart, snaps the body to the logic position. For example, a
    /// body at (2,0,0) and a logic position at (5,0,0) give 9, so the body jumps. Otherwise the
    /// body takes the tween's current value and a new segment starts toward the logic position.
    /// </summary>
    protected virtual void StartTweenPosition()
    {
        if (Actor.StopViewPosSync)
        {
            // Freezes the tween at the body so that UpdatePosition holds it in place.
            mHasStoppedViewPosSync = true;
            mPosTween.Start(Body.position, Body.position);
            return;
        }
        Vector3 v = mMapObj.Pos.ToVector3();
        if (ExtendFuncHelper.SqrMagnitude2D(v - Body.position) > 4f)
        {
            mMoveOffset = Vector3.zero;
            Body.position = v;
            mPosTween.Start(Body.position, v);
            return;
        }
        Body.position = mPosTween.CurValue;
        if (mHasStoppedViewPosSync)
        {
            if (Mathf.Abs(v.x - Body.position.x) > 0.1f || Mathf.Abs(v.z - Body.position.z) > 0.1f)
            {
                mHasStoppedViewPosSync = false;
                mPosTween.Start(Body.position, v);
            }
        }
        else if (mViewGame.MyViewActor == this && mViewGame.PlayerOp != null && !mViewGame.IsWatch && DisplayGoAhead)
        {
            // The controlling local player, when not spectating and not moved by a skill, aims at
            // a predicted point instead of the raw logic position.
            FakeStartTweenPosition();
        }
        else
        {
            mPosTween.Start(Body.position, v);
        }
        // Only reached on the paths that tween; the snap and stop cases return before updating it.
        mLastLogicPos = v;
    }

    /// <summary>
    /// Each logic step uses up part of the held offset. For example, an offset of (1,0,0) with a
    /// logic move of (0.4,0,0) leaves (0.6,0,0), and the target becomes the logic position plus
    /// that. The y component is always zeroed, so the prediction never changes height.
    /// </summary>
    public void FakeStartTweenPosition()
    {
        Vector3 vector = mMapObj.Pos.ToVector3();
        if (mMoveOffset != Vector3.zero)
        {
            mMoveOffset -= vector - mLastLogicPos;
        }
        mMoveOffset.y = 0f;
        if (mClearMoveOffsetFlag)
        {
            mClearMoveOffsetFlag = false;
            mMoveOffset = Vector3.zero;
        }
        mPosTween.Start(Body.position, vector + mMoveOffset);
    }

    /// <summary>
    /// Runs every render frame and moves the body along the tween set by StartTweenPosition; while
    /// sync is stopped, it pins the tween to the body instead.
    /// </summary>
    protected virtual void UpdatePosition()
    {
        if (Actor.StopViewPosSync)
        {
            mPosTween.Start(Body.position, Body.position);
            return;
        }
        Body.position = mPosTween.CurValue;
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
        base.MapObjEventCallBack(eventType, o);
        if (MapObj == null)
        {
            return;
        }
        // Events that arrive before the body exists are cached through SaveCacheEvent instead of
        // being handled.
        if (Body == null)
        {
            SaveCacheEvent(this, eventType, o);
            return;
        }
        switch (eventType)
        {
            case Logic.LogicGame.EventType.ActorBuffEffectAdd:
                BuffEffectAdd((Logic.IBuff)o.ToObj());
                break;
            case Logic.LogicGame.EventType.ActorBuffEffectRemove:
                BuffEffectRemove((Logic.IBuff)o.ToObj());
                break;
            case Logic.LogicGame.EventType.ActorBuffUIEffectAdd:
                DispatchEventToUI("ui_buff_effect_add", o.ToObj());
                break;
            case Logic.LogicGame.EventType.ActorBuffUIEffectRemove:
                DispatchEventToUI("ui_buff_effect_remove", o.ToObj());
                break;
            case Logic.LogicGame.EventType.ActorBuffUIAdd:
                DispatchEventToUI("ui_buff_add", o.ToObj());
                break;
            case Logic.LogicGame.EventType.ActorBuffUIRemove:
                DispatchEventToUI("ui_buff_remove", o.ToObj());
                break;
            case Logic.LogicGame.EventType.PlayAnim:
                if (mSkin != null)
                {
                    mSkin.PlayAnim(Animator.StringToHash(o.ToStr()), AnimCtrlPart.Main);
                }
                break;
            case Logic.LogicGame.EventType.RePlayAnim:
                if (mSkin != null)
                {
                    mSkin.RePlayAnim(Animator.StringToHash(o.ToStr()), AnimCtrlPart.Main);
                }
                break;
            case Logic.LogicGame.EventType.SetAnimBool:
                if (mSkin != null && mSkin.mAnimator != null)
                {
                    mSkin.mAnimator.SetBool(o.ToStr(), o.ToBool());
                }
                break;
            case Logic.LogicGame.EventType.PlayEffectOnce:
                PlayEffectOnce(o.ToStr());
                break;
            case Logic.LogicGame.EventType.ClearMoveOffset:
                mClearMoveOffsetFlag = true;
                break;
            case Logic.LogicGame.EventType.ShowEnterGameEffect:
                ShowEnterGameEffect();
                break;
        }
        // The game-mode handler only sees events that arrive while a body exists.
        if (mViewGameModeAction != null)
        {
            mViewGameModeAction.MapObjEventCallBack(eventType, o);
        }
    }

    /// <summary>
    /// Only the local player's buffs reach the UI; the payload is passed as an IBuff, and becomes
    /// null if it is not one.
    /// </summary>
    private void DispatchEventToUI(string eventType, object obj)
    {
        if (mViewGame.MyViewActor == this)
        {
            GameDispatcher.Dispatch(eventType, obj as Logic.IBuff);
        }
    }

    /// <summary>
    /// Reads a comma-separated string: effect name, then an optional duration (default 1), an
    /// optional Bip_ bone, and an optional x#y#z offset. An unknown or missing bone falls back to
    /// ExtraTran.
    /// </summary>
    protected void PlayEffectOnce(string effectParam)
    {
        string[] array = effectParam.Split(',');
        if (array.Length != 0)
        {
            float delay = 1f;
            Transform transform = null;
            Vector3 offset = Vector3.zero;
            if (array.Length > 1)
            {
                // If parsing fails, TryParse sets the duration to 0.
                float.TryParse(array[1], out delay);
            }
            if (array.Length > 2)
            {
                mSkin.mBipDic.TryGetValue(array[2], out transform);
            }
            if (array.Length > 3)
            {
                string[] array2 = array[3].Split('#');
                // The offset needs three '#'-separated numbers, or float.Parse throws.
                offset = new Vector3(float.Parse(array2[0]), float.Parse(array2[1]), float.Parse(array2[2]));
            }
            if (transform == null)
            {
                transform = ExtraTran;
            }
            Effect.ShowEffectOnce(array[0], transform, delay, offset);
        }
    }

    /// <summary>
    /// Destroys the looping effect stored for this buff, if there is one.
    /// </summary>
    private void BuffEffectRemove(Logic.IBuff buff)
    {
        for (int i = 0; i < buff.Cfg.Effect.Length; i++)
        {
            if (mBuffEffectDic.ContainsKey(buff))
            {
                mBuffEffectDic[buff].Destroy();
            }
        }
    }

    /// <summary>
    /// Each configured entry is either a bare effect name, shown on ExtraTran, or "name,bone",
    /// shown on that bone or on ExtraTran when the bone is unknown. Because one effect is kept per
    /// buff, each later entry destroys the previous entry's effect and replaces it.
    /// </summary>
    private void BuffEffectAdd(Logic.IBuff buff)
    {
        for (int i = 0; i < buff.Cfg.Effect.Length; i++)
        {
            if (mBuffEffectDic.ContainsKey(buff))
            {
                mBuffEffectDic[buff].Destroy();
            }
            if (buff.Cfg.Effect[i].IndexOf(',') == -1)
            {
                mBuffEffectDic[buff] = Effect.ShowEffectLoop(buff.Cfg.Effect[i], ExtraTran);
            }
            else
            {
                string[] array = buff.Cfg.Effect[i].Split(',');
                mSkin.mBipDic.TryGetValue(array[1], out Transform value);
                if (value == null)
                {
                    value = ExtraTran;
                }
                mBuffEffectDic[buff] = Effect.ShowEffectLoop(array[0], value);
            }
        }
    }

    /// <summary>
    /// Cancels the entrance timer and the balance timers, disposes the owned skins and destroys any
    /// buff effects still stored.
    /// </summary>
    public override void Dispose()
    {
        TimerManager.RemoveTimeOut(mBornEffectTimerId);
        if (mSkinFP != null)
        {
            mSkinFP.Dispose();
        }
        if (mSkinTP != null)
        {
            mSkinTP.Dispose();
        }
        if (mSkinSceneItem != null)
        {
            mSkinSceneItem.Dispose();
        }
        // mSkin is nulled here as well, so the base Dispose finds no skin to dispose again.
        mSkin = (mSkinFP = (mSkinTP = (mSkinSceneItem = null)));
        mPosTween = null;
        for (int i = 0; i < mBalanceDelayTimerIdList.Count; i++)
        {
            TimerManager.RemoveTimeOut(mBalanceDelayTimerIdList[i]);
        }
        foreach (var current in mBuffEffectDic)
        {
            if (current.Value != null)
            {
                current.Value.Destroy();
            }
        }
        mBuffEffectDic.Clear();
        mViewGameModeAction = null;
        base.Dispose();
    }

    /// <summary>
    /// AI-controlled players get no QTE display or sound.
    /// </summary>
    public void StartQTE(Logic.Actor.QuickTimeEventStruct qteStruct)
    {
        if (!Actor.Player.IsAI)
        {
            mViewQte.StartQTE(qteStruct);
            SoundManager.Instance.PlayUISound("Battle/Common/aud_qte");
        }
    }

    public void CancelQTE()
    {
        mViewQte.Interupt();
    }

    /// <summary>
    /// Resolves a running QTE at the indicator's current position; otherwise it does nothing.
    /// </summary>
    public void SetQTEResult()
    {
        if (mViewQte.IsInQTE)
        {
            mViewQte.SetAimZoneResult(mViewQte.CurPos);
        }
    }

    public void AddBehaviorScoreTips(Logic.BehaviourScoreStruct param)
    {
        GameDispatcher.Dispatch("credit_tip_add", param);
    }

    public virtual void PlayAnimBeforeSkill(ConfigSkillCastLine cfg)
    {
    }
}
