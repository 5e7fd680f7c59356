/*
 * Kinds of scene item numbered from 0; Count equals 14, the number of kinds before it.
 */
using UnityEngine;

namespace Logic
{
    public enum SceneItemType
    {
        None,
        Killer,
        Survivor,
        FireworksMachine,
        Wood,
        Chest,
        Totem,
        Closet,
        Launcher,
        Window,
        ExitGate,
        ExitGate2,
        ExitHole,
        Rocket,
        Count,
    }
}
