/*
 * Status enums for fireworks machines, boards, exit holes and bullets; none sets explicit values,
 * so each list counts up from 0.
 */
namespace Logic
{
    enum FireworksMachineStatus
    {
        Normal,
        Repairing,
        Breaking,
        Broken,
        Comming,
        Repaired,
    }

    enum BoardStatus
    {
        Normal,
        GroundDown,
        Destoryed,
    }

    enum ExitHoleStatus
    {
        HIDE,
        SHOW,
        OPEN,
    }

    enum BulletStatus
    {
        Prepare,
        Fire,
        Stop,
    }
}
