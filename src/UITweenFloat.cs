using UnityEngine;

/// <summary>
/// Keeps a UI object floating: it moves from where it stands by offset and back again, each way
/// taking duration seconds, for as long as it is active.
/// </summary>
public class UITweenFloat : MonoBehaviour
{
    private RectTransform m_rect;
    private Vector2 m_origin;
    private Vector2 m_offset;
    private float m_duration = 1f;
    private float m_time;

    public static void Set(GameObject go, Vector2 offset, float duration)
    {
        UITweenFloat tween = go.AddMissingComponent<UITweenFloat>();
        if (tween.m_rect == null)
        {
            tween.m_rect = go.GetRectTransform();
            tween.m_origin = tween.m_rect.anchoredPosition;
        }
        tween.m_offset = offset;
        tween.m_duration = duration > 0 ? duration : 1f;
        tween.m_time = 0;
    }

    private void Update()
    {
        if (m_rect == null)
        {
            return;
        }
        m_time += Time.deltaTime;
        // 0 -> 1 over the first duration, back to 0 over the next.
        float t = (m_time / m_duration) % 2f;
        if (t > 1f)
        {
            t = 2f - t;
        }
        m_rect.anchoredPosition = m_origin + m_offset * t;
    }
}
