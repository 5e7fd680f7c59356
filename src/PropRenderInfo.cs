/*
 * Plain data for one attribute row, with its base value and bonus parts, as drawn by
 * ItemPropRender.
 */
using UnityEngine;

public class PropRenderInfo
{
    public string name;
    public string prop_type;
    public int value;
    public float valueAdd;
    public float partAdd;
    public float suitAdd;
    public bool hidePgBar;
    public int base_value;
    public bool isPercent;
    public string format;
}
