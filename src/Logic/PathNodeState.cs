/*
 * Two path node states: Empty is 0 and Block is 1.
 */
namespace Logic
{
    public enum PathNodeState
    {
        Empty,
        Block,
    }
}
