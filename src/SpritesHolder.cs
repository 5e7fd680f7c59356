using UnityEngine;

/// <summary>
/// Sits on an atlas prefab and lists its sprites; in Resources mode ResourceManager takes an
/// atlas's sprites from here.
/// </summary>
public class SpritesHolder : MonoBehaviour
{
    public Sprite[] Sprites = new Sprite[0];
}
