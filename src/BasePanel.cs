using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of every UI panel and sub-view. A panel is a plain object made with new T(); its
/// constructor names the prefab and the resources to preload. The first ShowPanel loads those,
/// instantiates the prefab under the given layer and runs Init and InitEvent once; every show then
/// runs OnShow and every hide OnHide. A sub-view (AddView) uses a child of its owner's prefab
/// instead of a prefab of its own, and its prefab path is that child's path.
/// </summary>
public abstract class BasePanel
{
    public GameObject m_go;
    public RectTransform m_tran;
    public object[] m_params;
    /// <summary>
    /// Sub-views added with AddView. UIManager.Update runs their Update and UpdateSlow after the
    /// panel's own.
    /// </summary>
    public List<BasePanel> m_viewList = new List<BasePanel>();
    /// <summary>
    /// Kept by UIManager.DestroyAllPanel, so the panel survives a scene change.
    /// </summary>
    public bool DontDestroyOnLoad;
    /// <summary>
    /// The panel gets a raycaster of its own and so takes pointer input; a panel that only shows
    /// (the loading screen) turns it off in its constructor.
    /// </summary>
    protected bool m_isCreateRayCaster = true;

    private string m_prefabPath;
    private readonly List<ResourceItem> m_preloadRes = new List<ResourceItem>();
    private readonly List<BasePanel> m_preloadPanels = new List<BasePanel>();
    /// <summary>
    /// One entry per AddEventListener call; each removes that listener from GameDispatcher again.
    /// </summary>
    private readonly List<Action> m_removeListeners = new List<Action>();
    private readonly List<BasePanel> m_childPanels = new List<BasePanel>();
    private BasePanel m_parentPanel;
    /// <summary>
    /// A sub-view: its GameObject is a child of its parent panel's prefab.
    /// </summary>
    private bool m_isView;
    private SortingOrderRenderer m_sortingOrder;
    private GameObject m_mask;
    private bool m_open;
    private bool m_inited;
    private bool m_loading;
    private bool m_destroyed;

    #region 资源
    protected void SetPanelPrefabPath(string path)
    {
        m_prefabPath = path;
    }

    /// <summary>
    /// Resources loaded before the prefab on the first show. tag is handed to the resource item
    /// (ResourceManager.Clear never unloads items tagged 1).
    /// </summary>
    protected void AddPreLoadRes(string path, EResType type, int tag = 0)
    {
        m_preloadRes.Add(new ResourceItem(path, type, tag, false));
    }

    /// <summary>
    /// The resources of panel T are preloaded with this panel's, e.g. the sub-views it opens.
    /// </summary>
    protected void AddPreLoadPanel<T>() where T : BasePanel, new()
    {
        m_preloadPanels.Add(new T());
    }

    public IEnumerable<ResourceItem> GetPreloadRes()
    {
        for (int i = 0; i < m_preloadRes.Count; i++)
        {
            yield return m_preloadRes[i];
        }
        for (int i = 0; i < m_preloadPanels.Count; i++)
        {
            foreach (ResourceItem item in m_preloadPanels[i].GetPreloadRes())
            {
                yield return item;
            }
        }
    }
    #endregion

    #region 生命周期
    /// <summary>
    /// Runs once, after the prefab is in place: look up the controls under m_tran.
    /// </summary>
    public abstract void Init();
    /// <summary>
    /// Runs once, right after Init: hook up clicks and AddEventListener.
    /// </summary>
    public abstract void InitEvent();
    /// <summary>
    /// Runs on every show; m_params holds the show's parameters.
    /// </summary>
    public abstract void OnShow();
    public abstract void OnHide();
    public abstract void OnDestroy();

    /// <summary>
    /// Every frame once inited, shown or not.
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// On UIManager's slow frames once inited, shown or not.
    /// </summary>
    public virtual void UpdateSlow()
    {
    }

    /// <summary>
    /// Shown: false while the first show is still loading the prefab.
    /// </summary>
    public bool IsOpen()
    {
        return m_open && m_inited;
    }

    public bool IsInited()
    {
        return m_inited;
    }
    #endregion

    #region 参数
    public void SetParams(object[] @params)
    {
        m_params = @params;
    }

    public bool HasParams()
    {
        return m_params != null && m_params.Length > 0;
    }

    /// <summary>
    /// True when at least count parameters were given.
    /// </summary>
    public bool HasParams(int count)
    {
        return m_params != null && m_params.Length >= count;
    }
    #endregion

