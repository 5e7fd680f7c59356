/*
 * Survivor state bit flags, from Normal at 1 to Escaped at 64.
 */
using System;

namespace Logic
{
    [Flags]
    enum SurvivorStatus
    {
        None = 0,
        //正常
        Normal = 1 << 0,
        //受伤
        Injured = 1 << 1,
        //倒地
        Fall = 1 << 2,
        //被扛起
        Lifted = 1 << 3,
        //被挂起
        HangUp = 1 << 4,
        //死亡
        Dead = 1 << 5,
        //逃脱
        Escaped = 1 << 6,
        /// <summary>
        /// All has every bit but the sign bit set, so it covers each flag.
        /// </summary>
        All = int.MaxValue,
    }
}
