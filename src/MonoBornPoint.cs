/*
 * Declares translucent red and green colors, a mesh and a prefab field, and a public int array
 * named mOAHideIdAry; it has no methods.
 */
using Logic;
using UnityEngine;

public class MonoBornPoint : MonoBehaviour 
{
    static readonly Color ColorRed = new Color(1, 0, 0, 0.4f);
    static readonly Color ColorGreen = new Color(0, 1, 0, 0.4f);

    private Mesh mArrow;
    private GameObject mOAPrefab;


    public int[] mOAHideIdAry;
}
