namespace Logic
{
    /// <summary>
    /// How a killer's hit reached a survivor; a plain attack is the default.
    /// </summary>
    enum DamageType
    {
        DirectAttack,
        DeadEyeAttack,
        Swing,
    }
}
