namespace Logic
{
    interface ISceneItem
    {
    }

    interface IFireworksMachine
    {
    }

    interface IExitGate
    {
    }

    interface IExitHole
    {
    }

    interface ILauncher
    {
    }

    interface IRocket
    {
    }

    interface ICloset
    {
    }

    interface IOperatingArea
    {
    }

    interface IBullet
    {
    }

    interface IDropItem
    {
    }
}
