using UnityEngine;

/// <summary>
/// Holds the sprites of an atlas prefab, for loading atlases from Resources.
/// </summary>
public class SpritesHolder : MonoBehaviour
{
    public Sprite[] Sprites;
}
