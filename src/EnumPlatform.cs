/// <summary>
/// The platform the client runs on (Driver.m_platform).
/// </summary>
public enum EnumPlatform
{
    android,
    ios,
    web,
    pc,
    other,
}
