/*
 * Read-only views of scene objects: each exposes the few values a view reads, such as a config row
 * or a status enum, ICloset and IOperatingArea declare no members, and IBullet and IDropItem also
 * name an owner.
 */
namespace Logic
{
    interface ISceneItem
    {
        ConfigSceneItemLine Cfg { get; }
    }

    interface IFireworksMachine
    {
        FireworksMachineStatus Status { get; }
        double RepairRatio { get; }
    }

    interface IExitGate
    {
        bool IsOpened { get; }
        bool CanUnlock();
        OperatingArea GetEscapeOa();
    }

    interface IExitHole
    {
        ExitHoleStatus Status { get; }
    }

    interface ILauncher
    {
        LauncherStatus Status { get; }
    }

    interface IRocket
    {
        bool Used { get; }
    }

    interface ICloset
    {
    }

    interface IOperatingArea
    {
    }

    interface IBullet
    {
        ConfigBulletLine Cfg { get; }
        IActor Owner { get; }
        BulletStatus Status { get; }
    }

    interface IDropItem
    {
        ConfigDropItemLine Cfg { get; }
        /// <summary>
        /// Owner is the concrete Actor here, whereas IBullet.Owner is the IActor interface.
        /// </summary>
        Actor Owner { get; }
    }
}
