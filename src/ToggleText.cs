/*
 * Recolors the Toggle's child Text and its Text/Underline child: light yellow while the toggle is
 * on, white while off. Colors are applied only from the listener registered in Awake, so the
 * starting colors come from the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleText : MonoBehaviour
{
    private Toggle m_toggle;
    private Text m_text;
    private Text m_underline;
    /// <summary>
    /// RGB (1, 1, 0.5), a light yellow.
    /// </summary>
    private Color selectedColor = new Color(255f / 255f, 255f / 255f, 128f / 255f);
    private Color unselectColor = Color.white;

    private void Awake()
    {
        m_toggle = transform.GetComponent<Toggle>();
        m_toggle.onValueChanged.AddListener(onValueChanged);
        m_text = transform.Find("Text").GetComponent<Text>();
        m_underline = transform.Find("Text/Underline").GetComponent<Text>();
    }

    private void onValueChanged(bool isOn)
    {
        if (m_text == null)
        {
            return;
        }
        if (isOn)
        {
            m_text.color = selectedColor;
            if (m_underline != null)
            {
                m_underline.color = selectedColor;
            }
        }
        else
        {
            m_text.color = unselectColor;
            if (m_underline != null)
            {
                m_underline.color = unselectColor;
            }
        }
    }
}
