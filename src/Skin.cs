/*
 * Wraps one character model loaded from resource paths. LoadSkin loads the body prefab, plus an
 * optional weapon prefab, and LoadSkinCore builds them once loading completes. It indexes bones by
 * name and fills fixed three-slot arrays of renderers, original materials and animators. Callers
 * then drive the model through these slots: visibility flags go through UpdateRender, and material
 * swaps are applied by LogicFrameUpdate. Several flags hold across the asynchronous loads:
 * mDisposed makes late callbacks discard their results, and mActived carries a pending
 * deactivation until the body exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class Skin : IDisposable
{
    /// <summary>
    /// Set by DeactiveSkin and cleared by LoadSkin; if it is still set when an asynchronous load
    /// finishes, LoadSkinCore hides the new body straight away.
    /// </summary>
    private bool mActived;

    private bool mIsRender = true;

    private bool mIsInHandRender = true;

    /// <summary>
    /// While true, both IsRender and IsInHandRender read false, so every renderer is hidden
    /// regardless of their own flags.
    /// </summary>
    private bool mCameraOverride;

    private bool mDisposed;

    private string mResPath;

    private string mWeaponPath;

    private Transform mParent;

    /// <summary>
    /// Slot 0 holds the renderer named skinbody, slot 1 the one named weaponbody and slot 2 the
    /// in-hand part's renderer; a slot stays null when nothing matches.
    /// </summary>
    public Renderer[] mRenderers = new Renderer[3];

    public Transform mBody;

    public Transform mExtraTran;

    private string mInHandResPath;

    /// <summary>
    /// Holds the Bip_ bones from the body and weapon instances; names must be unique across both,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, Transform> mBipDic = new Dictionary<string, Transform>();

    public Action onSkinLoaded;

    /// <summary>
    /// Slot 0 holds the Animator on the body root, slot 1 the child named skinbody and slot 2 the
    /// child named weaponbody; the PlayAnim overloads index this array by the AnimCtrlPart value.
    /// </summary>
    public Animator[] mAnimators = new Animator[3];

    /// <summary>
    /// Each renderer's shared material, captured when the renderer is found; LogicFrameUpdate
    /// restores these when the material key is cleared.
    /// </summary>
    private Material[] mOriginMat = new Material[3];

    /// <summary>
    /// The key last applied by LogicFrameUpdate; comparing it with mMatKeyName makes each new key
    /// change the materials only once.
    /// </summary>
    private string mLastMatKeyName;

    private string mMatKeyName;

    public bool CameraOverride
    {
        get
        {
            return mCameraOverride;
        }
        set
        {
            mCameraOverride = value;
            UpdateRender();
        }
    }

    public Animator mAnimator
    {
        get
        {
            return mAnimators[0];
        }
    }

    public Skin(string resPath, Transform parent = null)
    {
        mResPath = resPath;
        mParent = parent;
    }

    public Skin(string resPath, string weaponPath, Transform parent = null)
    {
        mResPath = resPath;
        mWeaponPath = weaponPath;
        mParent = parent;
    }

    /// <summary>
    /// Builds a skin with no resources: the body is a bare GameObject, and OnSkinLoaded adds its
    /// Extra child. The skin has no renderers or animators to drive, and onSkinLoaded is not
    /// invoked.
    /// </summary>
    public static Skin CreateEmpty(string name, Transform parent = null)
    {
        Skin skin = new Skin("");
        skin.mBody = new GameObject(name).transform;
        skin.mBody.SetParent(parent, false);
        skin.OnSkinLoaded();
        return skin;
    }

    /// <summary>
    /// Plays the state on one animator only; if that slot has no animator, the call does nothing.
    /// </summary>
    public void PlayAnim(int stateNameHash, AnimCtrlPart acp)
    {
        int index = (int)acp;
        if (mAnimators[index] != null)
        {
            mAnimators[index].Play(stateNameHash);
        }
    }

    /// <summary>
    /// Passing layer -1 and normalized time 0 restarts the state from its beginning, even when it
    /// is already playing.
    /// </summary>
    public void RePlayAnim(int stateNameHash, AnimCtrlPart acp)
    {
        int index = (int)acp;
        if (mAnimators[index] != null)
        {
            mAnimators[index].Play(stateNameHash, -1, 0f);
        }
    }

    public void PlayAnim(int stateNameHash)
    {
        for (int i = 0; i < mAnimators.Length; i++)
        {
            if (mAnimators[i] != null)
            {
                mAnimators[i].Play(stateNameHash);
            }
        }
    }

    /// <summary>
    /// Records the path, but loading only starts when the body already exists. The loaded object is
    /// parented to the Bip_RightHand bone, which must be in mBipDic or the indexer throws, and it
    /// fills renderer slot 2.
    /// </summary>
    public void LoadInHandPart(string resPath)
    {
        mInHandResPath = resPath;
        if (mBody != null)
        {
            string inHandPath = mInHandResPath;
            ResourceManager.LoadBattlePrefab(inHandPath, delegate (GameObject obj, uint crc)
            {
                // The load can finish after Dispose; the instance is then destroyed instead of
                // being attached.
                if (mDisposed)
                {
                    UnityEngine.Object.Destroy(obj);
                }
                else
                {
                    int inHandSlot = 2;
                    obj.transform.SetParent(mBipDic["Bip_RightHand"], false);
                    mRenderers[inHandSlot] = obj.GetComponentInChildren<Renderer>();
                    mOriginMat[inHandSlot] = mRenderers[inHandSlot].sharedMaterial;
                    mRenderers[inHandSlot].enabled = IsRender && IsInHandRender;
                }
            });
        }
    }

    /// <summary>
    /// Clears any pending deactivation. It then either reactivates an existing body, or requests
    /// the body prefab, plus the weapon prefab when a weapon path is set, and builds them once all
    /// are loaded.
    /// </summary>
    public virtual void LoadSkin()
    {
        mActived = false;
        if (mBody == null)
        {
            ResourceItem[] resourceItems;
            if (string.IsNullOrEmpty(mWeaponPath))
            {
                resourceItems = new ResourceItem[1]
                {
                    new ResourceItem(mResPath, EResType.Battle)
                };
            }
            else
            {
                resourceItems = new ResourceItem[2]
                {
                    new ResourceItem(mResPath, EResType.Battle),
                    new ResourceItem(mWeaponPath, EResType.Battle)
                };
            }
            ResourceManager.LoadMulti(resourceItems, null, delegate
            {
                // Checked again inside the callback, because the skin may have been disposed, or
                // its body built, while the load was pending.
                if (!mDisposed && mBody == null)
                {
                    GameObject bodyPrefab = ResourceManager.LoadAsset(mResPath) as GameObject;
                    GameObject weaponPrefab = string.IsNullOrEmpty(mWeaponPath) ? null : ResourceManager.LoadAsset(mWeaponPath) as GameObject;
                    LoadSkinCore(bodyPrefab, weaponPrefab);
                }
            });
        }
        else
        {
            mBody.gameObject.TrySetActive(true);
        }
    }

    /// <summary>
    /// Instantiates the body under mParent, indexes its Bip_ bones and attaches the weapon to
    /// Bip_RightHandCenter, then collects renderers and animators from the body. The weapon must be
    /// parented before that lookup, so that its weaponbody renderer is found under the body.
    /// </summary>
    private void LoadSkinCore(GameObject bodyPrefab, GameObject weaponPrefab)
    {
        if (bodyPrefab == null)
        {
            Logger.Error("加载的皮肤为空:" + mResPath);
            return;
        }
        mBody = UnityEngine.Object.Instantiate(bodyPrefab).transform;
        mBody.name = bodyPrefab.name;
        mBody.SetParent(mParent, false);
        Transform[] bodyTransforms = mBody.GetComponentsInChildren<Transform>();
        foreach (Transform child in bodyTransforms)
        {
            string childName = child.name;
            if (childName.StartsWith("Bip_"))
            {
                mBipDic.Add(childName, child);
            }
        }
        if (!string.IsNullOrEmpty(mWeaponPath))
        {
            // A missing weapon prefab is logged and skipped; the body still finishes loading.
            if (weaponPrefab == null)
            {
                Logger.Error("加载的武器皮肤为空:" + mWeaponPath);
            }
            else
            {
                Transform weapon = UnityEngine.Object.Instantiate(weaponPrefab).transform;
                Transform[] weaponTransforms = weapon.GetComponentsInChildren<Transform>();
                foreach (Transform weaponChild in weaponTransforms)
                {
                    string weaponChildName = weaponChild.name;
                    if (weaponChildName.StartsWith("Bip_"))
                    {
                        mBipDic.Add(weaponChildName, weaponChild);
                    }
                }
                weapon.name = bodyPrefab.name;
                weapon.SetParent(mBipDic["Bip_RightHandCenter"], false);
                // The weapon takes the layer of the hand bone it hangs from.
                weapon.SetLayer(weapon.parent.gameObject.layer);
            }
        }
        Renderer[] renderers = mBody.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            if (renderer.name == "skinbody")
            {
                mRenderers[0] = renderer;
            }
            else if (renderer.name == "weaponbody")
            {
                mRenderers[1] = renderer;
            }
        }
        int slot;
        // Each found renderer records its original shared material and takes the current
        // visibility.
        for (slot = 0; slot < mRenderers.Length; slot++)
        {
            if (mRenderers[slot] != null)
            {
                mOriginMat[slot] = mRenderers[slot].sharedMaterial;
                mRenderers[slot].enabled = IsRender;
            }
        }
        mAnimators[0] = mBody.GetComponent<Animator>();
        Animator[] animators = mBody.GetComponentsInChildren<Animator>();
        foreach (Animator animator in animators)
        {
            if (animator.name == "skinbody")
            {
                mAnimators[1] = animator;
            }
            else if (animator.name == "weaponbody")
            {
                mAnimators[2] = animator;
            }
        }
        // Clearing the last key makes the first LogicFrameUpdate after loading apply a key set
        // before the load; with none set, the freshly captured original materials stay.
        mLastMatKeyName = null;
        OnSkinLoaded();
        // Honors a DeactiveSkin call made during the asynchronous load, now that a body exists to
        // hide.
        if (mActived)
        {
            DeactiveSkin();
        }
        if (onSkinLoaded != null)
        {
            onSkinLoaded();
        }
    }

    public void SetBoundToMax()
    {
    }

    /// <summary>
    /// Applies a changed material key once. A null key restores each renderer's original material.
    /// Otherwise every renderer gets the shared material from MatManager, and where that material's
    /// main texture differs from the original, the renderer gets an instance copy carrying the
    /// original texture. For example, setting RongJie and later clearing it swaps materials on the
    /// next update and restores them on the update after the clear.
    /// </summary>
    public virtual void LogicFrameUpdate()
    {
        // mRenderers is null after Dispose, which stops any further material updates.
        if (mRenderers == null || mMatKeyName == mLastMatKeyName)
        {
            return;
        }
        mLastMatKeyName = mMatKeyName;
        if (mMatKeyName == null)
        {
            for (int i = 0; i < mRenderers.Length; i++)
            {
                if (mRenderers[i] != null)
                {
                    mRenderers[i].material = mOriginMat[i];
                }
            }
            return;
        }
        for (int j = 0; j < mRenderers.Length; j++)
        {
            if (!(mRenderers[j] == null))
            {
                mRenderers[j].sharedMaterial = MatManager.Instance.GetMaterial(mMatKeyName);
                if (mRenderers[j].sharedMaterial.mainTexture != mOriginMat[j].mainTexture)
                {
                    mRenderers[j].material.mainTexture = mOriginMat[j].mainTexture;
                }
            }
        }
    }

    protected virtual void OnSkinLoaded()
    {
        mExtraTran = new GameObject("Extra").transform;
        mExtraTran.SetParent(mBody, false);
    }

    /// <summary>
    /// Only stores the key; the change takes effect at the next LogicFrameUpdate.
    /// </summary>
    public void SetMaterial(string keyName = null)
    {
        mMatKeyName = keyName;
    }

    public string CurMaterialName()
    {
        return mMatKeyName;
    }

    public void DeactiveSkin()
    {
        mActived = true;
        if ((bool)mBody)
        {
            mBody.gameObject.TrySetActive(false);
        }
    }

    public bool IsRender
    {
        get
        {
            return mIsRender && !mCameraOverride;
        }
        set
        {
            mIsRender = value;
            UpdateRender();
        }
    }

    public bool IsInHandRender
    {
        get
        {
            return mIsInHandRender && !mCameraOverride;
        }
        set
        {
            mIsInHandRender = value;
            UpdateRender();
        }
    }

    /// <summary>
    /// Slot 2 needs both flags. For example, IsRender true with IsInHandRender false keeps slots 0
    /// and 1 enabled and hides slot 2. A renderer's enabled state is only written when it differs.
    /// </summary>
    private void UpdateRender()
    {
        for (int i = 0; i < mRenderers.Length; i++)
        {
            Renderer renderer = mRenderers[i];
            if (!(renderer == null))
            {
                if (i == 2)
                {
                    if (renderer.enabled != (IsRender && IsInHandRender))
                    {
                        renderer.enabled = IsRender && IsInHandRender;
                    }
                }
                else if (renderer.enabled != IsRender)
                {
                    renderer.enabled = IsRender;
                }
            }
        }
    }

    /// <summary>
    /// Marks the skin disposed so that pending load callbacks discard their results, drops its
    /// references and destroys the body hierarchy, including any weapon and in-hand parts parented
    /// under it.
    /// </summary>
    public virtual void Dispose()
    {
        mDisposed = true;
        mParent = null;
        mRenderers = null;
        mAnimators = null;
        onSkinLoaded = null;
        mBipDic.Clear();
        mOriginMat = null;
        if (mBody != null)
        {
            UnityEngine.Object.Destroy(mBody.gameObject);
        }
    }
}
