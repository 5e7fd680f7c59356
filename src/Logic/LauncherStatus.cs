/*
 * Four launcher states, numbered 0 to 3 in declaration order.
 */
namespace Logic
{
    enum LauncherStatus
    {
        Normal,
        Locked,
        Breaking,
        Broken,
    }
}
