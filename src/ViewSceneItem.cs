/// <summary>
/// Base view for scene items. It builds the skin from the item's config model, or an empty one if
/// there is none. On load it puts the body on the SceneItem layer, snaps it to the logic position
/// and direction, caches its Animation, and registers any DistanceVisible component with ViewGame.
/// </summary>
internal class ViewSceneItem : ViewObject
{
    public Logic.ISceneItem SceneItem
    {
        get { return mMapObj as Logic.ISceneItem; }
    }

    public ViewSceneItem(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        ConfigSceneItemLine cfg = obj.SceneItem.Cfg;
        if (cfg != null && !string.IsNullOrEmpty(cfg.Model))
        {
            mSkin = new Skin(cfg.Model, mViewGame.LayerSceneItems);
        }
        mPosTween = new SimpleTweenPos();
    }

    public override void LoadSkin()
    {
        base.LoadSkin();
        if (mSkin == null)
        {
            mSkin = Skin.CreateEmpty(SceneItem.Cfg.Id, mViewGame.LayerSceneItems);
            OnSkinLoaded();
        }
    }

    protected override void OnSkinLoaded()
    {
        mSkin.mBody.SetLayer(Layer.SceneItem);
        base.OnSkinLoaded();
        UpdatePosAndDirNow();
        Body.position = mMapObj.Pos.ToVector3();
        mPosTween.Start(mMapObj.Pos.ToVector3(), mMapObj.Pos.ToVector3(), SimpleTweenMethod.Liner, -1);
        // mAnimation stays null when the prefab has no Animation component, which is why
        // ViewCloset checks it before playing.
        mAnimation = Body.GetComponent<UnityEngine.Animation>();
        DistanceVisible distanceVisible = Body.GetComponent<DistanceVisible>();
        if (distanceVisible)
        {
            mViewGame.AddDistanceVisibleObj(distanceVisible);
        }
    }

    protected SimpleTweenPos mPosTween;

    public UnityEngine.Animation mAnimation;
}
