/// <summary>
/// Renders a dropped item. The local player who owns it sees the owner model, and every other
/// player sees the other model. The skin is chosen each time LoadSkin runs, and the position
/// follows the logic object through mPosTween, which is restarted each logic frame and read each
/// render frame.
/// </summary>
internal class ViewDropItem : ViewObject
{
    public ViewDropItem(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        mCfg = DropItem.Cfg;

        if (mCfg != null && !string.IsNullOrEmpty(mCfg.OwnerModel))
        {
            mOwnerSkin = new Skin(mCfg.OwnerModel, mViewGame.LayerDropItems);
        }

        if (mCfg != null && !string.IsNullOrEmpty(mCfg.OtherModel))
        {
            mOtherSkin = new Skin(mCfg.OtherModel, mViewGame.LayerDropItems);
        }
        mPosTween = new SimpleTweenPos();
    }

    public override void LoadSkin()
    {
        // The previous skin is deactivated before it is swapped out, so switching between the
        // owner and other models leaves only one visible.
        if (mSkin != null)
        {
            mSkin.DeactiveSkin();
        }

        if (mViewGame.MyViewActor.Actor == DropItem.Owner && mOwnerSkin != null)
        {
            mSkin = mOwnerSkin;
        }
        else
        {
            // This branch is also taken when the owner model is missing. If OtherModel was empty
            // too, mSkin is null and an empty skin is made below.
            mSkin = mOtherSkin;
        }

        base.LoadSkin();
        if (mSkin == null)
        {
            mSkin = Skin.CreateEmpty(DropItem.Cfg.Id, mViewGame.LayerDropItems);
            OnSkinLoaded();
        }
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        Body.position = mMapObj.Pos.ToVector3();
        mPosTween.Start(mMapObj.Pos.ToVector3(), mMapObj.Pos.ToVector3(), SimpleTweenMethod.Liner, -1);
        CastCahceEvent(this);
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
        // The body is written only when the tween value differs from its position, which skips
        // needless transform writes once the tween has settled.
        if (Body != null && mPosTween.CurValue != Body.position)
        {
            UpdatePosition();
        }
    }

    protected virtual void StartTweenPosition()
    {
        UnityEngine.Vector3 pos = mMapObj.Pos.ToVector3();
        if (Body.position == UnityEngine.Vector3.zero)
        {
            Body.position = pos;
            mPosTween.Start(Body.position, pos, SimpleTweenMethod.Liner, -1);
        }
        else
        {
            if (mPosTween.CurValue != Body.position)
            {
                Body.position = mPosTween.CurValue;
            }
            mPosTween.Start(Body.position, pos, SimpleTweenMethod.Liner, -1);
        }
    }

    protected virtual void UpdatePosition()
    {
        Body.position = mPosTween.CurValue;
    }

    private Logic.IDropItem DropItem
    {
        get { return mMapObj as Logic.IDropItem; }
    }

    private ConfigDropItemLine mCfg;
    private Skin mOwnerSkin;
    private Skin mOtherSkin;
    protected SimpleTweenPos mPosTween;
}
