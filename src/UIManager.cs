/*
 * Builds and owns the whole UGUI stack. Init creates a persistent EventSystem, an orthographic UI
 * camera, a root canvas scaled against 1280x720 and a fixed set of full-screen layer rects; it
 * must run before any show or pop call, because those read the layer fields. Panels are created
 * lazily on first request, registered once in m_panelDic under their type name, mirrored in
 * m_panelLoopList and shown on the layer that matches their role. Single-slot fields track the
 * current content, tip, mask, mini tip, TV and loading panels, so showing a new one hides the
 * previous one. Update ticks every initialised registered panel and its views, plus a throttled
 * slow tick, and the two Destroy methods prune the registry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

public static class UIManager
{

    /// <summary>
    /// Reference design size in canvas units; Init copies it into m_resolution, which feeds the
    /// CanvasScaler.
    /// </summary>
    public const int MANUAL_WIDTH = 1280;
    public const int MANUAL_HEIGHT = 720;
    public static Camera m_uiCamera;
    public static Vector2 m_resolution;
    public static RectTransform m_rootCanvas;
    public static RectTransform m_rootLayer;
    static RectTransform m_contentLayer;
    static RectTransform m_tvLayer;
    static RectTransform m_popLayer;
    static RectTransform m_chatLayer;
    static RectTransform m_labaLayer;
    public static RectTransform m_guideLayer;
    static RectTransform m_tipLayer;
    public static RectTransform m_loadingLayer;
    public static RectTransform m_antiAddictionLayer;
    /// <summary>
    /// Registry of panels created through this class, keyed by the type's short Name with no
    /// namespace; every creation path here adds the same instance to m_panelLoopList as well.
    /// </summary>
    static Dictionary<string, BasePanel> m_panelDic = new Dictionary<string, BasePanel>();
    /// <summary>
    /// Cache of Type to its Name, filled on first lookup and emptied by DestroyAllPanel.
    /// </summary>
    static Dictionary<Type, string> m_panelNameDic = new Dictionary<Type, string>();
    /// <summary>
    /// Same panels as m_panelDic in registration order; Update walks it by index.
    /// </summary>
    static List<BasePanel> m_panelLoopList = new List<BasePanel>();

    /// <summary>
    /// Only one content panel is shown at a time; ShowPanel hides the previous one before replacing
    /// it.
    /// </summary>
    static BasePanel m_contentPanel;
    static BasePanel m_tvPanel;
    static BasePanel m_labaPanel;
    static BasePanel m_tipPanel;
    static BasePanel m_maskPanel;
    static BasePanel m_miniTipPanel;
    static PanelLoading m_loadingPanel;
    static PanelLoadingWithProBar m_loadingWithProBar;

    /// <summary>
    /// Last game frame count seen by Update, used to fire the slow tick once per new game frame.
    /// </summary>
    static int mCurFrameCount = 0;
    /// <summary>
    /// Time.time after which the next slow tick may fire when no game is running.
    /// </summary>
    static float mSlowUpdateTime = 0;
    /// <summary>
    /// Horizontal inset applied by AddLayer; it is 0 when Init builds the layers, so they start
    /// with no inset.
    /// </summary>
    public static float mHairWidth = 0;

    public static void Init()
    {
        m_resolution = new Vector2(MANUAL_WIDTH, MANUAL_HEIGHT);
        //EventSystem
        var go = new GameObject("EventSystem");
        // StandaloneInputModule requires an EventSystem, so adding it also adds one, which is why
        // GetComponent on the next line finds it.
        go.AddComponent<StandaloneInputModule>();
        var eventSystem = go.GetComponent<EventSystem>();
        // Move, submit and cancel events are not sent to UI objects.
        eventSystem.sendNavigationEvents = false;

        UnityEngine.Object.DontDestroyOnLoad(go);
        // The camera sits at y 500 and renders only the UI layer; depth 10 draws it after cameras
        // with lower depth, and its solid black clear can be switched with SetUIClearFlag.
        m_uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        m_uiCamera.transform.position = new Vector3(0, 500, 0);
        m_uiCamera.cullingMask = LayerMask.GetMask("UI");
        m_uiCamera.orthographic = true;
        m_uiCamera.orthographicSize = 10;
        m_uiCamera.nearClipPlane = -100;
        m_uiCamera.farClipPlane = 100;
        m_uiCamera.depth = 10;
        m_uiCamera.useOcclusionCulling = false;
        m_uiCamera.backgroundColor = Color.black;
        m_uiCamera.clearFlags = CameraClearFlags.SolidColor;
        m_uiCamera.gameObject.AddComponent<MoblieBloom>().enabled = false;
        UnityEngine.Object.DontDestroyOnLoad(m_uiCamera.gameObject);
        //Canvas
        var rootCanvasGO = new GameObject("UGUIRootCanvas");
        rootCanvasGO.layer = Layer.UI;
        var canvas = rootCanvasGO.AddComponent<Canvas>();
        // ScreenSpaceCamera with plane distance 0 puts the canvas at the camera's own position,
        // which the near plane of -100 keeps inside the view volume.
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = m_uiCamera;
        canvas.pixelPerfect = false;
        canvas.planeDistance = 0;
        var canvasScaler = rootCanvasGO.AddComponent<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.referenceResolution = m_resolution;
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        // Match value 0 scales by width alone: a 1920-wide screen gives 1920 / 1280 = 1.5 whatever
        // its height.
        canvasScaler.matchWidthOrHeight = 0.0f;
        var raycaster = rootCanvasGO.AddComponent<GraphicRaycaster>();
        UnityEngine.Object.DontDestroyOnLoad(rootCanvasGO);
        m_rootCanvas = rootCanvasGO.GetRectTransform();
        mHairWidth = 0f;
        // Creation order here is the order the layers are passed to SetUILocation with the root
        // canvas: popLayer comes before tvLayer, and loadingLayer is last.
        m_rootLayer = AddLayer("rootLayer");
        m_contentLayer = AddLayer("contentLayer");
        m_popLayer = AddLayer("popLayer");
        m_tvLayer = AddLayer("tvLayer");
        m_chatLayer = AddLayer("chatLayer");
        m_labaLayer = AddLayer("labaLayer");
        m_tipLayer = AddLayer("tipLayer");
        m_guideLayer = AddLayer("guideLayer");
        m_antiAddictionLayer = AddLayer("antiaddiction");
        m_loadingLayer = AddLayer("loadingLayer");
        // UISystem.Init runs only after every layer field is set.
        UISystem.Init();
    }
    public static void SetUIClearFlag(CameraClearFlags clearFlag)
    {
        m_uiCamera.clearFlags = clearFlag;
    }

    /// <summary>
    /// Rescales the current screen resolution in full screen; value 0.5 on 1920x1080 requests
    /// 960x540, and the int casts drop any fraction.
    /// </summary>
    public static void ScaleResolution(float value = 1f)
    {
        Resolution initScreen = Screen.currentResolution;
        Screen.SetResolution((int)(initScreen.width * value), (int)(Screen.currentResolution.height * value), true);
    }

    /// <summary>
    /// Maps a LayerType to its layer rect; a value without a case returns null.
    /// </summary>
    public static RectTransform GetLayer(LayerType value)
    {
        RectTransform layer = null;
        switch (value)
        {
            case LayerType.Root:
                layer = m_rootLayer;
                break;
            case LayerType.Content:
                layer = m_contentLayer;
                break;
            case LayerType.TV:
                layer = m_tvLayer;
                break;
            case LayerType.Chat:
                layer = m_chatLayer;
                break;
            case LayerType.Laba:
                layer = m_labaLayer;
                break;
            case LayerType.Tip:
                layer = m_tipLayer;
                break;
            case LayerType.POP:
                layer = m_popLayer;
                break;
            case LayerType.Loading:
                layer = m_loadingLayer;
                break;
            case LayerType.AnitAddiction:
                layer = m_antiAddictionLayer;
                break;
            case LayerType.Guide:
                layer = m_guideLayer;
                break;
            default:
                break;
        }
        return layer;
    }
    /// <summary>
    /// Each layer stretches over the whole canvas (anchors 0 to 1, zero size delta), then offsets
    /// trim mHairWidth from the left edge in Landscape or from the right edge otherwise; with
    /// mHairWidth 40 in Landscape, offsetMin.x becomes 40 and the layer starts 40 units in.
    /// </summary>
    static RectTransform AddLayer(string name)
    {
        var layerGO = new GameObject(name);
        layerGO.AddComponent<CanvasRenderer>();
        var rectTransform = layerGO.AddComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        var to = Screen.orientation;
        if (to == ScreenOrientation.Landscape)
        {
            rectTransform.offsetMax = new Vector2(0, 0);
            rectTransform.offsetMin = new Vector2(1 * mHairWidth, 0);
        }
        else
        {
            rectTransform.offsetMax = new Vector2(-1 * mHairWidth, 0);
            rectTransform.offsetMin = new Vector2(0, 0f);
        }

        rectTransform.SetUILocation(m_rootCanvas);
        return rectTransform;
    }

    /// <summary>
    /// Type.Name carries no namespace, so two panel types with the same short name share one
    /// registry entry.
    /// </summary>
    static string GetPanelName<T>()
    {
        Type type = typeof(T);
        if (!m_panelNameDic.ContainsKey(type))
        {
            m_panelNameDic.Add(type, type.Name);
        }
        return m_panelNameDic[type];
    }

    public static string GetPanelName(Type type)
    {
        if (!m_panelNameDic.ContainsKey(type))
        {
            m_panelNameDic.Add(type, type.Name);
        }
        return m_panelNameDic[type];
    }

    /// <summary>
    /// Hides the panel. no destory
    /// </summary>
    public static void HidePanel<T>() where T : BasePanel, new()
    {
        // Only looks up; a panel never registered is ignored rather than created.
        var panel = GetPanel<T>();
        if (null != panel)
        {
            panel.HidePanel();
        }
    }

    /// <summary>
    /// Hides the panel. no destory
    /// </summary>
    public static void HidePanel(string panelName)
    {
        var panel = GetPanel(panelName);
        if (panel != null)
        {
            panel.HidePanel();
        }
    }

    /// <summary>
    /// Shows the panel.
    /// </summary>
    public static T ShowPanel<T>(object[] @params = null, bool tweenAlpha = true) where T : BasePanel, new()
    {
        string panelName = GetPanelName<T>();
        return ShowPanel(panelName, @params, tweenAlpha) as T;
    }

    /// <summary>
    /// Shows the panel.
    /// </summary>
    public static BasePanel ShowPanel(string panelName, object[] @params = null, bool tweenAlpha = true)
    {
        // The name is resolved with Type.GetType and instantiated through CreateInstance on that
        // type's assembly, but only on first use; later calls reuse the registered instance.
        var type = System.Type.GetType(panelName);
        BasePanel panel;
        if (!m_panelDic.ContainsKey(panelName))
        {
            panel = type.Assembly.CreateInstance(panelName) as BasePanel;
            m_panelDic.Add(panelName, panel);
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        // The previous content panel is hidden even when it is the panel being requested, which is
        // then shown again with the new params.
        if (null != m_contentPanel)
        {
            m_contentPanel.HidePanel();
        }
        m_contentPanel = m_panelDic[panelName];
        panel = m_panelDic[panelName];
        panel.SetParams(@params);
        // Shown on the content layer without a mask; only the last flag, tweenAlpha, comes from
        // the caller.
        panel.ShowPanel(m_contentLayer, false, null, 0.75f, false, tweenAlpha);
        return panel;
    }

    /// <summary>
    /// Shows a panel object supplied by the caller without adding it to m_panelDic or
    /// m_panelLoopList, so Update ticks it only if it was registered some other way. An already
    /// open panel is left untouched, params included.
    /// </summary>
    public static void ShowPanel(BasePanel panel, object[] @params = null)
    {
        if (panel.IsOpen())
            return;
        if (null != m_contentPanel)
        {
            m_contentPanel.HidePanel();
        }
        m_contentPanel = panel;
        m_contentPanel.SetParams(@params);
        m_contentPanel.ShowPanel(m_contentLayer, false, null, 0.75f, false, true);
    }

    /// <summary>
    /// Root-layer panel: created with new T on first call, shown, then left alone while open; no
    /// params are set.
    /// </summary>
    public static void PopRootPanel<T>() where T : BasePanel, new()
    {
        string panelName = GetPanelName<T>();
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new T());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        if (m_panelDic[panelName].IsOpen())
        { //already open,do nothing
            return;
        }
        m_panelDic[panelName].ShowPanel(m_rootLayer, false, null, 0.75f, false, true);
    }

    /// <summary>
    /// Pops the panel.
    /// </summary>
    public static BasePanel PopPanel(string panelName, object[] @params = null, bool addMask = true, BasePanel parentPanel = null, bool reShow = false, LayerType layer = LayerType.POP, bool tween = true, float maskAlpha = .5f)
    {
        var type = System.Type.GetType(panelName);
        if (!m_panelDic.ContainsKey(panelName))
        {                           //must create new one
            m_panelDic.Add(panelName, type.Assembly.CreateInstance(panelName) as BasePanel);
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        BasePanel panel = m_panelDic[panelName];
        // Params are written before the open check, so popping an open panel again updates its
        // data and, with reShow, calls OnShow to refresh it.
        panel.SetParams(@params); //set or update params
        if (panel.IsOpen())
        { //already open,
            if (reShow)
                panel.OnShow(); //reOpen this panel
            return panel;
        }
        // In battle the backdrop mask is suppressed whatever the caller asked for.
        if (Driver.singleton.InBattle())
            addMask = false;
        panel.ShowPanel(GetLayer(layer), addMask, null, maskAlpha, tween, true);
        // The link is recorded on both sides: the child joins the parent's list and the parent is
        // set on the child.
        if (parentPanel != null)
        {
            parentPanel.AddChildPanel(panel);
            panel.SetParent(parentPanel);
        }
        return panel;
    }
    ///<summary>
    /// Pop new PopPanel. do not call DestroyPanel for this object
    /// </summary>
    public static T PopPanel<T>(object[] @params = null, bool addMask = true, BasePanel parentPanel = null, bool reShow = false, LayerType layer = LayerType.POP, bool tween = false, float maskAlpha = 0.5f) where T : BasePanel, new()
    {
        // This overload defaults tween to false, while the string overload defaults it to true.
        string panelName = GetPanelName<T>();
        return PopPanel(panelName, @params, addMask, parentPanel, reShow, layer, tween, maskAlpha) as T;
    }

    /// <summary>
    /// Cretaes the panel. create GameObject,do not showPanel here
    /// </summary>
    public static T CreatePanel<T>() where T : BasePanel, new()
    {
        // Registers the instance without showing it; later Show or Pop calls reuse this same
        // object.
        string panelName = GetPanelName<T>();
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new T());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        var panel = m_panelDic[panelName];
        return panel as T;
    }

    /// <summary>
    /// 隐藏所有已打开的弹出界面,除了不隐藏的界面 此方法开销很大,不建议高频调用
    /// </summary>
    public static void HidePopPanelExcept(List<string> exceptArray)
    {
        // Treats each pop-layer child GameObject's name as a panel key; a child whose name is in
        // exceptArray, or which names no open registered panel, is left alone. Each child costs a
        // linear IndexOf over exceptArray.
        RectTransform popLayerTransform = GetLayer(LayerType.POP);
        int count = popLayerTransform.childCount;
        Transform child;
        string panelName;
        for (int i = 0; i < count; i++)
        {
            child = popLayerTransform.GetChild(i);

            panelName = child.gameObject.name;
            if (exceptArray.IndexOf(panelName) == -1 && IsOpen(panelName))
            {
                GetPanel(panelName).HidePanel();
            }
        }
    }

    /// <summary>
    /// Unlike PopPanel there is no open check, so each call runs ShowPanel on the chat layer again
    /// with the new params; the mask is off by default.
    /// </summary>
    public static T PopChatPanel<T>(object[] @params = null, bool addMask = false, BasePanel parentPanel = null) where T : BasePanel, new()
    {
        string panelName = GetPanelName<T>();
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new T());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        BasePanel panel = m_panelDic[panelName];
        panel.SetParams(@params); //set or update params
        panel.ShowPanel(m_chatLayer, addMask);
        if (parentPanel != null)
        {
            parentPanel.AddChildPanel(panel);
            panel.SetParent(parentPanel);
        }
        return panel as T;
    }

    public static void ShowNoThisFunc()
    {
        // Shows one of two fixed tips depending on whether Driver reports a mobile platform.
        if (!Driver.isMobilePlatform)
        {
            TipsManager.Instance.showTips("此平台版本不支持该功能");
        }
        else
        {
            TipsManager.Instance.showTips("自动更新版本不支持该功能，请到官网下载最新安装包");
        }
    }

    /// <summary>
    /// Packs the arguments into RulePanelParams and pops PanelRuleIntro on the Tip layer with a
    /// mask and, by the generic default, no tween; width and height of 0 are passed through
    /// unchanged.
    /// </summary>
    public static void ShowRuleIntro(string title, string message, bool leftAlign = false, bool canScroll = false, float lineSpacing = 1.3f, float width = 0, float height = 0)
    {
        var param = new RulePanelParams();
        param.title = title;
        param.message = message;
        param.leftAlign = leftAlign;
        param.canScroll = canScroll;
        param.lineSpacing = lineSpacing;
        param.width = width;
        param.height = height;
        PopPanel<PanelRuleIntro>(new object[] { param }, true, null, false, LayerType.Tip);
    }

    /// <summary>
    /// Shared body of the tip dialogs; a null or empty message returns null and shows nothing.
    /// PanelTip and PanelTipMulText share the single m_tipPanel slot, so showing either hides
    /// whichever tip was up.
    /// </summary>
    static T ShowTipPanel<T>(string message, Action onOk = null, Action onCancel = null, bool showCloseBtn = true, bool showCancel = false, string okLabel = null, string cancelLabel = null, float countDownSec = 0f, int countDownType = 0, string title = null, bool canScroll = false, float width = 0, float height = 0, bool leftAlign = false, bool topAlign = false) where T : PanelTip, new()
    {
        if (string.IsNullOrEmpty(message)) { return null; }
        // Uses typeof(T).Name directly, the same string GetPanelName would cache.
        string panelName = typeof(T).Name;
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new T());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        if (m_tipPanel != null) { m_tipPanel.HidePanel(); }
        var args = new TipPanelParams();
        args.title = title;
        args.message = message;
        args.leftAlign = leftAlign;
        args.topAlign = topAlign;
        args.canScroll = canScroll;
        args.width = width;
        args.height = height;
        args.onOk = onOk;
        args.onCancel = onCancel;
        args.showCancel = showCancel;
        args.showCloseBtn = showCloseBtn;
        args.okLabel = okLabel;
        args.cancelLabel = cancelLabel;
        args.countDownSec = countDownSec;
        args.countDownType = countDownType;
        m_tipPanel = m_panelDic[panelName];
        // All options travel as one TipPanelParams object inside the params array.
        m_tipPanel.SetParams(new object[] { args });
        m_tipPanel.ShowPanel(m_tipLayer);
        return m_tipPanel as T;
    }

    public static PanelTip ShowTipPanel(string message, Action onOk, Action onCancel = null, bool showCloseBtn = true, bool showCancel = false, string okLabel = null, string cancelLabel = null, float countDownSec = 0f, int countDownType = 0, string title = null)
    {
        return ShowTipPanel<PanelTip>(message, onOk, onCancel, showCloseBtn, showCancel, okLabel, cancelLabel, countDownSec, countDownType, title);
    }

    /// <summary>
    /// Plain message box: no callbacks, no close or cancel button, no countdown.
    /// </summary>
    public static PanelTip ShowTipPanel(string message, string title = null)
    {
        return ShowTipPanel<PanelTip>(message, null, null, false, false, null, null, 0f, 0, title);
    }

    /// <summary>
    /// Same as the plain box with an explicit size; scrolling stays off.
    /// </summary>
    public static PanelTip ShowTipPanel(string message, string title, float width, float height)
    {
        return ShowTipPanel<PanelTip>(message, null, null, false, false, null, null, 0f, 0, title, false, width, height);
    }

    /// <summary>
    /// The multi-text variant turns on scrolling and left and top alignment, with a default 610 by
    /// 440 box.
    /// </summary>
    public static PanelTipMulText ShowTipMulTextPanel(string message, string title = null, float width = 610f, float height = 440f)
    {
        return ShowTipPanel<PanelTipMulText>(message, null, null, false, false, null, null, 0f, 0, title, true, width, height, true, true);
    }

    public static PanelTipMulText ShowTipMulLineTextPanel(string message, string title = null, float width = 610f, float height = 440f)
    {
        // Replaces the two-character sequence of a backslash then n, not a real newline, so text
        // typed as a\nb in data becomes a<br/>b.
        message = message.Replace("\\n", "<br/>");
        return ShowTipMulTextPanel(message, title, width, height);
    }

    public static void HideTipPanel()
    {
        if (m_tipPanel != null)
        {
            m_tipPanel.HidePanel();
        }
    }
    /// <summary>
    /// Seconds a mask may stay up before Update clears it.
    /// </summary>
    const float CLEAR_MAX_TIME = 8;
    /// <summary>
    /// Countdown in seconds, restarted by each ShowMask and HideMask and decremented in Update.
    /// </summary>
    static float m_clearWatchDog;
    /// <summary>
    /// Number of ShowMask calls not yet matched by HideMask.
    /// </summary>
    static int m_count;

    /// <summary>
    /// Reference-counted blocking mask on the tip layer: two ShowMask calls give m_count 2, the
    /// first HideMask brings it to 1 and keeps the mask up, and the second reaches 0 and hides it.
    /// clearTime restarts the watchdog, so a mask left up too long is cleared by Update.
    /// </summary>
    public static void ShowMask(string message, float clearTime = CLEAR_MAX_TIME)
    {
        string panelName = typeof(PanelMask).Name;
        if (!m_panelDic.ContainsKey(panelName)) { m_panelDic.Add(panelName, new PanelMask()); m_panelLoopList.Add(m_panelDic[panelName]); }
        if (m_maskPanel != null) { m_maskPanel.HidePanel(); }

        m_count++;
        m_clearWatchDog = clearTime;
        m_maskPanel = m_panelDic[panelName];
        m_maskPanel.SetParams(new object[] { message });
        m_maskPanel.ShowPanel(m_tipLayer);
    }

    public static void HideMask()
    {
        m_clearWatchDog = CLEAR_MAX_TIME;
        // Mathf.Max keeps extra HideMask calls from driving the count below zero.
        m_count = Mathf.Max(0, m_count - 1);
        if (m_count == 0 && m_maskPanel != null) { m_maskPanel.HidePanel(); }
    }

    /// <summary>
    /// The loading panel is flagged DontDestroyOnLoad, so DestroyAllPanel keeps it registered; its
    /// params are the resource array and the callback, and it shows on the loading layer without a
    /// mask.
    /// </summary>
    public static void ShowLoading(List<ResourceItem> resources, Action callBack = null)
    {
        string panelName = typeof(PanelLoading).Name;
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new PanelLoading());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        if (m_loadingPanel != null && m_loadingPanel != null) { m_loadingPanel.HidePanel(); }
        m_loadingPanel = m_panelDic[panelName] as PanelLoading;
        m_loadingPanel.DontDestroyOnLoad = true;
        // resources must be non-null, since ToArray is called on it.
        m_loadingPanel.SetParams(new object[] { resources.ToArray(), callBack });
        m_loadingPanel.ShowPanel(m_loadingLayer, false);
    }

    /// <summary>
    /// Same pattern as ShowLoading, adding map, match, rule and player data to the params; this one
    /// is shown with a mask at alpha 1.
    /// </summary>
    public static void ShowLoadingWithProBar(List<ResourceItem> resoruces, Action callBack = null, string mapId = null, string matchType = null, string gameRule = null, Player[] players = null)
    {
        string panelName = typeof(PanelLoadingWithProBar).Name;
        if (!m_panelDic.ContainsKey(panelName))
        {
            m_panelDic.Add(panelName, new PanelLoadingWithProBar());
            m_panelLoopList.Add(m_panelDic[panelName]);
        }
        if (m_loadingWithProBar != null)
            m_loadingWithProBar.HidePanel();
        m_loadingWithProBar = m_panelDic[panelName] as PanelLoadingWithProBar;
        m_loadingWithProBar.DontDestroyOnLoad = true;
        m_loadingWithProBar.SetParams(new object[] { resoruces.ToArray(), callBack, mapId, matchType, gameRule, players });
        m_loadingWithProBar.ShowPanel(m_loadingLayer, true, null, 1f);
    }

    /// <summary>
    /// Destroys the panel but leaves it in m_panelDic and in m_loadingWithProBar, so the next
    /// ShowLoadingWithProBar reuses that object.
    /// </summary>
    public static void DestroyLoadingWithProBar()
    {
        if (m_loadingWithProBar != null)
        {
            m_loadingWithProBar.DestroyPanel();
        }
    }

    /// <summary>
    /// A null message only hides the current mini tip; the return value is then the previous mini
    /// tip panel, or null if none was ever shown. Otherwise the message and pos are passed as
    /// params.
    /// </summary>
    public static PanelMiniTip ShowMiniTipPanel(MiniTipsData message = null, Vector2 pos = new Vector2())
    {
        string panelName = typeof(PanelMiniTip).Name;
        if (!m_panelDic.ContainsKey(panelName)) { m_panelDic.Add(panelName, new PanelMiniTip()); m_panelLoopList.Add(m_panelDic[panelName]); }
        if (m_miniTipPanel != null) { m_miniTipPanel.HidePanel(); }
        if (message == null)
        {
            if (m_miniTipPanel != null) { m_miniTipPanel.HidePanel(); }
        }
        else
        {
            m_miniTipPanel = m_panelDic[panelName];
            m_miniTipPanel.SetParams(new object[] { message, pos });
            m_miniTipPanel.ShowPanel(m_tipLayer, false);
        }
        return m_miniTipPanel as PanelMiniTip;
    }

    public static void ShowTv(string message)
    {
        // In battle the message is dropped before it is queued.
        if (Driver.singleton.InBattle()) return;
        // The message is queued on PanelTv first, so when the panel is already open the method
        // returns without showing it again and the text stays in the queue.
        PanelTv.AddMsg(message);
        string panelName = typeof(PanelTv).Name;
        if (!m_panelDic.ContainsKey(panelName)) { m_panelDic.Add(panelName, new PanelTv()); m_panelLoopList.Add(m_panelDic[panelName]); }

        if (m_panelDic[panelName].IsOpen())
            return;
        if (m_tvPanel != null) { m_tvPanel.HidePanel(); }

        m_tvPanel = m_panelDic[panelName];

        m_tvPanel.ShowPanel(m_tvLayer, false);
    }

    /// <summary>
    /// 获取界面
    /// </summary>
    public static bool HasPanel<T>() where T : BasePanel, new()
    {
        // Reports registration only; a hidden panel still counts.
        string panelName = GetPanelName<T>();
        return m_panelDic.ContainsKey(panelName);
    }

    /// <summary>
    /// 获取界面
    /// </summary>
    public static bool IsOpen<T>() where T : BasePanel, new()
    {
        string panelName = GetPanelName<T>();
        // Unregistered panels count as closed and are not created.
        return m_panelDic.ContainsKey(panelName) && m_panelDic[panelName].IsOpen();
    }

    /// <summary>
    /// 获取界面
    /// </summary>
    public static bool IsOpen(string panelName)
    {
        return m_panelDic.ContainsKey(panelName) && m_panelDic[panelName].IsOpen();
    }

    public static bool IsInited<T>() where T : BasePanel, new()
    {
        string panelName = GetPanelName<T>();
        // Unregistered panels count as not initialised and are not created.
        return m_panelDic.ContainsKey(panelName) && m_panelDic[panelName].IsInited();
    }

    /// <summary>
    /// 获取界面
    /// </summary>
    public static T GetPanel<T>() where T : BasePanel, new()
    {
        // Never creates a panel; returns null when the type has not been registered.
        string panelName = GetPanelName<T>();
        if (m_panelDic.ContainsKey(panelName))
        {
            return m_panelDic[panelName] as T;
        }
        return null;
    }

    /// <summary>
    /// 获取界面
    /// </summary>
    public static BasePanel GetPanel(string panelName)
    {
        if (m_panelDic.ContainsKey(panelName))
        {
            return m_panelDic[panelName];
        }
        return null;
    }

    /// <summary>
    /// Navigation strings have the form command#argument: "mall#3" splits into ["mall","3"] and
    /// opens PanelMall with "3". A Lua hook may claim the request before the switch; unknown
    /// commands return whatever the after-hook returns, while known ones return true once the
    /// after-hook has run.
    /// </summary>
    public static bool GotoPanel(string panelKeyName, string gameRule = null)
    {
        if (string.IsNullOrEmpty(panelKeyName))
            return false;

        string[] args = panelKeyName.Split('#');
        if (LuaHook.CheckHook(HookType.UI_Goto_Before, 0, args, gameRule))
            return true;

        switch (args[0])
        {
            case "ShowPanel":
                // Needs a second part; the command "ShowPanel" on its own has no args[1].
                ShowPanel(args[1]);
                break;
            case "pvp":
                UIManager.PopPanel<PanelSelectCamp>(new string[] { "2v6" }, true, null, false, LayerType.TV);
                break;
            case "rank":
                // Rank matching opens only inside a season, as judged from the rank season config;
                // otherwise a tip is shown.
                if (MatchRankModel.IsInSeason(Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().All))
                {
                    ShowPanel<PanelMatching>(new string[] { "rank" });
                }
                else
                {
                    TipsManager.Instance.showTips("不在赛季时间");
                }
                break;
            case "mall":
                if (args.Length > 1)
                {
                    ShowPanel<PanelMall>(new object[] { args[1] });
                }
                else
                {
                    ShowPanel<PanelMall>();
                }
                break;
            case "event":
                if (args.Length > 1)
                {
                    EventDataManger.OpenEvent(args[1]);
                }
                else
                {
                    EventDataManger.OpenEvent();
                }
                break;
            case "newbieSignIn":
                // Sign-in commands first make PanelMain the content panel, then open the sign-in
                // UI.
                ShowPanel<PanelMain>();
                SignInManager.OpenNewbieSignIn();
                break;
            case "dailySignIn":
                ShowPanel<PanelMain>();
                SignInManager.OpenDailySignIn();
                break;
            default:
                if (LuaHook.CheckHook(HookType.UI_Goto_After, 0, args, gameRule))
                    return true;
                else
                    return false;
        }

        if (LuaHook.CheckHook(HookType.UI_Goto_After, 0, args, gameRule))
            return true;

        return true;
    }

    /// <summary>
    /// Direct access to the content slot; setting it neither shows nor hides anything.
    /// </summary>
    public static BasePanel CurContentPanel
    {
        get { return m_contentPanel; }
        set { m_contentPanel = value; }
    }
    /// <summary>
    /// Destroys every registered panel whose DontDestroyOnLoad flag is off, then rebuilds both
    /// registry collections from the kept ones, empties the name cache and clears the content slot.
    /// It also deletes every child of the guide layer and resets the audio and sound managers.
    /// </summary>
    public static void DestroyAllPanel()
    {
        List<KeyValuePair<string, BasePanel>> dontDestroy = new List<KeyValuePair<string, BasePanel>>();
        // A copy is walked, because a panel's OnHide may register another panel (PanelMission's
        // OnHide shows the mini tip panel).
        foreach (var item in new List<KeyValuePair<string, BasePanel>>(m_panelDic))
        {
            if (!item.Value.DontDestroyOnLoad)
            {
                item.Value.DestroyPanel();
            }
            else
            {
                dontDestroy.Add(new KeyValuePair<string, BasePanel>(item.Key, item.Value));
            }
        }
        m_panelDic.Clear();
        m_panelLoopList.Clear();
        m_panelNameDic.Clear();

        for (int i = 0; i < dontDestroy.Count; i++)
        {
            var item = dontDestroy[i];
            m_panelDic.Add(item.Key, item.Value);
            m_panelLoopList.Add(item.Value);
        }
        m_contentPanel = null;

        // Guide layer children are destroyed directly, whether or not they belong to a registered
        // panel.
        foreach (Transform item in m_guideLayer)
        {
            GameObject.Destroy(item.gameObject);
        }

        AudioManager.Clear();
        AudioManager.StopBGM();
        SoundManager.Instance.Unmute();
        SoundManager.Instance.Clear();
    }

    /// <summary>
    /// 垃圾清理，尽可能多的清理
    /// </summary>
    public static void DestroyUnusedPanel()
    {
        // Keys are collected first and removed after the loop, because removing from m_panelDic
        // while enumerating it throws. The same panels are dropped from m_panelLoopList too.
        List<string> removeNames = new List<string>();
        // Every registered panel that is not open is destroyed, including DontDestroyOnLoad ones,
        // which DestroyAllPanel would keep.
        foreach (var item in m_panelDic)
        {
            if (!item.Value.IsOpen())
            {
                removeNames.Add(item.Key);
                item.Value.DestroyPanel();
            }
        }
        for (int i = 0; i < removeNames.Count; i++)
        {
            m_panelLoopList.Remove(m_panelDic[removeNames[i]]);
            m_panelDic.Remove(removeNames[i]);
        }
        removeNames.Clear();
    }

    public static void Update()
    {
        // When the watchdog runs out it forces the count to 0 and hides the mask; HideMask then
        // sets the watchdog back to CLEAR_MAX_TIME, so the countdown runs again every 8 seconds.
        if (m_clearWatchDog > 0) { m_clearWatchDog -= Time.deltaTime; if (m_clearWatchDog <= 0) { m_clearWatchDog = 0; m_count = 0; HideMask(); } }

        var game = Driver.singleton.mViewGame;
        bool slowUpdate;
        if (game == null)
        {
            // With no game running the slow tick is time based and fires at most once per 0.1
            // seconds: calls at 1.00, 1.05 and 1.11 fire at 1.00 and 1.11.
            slowUpdate = Time.time > mSlowUpdateTime;
            if (slowUpdate)
                mSlowUpdateTime = Time.time + 0.1f;
        }
        else
        {
            // During a game the slow tick fires only on calls where the game's FrameCount has
            // advanced since the previous call.
            slowUpdate = game.FrameCount > mCurFrameCount;
            mCurFrameCount = game.FrameCount;
            if (game.FrameCount < mCurFrameCount)
                mCurFrameCount = 0;
        }

        for (int i = 0; i < m_panelLoopList.Count; ++i)
        {
            BasePanel panel = m_panelLoopList[i];
            // Panels not yet initialised are skipped entirely, views included; each panel's Update
            // runs before those of its views.
            if (panel.IsInited())
            {
                if (slowUpdate)
                    panel.UpdateSlow();
                panel.Update();
                for (int j = 0; j < panel.m_viewList.Count; ++j)
                {
                    if (slowUpdate)
                        panel.m_viewList[j].UpdateSlow();
                    panel.m_viewList[j].Update();
                }
            }
        }
    }
}
