/*
 * Collects the ability rows whose Camp matches the given CAMP value, keeping file order.
 */
using System.Collections.Generic;
using System.Linq;
using Logic;


#region Ability.txt
class ConfigAbility : ConfigTextKey<ConfigAbilityLine, int>
{
    public ConfigAbility()
            : base("Id")
	{
	}   

    public ConfigAbilityLine[] GetActorAbilities(CAMP camp)
    {
        result.Clear();

        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].Camp == camp)
            {
                result.Add(mDataAry[i]);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Static buffer shared by every instance and call; ToArray gives each caller its own copy, so
    /// clearing the buffer later leaves earlier results intact.
    /// </summary>
    private static List<ConfigAbilityLine> result = new List<ConfigAbilityLine>();
}
#endregion
