/// <summary>
/// State of an event for the player, as EventDataManger.GetEventState works it out.
/// </summary>
public enum EnumEventState
{
    None,       // 无配置
    Undo,       // 未开启
    Doing,      // 进行中
    Did,        // 已完成，可领奖
    Done,       // 已领奖
}

/// <summary>
/// EventList.VisibleType: how time limits and the server's open flag decide whether an event
/// shows. Type 0 uses VisibleStart and VisibleEnd.
/// </summary>
public enum EnumEventVisibleType
{
    OnlyTime = 0,       // 仅时间过滤
    OnlyOpen = 1,       // 仅后端开关
    BothTimeOpen = 2,   // 时间过滤 + 后端开关
    OneofTimeOpen = 3,  // 两者任意
}

/// <summary>
/// EventList.RewardWay, compared by name.
/// </summary>
public enum EnumEventRewardWay
{
    take,       // 手动领取
    mail,       // 邮件发放
}

/// <summary>
/// EventList.EventType, compared by name.
/// </summary>
public enum EnumEventType
{
    client,
    task,
}
