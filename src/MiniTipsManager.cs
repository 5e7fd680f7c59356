/*
 * Shows a tip panel while a UI object is pressed. A press shows a tip built by a caller-supplied
 * delegate at the pointer position, and a release hides it. A long press is handled through a
 * second delegate. The static get adds the component and wires the handlers, so callers only
 * assign the delegates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MiniTipsManager : MonoBehaviour
{
    public MiniTipsMsg miniTipsDataFunc = null;

    public MiniTipsMsg miniTipsLongPressedDataFunc = null;

    /// <summary>
    /// 初始化事件
    /// </summary>
    public void initEvent()
    {
        // Down and up are paired: every release hides the panel, even when no tip delegate was
        // set.
        UGUIUpDownHandler.Get(gameObject).onPointerDown += onPointerDownHandler;
        UGUIUpDownHandler.Get(gameObject).onPointerUp += onPointerUpHandler;
        UGUILongPressOrClickHandler.Get(this.gameObject, 1f).onPointerLongPressed += LongPressed;

    }

    private void onPointerDownHandler(GameObject target, PointerEventData eventData)
    {
        if (miniTipsDataFunc != null)
        {
            // The pointer's screen position is converted through the UI camera with z fixed at 0,
            // so the panel is placed in that camera's world space.
            Vector3 pos = UIManager.m_uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
            UIManager.ShowMiniTipPanel(miniTipsDataFunc(target), pos);
        }
    }

    private void onPointerUpHandler(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowMiniTipPanel(null,new Vector2());
    }

    private void LongPressed(GameObject target, PointerEventData eventData,bool isPress)
    {
        if (miniTipsLongPressedDataFunc == null)
            return;
        // A long press shows the tip and its end hides it, but only when a long-press delegate is
        // set.
        if (isPress)
        {
            Vector3 pos = UIManager.m_uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
            UIManager.ShowMiniTipPanel(miniTipsLongPressedDataFunc(target), pos);
        }
        else
        {
            UIManager.ShowMiniTipPanel(null, new Vector2());
        }
    }

    public static MiniTipsManager get(GameObject go)
    {
        MiniTipsManager miniTipsManager = go.GetComponent<MiniTipsManager>();
        // initEvent runs only when the component is newly added, so repeated get calls on one
        // object do not subscribe the handlers twice.
        if (miniTipsManager == null)
        {
            miniTipsManager = go.AddComponent<MiniTipsManager>();
            miniTipsManager.initEvent();
        }
        return miniTipsManager;
    }


    public delegate MiniTipsData MiniTipsMsg(GameObject go);



}

public class MiniTipsData
{
    public EMiniTipsType type;
    public string name;
    public string dec;

    public object[] props = null;
}
