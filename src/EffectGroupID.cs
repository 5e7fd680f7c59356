/// <summary>
/// Priority groups of sound effects (SoundManager.PlayFxSound). Values start at 1, so an unset
/// group id (0) belongs to none.
/// </summary>
public enum EffectGroupID
{
    High = 1,
    Middle = 2,
    Low = 3,
    Equal = 4,
}
