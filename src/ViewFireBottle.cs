/// <summary>
/// Moves a thrown bottle. Before it is fired, it is pinned to the owning killer's left hand bone.
/// Once its status is Fire, it follows the tween inherited from ViewBullet.
/// </summary>
internal class ViewFireBottle : ViewBullet
{
    public ViewFireBottle(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
    }
    protected override void UpdatePosition()
    {
        if (Bullet.Status == Logic.BulletStatus.Fire)
        {
            if ((Bullet.Owner != null) && !Bullet.Owner.Removed)
            {
                ViewKiller viewOwner = Bullet.Owner.GetView<ViewKiller>();
                // As in UpdateThrowPos, viewOwner is checked for null before use.
                if (viewOwner != null && viewOwner.CurPv == PersionView.FP)
                {
                    // The layer check means the reset to the Default layer and zero rotation
                    // happens once, on the first frame after firing, not on every frame.
                    if (Body != null && Body.gameObject.layer != Layer.Default)
                    {
                        Body.SetLayer(Layer.Default);
                        Body.eulerAngles = UnityEngine.Vector3.zero;
                    }
                }
            }
            base.UpdatePosition();
        }
        else
        {
            UpdateThrowPos();
        }
    }

    public void UpdateThrowPos()
    {
        if (Body != null)
        {
            if ((Bullet.Owner != null) && !Bullet.Owner.Removed)
            {
                ViewKiller viewOwner = Bullet.Owner.GetView<ViewKiller>();
                if (viewOwner != null)
                {
                    if (viewOwner.CurPv == PersionView.FP)
                    {
                        // In first person the bottle moves to the FPCamera layer and turns 180
                        // degrees, but only when the layer differs, so the change is not repeated
                        // each frame.
                        if (Body != null && Body.gameObject.layer != Layer.FPCamera)
                        {
                            Body.SetLayer(Layer.FPCamera);
                            Body.eulerAngles = new UnityEngine.Vector3(0, 180, 0);
                        }
                        Body.position = viewOwner.GetBipTran("Bip_LeftHand").position;
                    }
                    else
                    {
                        // Outside first person, the hand position is used with a local 180-degree
                        // turn.
                        Body.position = viewOwner.GetBipTran("Bip_LeftHand").position;
                        Body.localEulerAngles = new UnityEngine.Vector3(0, 180, 0);
                    }
                }
            }
        }
    }
}
