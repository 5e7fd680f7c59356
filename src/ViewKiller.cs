/*
 * Presents the logic-side killer actor on the client, deriving rotation, animator state,
 * materials, stealth fading, spotlight, sounds and camera moves from the shared map object.
 * LogicFrameUpdate runs once per logic frame: it restarts the third-person rotation tween toward
 * the sight direction, then updates animator parameters, the spotlight, the material and the input
 * ban. Update runs every rendered frame, samples the rotation and alpha tweens and steers the
 * movement blend values. Logic events arrive through MapObjEventCallBack, which hands each one to
 * a handler that plays animations, sounds and camera animations depending on whether the view is
 * first-person or third-person. Sound anchors and the spotlight are created when the skin loads or
 * the person view changes.
 */
using System;
using DG.Tweening;
using Logic;
using UnityEngine;

// 优化工作：尽可能不要在Update里LogicPosToViewPos(MapObj.Pos)，别的地方也一样

/// <summary>
/// 屠夫静态View
/// </summary>
class ViewKiller : ViewActor
{
    /// <summary>
    /// Casts the shared map object to IKiller; the cast yields null when the object does not
    /// implement it.
    /// </summary>
    public IKiller Killer
    {
        get { return mMapObj as IKiller; }
    }

	/// <summary>
	/// Created only when the skin loads in third-person with ExtraTran present, so it may stay
	/// null; the wanted state is kept in mSpotLightEnabled and applied when the light is created.
	/// </summary>
	UnityEngine.Light mSpotLight;
	public bool SpotLightEnabled
	{
		get { return mSpotLightEnabled;	}
		set
		{
			// Returning early on an unchanged value lets LogicUpdateMove assign this every logic
			// frame without touching the Light component each time.
			if( value == mSpotLightEnabled ) return;

			mSpotLightEnabled = value;
			if( mSpotLight != null ) mSpotLight.enabled = value;
		}
	}
	bool mSpotLightEnabled = true;

	/// <summary>
	/// Smoothed movement blend parameters, kept across frames so UpdateAnim can step them toward
	/// their targets gradually.
	/// </summary>
	float dirLeftRight;
	float dirForwardBack;


	/// <summary>
	/// Renderer alpha during stealth; starts as a constant tween from 1 to 1.
	/// </summary>
	SimpleTweenFloat mAlphaTween;
	/// <summary>
	/// Third-person body rotation: LogicFrameUpdate restarts it toward the sight direction and
	/// Update samples it every rendered frame, smoothing turns between logic frames.
	/// </summary>
	SimpleTweenRotation mRotationTween;

	public ViewKiller( ViewGame viewGame, IMapObj obj )
		: base( viewGame, obj )
	{
		mRotationTween = new SimpleTweenRotation();
		
		mAlphaTween = new SimpleTweenFloat();
		mAlphaTween.Start( 1, 1, SimpleTweenMethod.Liner, -1 );
		// Skins[0] becomes mSkinTP and Skins[1] mSkinFP; both share the first WeaponModel entry,
		// or null when that list is null or empty.
		ConfigItemHeroSkinLine skin = mMapObj.Actor.CfgSkin;
		string weaponPrefab = null;
		if( skin.WeaponModel != null && skin.WeaponModel.Length > 0 )
			weaponPrefab = skin.WeaponModel[0];
		mSkinTP = new Skin( skin.Skins[0], weaponPrefab, mViewGame.LayerActors );
		mSkinFP = new Skin( skin.Skins[1], weaponPrefab, mViewGame.LayerActors );

		footStepTime = (float)ConfigMgr.GetTextCfg<ConfigFightMisc>()[ "KillerFootStep" ].ValueDouble;
		// Random.Range with int arguments excludes the upper bound, so the clip suffix is 1 to 4.
		footStepClip = string.Format( "{0}{1}", "Battle/Killer/aud_footstep", UnityEngine.Random.Range( 1, 5 ) );

		ConfigFightMisc fightMiscCfg = ConfigMgr.FightMisc;
		// Reference animation durations and walk speed; LogicUpdateAnim divides them against the
		// actor's live values to scale animator speed.
		mKillerWalkAnimationSpeed = fightMiscCfg[ "KillerWalkAnimationSpeed" ].ValueDouble;
		mKillerAttackBackSwingAnimationTime = fightMiscCfg[ "AttackBackSwingAnimationTime" ].ValueDouble;
		mKillerAttackMissBackSwingAnimationTime = fightMiscCfg[ "AttackMissBackSwingAnimationTime" ].ValueDouble;
		mKillerAttackWallBackSwingAnimationTime = fightMiscCfg[ "AttackWallBackSwingAnimationTime" ].ValueDouble;
	}

