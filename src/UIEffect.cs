/*
 * Spawns a named UI effect prefab asynchronously and places it relative to a target transform,
 * either as the target's child or as a sibling next to it. The ShowEffect, ShowEffectAfter and
 * ShowEffectBefore overloads all forward to the full ShowEffect, which stores the settings on a
 * new UIEffect and starts LoadEffect. The handle is returned before the prefab exists, and the
 * load callback reads the handle's flags, so Destroy or Hide called before loading finishes still
 * take effect. A positive live time starts a timer that runs the complete callback and then
 * destroys the effect.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIEffect
{
    /// <summary>
    /// Set by Destroy; the load callback checks it so that an effect destroyed before its prefab
    /// arrives is never instantiated.
    /// </summary>
    private bool m_destroy;
    /// <summary>
    /// Set by Hide and cleared by Play; read after loading to decide whether the new instance is
    /// left inactive.
    /// </summary>
    private bool m_hide;
    /// <summary>
    /// Id of the live-time timer; 0 means no timer was started.
    /// </summary>
    private int m_timerUid;
    /// <summary>
    /// When true, the instance keeps the local position it has after parenting instead of taking
    /// m_offset.
    /// </summary>
    private bool m_useOriginalOffset;
    /// <summary>
    /// Seconds before automatic destroy; zero or less keeps the effect until Destroy is called.
    /// </summary>
    private float m_liveTime;
    private Vector3 m_offset;
    private UIEffectShowType m_showType;
    private object m_completeParam;
    private Action<object> m_completeCallBack;
    public Transform m_tranEffect;
    public string m_effectName;
    /// <summary>
    /// int.MaxValue means no forced order; any other value is copied onto the instance's
    /// SortingOrderRenderer after loading.
    /// </summary>
    public int ForceOrder = int.MaxValue;
    private GameObject mEffectGo;

    /// <summary>
    /// Null until the asynchronous load has instantiated the prefab, and stays null when the name
    /// was empty.
    /// </summary>
    public GameObject EffectGo
    {
        get { return mEffectGo; }
    }

    private object m_onLoadedParam;

    private Action<GameObject, object> m_onLoadedCallBack;

    /// <summary>
    /// 加载完成事后回调
    /// </summary>
    public Action<GameObject, object> OnLoadedCallBack
    {
        get { return m_onLoadedCallBack; }
        set { m_onLoadedCallBack = value; }
    }

    #region 接口
    /// <summary>
    /// Each convenience overload fixes a show type and default values, then forwards to the full
    /// ShowEffect.
    /// </summary>
    public static UIEffect ShowEffect(Transform parent, string name, bool useOriginalOffset = false)
    {
        return ShowEffect(parent, UIEffectShowType.Parent, name, 0, useOriginalOffset, Vector3.zero, true, true);
    }

    public static UIEffect ShowEffect(Transform parent, string name, Vector3 offset)
    {
        return ShowEffect(parent, UIEffectShowType.Parent, name, 0, false, offset, true, true);
    }

    public static UIEffect ShowEffect(Transform parent, string name, float liveTime, bool useOriginalOffset = false, bool rebuildLayer = true)
    {
        return ShowEffect(parent, UIEffectShowType.Parent, name, liveTime, useOriginalOffset, Vector3.zero, rebuildLayer, true);
    }

    public static UIEffect ShowEffect(Transform parent, string name, float liveTime, Vector3 offset, bool rebuildLayer = true)
    {
        return ShowEffect(parent, UIEffectShowType.Parent, name, liveTime, false, offset, rebuildLayer, true);
    }

    public static UIEffect ShowEffectAfter(Transform target, string name, bool useOriginalOffset = false)
    {
        return ShowEffect(target, UIEffectShowType.SiblingAfter, name, 0, useOriginalOffset, Vector3.zero, true, true);
    }

    public static UIEffect ShowEffectAfter(Transform target, string name, Vector3 offset)
    {
        return ShowEffect(target, UIEffectShowType.SiblingAfter, name, 0, false, offset, true, true);
    }

    public static UIEffect ShowEffectAfter(Transform target, string name, Vector3 offset, bool worldPositionStays)
    {
        return ShowEffect(target, UIEffectShowType.SiblingAfter, name, 0, false, offset, true, worldPositionStays);
    }

    public static UIEffect ShowEffectBefore(Transform target, string name, bool useOriginalOffset = false)
    {
        return ShowEffect(target, UIEffectShowType.SiblingBefore, name, 0, useOriginalOffset, Vector3.zero, true, true);
    }

    public static UIEffect ShowEffectBefore(Transform target, string name, Vector3 offset)
    {
        return ShowEffect(target, UIEffectShowType.SiblingBefore, name, 0, false, offset, true, true);
    }

    public static UIEffect ShowEffectBefore(Transform target, string name, float liveTime, Action<object> m_completeCallBack, object m_completeParam)
    {
        return ShowEffect(target, UIEffectShowType.SiblingBefore, name, liveTime, false, Vector3.zero, true, true, m_completeCallBack, m_completeParam);
    }

    public static UIEffect ShowEffect(Transform target, string name, float liveTime, Action<object> m_completeCallBack, object m_completeParam)
    {
        return ShowEffect(target, UIEffectShowType.Parent, name, liveTime, false, Vector3.zero, true, true, m_completeCallBack, m_completeParam);
    }

    public static UIEffect ShowEffect(Transform target, string name, float liveTime, Action<GameObject, object> m_onLoadedCallBack, object m_onLoadedParam)
    {
        return ShowEffect(target, UIEffectShowType.Parent, name, liveTime, false, Vector3.zero, true, true, onLoadedCallBack: m_onLoadedCallBack, onLoadedParam: m_onLoadedParam);
    }

    #endregion
    /// <summary>
    /// The handle is built and returned at once; with a null or empty name no load starts and the
    /// handle never gets an instance. Names resolve under Effect/, so the name Star loads
    /// Effect/Star.
    /// </summary>
    public static UIEffect ShowEffect(Transform target, UIEffectShowType showType, string name, float liveTime, bool useOriginalOffset, Vector3 offset, bool rebuildLayer = true, bool worldPositionStays = true, Action<object> completeCallBack = null, object completeParam = null, int forceOrder = int.MaxValue, Action<GameObject, object> onLoadedCallBack = null, object onLoadedParam = null)
    {
        UIEffect uiEffect = new UIEffect();
        uiEffect.m_liveTime = liveTime;
        uiEffect.m_useOriginalOffset = useOriginalOffset;
        uiEffect.m_offset = offset;
        uiEffect.m_showType = showType;
        uiEffect.m_completeCallBack = completeCallBack;
        uiEffect.m_completeParam = completeParam;
        uiEffect.m_effectName = name;
        uiEffect.ForceOrder = forceOrder;
        uiEffect.m_onLoadedCallBack = onLoadedCallBack;
        uiEffect.m_onLoadedParam = onLoadedParam;
        if (!string.IsNullOrEmpty(name))
        {
            LoadEffect(target, "Effect/" + name, uiEffect, worldPositionStays);
        }

        return uiEffect;
    }

    private static void LoadEffect(Transform target, string path, UIEffect uiEffect, bool worldPositionStays)
    {
        ResourceManager.LoadUIEffect(path, delegate (GameObject go)
        {
            // Stops if the handle was destroyed while loading or the prefab or target is gone;
            // Unity's null comparison also catches destroyed transforms.
            if (uiEffect.m_destroy || null == go || null == target)
            {
                return;
            }

            // The loaded asset is cloned, so the handle owns the copy that Destroy removes.
            go = UnityEngine.Object.Instantiate(go);
            if (null == go)
            {
                return;
            }

            uiEffect.mEffectGo = go;
            uiEffect.m_tranEffect = go.transform;

            Transform tranEffect = uiEffect.m_tranEffect;
            // The instance is first placed under the UI root canvas with its local values kept,
            // then moved to its final parent; with worldPositionStays true, that move keeps the
            // pose it had under the canvas.
            tranEffect.SetParent(UIManager.m_rootCanvas.transform, false);
            if (uiEffect.m_showType == UIEffectShowType.Parent)
            {
                tranEffect.SetParent(target, worldPositionStays);
            }
            else if (uiEffect.m_showType == UIEffectShowType.SiblingBefore)
            {
                // SiblingBefore gives the effect the target's index plus one: with the target at
                // index 3, the effect takes index 4.
                tranEffect.SetParent(target.parent, worldPositionStays);
                tranEffect.SetSiblingIndex(target.GetSiblingIndex() + 1);

                // The target gets a SortingOrderRenderer only if it has none yet.
                ExtendFuncHelper.AddMissingComponent<SortingOrderRenderer>(target.gameObject);
            }
            else if (uiEffect.m_showType == UIEffectShowType.SiblingAfter)
            {
                tranEffect.SetParent(target.parent, worldPositionStays);
                // SiblingAfter takes the target's own index, shifting the target one place later:
                // target at 3 gives effect 3 and target 4.
                tranEffect.SetSiblingIndex(target.GetSiblingIndex());

                ExtendFuncHelper.AddMissingComponent<SortingOrderRenderer>(target.gameObject);
            }

            // m_offset is applied as a local position relative to the new parent.
            if (!uiEffect.m_useOriginalOffset)
            {
                tranEffect.localPosition = uiEffect.m_offset;
            }

            // A new SortingOrderRenderer is added to every instance; ForceOrder is applied only
            // when one was given.
            SortingOrderRenderer sortingOrderRenderer = uiEffect.m_tranEffect.gameObject.AddComponent<SortingOrderRenderer>();
            if (uiEffect.ForceOrder != int.MaxValue)
            {
                sortingOrderRenderer.ForceOrder = uiEffect.ForceOrder;
            }

            SortingOrderRenderer.RebuildAll();//强制刷新 防止鬼影

            // Switching off before on puts a visible instance through an enable cycle; a handle
            // hidden during loading stays inactive until Play.
            ExtendFuncHelper.TrySetActive(uiEffect.m_tranEffect.gameObject, false);
            if (!uiEffect.m_hide)
            {
                ExtendFuncHelper.TrySetActive(uiEffect.m_tranEffect.gameObject, true);
            }

            // Runs after placement and activation, receiving the instance and the caller's
            // parameter.
            if (uiEffect.m_onLoadedCallBack != null)
            {
                uiEffect.m_onLoadedCallBack(uiEffect.m_tranEffect.gameObject, uiEffect.m_onLoadedParam);
            }


            // The timer hands the handle back as its argument; the complete callback runs before
            // the instance is destroyed.
            if (uiEffect.m_liveTime > 0)
            {
                uiEffect.m_timerUid = TimerManager.SetTimeOut(uiEffect.m_liveTime, delegate (object o)
                {
                    if (null != uiEffect.m_completeCallBack)
                    {
                        uiEffect.m_completeCallBack(uiEffect.m_completeParam);
                    }

                    ((UIEffect)o).Destroy();
                    ((UIEffect)o).m_timerUid = 0;

                }, uiEffect);
            }
        }, false);
    }

    /// <summary>
    /// Marks the handle destroyed, cancels any pending timer and destroys the instance if one
    /// exists; calling it before loading finishes prevents the later instantiation.
    /// </summary>
    public void Destroy()
    {
        m_destroy = true;
        if (m_timerUid > 0)
        {
            TimerManager.RemoveTimeOut(m_timerUid);
        }

        if (m_tranEffect)
        {
            UnityEngine.Object.Destroy(m_tranEffect.gameObject);
        }
     
    }

    /// <summary>
    /// The instance stays in place but inactive, and the live-time timer is cancelled, so a hidden
    /// effect is not destroyed automatically; Play does not start that timer again.
    /// </summary>
    public void Hide()
    {
        m_hide = true;
        if (m_timerUid > 0)
        {
            TimerManager.RemoveTimeOut(m_timerUid);
        }

        if (m_tranEffect)
        {
            ExtendFuncHelper.TrySetActive(m_tranEffect.gameObject, false);
        }
    }

    /// <summary>
    /// Clears the hide flag and switches the instance off and on to restart it; with reCalcDepth it
    /// also calls SortingOrderRenderer.RebuildAll.
    /// </summary>
    public void Play(bool reCalcDepth = false)
    {
        m_hide = false;
        if (m_tranEffect)
        {
            ExtendFuncHelper.TrySetActive(m_tranEffect.gameObject, false);
            ExtendFuncHelper.TrySetActive(m_tranEffect.gameObject, true);
        }

        if (reCalcDepth)
        {
            SortingOrderRenderer.RebuildAll();//强制刷新 防止鬼影
        }
    }

    #region 重构
    /// <summary>
    /// True once Destroy has run.
    /// </summary>
    public bool isDestroy
    {
        get
        {
            return m_destroy;
        }
    }
    #endregion
}
