using UnityEngine;

/// <summary>
/// Bloom image effect of a camera (the UI camera and the scene camera carry one). UIManager adds it
/// switched off and the GM panel switches it on and off; it takes part in drawing only while
/// enabled.
/// </summary>
public class MoblieBloom : MonoBehaviour
{
}
