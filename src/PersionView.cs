/// <summary>
/// First- or third-person view of the controlled actor (killers play in first person, survivors in
/// third).
/// </summary>
public enum PersionView
{
    FP,
    TP,
}
