/// <summary>
/// Load state of a ResourceItem. None means no load has been started yet.
/// </summary>
public enum EResItemLoadState
{
    None,
    Loading,
    Completed,
    Error,
}
