using System;

namespace Logic
{
    /// <summary>
    /// 导航模式
    /// </summary>
    [Flags]
    public enum PathBlockTag
    {
        /// <summary>
        /// None matches no tag. StatusNormal combines bits 2 to 5 into 60, and StatusCatching adds
        /// Window and Wood to reach 63, which covers every tag defined here.
        /// </summary>
        None = 0,

        /// <summary>
        /// 窗户
        /// </summary>
        Window = 1 << 0,

        /// <summary>
        /// 木板
        /// </summary>
        Wood = 1 << 1,
        
        /// <summary>
        /// 衣柜
        /// </summary>
        Closet = 1 << 2,

        /// <summary>
        /// 烟花机
        /// </summary>
        FireworksMachine = 1 << 3,

        /// <summary>
        /// 发射器
        /// </summary>
        Launcher = 1 << 4,

        /// <summary>
        /// 火箭爆炸
        /// </summary>
        Rocket = 1 << 5,

        /// <summary>
        /// 屏障普通状态
        /// </summary>
        StatusNormal = Closet | FireworksMachine | Launcher | Rocket,

        /// <summary>
        /// 追逐时的寻路
        /// </summary>
        StatusCatching = StatusNormal | Window | Wood,
    }
}
