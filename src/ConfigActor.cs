/*
 * Holds actor rows keyed by Id. It filters the hero rows by camp, and optionally by type,
 * returning either whole rows or just their Ids in file order.
 */
using Logic;
using System;
using System.Collections.Generic;
using System.Linq;

#region Actor.txt
class ConfigActorLine
{
	public int Id;
	public string Title;
	public string Name;
    public int Camp;
    public int Type;
    public int SkinId;
    public int[] Skill;
    public float[] CameraHeights;
    public float[] Fovs;
    public float CameraRadius;
    public float CrouchCameraHeight;
    public float CrawlCameraHeight;
    public string RoleSoundFx;
    public int MallId;
    public bool IsHero;
    public string Story;
    /// <summary>
    /// Starts as an empty array, and stays that way when the cell is blank because the loader skips
    /// empty cells instead of assigning null.
    /// </summary>
    public Actor.PropSetDef[] Props = new Actor.PropSetDef[0];
    public int[] OwnBuff = new int[0];
}

class ConfigActor : ConfigTextKey<ConfigActorLine, int>
{
    public ConfigActor()
            : base("Id")
	{
	}   

    /// <summary>
    /// Only rows with IsHero set and a matching Camp qualify. When type is not 0, the row's Type
    /// must equal it exactly. Returns an empty array, never null, when nothing matches.
    /// </summary>
    public ConfigActorLine[] GetActors(int camp, int type = 0)
    {
        List<ConfigActorLine> allActors = new List<ConfigActorLine>();
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].IsHero && mDataAry[i].Camp == camp)
            {
                if (type == 0)  //0 表示杀手和幸存者都要
                {
                    allActors.Add(mDataAry[i]);
                }
                else if (mDataAry[i].Type == type)
                {
                    allActors.Add(mDataAry[i]);
                }
            }
        }

        return allActors.ToArray();
    }

    public List<int> GetActorIDs(int camp)
    {
        List<int> idList = new List<int>();
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].IsHero && mDataAry[i].Camp == camp)
            {
                idList.Add(mDataAry[i].Id);
            }
        }

        return idList;
    }
}
#endregion