    #region 显示/隐藏
    /// <summary>
    /// Shows the panel as the last child of parent. The first show loads the preload resources and
    /// the prefab first, so the panel appears (and onShowed runs) once they are in. With addMask a
    /// black blocker of maskAlpha is put under the panel. tween grows the panel in, tweenAlpha
    /// fades it in.
    /// </summary>
    public void ShowPanel(RectTransform parent, bool addMask = true, Action onShowed = null, float maskAlpha = 0.5f, bool tween = false, bool tweenAlpha = false)
    {
        m_open = true;
        m_destroyed = false;
        if (m_inited)
        {
            DoShow(parent, addMask, maskAlpha, tween, tweenAlpha, onShowed);
            return;
        }
        if (m_loading)
        {
            return;
        }
        m_loading = true;
        List<ResourceItem> res = new List<ResourceItem>(GetPreloadRes());
        ResourceManager.LoadMulti(res.ToArray(), null, () =>
        {
            ResourceManager.LoadUI(m_prefabPath, go =>
            {
                m_loading = false;
                if (go == null)
                {
                    Logger.Error("界面加载失败：" + m_prefabPath);
                    m_open = false;
                    return;
                }
                // Destroyed while loading: the instance is dropped.
                if (m_destroyed)
                {
                    UnityEngine.Object.Destroy(go);
                    return;
                }
                m_go = go;
                m_tran = go.GetRectTransform();
                m_go.name = GetType().Name;
                m_tran.SetParent(parent, false);
                // Own canvas, so the panel's sorting order (SortingOrder) can be set.
                m_go.AddMissingComponent<Canvas>();
                if (m_isCreateRayCaster)
                {
                    m_go.AddMissingComponent<GraphicRaycaster>();
                }
                m_sortingOrder = m_go.AddMissingComponent<SortingOrderRenderer>();
                InitOnce();
                // Hidden again while loading: it stays hidden until the next show.
                if (m_open)
                {
                    DoShow(parent, addMask, maskAlpha, tween, tweenAlpha, onShowed);
                }
                else
                {
                    m_go.SetActive(false);
                }
            });
        });
    }

    public void HidePanel()
    {
        if (!m_open)
        {
            return;
        }
        m_open = false;
        if (!m_inited)
        {
            return;
        }
        NetLayer.RemoveHandler(this);
        HideMask();
        OnHide();
        // OnHide may have reopened the panel (a callback showing it again).
        if (!m_open)
        {
            m_go.SetActive(false);
        }
    }

    /// <summary>
    /// Click handler form of HidePanel, e.g. for a close button.
    /// </summary>
    public void HidePanel(GameObject target, PointerEventData eventData)
    {
        HidePanel();
    }

    /// <summary>
    /// Hides the panel, removes its listeners and destroys its GameObject with its sub-views and
    /// child panels. The object stays usable: a later show loads it again.
    /// </summary>
    public void DestroyPanel()
    {
        HidePanel();
        m_destroyed = true;
        for (int i = 0; i < m_removeListeners.Count; i++)
        {
            m_removeListeners[i]();
        }
        m_removeListeners.Clear();
        NetLayer.RemoveHandler(this);

        for (int i = m_childPanels.Count - 1; i >= 0; i--)
        {
            BasePanel child = m_childPanels[i];
            child.m_parentPanel = null;
            child.DestroyPanel();
        }
        m_childPanels.Clear();
        if (m_parentPanel != null && !m_isView)
        {
            m_parentPanel.m_childPanels.Remove(this);
            m_parentPanel = null;
        }

        // Sub-views live inside this prefab and go with it.
        for (int i = 0; i < m_viewList.Count; i++)
        {
            m_viewList[i].DestroyPanel();
        }
        m_viewList.Clear();

        if (m_inited)
        {
            m_inited = false;
            OnDestroy();
        }
        if (m_mask != null)
        {
            UnityEngine.Object.Destroy(m_mask);
            m_mask = null;
        }
        // A sub-view's GameObject belongs to its parent's prefab.
        if (!m_isView && m_go != null)
        {
            UnityEngine.Object.Destroy(m_go);
        }
        m_go = null;
        m_tran = null;
        m_sortingOrder = null;
    }

    private void InitOnce()
    {
        Init();
        InitEvent();
        m_inited = true;
    }

    private void DoShow(RectTransform parent, bool addMask, float maskAlpha, bool tween, bool tweenAlpha, Action onShowed)
    {
        if (parent != null && m_tran.parent != parent)
        {
            m_tran.SetParent(parent, false);
        }
        // The newest panel draws over the others of its layer.
        m_tran.SetAsLastSibling();
        if (addMask)
        {
            ShowMask(maskAlpha);
        }
        else
        {
            HideMask();
        }
        m_go.SetActive(true);
        if (tween)
        {
            m_tran.localScale = new Vector3(0.8f, 0.8f, 1f);
            DG.Tweening.DOTween.To(() => new Vector2(m_tran.localScale.x, m_tran.localScale.y), v => { if (m_tran != null) m_tran.localScale = new Vector3(v.x, v.y, 1f); }, Vector2.one, 0.2f);
        }
        if (tweenAlpha)
        {
            CanvasGroup group = m_go.AddMissingComponent<CanvasGroup>();
            group.alpha = 0;
            DG.Tweening.DOTween.To(() => new Vector2(group.alpha, 0), v => { if (group != null) group.alpha = v.x; }, Vector2.right, 0.2f);
        }
        SortingOrderRenderer.RebuildAll();
        NetLayer.AddHandler(this);
        OnShow();
        if (GuideManager.Exists && !m_isView)
        {
            GuideManager.Instance.AutoTriggerPanel(GetType().Name);
        }
        if (onShowed != null)
        {
            onShowed();
        }
    }

