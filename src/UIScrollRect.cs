using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class UIScrollRect : ScrollRect
{
    /// <summary>
    /// padding is the farthest distance, in content units, that the content may be dragged past
    /// either edge.
    /// </summary>
    public int padding = 200;
    override protected void Awake()
    {
        // scrollSensitivity 100 speeds up wheel scrolling. base.Awake is not called here.
        scrollSensitivity = 100;
    }

    override public void OnDrag(PointerEventData eventData)
    {
        bool atEdge = false;
        Rect contentBounds = content.rect;
        // pos is the content's offset from the viewport origin. It is clamped between -(content -
        // view + padding) and +padding on each enabled axis.
        contentBounds.position = content.rect.position + (Vector2)content.localPosition;
        Vector2 pos = contentBounds.position - viewRect.rect.position;
        if (horizontal)
        {
            if (pos.x >= padding && eventData.delta.x > 0)
            {
                pos.x = padding;
                atEdge = true;
            }
            else if (pos.x <= viewRect.rect.width - contentBounds.width - padding && eventData.delta.x < 0)
            {
                pos.x = viewRect.rect.width - contentBounds.width - padding;
                atEdge = true;
            }
        }

        if (vertical)
        {
            if (pos.y >= padding && eventData.delta.y > 0)
            {
                pos.y = padding;
                atEdge = true;
            }
            else if (pos.y <= viewRect.rect.height - contentBounds.height - padding && eventData.delta.y < 0)
            {
                pos.y = viewRect.rect.height - contentBounds.height - padding;
                atEdge = true;
            }
        }

        if (atEdge)
        {
            // Once the limit is reached and the drag pushes further out, the content is pinned at the clamped position and the
            // base drag is skipped for this event, so dragging stops at the edge.
            content.localPosition = viewRect.rect.position + pos - content.rect.position;
        }
        else
        {
            base.OnDrag(eventData);
        }
    }
}
