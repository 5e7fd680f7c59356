/*
 * Runs a scrolling chat list with the newest message at the top. Rows sit at y = -(sum of heights
 * above them), and m_contentHeight stays equal to the total height of instanced rows.
 * ReShowAllItems instantiates the first ten records and keeps the rest as placeholders. Update
 * instantiates the next ten when the list is dragged past its end, and hides rows outside the
 * viewport. AddItem prepends a row and pushes the others down. The view either keeps the reader's
 * scroll position or lets LateUpdate smoothly slide the new row into view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 聊天控制器
/// </summary>
public class ChatView : MonoBehaviour {
    /// <summary>
    /// Scroll offset from the top within which the list counts as at the newest message.
    /// </summary>
    private const float LOCK_HEIGHT = 40.0f;
	private const float INSTANCE_COUNT_PER_TIME = 10;/*10个*/
	private readonly List<ChatInfo> m_list = new List<ChatInfo>();
	private ScrollRect m_scrollView;           // 滚动条
	private RectTransform m_rectScrollView;    // 滚动列表的rect
	private RectTransform m_rectContent;       // 滚动列表content的rect
    
    private float m_lastPosY;
    private float m_contentHeight;
    private float m_currentVelocity;
    private bool m_beginTweenToTop;
    private float m_width;

	void Awake(){
		m_rectContent = ExtendFuncHelper.GetRectTransform(this.gameObject);
		m_rectScrollView = ExtendFuncHelper.GetRectTransform(m_rectContent.parent.gameObject);

		m_scrollView = m_rectScrollView.GetComponent<ScrollRect>();
	}

	private void Update() {
        // Visibility is rechecked only on frames where the content has moved.
        if (m_rectContent.anchoredPosition.y == m_lastPosY)
            return;

        // The tween only lowers y toward 0, so a small rise of 0 to 20 in one frame cancels it.
        if ((m_rectContent.anchoredPosition.y - m_lastPosY) > 0 && (m_rectContent.anchoredPosition.y - m_lastPosY) < 20)
        {
            m_beginTweenToTop = false;
        }
        m_lastPosY = m_rectContent.anchoredPosition.y;
        if (!gameObject.activeInHierarchy)
            return;
        
		// 控制消息是否显示
		for(int i=0;i<m_list.Count;++i) {
			if(m_list [i].instanced == false) {
                continue;
			}
			RectTransform rect = m_list [i].rect;
            if (rect == null)
                continue;
			bool show = ShouldItemShow(rect);
			if(show != rect.gameObject.activeSelf) {
				ExtendFuncHelper.TrySetActive(rect.gameObject, show);
			}
		}

        // 如果回到底部，就向RED发送清除新消息的消息
        if (m_rectContent.anchoredPosition.y <= LOCK_HEIGHT)
            GameDispatcher.Dispatch("UI_CHAT_ALL_MSG_READED");

        // 是否显示下一组消息
        if (m_scrollView.verticalNormalizedPosition < 0)
        {
            ShowNextGroupItems();
        }
    }

	/// <summary>
	/// 添加一条聊天记录item
	/// </summary>
	public void AddItem(ChatRecord item){
        ChatItem c = CreateChatItem(item, 0);
        m_contentHeight += c.m_itemHeight;
        m_rectContent.sizeDelta = new Vector2(m_rectContent.sizeDelta.x, m_contentHeight);

        Vector2 pos = m_rectContent.anchoredPosition;
        // If the reader has scrolled away, the content is raised by the new row's height so the
        // visible rows stay in place, and an unread notice is sent. Otherwise the new row starts
        // just out of view and LateUpdate slides it in.
        if (m_rectContent.anchoredPosition.y > LOCK_HEIGHT)
        {
            m_rectContent.anchoredPosition = new Vector2(pos.x, pos.y + c.m_itemHeight);
            GameDispatcher.Dispatch("UI_CHAT_NEW_UNREAD_MSG");
        }
        else
        {
            m_rectContent.anchoredPosition = new Vector2(pos.x, c.m_itemHeight);
            m_beginTweenToTop = true;
        }
        
        float offset = c.m_itemHeight;
        // Existing rows move down by the new row's height. Each next row sits below the running
        // total.
        for (int i = 0; i < m_list.Count; ++i)
        {
            if (m_list[i].rect != null)
                m_list[i].rect.anchoredPosition = new Vector2(m_list[i].rect.anchoredPosition.x, -offset);
            offset += m_list[i].itemHeight;
        }

        m_list.Insert(0, new ChatInfo() { renderData = item , instanced = true, rect = c.m_rect, itemHeight = c.m_itemHeight });
	}

    public void ReShowAllItems(ChatRecord[] items, bool isFriend = false)
    {
        Clear();
        // 现显示首组
        for (int i = 0; i < items.Length; ++i)
        {
            // Records beyond the first ten get a placeholder with no row or height until
            // ShowNextGroupItems builds them.
            if (i >= INSTANCE_COUNT_PER_TIME)
            {
                m_list.Add(new ChatInfo() { renderData = items[i], instanced = false});
                continue;
            }
            ChatItem c = CreateChatItem(items[i], 0);
            c.m_rect.anchoredPosition = new Vector2(c.m_rect.anchoredPosition.x, -m_contentHeight);
            m_contentHeight += c.m_itemHeight;
            m_list.Add(new ChatInfo() { renderData = items[i], instanced = true, rect = c.m_rect, itemHeight = c.m_itemHeight });
        }
        m_rectContent.sizeDelta = new Vector2(m_rectContent.sizeDelta.x, m_contentHeight);
        m_rectContent.anchoredPosition = new Vector2(0, 0);
    }

	/// <summary>
	/// 显示下一组消息
	/// </summary>
	private void ShowNextGroupItems() {
        // Nothing to do when the list is empty or its last entry is already built, since rows are
        // built front to back.
        if (m_list.Count == 0 || m_list[m_list.Count - 1].instanced)
            return;

        int startIndex = -1;

		// 显示首组
		for (int i = 0; i < m_list.Count; ++i) {
			if (m_list[i].instanced)
				continue;
            if (startIndex == -1)
                startIndex = i;
            // Only the first ten unbuilt entries are built per call. Each is appended below the
            // current content bottom.
            if (i >= startIndex + INSTANCE_COUNT_PER_TIME)
                continue;
            ChatItem c = CreateChatItem(m_list[i].renderData, 0, false);
            c.m_rect.anchoredPosition = new Vector2(c.m_rect.anchoredPosition.x, -m_contentHeight);
            m_contentHeight += c.m_itemHeight;
            m_list[i].instanced = true;
            m_list[i].rect = c.m_rect;
            m_list[i].itemHeight = c.m_itemHeight;
		}
        if (startIndex != -1)
            m_rectContent.sizeDelta = new Vector2(m_rectContent.sizeDelta.x, m_contentHeight);
	}

	// 判断消息在滚动视野中是否显示
	private bool ShouldItemShow(RectTransform itemRect){
        if (itemRect == null)
            return false;
		// Vertical distance from the viewport's pivot to the row's pivot. A row stays shown while
		// this is under the viewport height plus the row height.
		float distance = Mathf.Abs(m_rectScrollView.InverseTransformPoint(itemRect.position).y);
		return distance < (m_rectScrollView.rect.height + itemRect.rect.height);
	}

	// 创建消息Item
    private ChatItem CreateChatItem(ChatRecord item, int chatItemType, bool goActive = true)
    {
        GameObject itemObj = UIHelper.Instantiate(ResourceManager.LoadUIRef("UI/Chat/ItemChat"));
        RectTransform rectTrans = itemObj.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local layout instead of its world position.
        rectTrans.SetParent(m_rectContent, false);
        ExtendFuncHelper.TrySetActive(itemObj, goActive);
        ChatItem chat = itemObj.AddComponent<ChatItem>();
        chat.CreateView(item, m_width - 200);

        return chat;
    }

	public void SetWidth(float width){
		m_width = width;
		m_rectContent.sizeDelta = new Vector2(width, m_contentHeight);
	}

	public void ResetToTop(){
        m_scrollView.verticalNormalizedPosition = 1;
	}

    public void Clear()
    {
        // Only built rows have a rect to destroy; placeholders are just dropped.
        for (int i = 0; i < m_list.Count; i++)
        {
            if (m_list[i].rect != null)
                Destroy(m_list[i].rect.gameObject);
        }
        m_list.Clear();
        m_contentHeight = 0;
        m_currentVelocity = 0;
        m_beginTweenToTop = false;
        m_rectContent.sizeDelta = new Vector2(m_rectContent.sizeDelta.x, m_contentHeight);
    }

    void LateUpdate()
    {  
        // The slide stops once the content is at 0, when no slide was requested, or when the
        // content fits inside the viewport.
        if (Mathf.Abs(m_rectContent.anchoredPosition.y) < 0.001f || !m_beginTweenToTop || m_rectContent.rect.height <= m_rectScrollView.rect.height)
        {
            m_beginTweenToTop = false;
            return;
        }
        Vector2 anchoredPosition = m_rectContent.anchoredPosition;
        // Uses the ScrollRect elasticity as the smooth time, with unscaled time so the slide still
        // runs when timeScale is 0.
        anchoredPosition.y = Mathf.SmoothDamp(anchoredPosition.y, 0, ref m_currentVelocity, m_scrollView.elasticity, Mathf.Infinity, Time.unscaledDeltaTime);
        m_rectContent.anchoredPosition = anchoredPosition;
    }
}