    private void ShowMask(float alpha)
    {
        if (m_mask == null)
        {
            m_mask = new GameObject(GetType().Name + "_mask");
            m_mask.layer = Layer.UI;
            Image img = m_mask.AddComponent<Image>();
            RectTransform rt = img.rectTransform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
        }
        RectTransform maskTran = m_mask.GetRectTransform();
        maskTran.SetParent(m_tran.parent, false);
        maskTran.anchoredPosition = Vector2.zero;
        // Right under the panel, over everything shown before it.
        maskTran.SetAsLastSibling();
        m_tran.SetAsLastSibling();
        m_mask.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
        m_mask.SetActive(true);
    }

    private void HideMask()
    {
        if (m_mask != null)
        {
            m_mask.SetActive(false);
        }
    }
    #endregion

    #region 子界面
    /// <summary>
    /// Adds a sub-view of type T on the child of this panel at path, or at the view's own prefab
    /// path when path is null. The view is inited at once and starts hidden; ShowView shows it.
    /// </summary>
    public T AddView<T>(string path = null) where T : BasePanel, new()
    {
        T view = new T();
        if (path != null)
        {
            view.SetPanelPrefabPath(path);
        }
        view.m_parentPanel = this;
        view.m_isView = true;
        view.m_go = m_tran.Find(view.m_prefabPath).gameObject;
        view.m_tran = view.m_go.GetRectTransform();
        view.InitOnce();
        view.m_go.SetActive(false);
        m_viewList.Add(view);
        return view;
    }

    /// <summary>
    /// Shows a sub-view with the given parameters; an open view runs OnShow again with them.
    /// </summary>
    public void ShowView(BasePanel view, params object[] @params)
    {
        ShowView(view, @params, true);
    }

    /// <summary>
    /// Shows a sub-view; an open one runs OnShow again only with reShow.
    /// </summary>
    public void ShowView(BasePanel view, object[] @params, bool reShow)
    {
        view.SetParams(@params);
        if (view.IsOpen())
        {
            if (reShow)
            {
                view.OnShow();
            }
            return;
        }
        view.m_open = true;
        view.DoShow(null, false, 0, false, false, null);
    }

    /// <summary>
    /// A panel popped on top of this one (UIManager.PopPanel's parentPanel). It is destroyed with
    /// this panel.
    /// </summary>
    public void AddChildPanel(BasePanel panel)
    {
        if (panel != this && !m_childPanels.Contains(panel))
        {
            m_childPanels.Add(panel);
        }
    }

    public void SetParent(BasePanel parent)
    {
        m_parentPanel = parent;
    }

    /// <summary>
    /// The panel a sub-view belongs to, or the panel a pop-up was opened from.
    /// </summary>
    public BasePanel ParentPanel
    {
        get { return m_parentPanel; }
    }

    /// <summary>
    /// The panel's root, null until its prefab is loaded.
    /// </summary>
    public RectTransform transform
    {
        get { return m_tran; }
    }
    #endregion

    #region 事件
    /// <summary>
    /// Registers with GameDispatcher until the panel is destroyed; hidden panels keep hearing
    /// events (handlers check IsOpen where it matters).
    /// </summary>
    public void AddEventListener(string type, EventCallback listener)
    {
        GameDispatcher.AddEventListener(type, listener);
        m_removeListeners.Add(() => GameDispatcher.RemoveEventListener(type, listener));
    }

    public void AddEventListener<T1>(string type, EventCallback<T1> listener)
    {
        GameDispatcher.AddEventListener(type, listener);
        m_removeListeners.Add(() => GameDispatcher.RemoveEventListener(type, listener));
    }

    public void AddEventListener<T1, T2>(string type, EventCallback<T1, T2> listener)
    {
        GameDispatcher.AddEventListener(type, listener);
        m_removeListeners.Add(() => GameDispatcher.RemoveEventListener(type, listener));
    }

    public void AddEventListener<T1, T2, T3>(string type, EventCallback<T1, T2, T3> listener)
    {
        GameDispatcher.AddEventListener(type, listener);
        m_removeListeners.Add(() => GameDispatcher.RemoveEventListener(type, listener));
    }
    #endregion

    /// <summary>
    /// The sorting order of the panel's canvas; a sub-view has its parent's.
    /// </summary>
    public int SortingOrder
    {
        get
        {
            if (m_isView)
            {
                return m_parentPanel.SortingOrder;
            }
            return m_sortingOrder != null ? m_sortingOrder.Order : 0;
        }
    }
}