	public override void LogicFrameUpdate()
	{
		base.LogicFrameUpdate();	// 放在前面，里面LogicPosToViewPos

		// Body stays null until the skin has loaded, and every step below needs it.
		if( Body == null ) return;

		// 更新朝向
		Quaternion tryRot = Quaternion.LookRotation( mMapObj.Actor.SightDir.ToVector3() );
		if( mCurPv == PersionView.TP )
		{
			Vector3 eulerAngles = tryRot.eulerAngles;
			// Zeroing the pitch keeps only yaw, so the third-person body stays upright when the
			// sight direction points up or down.
			eulerAngles.x = 0;

			// Snapping Body to the tween's current value before restarting makes the new tween
			// begin exactly where the body is, so an unfinished turn continues instead of jumping.
			Body.rotation = mRotationTween.CurValue;
			mRotationTween.Start( Body.rotation, Quaternion.Euler(eulerAngles), SimpleTweenMethod.Liner, -1 );
		}

		LogicUpdateAnim();
		LogicUpdateMove();
		UpdateMaterial();
		UpdateGameHide();
	}

	public bool GameHideStandBy = false;

	/// <summary>
	/// In GameHide mode, the local player's killer view has input banned while the mode's process
	/// id is Init and unbanned once it moves on; views of other actors never touch the ban.
	/// </summary>
	void UpdateGameHide()
	{
		ViewGame vg = Driver.singleton.mViewGame;
		if( vg.Game.CurGameMode is GameHide )
		{
			GameHide gh = vg.Game.CurGameMode as GameHide;
			if( gh.CurProcess.id == "Init" && vg.MyViewActor == this )
			{
				vg.Input.BanInput = true;
			}
			else
			{
				if( vg.Input.BanInput && vg.MyViewActor == this )
					vg.Input.BanInput = false;
			}
		}
	}

	// 屠夫文档 3.2.10
	void UpdateMaterial()
	{
		// Without a local player there is no viewpoint, so the current material is kept.
		if( mViewGame.MyViewActor == null ) return;

		IActor self = mViewGame.MyViewActor.Actor;
		// Checks run in priority order and return on the first match: stealth, then X-ray
		// proximity, then the default material.
		if( mViewGame.MyViewActor.IsKiller )
		{
			if( Killer.Stealthing )
			{
				SetMaterial( "Stealth" );
				return;
			}

			// A killer viewer sees another killer in green X-ray when within that killer's
			// BeKillerXRayRadius; the local killer's own body skips this check.
			if( self != Actor )
			{
				if( Actor.Prop.BeKillerXRayRadius > 0 )
				{
					V3 p = self.Pos;
					if( p.Distance( Actor.Pos ) <= Actor.Prop.BeKillerXRayRadius )
					{
						SetMaterial( "XRay_Green" );
						return;
					}
				}
			}

			// The default material is not restored while RongJie is current, so that material is
			// left in place here.
			if( CurMaterialName() != "RongJie" )
			{
				SetMaterial( null );
			}
		}
		else if( mViewGame.MyViewActor.IsSurvivor )
		{
			if( Killer.Stealthing )
			{
				SetMaterial( "Stealth" );
				return;
			}

			if( self.Prop.KillerXRayRadius > 0 )
			{
				V3 p = self.Pos;
				// The survivor's radius is scaled by a percentage factor: radius 20 with factor
				// 150 gives a reach of 20 * 150 / 100 = 30.
				if( p.Distance( Actor.Pos ) <= self.Prop.KillerXRayRadius * self.Prop.KillerXRayRadiusFactor / 100 )
				{
					SetMaterial( "XRay_Green" );
					return;
				}
			}

			// Any positive FearBy2Killer shows the killer red regardless of distance.
			if( self.IsSurvivor && self.Prop.FearBy2Killer > 0 )
			{
				SetMaterial( "XRay_Red" );
				return;
			}

			if( Actor.Prop.BeSurvivorXRayRadius > 0 )
			{
				if( self.Pos.Distance( Actor.Pos ) <= Actor.Prop.BeSurvivorXRayRadius )
				{
					SetMaterial( "XRay_Green" );
					return;
				}
			}

			SetMaterial( null );
		}
	}

