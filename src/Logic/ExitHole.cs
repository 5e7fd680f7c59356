/*
 * Exit holes that advance from hidden to shown to open as the game's availability flags turn on,
 * raising a status event on each change; both steps can happen in one update.
 */
namespace Logic
{
    class ExitHole : SceneItem, IExitHole
    {
        private ExitHoleStatus mStatus;
        public ExitHoleStatus Status { get { return mStatus; } }
        public ExitHole(LogicGame game) : base(game)
        {
            //初始化地洞中的OperatingArea
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.ExitHole, this);
            mStatus = ExitHoleStatus.HIDE;
        }

        public override void Update()
        {
            // Once open, updates stop, so the buff toggle with true is sent only in the update
            // that opens the hole.
            if (mStatus == ExitHoleStatus.OPEN)
                return;

            if (mStatus == ExitHoleStatus.HIDE && mGame.ShowExitHoleAvailable)
            {
                mStatus = ExitHoleStatus.SHOW;
                CastEvent(LogicGame.EventType.ExitHoleStatusChange);
            }

            // 自动解锁
            if (mStatus == ExitHoleStatus.SHOW && mGame.UnlockExitHoleAvailable)
            {
                mStatus = ExitHoleStatus.OPEN;
                mGame.exitHoleOpenNum += 1;
                CastEvent(LogicGame.EventType.ExitHoleStatusChange);
            }
            // While the hole is not open, this disables the buffs on every update.
            mGame.BuffEnableAllActors(Logic.Actor.AutoEnabledType.ExitHoleOpen, mStatus == ExitHoleStatus.OPEN);
        }
    }
}
