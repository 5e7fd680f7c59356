/*
 * Spawn point data: a position, a direction and an id array.
 */
namespace Logic
{
    /// <summary>
    /// 出生点用到的结构体
    /// </summary>
    public struct PosAndRot
    {
        public V3 pos;
        public V3 dir;
        public int[] hideOaIdAry;
    }
}
