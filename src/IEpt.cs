/// <summary>
/// Marks the masked value types (EptFloat, EptInt, EptBool, EptVector3).
/// </summary>
public interface IEpt
{
}
