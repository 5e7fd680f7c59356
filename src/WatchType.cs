/// <summary>
/// How ViewGame follows another survivor: None while playing, Watch for spectating after the match
/// is over for the local survivor, LockView for following a teammate by choice.
/// </summary>
public enum WatchType
{
    None,
    Watch,
    LockView,
}
