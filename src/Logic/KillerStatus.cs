/*
 * Bit flags for a killer's state, combinable with bitwise OR.
 */
using System;

namespace Logic
{
    [Flags]
    enum KillerStatus
    {
        None = 0,
        //休闲态
        Normal = 1 << 0,
        //追踪态
        Tracking = 1 << 2,
        //出刀态
        Attack = 1 << 3,
    }
}
