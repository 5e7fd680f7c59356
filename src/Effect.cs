/*
 * Shows particle effects by name under a parent transform, reusing instances from one pool per
 * name. Each ShowEffect variant takes an Effect from the pool and stores its settings. It then
 * either loads and instantiates the prefab or reuses the object it already holds. OnLoadedEffect
 * parents, positions, restarts and layers the object, and starts a timer when the lifetime is
 * positive. On expiry the effect is destroyed, returned to its pool or hidden, chosen by the two
 * auto flags. Init must run first, because it creates the pool table and both root objects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Logic;

public class Effect
{
    private bool mDestroy = false;
    private bool mHide = false;
    private int mTimerUid = 0;
    private float mLiveTime;
    private bool mAutoDestroy;
    private bool mAutoRecycle;
    private Vector3 mOffset;
    private Vector3 mEuler;
    private EffectShowType mShowType;
    private object mCompleteParam;
    private Action<object> mCompleteCallBack;
    private GameObject mGoEffect;
    private Transform mTranEffect;
    private string mEffectName;
    private Transform mParentTran;
    private bool mFPCameraEffect;
    private object mOnLoadedParam;
    private Action<GameObject, object> mOnLoadedCallBack;
    private ParticleSystem[] mPsArr;
    private bool mEmission = true;

    /// <summary>
    /// When the object exists, the layer is applied at once. The flag is also kept, so
    /// OnLoadedEffect sets the first-person layer after a later load, overriding the parent's
    /// layer.
    /// </summary>
    public bool FPCameraEffect
    {
        get { return mFPCameraEffect; }
        set
        {
            if (mGoEffect != null)
            {
                mGoEffect.transform.SetLayer(value ? Layer.FPCamera : Layer.Default);
            }

            mFPCameraEffect = value;
        }
    }

    /// <summary>
    /// Null until the object is loaded. After that it holds the particle systems, including
    /// inactive ones, found on first access and cached until Destroy.
    /// </summary>
    public ParticleSystem[] PsArr
    {
        get
        {
            if (mGoEffect == null) return null;
            if (mPsArr == null)
            {
                mPsArr = mGoEffect.GetComponentsInChildren<ParticleSystem>(true);
            }
            return mPsArr;
        }
    }
    /// <summary>
    /// Reads only the x scale, or 0 before loading. Setting it writes a uniform scale and does
    /// nothing before loading.
    /// </summary>
    public float Scale
    {
        get
        {
            if (mGoEffect)
            {
                return mGoEffect.transform.localScale.x;
            }
            return 0f;
        }
        set
        {
            if (mGoEffect)
            {

                mGoEffect.transform.localScale = new Vector3(value, value, value);
            }
        }
    }

    public void SetLocalPosition(Vector3 pos)
    {
        if (mTranEffect)
        {
            mTranEffect.localPosition = pos;
        }
    }

    /// <summary>
    /// Copies the parent's layer onto the effect's root object only, so mParentTran must already be
    /// set.
    /// </summary>
    public void UpdateLayer()
    {
        if (mGoEffect)
        {
            mGoEffect.layer = mParentTran.gameObject.layer;
        }
    }

    public static Transform EffectRoot { get { return mEffectRoot; } }

    /// <summary>
    /// After liveTime the object is destroyed rather than pooled.
    /// </summary>
    public static Effect ShowEffectOnce(string name, Transform parent, float liveTime, Vector3 offset = default(Vector3), Action<GameObject, object> loadedCallBack = null)
    {
        var ret = ShowEffect(name, parent, EffectShowType.Parent, liveTime, true, false, offset, default(Vector3), null, null, loadedCallBack, null);
        return ret;
    }

    /// <summary>
    /// A lifetime of -1 starts no timer, so the effect runs until the caller hides, recycles or
    /// destroys it.
    /// </summary>
    public static Effect ShowEffectLoop(string name, Transform parent, Vector3 offset = default(Vector3), Action<GameObject, object> loadedCallBack = null)
    {
        var ret = ShowEffect(name, parent, EffectShowType.Parent, -1, false, false, offset, default(Vector3), null, null, loadedCallBack, null);
        return ret;
    }

    /// <summary>
    /// With neither auto flag set, expiry only hides the effect, and the caller can Play it again.
    /// </summary>
    public static Effect ShowEffect(string name, Transform parent, float liveTime, Vector3 offset = default(Vector3), Action<GameObject, object> loadedCallBack = null)
    {
        var ret = ShowEffect(name, parent, EffectShowType.Parent, liveTime, false, false, offset, default(Vector3), null, null, loadedCallBack, null);
        return ret;
    }


    /// <summary>
    /// Parented to EffectRoot, with pos and euler used as the local position and rotation. On
    /// expiry the effect goes back to the pool.
    /// </summary>
    public static void ShowEffectRecycleWorldSpace(string name, float liveTime, Vector3 pos = default(Vector3), Vector3 euler = default(Vector3))
    {
        ShowEffect(name, mEffectRoot, EffectShowType.World, liveTime, false, true, pos, euler);
    }

    public static Effect ShowEffectRecycle(string name, Transform parent, float liveTime, Vector3 offset = default(Vector3))
    {
        var ret = ShowEffect(name, parent, EffectShowType.Parent, liveTime, false, true, offset, default(Vector3));
        return ret;
    }

    public static void Init()
    {
        mEffectPools = new Dictionary<string, ObjectPool<Effect>>();
        mEffectRoot = new GameObject("EffectRoot").transform;

        mEffectRecycleRoot = new GameObject("EffectRecycle").transform;
        mEffectRecycleRoot.transform.position = mEffectRecyclePos;
    }

    /// <summary>
    /// Recycled objects are parked under a root at this large offset, each one at the root's
    /// origin.
    /// </summary>
    private static Vector3 mEffectRecyclePos = new Vector3(43999, 43999, 43999);

    private static Effect GetEffectFromPool(string name)
    {
        ObjectPool<Effect> pool;
        var bRet = mEffectPools.TryGetValue(name, out pool);
        if (!bRet)
        {
            pool = InitEffectPool(name);
        }

        var effect = pool.Get();
        return effect;
    }

    private static void RecycleEffectToPool(Effect effect)
    {
        ObjectPool<Effect> pool;
        var bRet = mEffectPools.TryGetValue(effect.mEffectName, out pool);
        if (bRet)
        {
            pool.Release(effect);
        }
        else
        {
            Logger.Error("recycle effect error: no pool created");
        }
    }

    private static ObjectPool<Effect> InitEffectPool(string name)
    {
        var pool = new ObjectPool<Effect>(null, OnRelease, null);

        mEffectPools[name] = pool;
        return pool;
    }

    /// <summary>
    /// Moves the object under the recycle root and zeroes its local position. On reuse, the offset
    /// added in OnLoadedEffect therefore starts from zero.
    /// </summary>
    private static void OnRelease(Effect effect)
    {
        effect.mGoEffect.transform.SetParent(mEffectRecycleRoot);
        effect.mGoEffect.transform.localPosition = Vector3.zero;
    }


    private static Dictionary<string, ObjectPool<Effect>> mEffectPools;
    private static Transform mEffectRoot;
    private static Transform mEffectRecycleRoot;

    /// <summary>
    /// Only idle pooled effects are destroyed, each one taken back out of its pool first. Effects
    /// currently handed out are left untouched.
    /// </summary>
    public static void Dispose()
    {
        if (mEffectPools == null) return;
        var itor = mEffectPools.GetEnumerator();
        while (itor.MoveNext())
        {
            while (itor.Current.Value.CountInactive > 0)
            {
                var effect = itor.Current.Value.Get();
                effect.Destroy();
            }
            itor.Current.Value.Dispose();
        }
        mEffectPools.Clear();
    }

    /// <summary>
    /// Every setting is stored on the Effect before loading, because the load callback and
    /// OnLoadedEffect read it from there later. A pooled Effect that already owns an object skips
    /// loading and is shown at once.
    /// </summary>
    public static Effect ShowEffect(string name, Transform parent, EffectShowType showType, float liveTime, bool autoDestroy, bool autoRecycle, Vector3 offset, Vector3 euler, Action<object> completeCallBack = null, object completeParam = null, Action<GameObject, object> onLoadedCallBack = null, object onLoadedParam = null)
    {
        var ret = GetEffectFromPool(name);
        ret.mLiveTime = liveTime;
        ret.mAutoDestroy = autoDestroy;
        ret.mAutoRecycle = autoRecycle;
        ret.mOffset = offset;
        ret.mEuler = euler;
        ret.mShowType = showType;
        ret.mCompleteCallBack = completeCallBack;
        ret.mCompleteParam = completeParam;
        ret.mOnLoadedCallBack = onLoadedCallBack;
        ret.mOnLoadedParam = onLoadedParam;
        // Clears flags left by an earlier Recycle or Hide. Otherwise a pending load would be
        // dropped, or the object kept hidden.
        ret.mDestroy = false;
        ret.mHide = false;
        ret.mEffectName = name;
        ret.mParentTran = parent;
        // A null or empty name logs an error and returns null instead of an Effect.
        if (string.IsNullOrEmpty(name))
        {
            Logger.Error("Effect name is empty!");
            return null;
        }
        if (ret.mGoEffect == null)
        {
            LoadEffect(name, ret);
        }
        else
        {
            OnLoadedEffect(ret);
        }
        return ret;
    }

    static void LoadEffect(string path, Effect effect)
    {
        var real_path = StringMapping.GetEffectPath(path);
        ResourceManager.LoadAsset(real_path, (go) =>
            {
                // Destroy or Recycle called during the load sets mDestroy, so the asset is not
                // instantiated.
                if (effect.mDestroy)
                    return;

                // A failed load, or a parent that no longer exists, leaves the Effect without an
                // object.
                if (go == null || effect.mParentTran == null)
                {
                    return;
                }

                effect.mGoEffect = (GameObject.Instantiate(go)) as GameObject;
                effect.mTranEffect = effect.mGoEffect.transform;
                OnLoadedEffect(effect);
            }, false);
    }

    static void OnLoadedEffect(Effect effect)
    {
        if (effect.mGoEffect == null)
        {
            return;
        }

        // A Hide issued before loading finished takes effect here: the object stays inactive and
        // is not restarted below.
        if (effect.mHide)
        {
            effect.mGoEffect.TrySetActive(false);
        }

        var go_tran = effect.mGoEffect.transform;

        // Both show types attach the object to the parent while keeping its local values, and
        // adopt the parent's layer.
        if (effect.mShowType == EffectShowType.Parent || effect.mShowType == EffectShowType.World)
        {
            go_tran.SetParent(effect.mParentTran, false);
            go_tran.SetLayer(effect.mParentTran.gameObject.layer);
        }

        // World places the object exactly at mOffset and mEuler in the parent's space. Other types
        // add mOffset to the current local position. For example, a new instance whose prefab sits
        // at (0, 1, 0), with offset (0, 0.5, 0), ends at (0, 1.5, 0).
        if (effect.mShowType == EffectShowType.World)
        {
            go_tran.localPosition = effect.mOffset;
            go_tran.localEulerAngles = effect.mEuler;
        }
        else
        {
            go_tran.localPosition += effect.mOffset;
        }

        if (!effect.mHide)
        {
            //先隐藏再显示以重新播放特效
            effect.mGoEffect.TrySetActive(false);
            effect.mGoEffect.TrySetActive(true);
        }

        //重新应用粒子发射状态
        if (!effect.Emission)
        {
            // Assigning false again pushes the stored flag onto the particle systems of the object
            // just attached.
            effect.Emission = false;

        }

        // Runs after the parent's layer was applied, so the first-person layer wins.
        if (effect.mFPCameraEffect)
        {
            effect.mGoEffect.transform.SetLayer(Layer.FPCamera);
        }

        if (effect.mOnLoadedCallBack != null)
        {
            effect.mOnLoadedCallBack(effect.mGoEffect, effect.mOnLoadedParam);
        }

        // Only a positive lifetime starts a timer. On expiry the completion callback runs first,
        // then the object is destroyed, recycled or hidden, checked in that order.
        if (effect.mLiveTime > 0)
        {
            effect.mTimerUid = TimerManager.SetTimeOut(effect.mLiveTime, (o) =>
            {
                var self = (Effect)o;
                if (self.mCompleteCallBack != null)
                {
                    self.mCompleteCallBack(self.mCompleteParam);
                }

                if (self.mAutoDestroy)
                {
                    self.Destroy();
                }
                else if (self.mAutoRecycle)
                {
                    self.Recycle();
                }
                else
                {
                    self.Hide();
                }

                // Zeroed after the action, so later Hide, Recycle or Destroy calls do not try to
                // remove an expired timer.
                self.mTimerUid = 0;

            }, effect, false);
        }
    }

    /// <summary>
    /// Only the object and the cached particle list are dropped; the Effect itself is not pooled. A
    /// load still pending is ignored.
    /// </summary>
    public void Destroy()
    {
        mDestroy = true;
        if (mTimerUid > 0)
        {
            TimerManager.RemoveTimeOut(mTimerUid);
        }

        if (mGoEffect)
        {
            GameObject.Destroy(mGoEffect);
        }

        mPsArr = null;
    }

    public void Recycle()
    {
        // Marks the Effect as destroyed so a load still in progress does nothing. A later
        // ShowEffect from the pool clears this flag.
        mDestroy = true;
        if (mTimerUid > 0)
        {
            TimerManager.RemoveTimeOut(mTimerUid);
        }

        // An Effect whose object never loaded is not put back in the pool.
        if (mGoEffect)
        {
            RecycleEffectToPool(this);
        }
    }

    /// <summary>
    /// Before the object loads, the flag alone keeps it inactive when it arrives.
    /// </summary>
    public void Hide()
    {
        mHide = true;
        if (mTimerUid > 0)
        {
            TimerManager.RemoveTimeOut(mTimerUid);
        }

        if (mGoEffect)
        {
            mGoEffect.TrySetActive(false);
        }
    }

    /// <summary>
    /// Clearing mHide lets an object that is still loading show when it arrives. A loaded object
    /// that is already active is left alone unless reset is true. Otherwise it is restarted and,
    /// for a positive lifetime, its timer is replaced with a new full-length one.
    /// </summary>
    public void Play(bool reset = false)
    {
        mHide = false;
        if (mGoEffect)
        {
            if (!reset && mGoEffect.activeInHierarchy)
            {
                return;
            }

            mGoEffect.TrySetActive(false);
            mGoEffect.TrySetActive(true);
            if (mLiveTime > 0)
            {
                TimerManager.RemoveTimeOut(mTimerUid);
                mTimerUid = TimerManager.SetTimeOut(mLiveTime, (o) =>
                {
                    var self = (Effect)o;
                    if (self.mCompleteCallBack != null)
                    {
                        self.mCompleteCallBack(self.mCompleteParam);
                    }

                    if (self.mAutoDestroy)
                    {
                        self.Destroy();
                    }
                    else if (self.mAutoRecycle)
                    {
                        self.Recycle();
                    }
                    else
                    {
                        self.Hide();
                    }

                    self.mTimerUid = 0;

                }, this, false);
            }
        }
    }

    public bool Emission
    {
        get { return mEmission; }
        set
        {
            // The flag is stored even before loading, and OnLoadedEffect re-applies false to the
            // new object.
            mEmission = value;

            if (mGoEffect == null)
            {
                return;
            }
            if (mPsArr == null)
            {
                mPsArr = mGoEffect.GetComponentsInChildren<ParticleSystem>(true);
            }
            for (int i = 0; i < mPsArr.Length; i++)
            {
                var emission = mPsArr[i].emission;
                emission.enabled = mEmission;
            }
        }
    }

    public bool IsDestroy { get { return mDestroy; } }
    public bool Visible { get { return !mHide; } }
}
