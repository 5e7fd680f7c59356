using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Click events of a UI object: Get adds (once) the handler to the object, onPointerClick fires on
/// each click with the object and the pointer data. A click sound given to Get plays on each click.
/// With coverChildren the clicks on the controls below the object (buttons, toggles) count too.
/// </summary>
public class UGUIClickHandler : MonoBehaviour, IPointerClickHandler
{
    public event Action<GameObject, PointerEventData> onPointerClick;

    private string m_sound;
    private bool m_coverChildren;

    public static UGUIClickHandler Get(GameObject go, bool coverChildren = false)
    {
        UGUIClickHandler handler = go.AddMissingComponent<UGUIClickHandler>();
        if (coverChildren && !handler.m_coverChildren)
        {
            handler.m_coverChildren = true;
            handler.CoverChildren();
        }
        return handler;
    }

    public static UGUIClickHandler Get(Component component, bool coverChildren = false)
    {
        return Get(component.gameObject, coverChildren);
    }

    public static UGUIClickHandler Get(GameObject go, string sound)
    {
        UGUIClickHandler handler = Get(go);
        handler.m_sound = sound;
        return handler;
    }

    public static UGUIClickHandler Get(Component component, string sound)
    {
        return Get(component.gameObject, sound);
    }

    public bool IsEmpty()
    {
        return onPointerClick == null;
    }

    public void RemoveAllHandler()
    {
        onPointerClick = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(m_sound))
        {
            AudioManager.PlayUISound(m_sound);
        }
        if (onPointerClick != null)
        {
            onPointerClick(gameObject, eventData);
        }
    }

    /// <summary>
    /// Child controls take their own clicks, so each one passes them on to this handler.
    /// </summary>
    private void CoverChildren()
    {
        Selectable[] selectables = GetComponentsInChildren<Selectable>(true);
        for (int i = 0; i < selectables.Length; i++)
        {
            if (selectables[i].gameObject == gameObject)
            {
                continue;
            }
            Get(selectables[i].gameObject).onPointerClick += (go, eventData) => OnPointerClick(eventData);
        }
    }
}
