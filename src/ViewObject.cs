/*
 * Base view for one logic map object. The constructor hooks the object's event callback, and Body,
 * ExtraTran, Renderer and the render flags are all delegated to the active Skin, which subclasses
 * choose. Per-frame work runs through the virtual LogicFrameUpdate and Update calls. Events that
 * arrive before a body exists can be stored with SaveCacheEvent and replayed later through
 * CastCahceEvent.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;

internal class ViewObject : IDisposable
{
    protected Logic.IMapObj mMapObj;

    protected Skin mSkin;

    protected ViewGame mViewGame;

    private MyCollider mCollider;

    /// <summary>
    /// Cached events, grouped by view object and then by event type; each type keeps only its
    /// latest parameter.
    /// </summary>
    protected Dictionary<ViewObject, Dictionary<Logic.LogicGame.EventType, Logic.UnionParam>> mCacheEvent = new Dictionary<ViewObject, Dictionary<Logic.LogicGame.EventType, Logic.UnionParam>>();

    public Logic.IMapObj MapObj
    {
        get
        {
            return mMapObj;
        }
    }

    public Transform Body
    {
        get
        {
            if (mSkin == null)
            {
                return null;
            }
            return mSkin.mBody;
        }
    }

    public Transform ExtraTran
    {
        get
        {
            if (mSkin == null)
            {
                return null;
            }
            return mSkin.mExtraTran;
        }
    }

    public bool IsRender
    {
        get
        {
            return mSkin != null && mSkin.IsRender;
        }
        set
        {
            if (mSkin != null)
            {
                mSkin.IsRender = value;
            }
        }
    }

    public Renderer Renderer
    {
        get
        {
            if (mSkin != null)
            {
                return mSkin.mRenderers[0];
            }
            return null;
        }
    }

    /// <summary>
    /// Requires a skin; it has no null check, unlike the other skin-backed properties.
    /// </summary>
    public bool CameraOverride
    {
        get
        {
            return mSkin.CameraOverride;
        }
        set
        {
            mSkin.CameraOverride = value;
        }
    }

    /// <summary>
    /// Assigning CallBack replaces any handler already set on the map object.
    /// </summary>
    public ViewObject(ViewGame viewGame, Logic.IMapObj obj)
    {
        mViewGame = viewGame;
        mMapObj = obj;
        mMapObj.CallBack = MapObjEventCallBack;
    }

    /// <summary>
    /// Hooks OnSkinLoaded before loading. A skin whose body already exists is only reactivated, so
    /// the hook does not run again.
    /// </summary>
    public virtual void LoadSkin()
    {
        if (mSkin != null)
        {
            mSkin.onSkinLoaded = OnSkinLoaded;
            mSkin.LoadSkin();
        }
    }

    public void SetMaterial(string keyName = null)
    {
        if (mSkin != null)
        {
            mSkin.SetMaterial(keyName);
        }
    }

    public string CurMaterialName()
    {
        if (mSkin != null)
        {
            return mSkin.CurMaterialName();
        }
        return null;
    }

    /// <summary>
    /// Snaps the body to the logic position and facing, without tweening.
    /// </summary>
    protected virtual void UpdatePosAndDirNow()
    {
        if (Body != null)
        {
            Body.position = mMapObj.Pos.ToVector3();
            Body.forward = mMapObj.CurDir.ToVector3();
        }
    }

    protected virtual void OnSkinLoaded()
    {
    }

    public virtual void LogicFrameUpdate()
    {
        if (mSkin != null)
        {
            mSkin.LogicFrameUpdate();
        }
    }

    public virtual void Update()
    {
    }

    protected virtual void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
    }

    public virtual void Dispose()
    {
        if (mSkin != null)
        {
            mSkin.Dispose();
        }
    }

    /// <summary>
    /// Spawn, credit and notification events are never cached. For any other event, a later event
    /// of the same type overwrites the earlier one: two PlayAnim events before loading leave only
    /// the second to replay.
    /// </summary>
    protected void SaveCacheEvent(ViewObject viewObject, Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
        switch (eventType)
        {
            case Logic.LogicGame.EventType.CreateObject:
            case Logic.LogicGame.EventType.CreditAdd:
            case Logic.LogicGame.EventType.EventNotifyKiller:
            case Logic.LogicGame.EventType.EventNotifySurvivor:
            case Logic.LogicGame.EventType.EventNotifySpecifiedSurvivor:
                return;
            default:
                {
                    Dictionary<Logic.LogicGame.EventType, Logic.UnionParam> value;
                    if (!mCacheEvent.TryGetValue(viewObject, out value))
                    {
                        value = new Dictionary<Logic.LogicGame.EventType, Logic.UnionParam>();
                        mCacheEvent[viewObject] = value;
                    }
                    value[eventType] = o;
                    break;
                }
        }
    }

    /// <summary>
    /// Replays the cached events through MapObjEventCallBack in the dictionary's enumeration order,
    /// which is not guaranteed, and then empties the cache for that view object.
    /// </summary>
    protected void CastCahceEvent(ViewObject viewObject)
    {
        Dictionary<Logic.LogicGame.EventType, Logic.UnionParam> value;
        if (mCacheEvent.TryGetValue(viewObject, out value))
        {
            Dictionary<Logic.LogicGame.EventType, Logic.UnionParam>.Enumerator enumerator = value.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<Logic.LogicGame.EventType, Logic.UnionParam> current = enumerator.Current;
                MapObjEventCallBack(current.Key, current.Value);
            }
            value.Clear();
        }
    }
}
