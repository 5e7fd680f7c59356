/// <summary>
/// Progress of a speech recognition request; the default (0) is the idle state before any
/// request.
/// </summary>
public enum RecognitionState
{
    Begin = 1,
    LoadingFile,
    Sending,
    Success,
    Failure,
}
