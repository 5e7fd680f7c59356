/// <summary>
/// What a ResourceManager item holds. ResourceManager.Clear(EResType) drops every cached item of
/// one kind.
/// </summary>
public enum EResType
{
    None,
    UI,
    Atlas,
    Font,
    Shader,
    Material,
    Texture,
    RenderTexture,
    Audio,
    Model,
    Battle,
    UIEffect,
    AnimatorController,
    Scene,
    Text,
    Config,
}