	protected override void OnChangeSkinPersionView( PersionView prevPv, PersionView pv )
	{
		base.OnChangeSkinPersionView( prevPv, pv );
		// The base handling runs even for an unchanged view; only the extra work below is skipped.
		if( prevPv == pv ) return;

		if( prevPv == PersionView.FP )
		{
			// Leaving first-person stops any camera animation still playing.
			if( mViewGame.SceneCamera.IsCameraAnimPlaying() )
				mViewGame.SceneCamera.StopCameraAnim();
		}

		// First-person footstep and sound anchors are made once, on the first switch to
		// first-person, parented to ExtraTran at zero offset so sounds follow it; later switches
		// reuse them.
		if( mCurPv == PersionView.FP && ExtraTran != null )
		{
			if( mFootStep == null )
			{
				mFootStep = new GameObject( "footStep" );
				mFootStep.transform.SetParent( ExtraTran, false );
				mFootStep.transform.localPosition = Vector3.zero;
			}
		}

		if( mCurPv == PersionView.FP && ExtraTran != null )
		{
			if( mSoundFxFP == null )
			{
				mSoundFxFP = new GameObject( "SoundFxFP" );
				mSoundFxFP.transform.SetParent( ExtraTran, false );
				mSoundFxFP.transform.localPosition = Vector3.zero;
			}
		}
		if( mCurPv == PersionView.FP && ExtraTran != null )
		{
			if( mSoundFxFP2 == null )
			{
				mSoundFxFP2 = new GameObject( "SoundFxFP2" );
				mSoundFxFP2.transform.SetParent( ExtraTran, false );
				mSoundFxFP2.transform.localPosition = Vector3.zero;
			}
		}
	}

	protected override void OnSkinLoaded()
	{
		// The layer is chosen before the base handler runs: FPCamera layer in first-person, Killer
		// layer otherwise.
		ExtendFuncHelper.SetLayer( mSkin.mBody,
			mCurPv == PersionView.FP ? Layer.FPCamera : Layer.Killer );
		base.OnSkinLoaded();

		// Third-person spotlight and sound anchors are created each time the skin loads in
		// third-person with ExtraTran present.
		if( mCurPv == PersionView.TP && ExtraTran != null )
		{
			mSpotLight = new GameObject( "spotlight" ).AddComponent<UnityEngine.Light>();
			mSpotLight.transform.SetParent( ExtraTran, false );
			mSpotLight.renderMode = LightRenderMode.ForcePixel;
			mSpotLight.type = LightType.Spot;
			mSpotLight.bounceIntensity = 0;
			mSpotLight.color = Color.red;
			// The red spotlight lights only buildings and survivors; it sits 2 units up and 1.5
			// back from ExtraTran, tilted 28 degrees downward.
			mSpotLight.cullingMask = Layer.Mask_Building | Layer.Mask_Survivor;
			mSpotLight.range = 15;
			mSpotLight.spotAngle = 42;
			mSpotLight.intensity = 8;
			mSpotLight.transform.localPosition = new Vector3( 0, 2, -1.5f );
			mSpotLight.transform.rotation = Quaternion.Euler( 28, 0, 0 );
			// Applies the state remembered while no light existed.
			mSpotLight.enabled = mSpotLightEnabled;

			mSoundFxTP = new GameObject( "SoundFxTP" );
			mSoundFxTP.transform.SetParent( ExtraTran, false );
			mSoundFxTP.transform.localPosition = Vector3.zero;

			mSoundFxTP2 = new GameObject( "SoundFxTP2" );
			mSoundFxTP2.transform.SetParent( ExtraTran, false );
			mSoundFxTP2.transform.localPosition = Vector3.zero;

		}

		if( Body )
		{
			CastCahceEvent( this );
		}
	}

	protected override void UpdatePosAndDirNow()
	{
		// After the base snaps position and direction, the move offset is cleared and, for the
		// local player, the first-person camera takes the body's angles.
		base.UpdatePosAndDirNow();
		mMoveOffset = Vector3.zero;
		if( mViewGame.MyViewActor != null )
		{
			if( mViewGame.MyViewActor == this )
			{
				mViewGame.FPCamera.SetEulerAngles( Body.eulerAngles );
			}
		}
		// Restarting with equal start and end values gives a zero-length turn, so Update does not
		// pull the snapped body back toward an older target.
		if( CurPv == PersionView.TP )
		{
			// 一定要保证Body先设置完方向
			mRotationTween.Start( Body.rotation, Body.rotation, SimpleTweenMethod.Liner, -1 );
		}
	}

