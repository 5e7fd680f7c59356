/*
 * Keeps a ping score, sampled every half second, and sets the static beginReconnect flag when high
 * TCP ping lasts. Each sample adds 2 when NetLayer.TCPping is at least 1000 and takes away 1
 * otherwise. The flag turns on at 30 and turns off only at 25 or below, so it does not flicker
 * around one threshold. Update must run every frame. The flag is also dropped during battle, and
 * 20 seconds after it was raised.
 */
using FNSDK;

public class NetworkManager
{
    private const int MAX_PING = 1000;
    private const int MIN_PING_SCORE = 25;
    private const int MAX_PING_SCORE = 30;
    private float refreshTime;
    private float reconnectStartTime;
    private int pingScore;
    public static bool beginReconnect = false;
    public static NetworkManager singleton;
    /// <summary>
    /// Makes itself the singleton even when one already exists; the clash is only logged.
    /// </summary>
    public NetworkManager()
    {
        if (NetworkManager.singleton != null)
        {
            Logger.Error("NetworkManager is a singleton");
        }
        NetworkManager.singleton = this;
        this.Init();
    }

    public void Init()
    {
        this.refreshTime = UnityEngine.Time.timeSinceLevelLoad;
        this.reconnectStartTime = 0f;
        this.pingScore = 0;
        NetworkManager.beginReconnect = false;
    }

    public void Update()
    {
        if (UnityEngine.Time.timeSinceLevelLoad - this.refreshTime > 0.5f)
        {
            this.refreshTime = UnityEngine.Time.timeSinceLevelLoad;
            if (NetLayer.TCPping >= 1000)
            {
                this.pingScore += 2;
            }
            else
            {
                this.pingScore--;
            }
            // This check runs before clamping, so 29 + 2 = 31 still trips the flag. With steady
            // high ping, the score climbs from 0 to 30 in 15 samples, about 7.5 seconds.
            if (this.pingScore >= 30 && !NetworkManager.beginReconnect)
            {
                NetworkManager.beginReconnect = true;
                this.reconnectStartTime = UnityEngine.Time.timeSinceLevelLoad;
            }
            else if (this.pingScore <= 25 && NetworkManager.beginReconnect)
            {
                NetworkManager.beginReconnect = false;
                this.reconnectStartTime = 0f;
            }
            if (this.pingScore > 30)
            {
                this.pingScore = 30;
            }
            if (this.pingScore < 0)
            {
                this.pingScore = 0;
            }
            if (Driver.singleton.InBattle() && NetworkManager.beginReconnect)
            {
                NetworkManager.beginReconnect = false;
            }
            // reconnectStartTime stays set here, so while the score is still 30, the next sample
            // raises the flag again and starts a fresh 20 seconds.
            if (NetworkManager.beginReconnect && this.reconnectStartTime != 0f && UnityEngine.Time.timeSinceLevelLoad - this.reconnectStartTime > 20f)
            {
                NetworkManager.beginReconnect = false;
            }
        }
    }
}
