/*
 * Four survivor movement modes, numbered 0 to 3 in declaration order.
 */
namespace Logic
{
    enum SurvivorMoveState
    {
        Walk,
        Run,
        Crouch,
        Crawl,
    }
}