	// Called in Mono thread
	// Important: Call TweenLerp Here
	public override void Update()
	{
		base.Update();

		if( Body == null ) return;

		if( mCurPv == PersionView.TP )
		{
			// Third-person: the body follows the tween each rendered frame. First-person: with
			// direction locked and no camera animation playing, the camera eases toward the sight
			// direction.
			Body.rotation = mRotationTween.CurValue;
		}
		else
		{
			if( mMapObj.Actor.IsLockCurDir && !mViewGame.SceneCamera.IsCameraAnimPlaying() )
			{
				Quaternion tryRot = Quaternion.LookRotation( mMapObj.Actor.SightDir.ToVector3() );
				mViewGame.SceneCamera.LookTowardLerp( tryRot.eulerAngles, -1 );
			}
		}

		UpdateAnim();
		UpdateStealth();
	}

	float footStepTime;
	string footStepClip = "";
	float moveTime;
	/// <summary>
	/// Moving time accumulates and a step sound plays whenever it exceeds footStepTime, then
	/// restarts from 0; with footStepTime 0.4 at 60 fps a step plays about every 25 moving frames.
	/// Time is kept, not reset, while standing still.
	/// </summary>
	private void UpdateFootStep()
	{
		if( IsMoving && mFootStep != null )
		{
			moveTime += Time.deltaTime;
			if( moveTime > footStepTime )
			{
				moveTime = 0;
                if (mFootStep.activeInHierarchy && !string.IsNullOrEmpty(footStepClip))
                {
                    SoundManager.Instance.PlayFxSound(mFootStep, footStepClip);
				}
			}
		}
	}

	/// <summary>
	/// The TP pair is created in OnSkinLoaded, the FP pair and footstep anchor in
	/// OnChangeSkinPersionView; each stays null until then.
	/// </summary>
	private GameObject mSoundFxTP;
	private GameObject mSoundFxTP2;
	private GameObject mSoundFxFP;
	private GameObject mSoundFxFP2;
	private GameObject mFootStep;

	void UpdateStealth()
	{
		if( Killer.Stealthing )
		{
			// While the logic end time is still ahead, the fade is re-aimed every frame from the
			// current alpha toward StealthValue over the remaining seconds: alpha 1 toward 0.2
			// with 0.5 s left changes by 0.8 over 0.5 s.
			double seconds = Killer.StealthTweenEndTime - mViewGame.Game.GameTime;
			if( seconds > 0 )
				mAlphaTween.Start( mAlphaTween.CurValue, (float)Killer.StealthValue,
					SimpleTweenMethod.Liner, (float)seconds );

			if( !mAlphaTween.IsFinish )
			{
				for( int i = 0; i < mSkin.mRenderers.Length; i++ )
				{
					if( mSkin.mRenderers[i] == null ) continue;

					// In Unity, Renderer.material gives each renderer its own material instance,
					// so the alpha is set per renderer.
					var p = mSkin.mRenderers[i].material;
					p.SetFloat( "_alpha", mAlphaTween.CurValue );
				}
			}
		}
	}

	// Update中更新动画
	void UpdateAnim()
	{
		Animator anim = mSkin.mAnimator;
		if( anim != null )
		{
			// 如果挂上了人
			if( Killer.CatchingSurvivor != null && Killer.CatchingSurvivor.GetView<ViewSurvivor>() != null )
			{
				// A carried survivor copies the body's local rotation every rendered frame.
				Killer.CatchingSurvivor.GetView<ViewSurvivor>().UpdateLiftedRot( Body.localEulerAngles );
			}

			if( IsMoving )
			{
				// Blend values come from the angle between the actor's facing and the direction
				// from the rendered body to the logic position. Moving straight ahead gives angle
				// 0, targets 0 left-right and 1 forward-back; a 90 degree sideways move gives ±1
				// and 0, with the sign from the cross product's y.
				Vector3 tempV3 = Vector3.zero;
				tempV3 = mMapObj.Actor.CurDir.ToVector3();
				Vector3 dir1 = tempV3.normalized;
				
				Vector3 dir2 = ( MapObj.Pos.ToVector3() - Body.position ).normalized;
				float saDir = Vector3.Angle( dir1, dir2 );
				int sign = Vector3.Cross( dir1, dir2 ).y < 0 ? -1 : 1;

				float sinDir = Mathf.Sin( saDir * Mathf.Deg2Rad );
				float cosDir = Mathf.Cos( saDir * Mathf.Deg2Rad );

				// MoveTowards limits change to 5 per second, so a swing from 0 to 1 takes 0.2 s.
				dirLeftRight = Mathf.MoveTowards( dirLeftRight, IsMoving ? sign * sinDir : 0, 5 * Time.deltaTime );
				dirForwardBack = Mathf.MoveTowards( dirForwardBack, IsMoving ? cosDir : 0, 5 * Time.deltaTime );

				anim.SetFloat( "dirLeftRight", dirLeftRight );
				anim.SetFloat( "dirForwardBack", dirForwardBack );
				if( Killer.CatchingSurvivor != null && Killer.CatchingSurvivor.GetView<ViewSurvivor>() != null )
				{
					Killer.CatchingSurvivor.GetView<ViewSurvivor>().UpdateLiftedPos( Body.position );

					// The carried survivor follows the body position and mirrors the blend values,
					// except when this is the local player viewing in first-person.
					if( mViewGame.MyViewActor != this || mViewGame.MyViewActor.CurPv != PersionView.FP )
						Killer.CatchingSurvivor.GetView<ViewSurvivor>().SyncCatchingDir( dirLeftRight, dirForwardBack );
				}
			}
		}
	}

