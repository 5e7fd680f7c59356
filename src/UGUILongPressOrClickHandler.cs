using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Long press of a UI object: onPointerLongPressed fires with isPress true once the pointer has
/// been held down for the press time, and with false when that pointer is released. A release
/// before the press time is a plain click and raises nothing here.
/// </summary>
public class UGUILongPressOrClickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action<GameObject, PointerEventData, bool> onPointerLongPressed;

    private float m_pressTime = 1f;
    private bool m_down;
    private bool m_longPressed;
    private float m_downTime;
    private PointerEventData m_downData;

    public static UGUILongPressOrClickHandler Get(GameObject go, float pressTime)
    {
        UGUILongPressOrClickHandler handler = go.AddMissingComponent<UGUILongPressOrClickHandler>();
        handler.m_pressTime = pressTime;
        return handler;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_down = true;
        m_longPressed = false;
        m_downTime = Time.realtimeSinceStartup;
        m_downData = eventData;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_down = false;
        if (m_longPressed)
        {
            m_longPressed = false;
            if (onPointerLongPressed != null)
            {
                onPointerLongPressed(gameObject, eventData, false);
            }
        }
    }

    private void Update()
    {
        if (m_down && !m_longPressed && Time.realtimeSinceStartup - m_downTime >= m_pressTime)
        {
            m_longPressed = true;
            if (onPointerLongPressed != null)
            {
                onPointerLongPressed(gameObject, m_downData, true);
            }
        }
    }
}
