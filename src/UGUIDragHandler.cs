/*
 * Forwards the EventSystem's drag and end-of-drag calls to the subscribed listeners, passing this
 * object together with the pointer data; with no listener a call does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag events of a UI object; Get adds the handler once.
/// </summary>
public class UGUIDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public event Action<GameObject, PointerEventData> onDrag;
    public event Action<GameObject, PointerEventData> onEndDrag;

    public static UGUIDragHandler Get(GameObject go)
    {
        return go.AddMissingComponent<UGUIDragHandler>();
    }

    /// <summary>
    /// The component overload works on the component's GameObject, so the handler reached through a
    /// component is the one on its object.
    /// </summary>
    public static UGUIDragHandler Get(Component component)
    {
        return Get(component.gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
        {
            onEndDrag(gameObject, eventData);
        }
    }
}