	protected override void MapObjEventCallBack( LogicGame.EventType eventType, UnionParam other )
	{
		base.MapObjEventCallBack( eventType, other );
		
		if( MapObj == null ) return;
		if( Body == null ) return;
		
		// Events with empty cases, and events not listed, cause no killer-specific reaction here.
		switch( eventType )
		{
			case LogicGame.EventType.GameResult:
				ShowGameResult();
				break;
			case LogicGame.EventType.ActorAttack:
				Attack();
				break;
			case LogicGame.EventType.ActorLeave:
				PlayerLeave();
				break;
			case LogicGame.EventType.ActorAttackSuccess:
				AttackSuccess();
				break;
			case LogicGame.EventType.ActorAttackFail:
				AttackFail();
				break;
			case LogicGame.EventType.ActorAttackComplete:
				AttackComplete();
				break;
			case LogicGame.EventType.ActorBeHit:
				break;
			case LogicGame.EventType.ActorCatch:
				Catch();
				break;
			case LogicGame.EventType.ActorCatchFinish:
				break;
            case LogicGame.EventType.ActorClosetCatch:
                ClosetCatch();
                break;
            case LogicGame.EventType.ActorPutDownWood:
				break;
			case LogicGame.EventType.ActorCrossWood:
				break;
			case LogicGame.EventType.ActorMove:
				break;
			case LogicGame.EventType.ActorStartMove:
				break;
			case LogicGame.EventType.ActorEndMove:
				break;
			case LogicGame.EventType.ActorCrossWindow:
				CrossWindow();
				break;
			case LogicGame.EventType.ActorBreakFireworksMachine:
				BreakFireworksMachine();
				break;
			case LogicGame.EventType.ActorBreakWood:
                BreakWood();
				break;
			case LogicGame.EventType.ActorFearChange:
				break;
			case LogicGame.EventType.ActorDie:
				break;
			case LogicGame.EventType.ActorFallDownStun:
				ActorFallDownStun();
				break;
			case LogicGame.EventType.OpenCloset:
				OpenCloset();
				break;
			case LogicGame.EventType.ActorThrowFireBottle:
				ThrowFireBottle();
				break;
			case LogicGame.EventType.WoodStun:
				Stun();
				break;
			case LogicGame.EventType.KillerLockSurvivor:
				// The bool payload tells a lock starting from a lock ending.
				OnKillerLockSurvivor( other.ToBool() );
				break;
			case LogicGame.EventType.InPursuitStage:
				PlayBGM();
				break;
			case LogicGame.EventType.OutPursuitStage:
				StopBGM();
				break;
			case LogicGame.EventType.BeginStealth:
				BeginStealth( other.ToBool() );
				break;
			case LogicGame.EventType.PlayEffectOnce:
				break;
		}
	}

	private void BeginStealth( bool enter )
	{
		// Entering plays the enter animation and effects, leaving the exit ones; first-person gets
		// a hand-attached effect plus a second effect, third-person a single effect.
		if( enter )
		{
			if( mSkin != null )	mSkin.PlayAnim( AnimConst.STEAL_ENTER );
			if( mCurPv == PersionView.FP )
			{
				PlayEffectOnce( "effect_Bip_LeftHand_stealenter_fp,1.5,Bip_LeftHand" );
				PlayEffectOnce( "effect_stealenter_fp,1.5" );
			}
			else
			{
				PlayEffectOnce( "effect_stealenter,1.5" );
			}
		}
		else
		{
			if( mSkin != null )	mSkin.PlayAnim( AnimConst.STEAL_EXIT );
			if( mCurPv == PersionView.FP )
			{
				PlayEffectOnce( "effect_Bip_LeftHand_stealexit_fp,1.5,Bip_LeftHand" );
				PlayEffectOnce( "effect_stealexit_fp,1.5" );
			}
			else
			{
				PlayEffectOnce( "effect_stealexit,1.5" );
			}
		}
	}

