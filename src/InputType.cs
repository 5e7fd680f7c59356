/// <summary>
/// The input that casts a skill (ConfigSkillCastLine.InputType); None is zero.
/// </summary>
public enum InputType
{
    None,
    Attack,
    Skill,
    Skill2,
    Run,
    Crouch,
    OperateActor,
    OperateItem,
    GM,
}
