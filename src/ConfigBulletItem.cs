/*
 * Defines projectile rows keyed by a string Id. V3 and ParamDoubleDouble cells are built by those
 * types' own Parse(string), and the loader first splits ParamDoubleDouble array cells on ';'.
 */
using Logic;

#region BulletItem.txt
class ConfigBulletLine
{
    public string Id;
    public string Name;
    public string Model;
    public double SizeForBuilding;
    public double SizeForActor;
    public double Speed;
    public V3 Offset;
    public double Gravity;
    public double MaxTime;

    public bool HitDamage;
    public string CollideDropItem;
    public ParamDoubleDouble[] HitBuffs;
    public string HitEffect;

    public double ExploreRange;
    public bool ExploreDamage;
    public ParamDoubleDouble[] ExploreBuffs;
    public string ExploreEffect;

}

class ConfigBullet : ConfigTextKey<ConfigBulletLine, string>
{
    public ConfigBullet()
            : base("Id")
    {
    }
}
#endregion