	void ShowGameResult()
	{
		// Only the local player's view dispatches game_end at once; every killer view then shows
		// the result after BalanceDelayTime, keeping the timer id in mBalanceDelayTimerIdList.
		if( mViewGame.MyViewActor == this )
		{
			GameDispatcher.Dispatch( "game_end" );
		}

		mBalanceDelayTimerIdList.Add( TimerManager.SetTimeOut( ConfigMgr.FightMisc[ "BalanceDelayTime" ].ValueFloat, ()=> 
		{
			mViewGame.ShowGameResult( this, false );
		}) );
	}

	private void OnKillerLockSurvivor( bool begin )
	{
		// For the local player, a lock start switches to third-person over 0.3 and plays HOOK from
		// the start in the callback; a lock end returns to first-person. Views of other players
		// only play HOOK when a lock starts.
		if( mViewGame.MyViewActor == this )
		{
			if( begin )
			{
				// Switch to tp camera
				mViewGame.ChangePersionView( PersionView.TP, 0.3f, () =>
				{
					if( Body != null )
					{
						var anim = mSkin.mAnimator;
						if( anim != null )
						{
							anim.Play( AnimConst.HOOK, -1, 0 );
						}
					}
				} );
			}
			else
			{
				// switch to fp camera
				mViewGame.ChangePersionView( PersionView.FP, 0.3f, null );
			}
		}
		else
		{
			if( begin )
			{
				// play anim
				var anim = mSkin.mAnimator;
				if( anim != null )
				{
					anim.Play( AnimConst.HOOK, -1, 0 );
				}
			}
		}
	}

	// Update in LogicFrame;
	// Set Anim Params
	protected void LogicUpdateAnim()
	{
		Animator anim = mSkin.mAnimator;
		if( anim != null )
		{
			// Tracking replays RAISE each logic frame instead of setting the move and holding
			// bools.
			if( Killer.Status == KillerStatus.Tracking )
			{
				anim.Play( AnimConst.RAISE );
			}
			else
			{
				anim.SetBool( "move", IsMoving );
                anim.SetBool("holding", Killer.Catching && !Killer.IsLockCurDir );
			}

			AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo( 0 );
			int hash = info.shortNameHash;
			// In first-person, attack states are read from layer 0; in third-person from layer 1,
			// while move states are always checked on layer 0.
			int subHash = CurPv == PersionView.FP ?
				hash : anim.GetCurrentAnimatorStateInfo( 1 ).shortNameHash;
			// Attack clips are stretched to the logic back-swing: reference 0.8 with a back-swing
			// of 1.0 gives speed 0.8, so the clip lasts 1.0 s, matching the logic wait.
			if( subHash == AnimConst.ATTACK1 )
			{
				anim.speed = (float) (mKillerAttackMissBackSwingAnimationTime / Killer.Prop.AttackMissBackSwingTime );
			}
			else if( subHash == AnimConst.ATTACK2 )
			{
				anim.speed = (float) (mKillerAttackBackSwingAnimationTime / Killer.Prop.AttackBackSwingTime );
			}
			else if( subHash == AnimConst.ATTACK3 )
			{
				anim.speed = (float) (mKillerAttackWallBackSwingAnimationTime / Killer.Prop.AttackWallBackSwingTime );
			}
			else if( hash == AnimConst.MOVE || hash == AnimConst.MOVE11 || hash == AnimConst.MOVE12 )
			{
				// Walk speed is clamped by the ClampKillerWalkSpeed config values, then divided by
				// the reference walk speed: clamped speed 4.4 over reference 4 gives playback
				// speed 1.1.
				anim.speed = (float)(LogicUtil.Clamp( Killer.Prop.WalkSpeed1, ConfigMgr.FightMisc["ClampKillerWalkSpeed"].ValueArray ) / mKillerWalkAnimationSpeed);
			}
			else
			{
				anim.speed = 1;
			}
			
			DeadEyeAnimUpdate();
		}
	}

