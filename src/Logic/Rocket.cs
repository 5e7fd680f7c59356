/*
 * A scene item a survivor can operate once. Operation needs the base checks, a survivor that is
 * not removed, is in Normal or Injured status and has no rocket in use, plus an unused rocket. Use
 * marks it used, turns it to the owner's direction, disables its collider and path block and
 * raises an event.
 */
namespace Logic
{
    class Rocket : SceneItem, IRocket, IMapObj
    {
        bool mIsUsed;
        Survivor mOwner;

        public bool Used { get { return mIsUsed; } }

        public Rocket(LogicGame game) : base(game)
        {
            mBlockTags = PathBlockTag.Rocket;
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Rocket, this);
        }

        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            if (!base.CanOperated(actor, oa, operationType, oaType))
                return false;

            // The as cast gives null for an actor that is not a Survivor, and CheckStatus rejects
            // null.
            if (!CheckStatus(actor as Survivor))
                return false;

            if (mIsUsed)
                return false;

            return true;
        }

        bool CheckStatus(Survivor survivor)
        {
            if (survivor == null || survivor.Removed)
                return false;

            return survivor.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured) && survivor.UsingRocket == null;
        }

        public void Use(Survivor owner)
        {
            // Later calls return at once, so the use event fires at most once per rocket.
            if (mIsUsed)
                return;

            mIsUsed = true;
            SetCurDir(owner.CurDir);
            mCollider.Enable = false;
            RemovePathBlock();
            CastEvent(LogicGame.EventType.UseRocket, null);
        }

        public void Destroy()
        {
            CastEvent(LogicGame.EventType.DestroyRocket, null);
        }
    }
}
