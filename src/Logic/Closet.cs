/*
 * A closet scene item that holds at most one hidden survivor, blocks paths with the Closet tag and
 * builds its operating areas from config. CanOperated lets a killer interact only while Catching
 * is false, lets the survivor inside only Leave, and lets others in only when Normal or Injured.
 */
namespace Logic
{
    //衣柜
    class Closet : SceneItem, ICloset
    {
        private Survivor mLocker;
        public Survivor Locker { get { return mLocker; } }
        public bool CanEnter { get { return mLocker == null; } }
        public Closet(LogicGame game) : base(game)
        {
            mBlockTags = PathBlockTag.Closet;
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Closet, this);
        }

        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            if (!base.CanOperated(actor, oa, operationType, oaType))
            {
                return false;
            }
            //Killer屏蔽与求生者的交互
            if (actor is Killer)
            {
                return !(actor as Killer).Catching;
            }
            if (actor == mLocker)
            {
                return operationType == "Leave";
            }
            //钩子不可躲进
            return (actor as Survivor).InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured);
        }
        //开始躲藏
        public bool Lock(Survivor survivor)
        {
            // Fails when the closet is taken, so a second survivor cannot displace the first.
            if (survivor == null || !survivor.InStatus(SurvivorStatus.Normal | SurvivorStatus.Injured) || mLocker != null)
            {
                return false;
            }
            mLocker = survivor;
            return true;
        }
        //离开衣柜
        public bool UnLock(Survivor survivor)
        {
            // Only the current occupant can free the closet.
            if (survivor != mLocker)
            {
                return false;
            }
            mLocker = null;
            return true;
        }
    }
}
