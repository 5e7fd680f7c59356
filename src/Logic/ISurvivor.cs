using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// 幸存者
    /// </summary>
    interface ISurvivor : IActor, IMapObj
    {
        #region 牢笼

        /// <summary>
        /// 当前牢笼
        /// </summary>
        ICloset HideCloset { get; }

        #endregion

        #region 游戏内数据

        #region 状态

        /// <summary>
        /// 当前状态
        /// </summary>
        SurvivorStatus Status { get; }

        /// <summary>
        /// 移动状态
        /// </summary>
        SurvivorMoveState MoveState { get; }

        /// <summary>
        /// 挂起前状态
        /// </summary>
        SurvivorStatus BeforeEscapeStatus { get; }

        /// <summary>
        /// 健康值比例
        /// </summary>
        double LifeRatio { get; }

        /// <summary>
        /// 是否正在治疗
        /// </summary>
        bool IsCuring { get; }

        /// <summary>
        /// 是否被治疗
        /// </summary>
        bool IsBeCuring { get; }

        /// <summary>
        /// 是否治疗别人
        /// </summary>
        bool IsCuringOther { get; }

        /// <summary>
        /// 是否被别人治疗
        /// </summary>
        bool IsBeOtherCuring { get; }

        /// <summary>
        /// 是否给自己治疗
        /// </summary>
        bool IsCuringSelf { get; }

        /// <summary>
        /// 治疗的目标
        /// </summary>
        ISurvivor CureTarget { get; }

        /// <summary>
        /// 捕捉者
        /// </summary>
        IKiller Catcher { get; }

        /// <summary>
        /// 是否潜行
        /// </summary>
        bool Stealthing { get; }

        /// <summary>
        /// 检查角色状态
        /// </summary>
        /// <param name="status"></param>
        bool InStatus(SurvivorStatus status);

        #endregion

        #region 恐惧场

        /// <summary>
        /// 受到的杀手恐惧等级
        /// </summary>
        int FearLvl { get; }

        #endregion

        #region 摇晃

        /// <summary>
        /// 是否开启摇晃
        /// </summary>
        bool ShakeOffSwitch { get; }

        /// <summary>
        /// 摇晃度
        /// </summary>
        double ShakeOffRatio { get; }

        #endregion

        #region 可治疗

        /// <summary>
        /// 是否躲藏在衣柜中
        /// </summary>
        bool IsHideCloset { get; }

        #endregion

        #region 互动

        /// <summary>
        /// 是否正在开门
        /// </summary>
        bool isOpenGate { get; }

        /// <summary>
        /// 是否正在救人
        /// </summary>
        bool isSaving { get; }

        #endregion

        #region 离线

        /// <summary>
        /// 是否幸存者离线中
        /// </summary>
        bool IsAfk { get; }

        #endregion

        #region 点火

        /// <summary>
        /// 召回的烟花机
        /// </summary>
        List<IFireworksMachine> RecallFireworksMachines { get; }

        #endregion

        #region 火箭

        /// <summary>
        /// 使用中的火箭
        /// </summary>
        IRocket UsingRocket { get; }

        #endregion

        #region 累计

        /// <summary>
        /// 修理总进度
        /// </summary>
        double RepairRatioSum { get; }

        /// <summary>
        /// 治疗他人总量
        /// </summary>
        double CureOtherSum { get; }

        #endregion

        #region 变身中本介

        /// <summary>
        /// 变身目标
        /// </summary>
        string ShapeShiftingName { get; }

        /// <summary>
        /// 是否正在变身本介
        /// </summary>
        bool ShapeShifting { get; }

        #endregion

        #region Feature_RayFilter 

        /// <summary>
        /// 是否可饮用状态
        /// </summary>
        bool CanDrinkStatus { get; }

        #endregion

        #endregion
        #region 结算变化量

        //Logger记录一些事情，结算的时候会根据这些值进行计算

        //逃脱方式相关
        int EscapedFromExitHoleNum { get; } //从闸门逃脱次数
        /// <summary>
        /// Every counter in this block is get-only here; whatever updates it does so on the
        /// implementing class.
        /// </summary>
        int CuringFallNum { get; } //被倒地
        int QteSuccessNum { get; } //qte成功次数
        int QtePerfectSuccessNum { get; } //qte完美成功
        int RepairBrokenFireworksMachineNum { get; } //修复损坏的烟花机数
        int CrossWindowNum { get; } //翻越窗口R的次数
        int SaveHangUpSurvivorNum { get; } //营救挂上的角色
        int OpenGateNum { get; } //疯狂打开闸门次数
        int EscapedAfterFallDownOnGrounNum { get; } //地面倒地后爬行脱离移动范围
        int ProtectTeammatesNum { get; } //保全队友：你与一名杀手同时距离圣徽300以内超过20秒
        int WoodHitKillerNum { get; } //板子下面撞飞
        /// <summary>
        /// Because it is a sum of ratios, its type does not limit this double to the 0–1 range.
        /// </summary>
        double BreakLauncherRatioSum { get; } //破坏电机总破坏度
        int OtherAllDieEscapedNum { get; } //所有幸存者死亡时，你独自生还X
        int NoHurtEscapedNum { get; } //你未受伤生还（玻璃也不能爬）
        /// <summary>
        /// Kept apart from SaveHangUpSurvivorNum so the gate-open case can be scored on its own.
        /// </summary>
        int SaveHangUpSurvivorAfterGateOpen { get; } //打开圣徽后营救挂上的角色次数

        //部分过关相关
        int EacapedOnFloorNum { get; } //横躺逃脱
        int EscapedAfterTwoHangUpNum { get; } //两次以上挂上
        /// <summary>
        /// Measured in frames, so any conversion to seconds depends on the frame rate.
        /// </summary>
        int HurtFrameCount { get; } //累计负面状态时间
        int QteNum { get; } //参加qte次数
        int BeHugedNum { get; } //杀手persist擒抱
        int EscapedFromHugedNum { get; } //从persist擒抱脱离
        /// <summary>
        /// This is a plain int, not an enum. The codes in the trailing note are the only mapping
        /// given here.
        /// </summary>
        int EscapedType { get; } //逃脱方式 1圣徽2第一开门人3普通松绳
        /// <summary>
        /// The listed codes are sparse (1, 2, 6, 7, 10), so they must not be treated as a dense
        /// index.
        /// </summary>
        int DeadType { get; } //死亡方式（原本盼葬那个功能） 1击杀2松绳死 6上吊 7触碰恐惧场而死 10手雷

        //背后偷怕
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<IActor, double>> DeadEyeProgressList { get; }

        //最后受到的伤害类型
        DamageType LastDamageType { get; }
        int BeSaveFromChairNum { get; }//角色被椅子救走次数

        #endregion

    }
}
