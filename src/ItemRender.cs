/*
 * Base class for grid cells. SetData stores the row object in m_renderData and then calls the
 * subclass's OnSetData to draw it, and m_tran caches the cell's RectTransform on first use for
 * child lookups.
 */
using UnityEngine;

abstract public class ItemRender : MonoBehaviour
{
    private RectTransform _tran;

    public RectTransform m_tran
    {
        get
        {
            if (_tran == null)
            {
                _tran = GetComponent<RectTransform>();
            }
            return _tran;
        }
    }

    public object m_renderData;

    [HideInInspector]
    public DataGrid m_owner;

    abstract public void Awake();
    public void SetData(object data)
    {
        this.m_renderData = data;
        OnSetData(data);
    }
    protected abstract void OnSetData(object data);
    protected virtual void OnMouseDown()
    {
    }
}
