/// <summary>
/// One clip of a queued sound sequence.
/// </summary>
public class AudioTask
{
    public string clipName;
    public bool loop;
    public float volume;
    public int playVersion;
}