	private void DeadEyeAnimUpdate()
	{
		// && binds tighter than ||, so this is true when the current action is ActionDeadEyeReady
		// or when DeadEyeWorking is set.
		if( Killer.CurAction != null && Killer.CurAction.ActionMethodName == "ActionDeadEyeReady" ||  Killer.DeadEyeWorking ) 
		{
			if( Killer.DeadEyeWorking ) 
			{
				mSkin.mAnimator.Play( "daylightready" );
			}
			
			// The weapon and body loop effects are created and destroyed together, tracked through
			// the weapon effect alone.
			if( mDeadEyeWeaponEffect == null )
			{
				mDeadEyeWeaponEffect = Effect.ShowEffectLoop( "effect_daylight_weapon1",
				                  GetBipTran( "Bip_WeaponTop" ), Vector3.zero );
				mDeadEyeBodyEffect = Effect.ShowEffectLoop( "effect_daylight_body",
				                                            GetBipTran( "Bip_Chest" ), Vector3.zero );
			}
		}
		else
		{
			if( mDeadEyeWeaponEffect != null )
			{
				mDeadEyeWeaponEffect.Destroy();
				mDeadEyeBodyEffect.Destroy();
				
				mDeadEyeWeaponEffect = null;
				mDeadEyeBodyEffect = null;
			}
		}
		
		mSkin.mAnimator.SetBool( "daylightready", Killer.DeadEyeWorking );
		
		// The UI overlay exists only in first-person while DeadEyeWorking is set; switching view
		// or ending removes it.
		if( Killer.DeadEyeWorking && mCurPv == PersionView.FP )
		{
			if( mDeadEyeUIEffect == null ) {
				mDeadEyeUIEffect = UIEffect.ShowEffect( UIManager.GetPanel<PanelBattle>().mTranUIEffect,
				                                       "UI_daylight", Vector3.zero );
			}
		}
		else
		{
			if( mDeadEyeUIEffect != null )
			{
				mDeadEyeUIEffect.Destroy();
				mDeadEyeUIEffect = null;
			}
		}
	}

	UIEffect mDeadEyeUIEffect;
	Effect mDeadEyeWeaponEffect;
	Effect mDeadEyeBodyEffect;

	void PlayerLeave()
	{
		// Same as ShowGameResult except the result is shown immediately, without the balance
		// delay.
		if( mViewGame.MyViewActor == this )
		{
			GameDispatcher.Dispatch( "game_end" );
		}

		mViewGame.ShowGameResult( this, false );
	}

	// Update in logicframe
	void LogicUpdateMove()
	{
		// A positive SpotLightEnabled property turns the light on; zero or negative turns it off.
		SpotLightEnabled = MapObj.Actor.Prop.SpotLightEnabled > 0;
	}

	double mKillerWalkAnimationSpeed;
	double mKillerAttackBackSwingAnimationTime;
	double mKillerAttackMissBackSwingAnimationTime;
	double mKillerAttackWallBackSwingAnimationTime;


	void Attack()
	{
		// Only reacts in Attack status; while carrying a survivor ATTACK4 replaces ATTACK1, and
		// attackStiff stays true until AttackComplete clears it.
		if( Killer.Status == KillerStatus.Attack )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				int attAnim = Killer.Catching ? AnimConst.ATTACK4 : AnimConst.ATTACK1;
				anim.Play( attAnim, -1, 0 );
				anim.SetBool( "attackStiff", true );

				if( mCurPv == PersionView.FP )
					SoundManager.Instance.PlayMixFxSound( mSoundFxFP, "Battle/Killer/aud_attack", "", false, true);
				else if( mCurPv == PersionView.TP )
					SoundManager.Instance.PlayMixFxSound( mSoundFxTP, "Battle/Killer/aud_attack", "", false, true);
			}

