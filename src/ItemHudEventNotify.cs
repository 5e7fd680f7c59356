/*
 * Shows a timed notification for a view object, driven by the ConfigEventNotifyLine passed in as
 * data. Init either gives the object the red x-ray material (when SpriteName is "SetMat"), or
 * spawns a UI effect and plays a sound if the object's distance falls inside the configured range.
 * The base CanUpdate ends the item after the configured Time. Each update places the effect's
 * arrow on screen or parks it off-screen, then dispatches "notify_arrow_change" with the current
 * viewport value.
 */
using UnityEngine;

class ItemHudEventNotify : ItemHud
{
    ConfigEventNotifyLine mCfg;

    float mLastCheckConnectTime;
    bool mIsConnected;
    float mDistance;
    UIEffect mEffect;

    public override void Init(Transform trans, ViewObject viewObject, object data)
    {
        base.Init(trans, viewObject, data);
        mHudType = HUD_TYPE.EVENT_NOTIFY;
        mCfg = data as ConfigEventNotifyLine;
        mEndTime = (float)mCfg.Time + Time.timeSinceLevelLoad;
        // Distance is measured once here and never refreshed, so later updates compare against
        // this value.
        mDistance = Vector3.Distance(Driver.singleton.mViewGame.MyViewActor.Body.position, viewObject.Body.position);
        mLastCheckConnectTime = 0;

        if (mCfg.SpriteName == "SetMat")
        {
            mViewObj.SetMaterial(MatManager.MAT_XRAY_RED);
        }
        else
        {
            string spriteName = mCfg.SpriteName;
            // At graphics level 0 the "_low" variant of the sprite is used.
            if ((int)GraphicSetting.CurLevel == 0)
                spriteName += "_low";
            mEffect = UIEffect.ShowEffect(trans, spriteName, false);

            if(mDistance >= mCfg.MinDistance && mDistance <= mCfg.MaxDistance)
                SoundManager.Instance.PlayUISound(mCfg.AudioName);
        }
    }

    protected override Vector3 CalcWorldPos()
    {
        return mViewObj.Body.position + new Vector3(0, (float)mCfg.OffsetY, 0);
    }

    public override void Destroy()
    {
        // The effect branch resets the arrow listeners with a zero viewport; the material branch
        // instead clears the material it set in Init.
        if (mEffect != null)
        {
            if(mEffect!=null)
                mEffect.Destroy();
            GameDispatcher.Dispatch<ViewObject, Vector3>("notify_arrow_change", mViewObj, Vector3.zero);
        }
        else
        {
            if (mViewObj != null)
                mViewObj.SetMaterial(null);
        }

        base.Destroy();

    }

    protected override void OnUpdate()
    {
        if(mEffect != null && mEffect.m_tranEffect != null && mViewObj != null && mViewObj.Body != null)
        {
            var arrow = mEffect.m_tranEffect;

            if (Time.timeSinceLevelLoad - mLastCheckConnectTime > 0.5f)
            {
                // Line of sight is only re-checked for objects nearer than MinDistance; otherwise
                // mIsConnected keeps its last value, which starts as false.
                if (mDistance < mCfg.MinDistance)
                {
                    mLastCheckConnectTime = Time.timeSinceLevelLoad;
                    mIsConnected = Driver.singleton.mViewGame.Game.Physics.IsConnected(mWorldPos.ToV3(), Driver.singleton.mViewGame.MyViewActor.HeadPosition.ToV3());
                }
            }

            if (mDistance > mCfg.MaxDistance)
            {
                mViewPort = Vector3.zero;
                // Moving the arrow to 43999 on both axes puts it far off screen, which hides it
                // without deactivating it.
                arrow.localPosition = Vector2.one * 43999;
            }
            else if (((mViewObj.Renderer == null || !mViewObj.Renderer.isVisible) && !mIsConnected && mDistance < mCfg.MinDistance) || (mDistance >= mCfg.MinDistance && mDistance <= mCfg.MaxDistance))
            {
                // The arrow is placed only when the point is in front of the camera and strictly
                // inside the 1280x720 reference area. Zeroing mViewPort afterwards means listeners
                // receive a zero vector while the arrow is on screen.
                if (mViewPort.z > 0 && mScreenPos.x > 0 && mScreenPos.x < 1280 && mScreenPos.y > 0 && mScreenPos.y < 720)
                {
                    arrow.localPosition = mScreenPos - new Vector3(640, 360, 0);
                    mViewPort = Vector3.zero;
                }
                else
                {
                    arrow.localPosition = Vector2.one * 43999;
                }
            }
            else
            {
                arrow.localPosition = Vector2.one * 43999;
                // For config Id 11 the viewport is also sent as zero; every other Id passes the
                // real viewport to the listeners.
                mViewPort = mCfg.Id == 11 ? Vector3.zero : mViewPort;
            }
            GameDispatcher.Dispatch<ViewObject, Vector3>("notify_arrow_change", mViewObj, mViewPort);
        }
    } 
}
