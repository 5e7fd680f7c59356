/*
 * Forwards the EventSystem's pointer-down and pointer-up calls to the subscribed listeners, with
 * this object and the pointer data; unlike the long-press handler it keeps no timing state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Press and release events of a UI object; Get adds the handler once.
/// </summary>
public class UGUIUpDownHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action<GameObject, PointerEventData> onPointerDown;
    public event Action<GameObject, PointerEventData> onPointerUp;

    public static UGUIUpDownHandler Get(GameObject go)
    {
        return go.AddMissingComponent<UGUIUpDownHandler>();
    }

    public static UGUIUpDownHandler Get(Component component)
    {
        return Get(component.gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onPointerDown != null)
        {
            onPointerDown(gameObject, eventData);
        }
    }

    /// <summary>
    /// The event system sends the release to the object that took the press, even when the pointer
    /// has left it.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUp != null)
        {
            onPointerUp(gameObject, eventData);
        }
    }
}
