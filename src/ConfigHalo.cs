/*
 * Defines halo rows keyed by Id, each holding radius and target rules plus buffs to apply.
 */
using Logic;

class ConfigHaloLine
{
    public int Id;
    public Actor.HaloRadiusType RadiusType;
    public double ConstRadius;
    public Actor.HaloTargetType TargetType;
    public Actor.BuffAdd[] Buff;

}

class ConfigHalo : ConfigTextKey<ConfigHaloLine, int>
{
    public ConfigHalo()
        : base("Id")
    {
    }
}
