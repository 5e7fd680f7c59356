/*
 * Hides the child Image named tabLine while its Toggle is on and shows it while off, driven only
 * by the toggle's value-change event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleLine : MonoBehaviour
{
    private Toggle m_toggle;
    private Image m_tabline;

    private void Awake()
    {
        m_toggle = transform.GetComponent<Toggle>();
        m_toggle.onValueChanged.AddListener(onValueChanged);
        m_tabline = transform.Find("tabLine").GetComponent<Image>();
    }

    private void onValueChanged(bool isOn)
    {
        if (m_tabline == null)
        {
            return;
        }
        m_tabline.gameObject.TrySetActive(!isOn);
    }
}
