using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cached resource of ResourceManager, keyed by its path: the loaded asset (or the kept
/// asset bundle), its load state, tags, and the callbacks waiting for it.
/// </summary>
public class ResourceItem
{
    string m_path;
    EResType m_type = EResType.None;
    int m_tag;
    bool m_saveAssetBundle;
    EResItemLoadState m_loadState = EResItemLoadState.None;

    UnityEngine.Object m_mainAsset;
    UnityEngine.Object[] m_assets;
    AssetBundle m_assetBundle;

    readonly List<Action<ResourceItem>> m_callBacks = new List<Action<ResourceItem>>();

    /// <summary>
    /// saveAssetBundle keeps the bundle open after loading, so single assets can be taken from it
    /// by name later (atlases, scenes).
    /// </summary>
    public ResourceItem(string path, bool saveAssetBundle)
    {
        m_path = path;
        m_saveAssetBundle = saveAssetBundle;
    }

    public ResourceItem(string path, EResType type) : this(path, false)
    {
        m_type = type;
    }

    public ResourceItem(string path, EResType type, int tag, bool saveAssetBundle) : this(path, saveAssetBundle)
    {
        m_type = type;
        m_tag = tag;
    }

    public string Path { get { return m_path; } }

    public EResType Type { get { return m_type; } }

    public int Tag { get { return m_tag; } }

    public bool IsSaveAssetBundle { get { return m_saveAssetBundle; } }

    public bool IsClearAfterLoaded { get; set; }

    public bool NeedCRC { get; set; }

    /// <summary>
    /// CRC32 of the bundle's bytes, set after a load with NeedCRC (0 otherwise).
    /// </summary>
    public uint CRC { get; set; }

    /// <summary>
    /// The stack of the request that last asked for this item, kept for the error log.
    /// </summary>
    public string StackInfo { get; set; }

    /// <summary>
    /// A load has been started (it may still be running, or have finished or failed), so it must
    /// not be started again.
    /// </summary>
    public bool IsLoaded { get { return m_loadState != EResItemLoadState.None; } }

    public bool IsLoading { get { return m_loadState == EResItemLoadState.Loading; } }

    /// <summary>
    /// The load has ended, with or without success; waiting callbacks can be run.
    /// </summary>
    public bool IsCompleted
    {
        get { return m_loadState == EResItemLoadState.Completed || m_loadState == EResItemLoadState.Error; }
    }

    public UnityEngine.Object MainAsset { get { return m_mainAsset; } }

    /// <summary>
    /// Every asset of the resource. For a kept bundle they are read from it on first use.
    /// </summary>
    public UnityEngine.Object[] Assets
    {
        get
        {
            if (m_assets == null && m_assetBundle != null)
            {
                m_assets = m_assetBundle.LoadAllAssets();
            }
            return m_assets;
        }
    }

    /// <summary>
    /// A request with no type (EResType.None) leaves the type given earlier.
    /// </summary>
    public void SetType(EResType type)
    {
        if (type != EResType.None)
        {
            m_type = type;
        }
    }

    public void AddTags(int tags)
    {
        m_tag |= tags;
    }

    public bool HasTags(int tags)
    {
        return (m_tag & tags) != 0;
    }

    public void SetLoadState(EResItemLoadState state)
    {
        m_loadState = state;
    }

    public void SetMainAsset(UnityEngine.Object asset)
    {
        m_mainAsset = asset;
    }

    public void SetAssets(UnityEngine.Object[] assets)
    {
        m_assets = assets;
    }

    public void SetAssetBundle(AssetBundle assetBundle)
    {
        m_assetBundle = assetBundle;
        m_mainAsset = assetBundle != null ? assetBundle.mainAsset : null;
        m_assets = null;
    }

    /// <summary>
    /// One asset by name and type: from the kept bundle, otherwise from the loaded asset list.
    /// </summary>
    public UnityEngine.Object Load(string name, Type type)
    {
        if (m_assetBundle != null)
        {
            return m_assetBundle.LoadAsset(name, type);
        }

        UnityEngine.Object[] assets = Assets;
        if (assets != null)
        {
            for (int i = 0; i < assets.Length; i++)
            {
                UnityEngine.Object asset = assets[i];
                if (asset != null && asset.name == name && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
        }
        return null;
    }

    public void AddCallBackFunc(Action<ResourceItem> callBack)
    {
        if (callBack != null)
        {
            m_callBacks.Add(callBack);
        }
    }

    /// <summary>
    /// Runs every waiting callback once. Callbacks added while they run wait for the next call. A
    /// throwing callback is logged and the others still run, so the loader is not left stalled.
    /// </summary>
    public void LaunchCallBack()
    {
        if (m_callBacks.Count == 0)
        {
            return;
        }
        Action<ResourceItem>[] callBacks = m_callBacks.ToArray();
        m_callBacks.Clear();
        for (int i = 0; i < callBacks.Length; i++)
        {
            try
            {
                callBacks[i](this);
            }
            catch (Exception e)
            {
                Debug.LogError("Resource callback failed: " + m_path + "\n" + e);
            }
        }
    }

    /// <summary>
    /// Drops the assets and unloads a kept bundle; the item can then be loaded again.
    /// </summary>
    public void Clear(bool unloadAllLoadedObjects)
    {
        if (m_assetBundle != null)
        {
            m_assetBundle.Unload(unloadAllLoadedObjects);
            m_assetBundle = null;
        }
        m_mainAsset = null;
        m_assets = null;
        m_callBacks.Clear();
        m_loadState = EResItemLoadState.None;
    }
}
