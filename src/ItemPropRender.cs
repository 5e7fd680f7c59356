/*
 * Draws one attribute row: a name, a bar whose base and bonus fills scale against base_value, and
 * a value text with the bonus in green. Null data or a zero value hides the whole row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPropRender : ItemRender
{
    private PropRenderInfo m_data;

    private Text m_txtName;
    private Image m_imgPgbar;
    private Image m_imgValue;
    private Image m_imgValueAdd;
    private Text m_txtValue;

    /// <summary>
    /// Layout x position of the value text, restored whenever the bar is shown again.
    /// </summary>
    private float m_valuePosX;

    public override void Awake()
    {
        Transform trans = transform;
        m_txtName = trans.Find("txtName").GetComponent<Text>();
        m_imgPgbar = trans.Find("pgbar").GetComponent<Image>();
        m_imgValue = trans.Find("pgbar/value").GetComponent<Image>();
        m_imgValueAdd = trans.Find("pgbar/valueAdd").GetComponent<Image>();
        m_txtValue = trans.Find("txtValue").GetComponent<Text>();
        m_valuePosX = m_txtValue.rectTransform.anchoredPosition.x;
    }

    protected override void OnSetData(object data)
    {
        m_data = data as PropRenderInfo;
        if(m_data == null || m_data.value == 0)
        {
            ExtendFuncHelper.TrySetActive(gameObject, false);
            return;
        }
        ExtendFuncHelper.TrySetActive(m_imgPgbar.gameObject, !m_data.hidePgBar);
        Vector2 pos = m_txtValue.rectTransform.anchoredPosition;
        // With the bar hidden the value text moves to x 125; with it shown it returns to the saved
        // position.
        m_txtValue.rectTransform.anchoredPosition = !m_data.hidePgBar ? new Vector2(m_valuePosX, pos.y) : new Vector2(125,pos.y);

        // Usable fill width, 4 less than the bar background.
        float pgBarWidth = m_imgPgbar.rectTransform.sizeDelta.x - 4;
        ExtendFuncHelper.TrySetActive(gameObject, true);
        m_txtName.text = m_data.name;

        // base_value is the full-bar amount, or 100 if unset; e.g. value 30, valueAdd 20, max 100
        // on a 204 wide bar gives fills of 60 and 100.
        float max = m_data.base_value > 0 ? m_data.base_value : 100;
        m_imgValue.rectTransform.sizeDelta = new Vector2(Mathf.Clamp(m_data.value / max, 0, 1) * pgBarWidth, m_imgValue.rectTransform.sizeDelta.y);
        m_imgValueAdd.rectTransform.sizeDelta = new Vector2(Mathf.Clamp((m_data.value + m_data.valueAdd) / max, 0, 1) * pgBarWidth, m_imgValueAdd.rectTransform.sizeDelta.y);

        // A base_value above 100 turns the text into a percentage of it; e.g. base_value 200 and
        // value 50 show "25%". The bonus sums valueAdd, partAdd and suitAdd and is truncated to an
        // int.
        float toPercentRate = m_data.base_value > 0 ? (m_data.base_value / 100f) : 1;
        float addNum = (m_data.valueAdd + m_data.partAdd + m_data.suitAdd) / toPercentRate;

        string txt = "";
        if(m_data.value > 0)
        {
            txt += (m_data.value / toPercentRate).ToString("0.##") + (toPercentRate > 1 ? "%" : "");
        }
        if (addNum != 0)
        {
            txt += "<color='#00FF00'>+" + ((int)(addNum)) + (toPercentRate > 1 ? "%" : "") +"</color>";
        }
        m_txtValue.text = txt;
    }
}
