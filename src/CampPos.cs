/// <summary>
/// Camp of a custom-room member beside the killer (1) and survivor (2) sides.
/// </summary>
public enum CampPos
{
    CampSpectator = 3,      // 观战者
}
