/// <summary>
/// Renders a logic bullet. It builds a skin from the bullet's config model, or an empty one when
/// there is none, and keeps the body hidden until the first logic frame after loading.
/// LogicFrameUpdate restarts mPosTween from where the body currently is to the latest logic
/// position, and Update copies the tween's current value to Body on every render frame. Events that
/// arrive before Body exists are stored with SaveCacheEvent and passed on through CastCahceEvent
/// once OnSkinLoaded runs. Hit and explode events spawn effects, and a throw event snaps the body
/// and resets the tween.
/// </summary>
internal class ViewBullet : ViewObject
{
    public Logic.IBullet Bullet
    {
        get { return mMapObj as Logic.IBullet; }
    }

    public ViewBullet(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        ConfigBulletLine cfg = obj.Bullet.Cfg;
        if (cfg != null && !string.IsNullOrEmpty(cfg.Model))
        {
            mSkin = new Skin(cfg.Model, mViewGame.LayerBullets);
        }
        mPosTween = new SimpleTweenPos();
    }

    public override void LoadSkin()
    {
        base.LoadSkin();
        // No model in the config means the constructor built no skin, so an empty skin is made
        // here and OnSkinLoaded is called directly to run the same setup.
        if (mSkin == null)
        {
            mSkin = Skin.CreateEmpty(Bullet.Cfg.Id, mViewGame.LayerBullets);
            OnSkinLoaded();
        }
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        Body.gameObject.TrySetActive(false);
        Body.position = mMapObj.Pos.ToVector3();
        Body.forward = mMapObj.CurDir.ToVector3();
        // Start and end are the same, so the tween holds still at the spawn point until the first
        // logic frame gives it a target.
        mPosTween.Start(mMapObj.Pos.ToVector3(), mMapObj.Pos.ToVector3(), SimpleTweenMethod.Liner, -1);
        CastCahceEvent(this);
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
        base.MapObjEventCallBack(eventType, o);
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
            case Logic.LogicGame.EventType.BulletHit:
                {
                    ConfigBulletLine cfg = (ConfigBulletLine)o.ToObj();
                    Effect.ShowEffectOnce(cfg.HitEffect, mViewGame.LayerEffects, 3, mMapObj.Pos.ToVector3());
                }
                break;
            case Logic.LogicGame.EventType.BulletExplore:
                {
                    SoundManager.Instance.PlayFxSoundAtPos(Body.position, "Battle/Killer/aud_bottleExplode");
                    ConfigBulletLine cfg = (ConfigBulletLine)o.ToObj();
                    Effect.ShowEffectOnce(cfg.ExploreEffect, mViewGame.LayerEffects, 3, mMapObj.Pos.ToVector3());
                }
                break;
            case Logic.LogicGame.EventType.BulletThrow:
                UpdatePosAndDirNow();
                mPosTween.Start(mMapObj.Pos.ToVector3(), mMapObj.Pos.ToVector3(), SimpleTweenMethod.Liner, -1);
                break;
        }
    }

    public override void LogicFrameUpdate()
    {
        base.LogicFrameUpdate();
        if (Body == null)
        {
            return;
        }
        Body.gameObject.TrySetActive(true);
        StartTweenPosition();
    }

    public override void Update()
    {
        base.Update();
        if (Body != null)
        {
            UpdatePosition();
        }
    }

    protected virtual void StartTweenPosition()
    {
        UnityEngine.Vector3 pos = mMapObj.Pos.ToVector3();
        // A body still at the origin counts as not yet placed and is snapped to the logic
        // position. Otherwise the move starts from the tween's current value, so a bullet heading
        // from (1,0,0) toward (2,0,0) carries on smoothly instead of jumping.
        if (Body.position == UnityEngine.Vector3.zero)
        {
            Body.position = pos;
            mPosTween.Start(Body.position, pos, SimpleTweenMethod.Liner, -1);
        }
        else
        {
            Body.position = mPosTween.CurValue;
            mPosTween.Start(Body.position, pos, SimpleTweenMethod.Liner, -1);
        }
    }

    protected virtual void UpdatePosition()
    {
        Body.position = mPosTween.CurValue;
    }

    protected SimpleTweenPos mPosTween;
}
