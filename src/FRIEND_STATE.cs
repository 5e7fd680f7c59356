/// <summary>
/// A friend's presence as FriendModel.GetState reads it from FriendData.
/// </summary>
public enum FRIEND_STATE
{
    OFFLINE,
    ONLINE,
    INFIGHT,
}
