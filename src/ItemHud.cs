/*
 * Base class for HUD items anchored to a world object. Init stores the target view object, parent
 * transform and payload. Each Update, if CanUpdate allows it, projects the target's world position
 * to viewport and then to 1280x720 screen space before calling OnUpdate. Subclasses override the
 * position, lifetime and drawing hooks, and Destroy announces removal through GameDispatcher.
 */
using UnityEngine;

class ItemHud
{
    protected object mData;
    public ViewObject mViewObj;
    public Transform mParentTrans;
    protected Vector3 mViewPort;
    protected Vector3 mScreenPos;
    protected Vector3 mWorldPos;
    protected float mEndTime;

    public HUD_TYPE mHudType;
    public virtual void Init(Transform parentTrans, ViewObject viewObject, object data)
    {
        mData = data;
        mViewObj = viewObject;
        mParentTrans = parentTrans;
    }

    public void Update()
    {
        if (CanUpdate())
        {
            mWorldPos = CalcWorldPos();
            mViewPort = Driver.singleton.mViewGame.SceneCamera.Camera.WorldToViewportPoint(mWorldPos); 
            // Viewport coordinates run from 0 to 1 and are scaled to a 1280x720 reference, so
            // viewport (0.5, 0.25) becomes screen (640, 180); z is dropped here but kept in
            // mViewPort.
            mScreenPos = new Vector2(mViewPort.x * 1280, mViewPort.y * 720);
            OnUpdate();
        }
    }

    public virtual void Destroy()
    {
        GameDispatcher.Dispatch<ItemHud, HUD_TYPE>("UI_ITEM_HUB_DESTORY", this, mHudType);
    }

    protected virtual Vector3 CalcWorldPos()
    {
        return mViewObj.Body.position;
    }

    protected virtual bool CanUpdate()
    {
        if(Time.timeSinceLevelLoad > mEndTime)
        {
            Destroy();
            return false;
        }
        return true;
    }
    protected virtual void OnUpdate()
    {
    }
}
