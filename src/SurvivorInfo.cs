/// <summary>
/// A survivor row of the battle room and loading screens.
/// </summary>
public class SurvivorInfo
{
    public Player playerInfo;
}
