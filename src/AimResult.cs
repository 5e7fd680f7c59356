/// <summary>
/// The QTE aim-zone results that count as a hit, as ViewQTE.GetAimZoneResult returns them.
/// </summary>
public enum AimResult
{
    Great = ViewQTE.QTE_RESULT_SUCCESS,
    Perfect = ViewQTE.QTE_RESULT_PERFECT,
}
