using UnityEngine;

/// <summary>
/// An entry of ChatView's list: the record, and its item once one has been built.
/// </summary>
public class ChatInfo
{
    public ChatRecord renderData;
    public bool instanced;
    public RectTransform rect;
    public float itemHeight;
}
