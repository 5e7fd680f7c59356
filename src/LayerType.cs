/// <summary>
/// The UI layers made by UIManager.Init (UIManager.GetLayer).
/// </summary>
public enum LayerType
{
    Root,
    Content,
    POP,
    TV,
    Chat,
    Laba,
    Tip,
    Guide,
    AnitAddiction,
    Loading,
}
