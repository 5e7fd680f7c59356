using System;

/// <summary>
/// Input that ViewInput ignores; the values are bits and combine.
/// </summary>
[Flags]
public enum InputBan
{
    None = 0,
    Move = 1,
    CastSkill = 2,
    RotateCamera = 4,
}