			if( Killer.CatchingSurvivor != null && Killer.CatchingSurvivor.GetView<ViewSurvivor>() != null )
			{
				// The carried survivor mirrors the attack, except when this is the local player in
				// first-person.
				if( mViewGame.MyViewActor != this || mViewGame.MyViewActor.CurPv != PersionView.FP )
					Killer.CatchingSurvivor.GetView<ViewSurvivor>().SyncCatchingAttack();
			}
		}
	}

	void AttackSuccess()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			// hitBody, hitWall and attackStiff are set by the attack handlers and all cleared
			// together in AttackComplete.
			anim.SetBool( "hitBody", true );
		}
	}

	void AttackFail()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			anim.SetBool( "hitWall", true );
			if( mCurPv == PersionView.FP )
			{
				SoundManager.Instance.PlayFxSound( mSoundFxFP2, "Battle/Killer/aud_hitwall");
			}
			else if( mCurPv == PersionView.TP )
			{
				SoundManager.Instance.PlayFxSound( mSoundFxTP2, "Battle/Killer/aud_hitwall");
			}
		}
	}

	void AttackComplete()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			anim.SetBool( "hitBody", false );
			anim.SetBool( "attackStiff", false );
			anim.SetBool( "hitWall", false );
		}
	}

	void BreakWood()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.DESTROY_WOOD, -1, 0 );
			}
			// In first-person the camera first turns toward the logic facing, then plays the
			// matching camera animation; the same pattern repeats in the other action handlers.
			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_breakWood" );
			}
		}
	}
	
	void Stun()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				// Played without a start time, unlike the other handlers, so a FAINT already
				// playing is not restarted.
				anim.Play( AnimConst.FAINT );
				if( mCurPv == PersionView.FP )
					SoundManager.Instance.PlayMixFxSound( mSoundFxFP, "Battle/Killer/aud_stun", "", false, true);
				else if( mCurPv == PersionView.TP )
					SoundManager.Instance.PlayMixFxSound( mSoundFxTP, "Battle/Killer/aud_stun", "", false, true);
			}
			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.StartCameraAnim( "cam_faint" );
			}
			// Snaps the view to the logic position and direction after the stun starts.
			UpdatePosAndDirNow();
		}
	}

	void BreakFireworksMachine()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.BREAK_DEVICE, -1, 0 );
			}
			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_breakDevice" );
			}
		}
	}

	void Catch()
	{
		if( Killer.Catching )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.PICK_UP, -1, 0 );
			}

			if( mViewGame.MyViewActor != null && mViewGame.MyViewActor == this && mCurPv == PersionView.FP )
			{
				// For the local first-person player the body and first-person camera are aligned
				// to the logic facing before the pick-up camera animation starts.
				Body.forward = MapObj.CurDir.ToVector3();
				mViewGame.FPCamera.SetEulerAngles( Body.eulerAngles );
				mViewGame.SceneCamera.StartCameraAnim( "cam_pickUp" );
			}
		}
	}

	void ClosetCatch()
	{
		// Guarded by Catching rather than Body, unlike most handlers.
		if( Killer.Catching )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.OPEN_CLOSET2, -1, 0 );
			}

			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_openCloset2" );
			}
		}
	}

	void OpenCloset()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.OPEN_CLOSET1, -1, 0 );
			}

			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_openCloset1" );
			}
		}
	}

	void CrossWindow()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.CROSS_WINDOW, -1, 0 );
				if( mViewGame.MyViewActor != null && mViewGame.MyViewActor == this )
				{
					// Only the local player hears the window sounds, played as UI sounds rather
					// than from a position.
					SoundManager.Instance.PlayUISound( "Battle/Killer/aud_window1" );
					// 1.2秒后玻璃击碎
					TimerManager.SetTimeOut( 1.2f, ()=>
					{
						// play break window sound
						SoundManager.Instance.PlayUISound( "Battle/Killer/aud_window2" );
					}, false );

				}
			}

			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_crossWindow" );
			}

			// Snaps position and direction once the crossing starts, as Stun does.
			UpdatePosAndDirNow();
		}
	}

	public override void PlayAnimBeforeSkill( ConfigSkillCastLine cfg )
	{
		base.PlayAnimBeforeSkill( cfg );

		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				// Plays the skill's configured lead-in animation after the base handling.
				anim.Play( cfg.BeforeAnim );
			}
		}
	}

	void ThrowFireBottle()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( "throw" );
			}
		}

		// The bottle sound plays even when Body is null.
		if( mCurPv == PersionView.FP )
			SoundManager.Instance.PlayMixFxSound( mSoundFxFP, "Battle/Killer/aud_bottleFire", "", false, true);
		else if( mCurPv == PersionView.TP )
			SoundManager.Instance.PlayMixFxSound( mSoundFxTP, "Battle/Killer/aud_bottleFire", "", false, true);
	}

	void ActorFallDownStun()
	{
		if( Body != null )
		{
			Animator anim = mSkin.mAnimator;
			if( anim != null )
			{
				anim.Play( AnimConst.FAINT2, -1, 0 );
			}
			
			if( mCurPv == PersionView.FP )
			{
				mViewGame.SceneCamera.LookTowardLerp( Quaternion.LookRotation( mMapObj.Actor.CurDir.ToVector3() ).eulerAngles, -1 );
				mViewGame.SceneCamera.StartCameraAnim( "cam_faint2" );
			}
		}
	}

	void PlayBGM()
	{
		// Only the local player's own killer view starts or stops the chase music.
		if( mViewGame.MyViewActor != null && mViewGame.MyViewActor == this )
		{
			AudioManager.PlayBGM( "BGM/aud_chasing" );
		}
	}

	void StopBGM()
	{
		if( mViewGame.MyViewActor != null && mViewGame.MyViewActor == this )
		{
			AudioManager.StopBGM();
		}
	}
}
