/*
 * Defines drop item rows keyed by a string Id. PickUpTarget is parsed from its enum member name or
 * its number.
 */
using Logic;

class ConfigDropItemLine
{
    public string Id;
    public double PickUpRadius;
    public DropItemPickUpTarget PickUpTarget;
    public double Gravity;
    public double Bounce;
    public int CastSkill;
    public double LiftTime;
    public string OwnerModel;
    public string OtherModel;

}

class ConfigDropItem : ConfigTextKey<ConfigDropItemLine, string>
{
    public ConfigDropItem()
        : base("Id")
    {
    }
}
