/// <summary>
/// Kind of a guide step, named in the Guide table's Type cells; GuideManager.CreateGuide makes the
/// matching Guide class.
/// </summary>
public enum GuideType
{
    EnterBattle,
    ReturnToHall,
    Panel,
    Tips,
    Image,
    UIEffect,
    Prefab,
    AddAI,
    Wait,
    WaitPanelShow,
    WaitBattleEnd,
    BattleUIActive,
    CastSkill,
    WaitingArrived,
    WaitingGateOpen,
    WaitingRepaired,
    WaitingSeenPosition,
    WaitingBehaviorScore,
    LookAtPosition,
    QTE,
}
