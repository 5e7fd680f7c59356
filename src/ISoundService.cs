/// <summary>
/// One channel of SoundManager (UI, background music, speech, effects).
/// </summary>
public interface ISoundService
{
    bool playable { get; set; }
    bool mute { get; set; }
    void Play();
    void Stop();
    void Pause();
    void UnPause();
    void Update();
    void Clear();
}
