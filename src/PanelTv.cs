using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolling news ticker (UIManager.ShowTv): messages queue up in AddMsg and run across the bar one
/// after another from right to left; the bar hides when the queue is empty.
/// </summary>
public class PanelTv : BasePanel
{
    /// <summary>
    /// Pixels per second.
    /// </summary>
    private const float SCROLL_SPEED = 100f;
    /// <summary>
    /// A short message still stays this many seconds on the bar.
    /// </summary>
    private const float MIN_SHOW_TIME = 3f;

    private static readonly Queue<string> msMsgQueue = new Queue<string>();

    private RectTransform m_tranMask;
    private Text m_txtMsg;
    private float m_startX;
    private float m_endX;
    private float m_leftTime;
    private bool m_playing;

    public PanelTv()
    {
        SetPanelPrefabPath("UI/Common/PanelTv");
        AddPreLoadRes("UI/Common/PanelTv", EResType.UI);
    }

    public static void AddMsg(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            msMsgQueue.Enqueue(msg);
        }
    }

    public override void Init()
    {
        m_tranMask = m_tran.Find("bg/mask").GetComponent<RectTransform>();
        m_txtMsg = m_tran.Find("bg/mask/txtMsg").GetComponent<Text>();
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
        m_playing = false;
        PlayNext();
    }

    public override void OnHide()
    {
        m_playing = false;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        if (!IsOpen() || !m_playing)
        {
            return;
        }
        m_leftTime -= Time.deltaTime;
        Vector2 pos = m_txtMsg.rectTransform.anchoredPosition;
        pos.x = Mathf.Max(m_endX, pos.x - SCROLL_SPEED * Time.deltaTime);
        m_txtMsg.rectTransform.anchoredPosition = pos;
        if (pos.x <= m_endX && m_leftTime <= 0)
        {
            PlayNext();
        }
    }

    /// <summary>
    /// Starts the next message at the right edge of the bar, or hides the bar when none is left.
    /// </summary>
    private void PlayNext()
    {
        if (msMsgQueue.Count == 0)
        {
            m_playing = false;
            HidePanel();
            return;
        }
        m_txtMsg.text = msMsgQueue.Dequeue();
        m_startX = m_tranMask.rect.width;
        m_endX = -m_txtMsg.preferredWidth;
        m_txtMsg.rectTransform.anchoredPosition = new Vector2(m_startX, m_txtMsg.rectTransform.anchoredPosition.y);
        m_leftTime = Mathf.Max(MIN_SHOW_TIME, (m_startX - m_endX) / SCROLL_SPEED);
        m_playing = true;
    }
}
