/*
 * Shows a hero skin's 3D model inside a UI panel. ShowSkinModel resolves the skin line and then
 * its hero line. With a panel name, it applies a scale chosen by the hero's camp and an x/y
 * position from ConfigUIModel, then loads the model after 0.1 seconds. OnSkinLoaded replaces any
 * earlier model and places, scales and animates the new one. Update is not called by Unity on this
 * plain class, so the owner must call it to sync renderer shaders and sorting with the panel.
 * Dispose marks the instance so a load finishing later is destroyed.
 */
using System;
using UnityEngine;

public class UIModel : IDisposable
{
    public Vector3 LocalScale
    {
        get { return mLocalScale;  }
        set { mLocalScale = value; }
    }

    public Vector3 Location
    {
        get { return mLocation; }
        set { mLocation = value; }
    }

    public string Animation
    {
        get { return mAnimation; }
        set { mAnimation = value; }
    }

    public bool HasShownModel
    {
        get { return mModelGo != null;  }
    }

    private string mModelId;
    private GameObject mModelGo;
    private GameObject mModelParent;

    /// <summary>
    /// Defaults until a panel name is given: scale 170 on each axis and local z 1600.
    /// </summary>
    private Vector3 mLocalScale = new Vector3(170,170,170);
    private Vector3 mLocation = new Vector3(0,0,1600);
    private string mAnimation = "";
    private BasePanel mBasePanel;
    private int mSortOrder = 0;
    private bool mUiFront = false;
    private bool mDisposed = false;

    public UIModel(GameObject bgGo, GameObject modelParent, BasePanel basePanel)
    {
        Vector3 localPos = bgGo.transform.localPosition;
        // The background's local z is forced to 2500 while models keep their local z, 1600 by
        // default.
        localPos.z = 2500;  //background z
        bgGo.transform.localPosition = localPos;

        mModelParent = modelParent;
        mBasePanel = basePanel;
    }

    public void ShowSkinModel(int skinId, bool uiFront = false,string panelName=null)
    {
        ConfigItemHeroSkinLine skinLineCfg;
        if (!Logic.ConfigMgr.GetTextCfg<ConfigItemHeroSkin>().TryGet(skinId, out skinLineCfg))
        {
            Logger.Error("[ConfigItemHeroSkin] 皮肤Id: {0}不存在", skinId);
            return;
        }

        ConfigActorLine heroLineCfg;
        if (!Logic.ConfigMgr.GetTextCfg<ConfigActor>().TryGet(skinLineCfg.HeroId, out heroLineCfg))
        {
            Logger.Error("[ConfigActor] 英雄Id: {0}不存在", skinLineCfg.HeroId);
            return;
        }

        // Only the first model id of the skin is used.
        mModelId = skinLineCfg.Model[0];
        mUiFront = uiFront;
        // Clearing the flag lets the same instance show a model again after Dispose.
        mDisposed = false;

        if (!string.IsNullOrEmpty(panelName))
        {
            var cfgLine = Logic.ConfigMgr.GetTextCfg<ConfigUIModel>()[panelName];


            // Camp 1 uses KScale and camp 2 uses SScale; any other camp keeps the previous scale.
            if (heroLineCfg.Camp == 1)
            {
                mLocalScale = new Vector3(cfgLine.KScale,cfgLine.KScale,cfgLine.KScale);
            }
            else if (heroLineCfg.Camp == 2)
            {
                mLocalScale = new Vector3(cfgLine.SScale, cfgLine.SScale, cfgLine.SScale);
            }

            // Only x and y come from the panel config; z keeps its current value.
            mLocation = new Vector3(cfgLine.Position[0],cfgLine.Position[1], mLocation.z);

        }

        // The lambda reads mModelId when it fires, so overlapping calls within 0.1 seconds both
        // load the latest id.
        TimerManager.SetTimeOut(0.1f, () =>
        {
            ResourceManager.LoadModel(mModelId, OnSkinLoaded);
        });
    }

    public void Update()
    {
        int sortOrder = mBasePanel.SortingOrder;
        // Renderers are only reapplied when the panel's sorting order changes. mSortOrder is reset
        // on each load so a new model is updated once.
        if (mModelGo != null && mSortOrder != sortOrder)
        {
            mSortOrder = sortOrder;
            Renderer[] renderers = mModelGo.transform.GetComponentsInChildren<Renderer>(true);
            for(int i=0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial.shader.name != "GraphicsLib/QRZD")
                {
                    Material mat = renderers[i].material;
                    mat.shader = ResourceManager.LoadShader("Cz_model_UI");
                }
                // With mUiFront the model draws one sorting step above the panel.
                renderers[i].sortingOrder = mUiFront ? sortOrder + 1 : sortOrder;
            }
        }
    }

    private void OnSkinLoaded(GameObject go)
    {
        // A load that finishes after Dispose is destroyed instead of shown.
        if (mDisposed)
        {
            GameObject.Destroy(go);
            return;
        }
        // The previous model is destroyed here.
        if (mModelGo != null)
        {
            GameObject.Destroy(mModelGo);
        }
        // int.MinValue never equals a real sorting order, so the next Update always processes the
        // new model.
        mSortOrder = int.MinValue;
        mModelGo = go;
        ExtendFuncHelper.SetLayer(mModelGo.transform, Layer.UI);
        ExtendFuncHelper.SetLocation(mModelGo.transform, mModelParent.transform, mLocation.x, mLocation.y, mLocation.z);
        // The model is turned 180 degrees about y before scaling.
        mModelGo.transform.localEulerAngles = new Vector3(0, 180, 0);
        mModelGo.transform.localScale = mLocalScale;
        // Assumes the loaded model has an Animator when an animation name is set.
        if (!string.IsNullOrEmpty(mAnimation))
        {
            Animator animator = mModelGo.GetComponent<Animator>();
            animator.Play(mAnimation);
        }
    }

    public void Dispose()
    {
        mDisposed = true;
        GameObject.Destroy(mModelGo);
    }

    public void SetPosition(Vector3 pos)
    {
        if (mModelGo != null)
        {
            mModelGo.transform.localPosition = pos;
        }
    }

    public void Rotation(float dx)
    {
        if (mModelGo != null)
        {
            // Drag turns the model by 0.3 degrees per unit, opposite in sign. Example: dx 10 turns
            // it by -3 degrees of yaw.
            mModelGo.transform.localEulerAngles += new Vector3(0, -dx * 0.3f, 0);
        }
    }
}
