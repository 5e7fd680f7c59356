/*
 * Loads and caches assets for a Unity client, either through Resources or from ".assetbundle"
 * files, with one ResourceItem per asset path in m_resourceItemDic. Init takes version tables from
 * Global.Dic, switches to AssetBundle mode and reads the "Depend" table before its callback runs.
 * LoadCore gets or creates the cache entry, loads listed dependencies through the batch queue,
 * then starts a coroutine that fills the item and fires its queued callbacks. Update must keep
 * being called: it instantiates one queued prefab per call, moves the head batch forward one item
 * at a time, and writes FileList.txt after downloads. The download, size and CRC methods check
 * bundles on disk (persistent copy first, then the app package) against the server CRC tables, and
 * the Clear methods drop entries unless they are tagged 1 or still loading.
 */
using Logic;
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using DG.Tweening;

public static class ResourceManager
{
    public static ELoadMode m_loadMode = ELoadMode.Resources;

    /// <summary>
    /// 资源缓存
    /// </summary>
    static Dictionary<string, ResourceItem> m_resourceItemDic = new Dictionary<string, ResourceItem>();
    /// <summary>
    /// 依赖关系
    /// </summary>
    static Dictionary<string, string[]> m_dependDic = new Dictionary<string, string[]>();

    /// <summary>
    /// Runs the load, save and web coroutines. It is null until Init, so LoadCore, LoadWebData and
    /// GetStreamingImage need Init first. The cache download and repair coroutines run on
    /// Driver.singleton instead.
    /// </summary>
    static MonoBehaviour m_monoDriver;
    /// <summary>
    /// m_fileList is not read or written by any method here.
    /// </summary>
    static string m_fileList;
    /// <summary>
    /// Base URL for bundle downloads. BeginDownloadAsset appends Global.currentVersion, "/", the
    /// bundle name and "?v=&lt;crc&gt;", and the UpdateUrl property can replace it.
    /// </summary>
    static string m_update_url;
    /// <summary>
    /// Time.time after which Update rewrites FileList.txt; float.MaxValue means no write is
    /// pending. Each successful save in SaveABToLoaclFile moves it to now + 3 seconds. So saves at
    /// t=10 and t=12 give a single write once Time.time passes 15.
    /// </summary>
    static float m_save_filelist_time = float.MaxValue;

    /// <summary>
    /// Server CRC strings keyed by file name with the ".assetbundle" suffix, taken from Global.Dic
    /// in Init. It stays null if the key is missing, and the lookups through
    /// ExtendFuncHelper.GetValue receive it as it is.
    /// </summary>
    static Dictionary<string, string> m_serverFileVerion;
    /// <summary>
    /// Server file sizes as text, keyed like the CRC table. GetAssetsSize parses each value as an
    /// int and divides it by 1024. If the table is null, GetAssetsSize returns 0.
    /// </summary>
    static Dictionary<string, string> m_serverFileSize;
    /// <summary>
    /// CRCs of files fetched from outside the package. CheckOutsideAssetsCrc checks them, and
    /// SaveLocalFileList tags matching entries with "=outside".
    /// </summary>
    static Dictionary<string, string> m_outsideFileVersion;
    /// <summary>
    /// SaveABToLoaclFile adds or updates an entry for each saved file, and SaveLocalFileList writes
    /// the whole map to FileList.txt as "name=crc" lines.
    /// </summary>
    static Dictionary<string, string> m_localFileVerion;   //更新下载下来的文件列表

    //AB包缓存目录
    static string m_externalCacheDir = Application.persistentDataPath + "/cache/";
	
    /// <summary>
    /// 外部AB包目录（通过rest接口下拉的文件列表）
    /// </summary>
    public static string ExternalCacheDir
    {
        // Creating the folder on first access lets SaveFile write without its own directory check.
        // GetCacheFileViaWWW reads the raw field instead, so before the first save it only finds
        // that the file is missing.
        get
        {
            if (!Directory.Exists(m_externalCacheDir))
            {
                Directory.CreateDirectory(m_externalCacheDir);
            }

            return m_externalCacheDir;
        }
    }

    /// <summary>
    /// Alpha materials keyed "&lt;shader&gt;_&lt;atlas&gt;_&lt;index&gt;". LoadAtlasAlphaMaterial
    /// creates them and ClearAtlasAlphaMaterial prunes them; Init replaces the dictionary with an
    /// empty one.
    /// </summary>
    static Dictionary<string, Material> m_atlasMatDic;
    /// <summary>
    /// One DownloadAssetsInfo per caller key. BeginDownloadAsset replaces the entry for its key on
    /// every run, so two downloads under the same key share one visible entry.
    /// </summary>
    static Dictionary<string, DownloadAssetsInfo> m_downloadProgressDic;

    /// <summary>
    /// The field showlog is not read by any method here; LoadCore checks Logger.IsShowLog instead.
    /// </summary>
    public static bool showlog;

    /// <summary>
    /// Starts false. While it is true, BeginAssetBundleLoadAsync passes every loaded bundle to
    /// SaveABToLoaclFile, which writes it to persistent storage.
    /// </summary>
    static bool m_save_loaded_file = false;

    /// <summary>
    /// Each table in Global.Dic is optional. The "as" casts leave a field null when the key holds
    /// another type, and the methods that use a table check it for null first.
    /// </summary>
    public static void Init(MonoBehaviour monoDriver, Action callBack)
    {
        m_monoDriver = monoDriver;
        m_loadMode = ELoadMode.Resources;

        if (Global.Dic.ContainsKey("ServerVersionDic"))
        {
            m_serverFileVerion = Global.Dic["ServerVersionDic"] as Dictionary<string, string>;
        }

        if (Global.Dic.ContainsKey("OutsideDic"))
        {
            m_outsideFileVersion = Global.Dic["OutsideDic"] as Dictionary<string, string>;
        }

        if (Global.Dic.ContainsKey("ServerFileSizeDic"))
        {
            m_serverFileSize = Global.Dic["ServerFileSizeDic"] as Dictionary<string, string>;
        }

        if (Global.Dic.ContainsKey("LocalVersionDic"))
        {
            m_localFileVerion = Global.Dic["LocalVersionDic"] as Dictionary<string, string>;
        }

        if (Global.Dic.ContainsKey("UpdateUrl"))
        {
            m_update_url = Global.Dic["UpdateUrl"] as string;
        }

        m_atlasMatDic = new Dictionary<string, Material>();
        m_downloadProgressDic = new Dictionary<string, DownloadAssetsInfo>();

        // This overrides the earlier Resources assignment, so Init always continues in AssetBundle
        // mode and reads the dependency table.
        m_loadMode = ELoadMode.AssetBundle;
        if (m_loadMode == ELoadMode.AssetBundle)
        {
            //读取依赖关系
            LoadTextLine("Depend", (lines) =>
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] line = lines[i].Split(new char[] { ':' });
                    string[] depends = line[1].Split(new char[] { '|' });
                    m_dependDic.Add(line[0], depends);
                }

                callBack();
            });
        }
        else
        {
            callBack();
        }
    }

    /// <summary>
    /// Registers prebuilt items ahead of loading. The first item for a path wins and later
    /// duplicates are skipped, so an entry already cached keeps its state. A null array does
    /// nothing.
    /// </summary>
    public static void AddResourceItems(ResourceItem[] items)
    {
        if (items == null)
        {
            return;
        }

        for (int i = 0; i < items.Length; i++)
        {
            if (!m_resourceItemDic.ContainsKey(items[i].Path))
            {
                m_resourceItemDic.Add(items[i].Path, items[i]);
            }
        }
    }

    /// <summary>
    /// Backslashes are turned into '/' so the existence check and the URL agree. A persistent copy
    /// under SdRootPath + ResDir is preferred over the package. The returned WWW has already
    /// started, and the caller must wait on it and dispose it.
    /// </summary>
    public static WWW BeginLoadFromSdCardOrApp(string path)
    {
        if (path.IndexOf('\\') != -1)
        {
            path = path.Replace("\\", "/");
        }
        if (File.Exists(UpdateWorker.SdRootPath + UpdateWorker.ResDir + path))
        {
            return new WWW(UpdateWorker.SdRootPathWww + UpdateWorker.ResDir + path);
        }
        return new WWW(UpdateWorker.AppRootPathWww + path);
    }

    /// <summary>
    /// The error-level Obsolete attribute makes any call fail to compile. The body would create an
    /// entry without starting a load and return MainAsset directly.
    /// </summary>
    [Obsolete("暂不开放使用", true)]
    static UnityEngine.Object Load(string path)
    {
        if (!m_resourceItemDic.ContainsKey(path))
            m_resourceItemDic.Add(path, new ResourceItem(path, false));

        ResourceItem item = m_resourceItemDic[path];
        return item.MainAsset;
    }

    /// <summary>
    /// 加载外部下拉的缓存图片
    /// </summary>
    /// <param name="url"></param>
    /// <param name="callback"></param>
	public static void LoadCacheSprite( string url, Action<Sprite> callback)
	{
        // Texture2D starts at 1x1 because LoadImage resizes it to the decoded image. The sprite
        // covers the full texture with a centered pivot. On a failed download, DownLoadCacheFile
        // never calls back, so callback is not called either.
        ResourceManager.GetCacheFileViaWWW(url, (bytes) =>
            {
                Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                texture.LoadImage(bytes);
                Sprite sp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), 0.5f * Vector2.one);
                callback(sp);
            });
			
	 }

    /// <summary>
    /// A file already in the cache folder is read synchronously and callback runs before this
    /// method returns. Otherwise the download coroutine calls back on a later frame, and only if
    /// the download succeeds.
    /// </summary>
    public static void GetCacheFileViaWWW(string url, Action<byte[]> callback)
    {
        String filepath = m_externalCacheDir + ResourceManager.GetCacheFileName(url);

        if (File.Exists(filepath))
            callback(File.ReadAllBytes( filepath));
        else
            Driver.singleton.StartCoroutine(DownLoadCacheFile( url, callback ));
    }

    /// <summary>
    /// Captures the shortest text after the first '_' that ends in '.' plus letters. For
    /// ".../img_42.png" it yields "42.png".
    /// </summary>
    static Regex _externalCacheJpgRegex = new Regex("_(.*?\\.[a-zA-Z]+)");
    /// <summary>
    /// Tries three rules in order. First the regex. Then the text between the last '_' and the last
    /// '~', so "x/icon_99~v2" gives "99". Then the last '/' segment, so "x/a/b" gives "b". Two URLs
    /// that map to the same name share one cached file.
    /// </summary>
    public static string GetCacheFileName(string url)
    {
        Match match = _externalCacheJpgRegex.Match(url);
        if (match.Success)
        {
            return match.Groups[1].Value;
        }

        int start = url.LastIndexOf('_');
        int end = url.LastIndexOf('~');

        if (start + 1 < end)
        {
            return url.Substring(start + 1, end - (start + 1));
        }
        else
        {
            string[] arr = url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            return arr[arr.Length - 1];
        }
    }
    /// <summary>
    /// The callback and the save happen only when error is empty, so a failure leaves the caller
    /// with no notice. The WWW is disposed in both cases.
    /// </summary>
    static IEnumerator DownLoadCacheFile(string url, Action<byte[]> callback, bool isSaveFile = true)
    {
        var www = new WWW(url);
        yield return www;
        while (!www.isDone)
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(www.error))
        {
            if (isSaveFile)
            {
                SaveFile(url, www.bytes);
            }
            callback(www.bytes);
        }
        www.Dispose();
    }
    /// <summary>
    /// Goes through ExternalCacheDir so the folder exists, and overwrites any file of the same
    /// derived name.
    /// </summary>
    static void SaveFile(string url, byte[] bytes)
    {
        string path = ExternalCacheDir + GetCacheFileName(url);
        File.WriteAllBytes(path, bytes);
    }
    /// <summary>
    /// 加载独立的文本文件，直接按请求的路径打开文本
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public static void LoadTextLine(string path, Action<string[]> callBack)
    {
        // Splitting on both '\r' and '\n' with empty entries removed drops CRLF pairs and blank
        // lines alike. lines is null when the item or its asset is missing. The flags are: not
        // kept as a bundle, cleared after loading, dependencies loaded, no CRC, tag 0.
        LoadCore(path, (ResourceItem item) =>
        {
            string[] lines = null;
            if (item != null && item.MainAsset != null)
            {
                lines = item.MainAsset.ToString().Split(new char[]{'\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
                Resources.UnloadAsset(item.MainAsset);
            }

            callBack(lines);
        },
        EResType.Text,
        false,
        true,
        true,
        false,
        0);
    }

    /// <summary>
    /// Only reads an entry that is already cached, through the lookup-only LoadCore, and returns
    /// null otherwise. The main asset must be a TextAsset, or the .bytes access throws; it is
    /// unloaded after the bytes are taken.
    /// </summary>
    public static byte[] LoadBytes(string path)
    {
        ResourceItem item = LoadCore(path, EResType.Text);
        byte[] bytes = null;
        if (item != null && item.MainAsset != null)
        {
            bytes = (item.MainAsset as TextAsset).bytes;
            Resources.UnloadAsset(item.MainAsset);
        }
        return bytes;
    }

    public static void LoadBytes(string path, Action<string[]> callBack)
    {
    }

    /// <summary>
    /// 加载独立的文本文件，直接按请求的路径打开文本
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public static void LoadText(string path, Action<string> callBack)
    {
        // Same load flags as LoadTextLine, but the asset is not unloaded. A missing item or asset
        // gives string.Empty rather than null.
        LoadCore(path, (ResourceItem item) =>
        {
            callBack(item != null && item.MainAsset != null ? item.MainAsset.ToString() : string.Empty);
        },
        EResType.Text,
        false,
        true,
        true,
        false,
        0);
    }

    /// <summary>
    /// 加载文本，直接按请求的路径打开文本
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string LoadText(string path)
    {
        // Lookup only, so this returns string.Empty until an asynchronous load has cached the
        // path.
        ResourceItem item = LoadCore(path, EResType.Text);
        return item != null && item.MainAsset != null ? item.MainAsset.ToString() : string.Empty;
    }

    /// <summary>
    /// Instantiation is deferred to Update through InstanceAsync, and Update takes one clone per
    /// call. The asset name is captured first so the clone can be renamed without "(Clone)".
    /// MainAsset is checked again on the later call in case the entry was cleared in between. A
    /// null clone returns without calling callBack. item.CRC is nonzero only when needCRC caused it
    /// to be computed.
    /// </summary>
    public static void LoadBattlePrefab(string path,  Action<GameObject, uint> callBack, EResType resType = EResType.Battle, bool clearDepend = false, bool needCRC = false)
    {
        LoadCore(path, delegate(ResourceItem item)
        {
            if (item == null || item.MainAsset == null)
            {
                callBack(null, 0);
                return;
            }

            string assetName = item.MainAsset.name;
            InstanceAsync(item.MainAsset, delegate(GameObject go)
            {
                if (go == null)
                {
                    return;
                }

                if (item.MainAsset == null)
                {
                    callBack(null, 0);

                    if (clearDepend)
                    {
                        ClearDepend(path);
                    }

                    return;
                }

                go.name = assetName;

                callBack(go, item.CRC);

                if (clearDepend)
                {
                    ClearDepend(path);
                }
            });
        }, resType, false, false, true, needCRC, 0);
    }

    /// <summary>
    /// 同步加载战斗所用到的执行
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    /// <param name="resType"></param>
    /// <param name="clearDepend"></param>
    /// <param name="needCRC"></param>
    public static void LoadBattlePrefabSync(string path, Action<GameObject, uint> callBack, EResType resType = EResType.Battle, bool clearDepend = false, bool needCRC = false)
    {
        // Only instantiation is synchronous here: it happens inside the load callback instead of
        // the Update queue. The load itself still completes on a later frame unless the item is
        // already cached. Null results and clearDepend are handled as in LoadBattlePrefab.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null || item.MainAsset == null)
            {
                callBack(null, 0);
                return;
            }

            string assetName = item.MainAsset.name;

            GameObject go = UnityEngine.Object.Instantiate(item.MainAsset) as GameObject;
            if (go == null)
            {
                return;
            }
            if (item.MainAsset == null)
            {
                callBack(null, 0);

                if (clearDepend)
                {
                    ClearDepend(path);
                }

                return;
            }

            go.name = assetName;

            callBack(go, item.CRC);

            if (clearDepend)
            {
                ClearDepend(path);
            }
        }, resType, false, false, true, needCRC, 0);
    }

    /// <summary>
    /// A null item gives null immediately. Otherwise the clone comes from the Update queue, and
    /// callBack gets null when MainAsset is missing. Dependencies are cleared only after callBack
    /// has run.
    /// </summary>
    public static void LoadModel(string path, Action<GameObject> callBack, bool clearDepend = false)
    {
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            InstanceAsync(item.MainAsset, delegate(GameObject go)
            {
                callBack(go);
                if (clearDepend)
                {
                    ClearDepend(path);
                }
            });
        }, EResType.Model);
    }

    /// <summary>
    /// 加载模型，返回为资源引用
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    /// <param name="clearDepend"></param>
    public static void LoadModelRef(string path, Action<GameObject> callBack, bool clearDepend)
    {
        // Hands back the cached prefab itself, not a clone, so changes to it apply to the shared
        // asset. clearDepend clears the path and its dependencies right after callBack returns.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }
            callBack(item.MainAsset as GameObject);
            if (clearDepend)
            {
                ClearDepend(path);
            }
        }, EResType.Model);
    }

    /// <summary>
    /// 加载字体
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callBack"></param>
    public static void LoadFont(string name, Action<Font> callBack)
    {
        // StringMapping turns the font name into its asset path. The asset is cast with "as", so a
        // non-Font asset gives null.
        string path = StringMapping.GetFontPath(name);
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }
            callBack(item.MainAsset as Font);
        }, EResType.Font);
    }

    /// <summary>
    /// 加载字体
    /// </summary>
    /// <returns></returns>
    public static Font LoadFont(string name = "Normal")
    {
        // Lookup only. It throws a NullReferenceException when the font path is not yet cached,
        // because the LoadCore overload without a callback returns null.
        string path = StringMapping.GetFontPath(name);
        Font asset = LoadCore(path, EResType.Font).MainAsset as Font;
        return asset;
    }

    /// <summary>
    /// Drops everything up to and including the first '/'. "Custom/UIAlpha" becomes "UIAlpha". A
    /// name without '/' makes IndexOf return -1, the start becomes 0, and the whole name is kept.
    /// </summary>
    public static void LoadShader(string shaderName, Action<Shader> callBack, bool clearAfterLoaded = false)
    {
        string formatShaderName = shaderName.Substring(shaderName.IndexOf("/") + 1);
        string path = StringMapping.GetShaderPath(formatShaderName);
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            Shader asset = item.MainAsset as Shader;
            callBack(asset);
        }, EResType.Shader, false, clearAfterLoaded);
    }

    /// <summary>
    /// Same name handling as the async overload. It throws when the shader is not cached, because
    /// MainAsset is read from a null item.
    /// </summary>
    public static Shader LoadShader(string shaderName)
    {
        string formatShaderName = shaderName.Substring(shaderName.IndexOf("/") + 1);
        string path = StringMapping.GetShaderPath(formatShaderName);
        Shader asset = LoadCore(path, EResType.Shader).MainAsset as Shader;
        return asset;
    }

    /// <summary>
    /// In Resources mode a clone is returned, so edits stay off the loaded asset. In AssetBundle
    /// mode the cached material itself is returned and is shared by all callers.
    /// </summary>
    public static Material LoadMaterial(string name)
    {
        string path = StringMapping.GetMaterialPath(name);
        ResourceItem item = LoadCore(path, EResType.Material);
        if (item == null)
        {
            return null;
        }
        Material asset = item.MainAsset as Material;
        if(m_loadMode == ELoadMode.Resources)
            asset = UnityEngine.Object.Instantiate(asset);
        return asset;
    }

    public static void LoadTexture(string name, Action<Texture2D> callBack, EResType restype = EResType.Texture)
    {
        string path = StringMapping.GetTexturePath(name);
        // restype lets callers file the texture under a type other than Texture, which decides
        // which Clear(EResType) call removes it.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            Texture2D asset = item.MainAsset as Texture2D;
            callBack(asset);
        }, restype);
    }

    public static void LoadAudio(string path, Action<AudioClip> callBack)
    {
        // dependLoad is false, so no entries from m_dependDic are loaded before the clip.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            AudioClip asset = item.MainAsset as AudioClip;
            callBack(asset);
        }, EResType.Audio, false, false, false);
    }

    public static void LoadUIEffect(string path, Action<GameObject> callBack, bool clearAfterLoaded = false)
    {
        // Returns the prefab asset, not an instance; clearAfterLoaded drops the cache entry once
        // loading finishes.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            GameObject asset = item.MainAsset as GameObject;
            callBack(asset);
        }, EResType.UIEffect, false, clearAfterLoaded);
    }

    public static void LoadAnimatorController( string path, Action<RuntimeAnimatorController> callBack, bool clearAfterLoaded = false)
    {
        // The path is always prefixed with "Roles/AnimatorController/", so callers pass only the
        // name below that folder.
        LoadCore("Roles/AnimatorController/" + path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            RuntimeAnimatorController asset = item.MainAsset as RuntimeAnimatorController;
            callBack(asset);
        }, EResType.AnimatorController, false, clearAfterLoaded);
    }

    public static void LoadAnimation(string path, Action<AnimationClip> callBack, EResType resType = EResType.Battle, bool clearAfterLoaded = false)
    {
        // Accepts either a bare AnimationClip or a GameObject with an Animation component, in
        // which case that component's default clip is used. Any other asset gives null.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            if (item.MainAsset is AnimationClip)
            {
                callBack(item.MainAsset as AnimationClip);
            }
            else
            {
                GameObject go = item.MainAsset as GameObject;
                if (go && go.GetComponent<Animation>())
                {
                    callBack(go.GetComponent<Animation>().clip);
                }
                else
                {
                    callBack(null);
                }
            }

        }, resType, false, clearAfterLoaded);
    }

    /// <summary>
    /// A missing map config logs an error and returns without calling callBack. The config and
    /// tile-map entries are loaded and not kept as bundles. The scene entry keeps its bundle
    /// (second argument true) because SceneManager.LoadSceneAsync can only find a bundled scene
    /// while its bundle stays loaded. The scene loads after all three are done, then grass settings
    /// are applied.
    /// </summary>
    public static void LoadMap(string mapId, System.Action callBack)
    {
        ConfigMapListLine mapData = ConfigMgr.GetTextCfg<ConfigMapList>()[mapId];
        if (mapData == null)
        {
            Logger.Error("找不到对应地图配置：" + mapId);
            return;
        }
        ResourceItem[] items = new ResourceItem[]
        {
            new ResourceItem(StringMapping.GetSceneConfigPath(mapData.Model), EResType.Scene, 0, false),
            new ResourceItem(StringMapping.GetSceneTileMapPath(mapData.Model), EResType.Scene, 0, false),
            new ResourceItem(StringMapping.GetScenePath(mapData.Model), true)
        };

        LoadMulti(items, null, ()=>
        {
            Driver.singleton.ExecuteAsync(SceneManager.LoadSceneAsync(mapData.Model), () =>
            {
                GraphicSetting.ApplyGrass();
                callBack();
            });
        });
    }

	public static void LoadScene(string path, System.Action callBack)
    {
		// The scene name is the last path segment, so "Maps/Town01" loads scene "Town01".
		string[] arr = path.Split(new char[] { '/' });
        if (m_loadMode == ELoadMode.Resources)
        {
            Driver.singleton.ExecuteAsync(SceneManager.LoadSceneAsync(arr[arr.Length - 1]), callBack);
        }
        else
		if (m_loadMode == ELoadMode.AssetBundle)
		{
			string newpath = "Scenes/" + path;
			// The bundle at "Scenes/" + path is kept loaded, and the scene load runs even when the
			// item comes back with an error.
			LoadCore(newpath, delegate (ResourceItem item)
			{
				Driver.singleton.ExecuteAsync(SceneManager.LoadSceneAsync(arr[arr.Length - 1]), callBack);
			}, EResType.Scene, true);
        }
    }

    #region 图集处理

    /// <summary>
    /// 加载整个图集
    /// </summary>
    /// <param name="atlas"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public static void LoadSprite(string atlas, string sprite, Action<Sprite> callBack)
    {
        // The atlas bundle is kept (saveAssetBundle true) so single sprites can be loaded from it
        // later by the synchronous LoadSprite.
        string path = StringMapping.GetAtlasPath(atlas);
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }
            callBack(LoadSprite(atlas, sprite));
        }, EResType.Atlas, true);
    }

    /// <summary>
    /// 加载图集中图片
    /// </summary>
    /// <param name="atlas"></param>
    /// <param name="sprite"></param>
    /// <returns></returns>
    public static Sprite LoadSprite(string atlas, string sprite)
    {
        // Only reads atlases already cached, and an empty sprite name returns null without
        // logging. In Resources mode the atlas prefab's SpritesHolder array is copied into
        // item.Assets once, and sprites are found from it by name. In AssetBundle mode the sprite
        // comes from the kept bundle. An atlas missing from the cache logs an error.
        if (string.IsNullOrEmpty(sprite))
        {
            return null;
        }
        string path = StringMapping.GetAtlasPath(atlas);
        if (m_resourceItemDic.ContainsKey(path))
        {
            ResourceItem item = m_resourceItemDic[path];
            item.SetType(EResType.Atlas);
            if (m_loadMode == ELoadMode.Resources)
            {
                if (item.Assets == null)
                {
                    item.SetAssets((item.MainAsset as GameObject).GetComponent<SpritesHolder>().Sprites);
                }
                return item.Load(sprite, typeof(Sprite)) as Sprite;
            }
            else
            if (m_loadMode == ELoadMode.AssetBundle)
            {
                return item.Load(sprite, typeof(Sprite)) as Sprite;
            }
        }
        Logger.Error("【Atlas】缓存中不存在该资源：\natlas:" + atlas + " sprite:" + sprite);
        return null;
    }

    /// <summary>
    /// 加载卡牌立绘图片（用类目加载吧）
    /// </summary>
    /// <param name="texName"></param>
    /// <returns></returns>
    public static Texture LoadRoleTexture(string texName)
    {
        // Pure cache lookup of "Roles/Textures/<name>". It starts no load and sets no type, so it
        // returns null until another load has cached that path.
        if (string.IsNullOrEmpty(texName))
        {
            return null;
        }

        string path = "Roles/Textures/" + texName;
        if (m_resourceItemDic.ContainsKey(path))
        {
            ResourceItem item = m_resourceItemDic[path];
            return item.MainAsset as Texture;
        }
        return null;
    }

    /// <summary>
    /// Indexed by grade, so grades 0 to 4 map to the five frame sprites in the "Common" atlas.
    /// </summary>
    static string[] frameNames = new string[] { "item_cell_bg_0", "item_cell_bg_1", "item_cell_bg_2", "item_cell_bg_3", "item_cell_bg_4" };

    /// <summary>
    /// 加载xx等级物品边框
    /// </summary>
    /// <param name="grade"></param>
    /// <returns></returns>
    public static Sprite LoadItemFrame(int grade)
    {
        // Only the upper bound is checked: grade 5 or more logs and returns null, and a negative
        // grade throws IndexOutOfRangeException.
        if (grade < frameNames.Length)
        {
            return LoadSprite("Common", frameNames[grade]);
        }
        else
        {
            Logger.Error("物品边框等级找不到对应的图标");
            return null;
        }
    }

    /// <summary>
    /// 卡池加载透明材质
    /// </summary>
    /// <param name="atlas"></param>
    /// <param name="index"></param>
    /// <param name="shaderName"></param>
    /// <returns></returns>
    public static Material LoadAtlasAlphaMaterial(string atlas, string index, string shaderName)
    {
        // Returns null whenever ETC atlases are disabled. With shader "Custom/UIAlpha", atlas
        // "Common" and index "0", the key is "Custom/UIAlpha_Common_0" and the alpha texture name
        // is "Common_0". A cached material is rebuilt when its _AlphaTex has become null. The
        // alpha atlas and the shader must both already be cached, since both are read
        // synchronously.
        if (!UIHelper.IsEnableEtcAtlas())
        {
            return null;
        }

        string path = StringMapping.GetAlphaAtlasPath(atlas);

        string matKey = shaderName + "_" + atlas + "_" + index;
        if (m_atlasMatDic.ContainsKey(matKey))
        {
            if (m_atlasMatDic[matKey].GetTexture("_AlphaTex") == null)
            {
                m_atlasMatDic.Remove(matKey);
            }
        }
        if (!m_atlasMatDic.ContainsKey(matKey))
        {
            if (!m_resourceItemDic.ContainsKey(path))
            {
                Logger.Error("【AtlasAlpha】缓存中不存在该资源：\natlas:" + atlas + " texture:" + atlas + "_" + index);
                return null;
            }

            ResourceItem item = m_resourceItemDic[path];
            item.SetType(EResType.Atlas);

            string tex = atlas + "_" + index;
            Texture2D texture = item.Load(tex, typeof(Texture2D)) as Texture2D;

            m_atlasMatDic.Add(matKey, new Material(LoadShader(shaderName)));
            m_atlasMatDic[matKey].SetTexture("_AlphaTex", texture);
        }

        return m_atlasMatDic[matKey];
    }

    /// <summary>
    /// A key counts only if it splits on '_' into exactly three parts, so a shader or atlas name
    /// containing '_' leaves that material in the dictionary. Of the rest, an entry is removed
    /// unless its color atlas is cached and tagged 1. Keys are collected first so the dictionary is
    /// not changed while it is being enumerated.
    /// </summary>
    public static void ClearAtlasAlphaMaterial()
    {
        List<string> matKeyList = new List<string>();
        foreach (var kv in m_atlasMatDic)
        {
            string[] keys = kv.Key.Split(new char[] { '_' });
            if (keys.Length == 3)
            {
                string path = StringMapping.GetAtlasPath(keys[1]);
                if (m_resourceItemDic.ContainsKey(path))
                {
                    if (!m_resourceItemDic[path].HasTags(1))
                        matKeyList.Add(kv.Key);
                }
                else
                {
                    matKeyList.Add(kv.Key);
                }
            }
        }
        for (int i = 0; i < matKeyList.Count; i++)
        {
            m_atlasMatDic.Remove(matKeyList[i]);
        }
    }
    #endregion

    /// <summary>
    /// 加载Icon
    /// </summary>
    /// <param name="iconName"></param>
    /// <returns></returns>
    public static Sprite LoadIcon(string iconName)
    {
        // Falls back to the "HeadIcon" atlas when the "Icon" lookup returns null. A missing Icon
        // atlas logs an error before the fallback runs.
        Sprite icon = LoadSprite("Icon", iconName);
        if (icon == null)
        {
            icon = LoadHeadIcon(iconName);
        }
        return icon;
    }

    /// <summary>
    /// 加载头像Icon
    /// </summary>
    /// <param name="iconName"></param>
    /// <returns></returns>
    public static Sprite LoadHeadIcon(string iconName)
    {
        Sprite icon = LoadSprite("HeadIcon", iconName);
        return icon;
    }

    /// <summary>
    /// 加载技能Icon
    /// </summary>
    /// <param name="iconName"></param>
    /// <returns></returns>
    public static Sprite LoadSkillIcon(string iconName)
    {
        return LoadSprite("SkillIcon", iconName);
    }

    /// <summary>
    /// 加载天平图片
    /// </summary>
    /// <param name="name"></param>
    public static Sprite LoadBalance(string name)
    {
        return LoadSprite("Balance", name);
    }

    /// <summary>
    /// 加载货币圈icon
    /// </summary>
    /// <param name="type"></param>
    public static Sprite LoadMoneyIcon(int type)
    {
        // The number's text is the sprite name, so type 3 looks up sprite "3" in the Icon atlas.
        return LoadMoneyIcon(type.ToString());
    }

    public static Sprite LoadMoneyIcon(string type)
    {
        return LoadSprite("Icon", type);
    }

    /// <summary>
    /// 按界面加载
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public static void LoadUI(string path, Action<GameObject> callBack, bool clearAfterLoaded = false)
    {
        // The clone is made through UIHelper, its image references are reset, and it is renamed
        // after the asset to drop "(Clone)". clearAfterLoaded removes the cache entry after
        // loading.
        LoadCore(path, delegate (ResourceItem item)
        {
            if (item == null)
            {
                callBack(null);
                return;
            }

            GameObject go = UIHelper.Instantiate(item.MainAsset);
            ImageReferManager.ResetRefer(go);

            go.name = item.MainAsset.name;
            callBack(go);
        }, EResType.UI, false, clearAfterLoaded);
    }

    /// <summary>
    /// 按界面加载
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static GameObject LoadUI(string path)
    {
        // Lookup only. It instantiates the prefab only if it is already cached, and otherwise logs
        // and returns null.
        ResourceItem item = LoadCore(path, EResType.UI);
        if (item != null)
        {
            GameObject go = UIHelper.Instantiate(item.MainAsset);
            ImageReferManager.ResetRefer(go);

            go.name = item.MainAsset.name;
            return go;
        }
        Logger.Error("【UI】缓存中不存在该资源：\npath:" + path);
        return null;
    }

    /// <summary>
    /// 加载实例
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static GameObject LoadUIRef(string path)
    {
        // Returns the cached prefab itself, and ResetRefer is applied to that shared asset rather
        // than to a clone.
        ResourceItem item = LoadCore(path, EResType.UI);
        if (item != null)
        {
            GameObject go = item.MainAsset as GameObject;
            ImageReferManager.ResetRefer(go);
            return go;
        }
        Logger.Error("【UI】缓存中不存在该资源：\npath:" + path);
        return null;
    }

    /// <summary>
    /// 加载渲染纹理实例
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static RenderTexture LoadRenderTexture(string path)
    {
        // Lookup only. The cached RenderTexture asset is returned as is, and a missing entry is
        // logged and gives null.
        ResourceItem item = LoadCore(path, EResType.RenderTexture);
        if (item != null)
        {
           return item.MainAsset as RenderTexture;
        }
        Logger.Error("【UI】缓存中不存在该资源：\npath:" + path);
        return null;
    }

	/// <summary>
	/// 加载配置数组
	/// </summary>
	/// <param name="path"></param>
	/// <param name="callBack"></param>
	public static void LoadConfigs(string path, Action<UnityEngine.Object[]> callBack)
    {
        // Hands over item.Assets, not MainAsset, so every asset in the config bundle is returned.
        // dependLoad is false, and needCRC is true so the bundle bytes get a CRC.
        LoadCore(path, (ResourceItem item) =>
        {
            if (item == null)
            {
                callBack(null);
                return;
            }
            else
            {
                callBack(item.Assets);
            }
        }, EResType.Config, false, false, false, true);
    }

    #region 批量加载

    /// <summary>
    /// 批量路径加载
    /// </summary>
    /// <param name="paths"></param>
    /// <param name="eachCallBack"></param>
    /// <param name="completeCallBack"></param>
    /// <returns></returns>
    public static MultiLoadItem LoadMulti(string[] paths, Action<ResourceItem> eachCallBack, Action completeCallBack)
    {
        // Cached entries are reused. Unknown paths get new items that keep their bundles, and
        // those items join the cache only once LoadCore runs for them.
        return LoadMultiCore(paths, 0, eachCallBack, completeCallBack);
    }

    /// <summary>
    /// 批量资源item加载
    /// </summary>
    /// <param name="items"></param>
    /// <param name="eachCallBack"></param>
    /// <param name="completeCallBack"></param>
    /// <returns></returns>
    public static MultiLoadItem LoadMulti(ResourceItem[] items, Action<ResourceItem> eachCallBack, Action completeCallBack)
    {
        // The batch is queued and started through Update. The returned MultiLoadItem is the live
        // batch whose queue drains as items load.
        return LoadMultiCore(items, 0, eachCallBack, completeCallBack);
    }

    #endregion

    #region 特殊资源

    /// <summary>
    /// 外部资源，XML等
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public static void LoadAsset(string path, Action<UnityEngine.Object> callBack, bool clearAfterLoaded = false)
    {
        // Loads with type None. clearAfterLoaded drops the entry after the callbacks have run.
        LoadCore(path, (ResourceItem item) =>
        {
            if (item == null)
            {
                callBack(null);
            }
            else
            {
                callBack(item.MainAsset); 
            }
        }, EResType.None, false, clearAfterLoaded);
    }

    /// <summary>
    /// Lookup only. It throws when the path is not cached, since MainAsset is read from a null
    /// item.
    /// </summary>
    public static UnityEngine.Object LoadAsset(string path)
    {
        return LoadCore(path, EResType.None).MainAsset;
    }

    /// <summary>
    /// Asks the cached item for one named asset of the given type. As with the overload above, an
    /// uncached path throws.
    /// </summary>
    public static UnityEngine.Object LoadAsset(string path, string name, Type type)
    {
        return LoadCore(path, EResType.None).Load(name, type);
    }

    /// <summary>
    /// Returns every asset the item holds. An uncached path throws.
    /// </summary>
    public static UnityEngine.Object[] LoadAssets(string path)
    {
        return LoadCore(path, EResType.None).Assets;
    }
    #endregion
    /// <summary>
    /// 资源校验，加载失败的再下载
    /// </summary>
    /// <param name="callback"></param>
    public static void FixAsset(Action<string, DownloadAssetsInfo> callback, string key)
    {
        // Runs on Driver.singleton, not m_monoDriver, so it does not depend on Init's driver.
        Driver.singleton.StartCoroutine(StartFixAsset(callback, key));
    }

    /// <summary>
    /// 开始检查
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static IEnumerator StartFixAsset(Action<string, DownloadAssetsInfo> callback, string key)
    {
        // Files are checked against the server CRC table one per frame. The package copy is read
        // only when the persistent copy is missing or has a different CRC, and a file goes on the
        // list when the package copy also fails or differs. With no server table the list is
        // empty, and BeginDownloadAsset still reports once under key.
        List<string> downloadAssetPath = new List<string>();
        if (m_serverFileVerion != null)
        {
            foreach (var serverFile in m_serverFileVerion)
            {
                // Waiting one frame per entry spreads the file reads and CRC work across frames
                // instead of stalling one.
                yield return null;

                string crc = serverFile.Value;
                string sdPath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + serverFile.Key;
                string appPath = UpdateWorker.AppRootPathWww + serverFile.Key;
                if (!File.Exists(sdPath) || Util.CRC32String(File.ReadAllBytes(sdPath)) != crc)
                {
                    WWW www = new WWW(appPath);
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Logger.Log(" app Path:" + appPath + " key:" + serverFile.Key + " crc:" + serverFile.Value);
                        downloadAssetPath.Add(serverFile.Key);
                        continue;
                    }
                    while (www.isDone == false)
                    {
                        yield return null;
                    }
                    if (Util.CRC32String(www.bytes) != crc)
                    {
                        Logger.Log(" key:" + serverFile.Key + " crc:" + serverFile.Value);
                        downloadAssetPath.Add(serverFile.Key);
                    }

                    www.Dispose();
                }
            }
        }

        Driver.singleton.StartCoroutine(BeginDownloadAsset(downloadAssetPath.ToArray(), callback, key));
    }

    /// <summary>
    /// Dependencies are queued before each requested path; a path asked for twice is queued twice.
    /// A bundle is kept for download only when neither the persistent copy nor the package copy
    /// matches the server CRC. A missing server entry gives string.Empty, which does not match any
    /// file's CRC string, so that bundle is downloaded.
    /// </summary>
    public static void DownloadAsset(string[] paths, Action<string, DownloadAssetsInfo> progressCallBack, string key = "")
    {
        Queue<string> dependList = new Queue<string>();
        for (int i = 0; i < paths.Length; i++)
        {
            if (!ExtendFuncHelper.IsNullOrEmpty(paths[i]))
            {
                if (m_dependDic.ContainsKey(paths[i]))
                {
                    GetAllDependResources(paths[i], dependList);
                }
                dependList.Enqueue(paths[i]);
            }
        }

        List<string> downloadAssetPath = new List<string>();
        foreach (var path in dependList)
        {
            if (!ExtendFuncHelper.IsNullOrEmpty(path))
            {
                string sufixPath = path + ".assetbundle";
                string sdFullPath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + sufixPath;
                string apkFullPath = UpdateWorker.AppRootPath + sufixPath;
                string serverCrc = ExtendFuncHelper.GetValue(m_serverFileVerion, sufixPath, string.Empty);
                if (!(File.Exists(sdFullPath) && Util.CRC32String(File.ReadAllBytes(sdFullPath)) == serverCrc))
                {
                    if (!(File.Exists(apkFullPath) && Util.CRC32String(File.ReadAllBytes(apkFullPath)) == serverCrc))
                    {
                        downloadAssetPath.Add(path);
                    }
                }
            }
        }

        Driver.singleton.StartCoroutine(BeginDownloadAsset(downloadAssetPath.ToArray(), progressCallBack, key));
    }

    /// <summary>
    /// Each file gets up to three attempts. The counter is tested before it is incremented, so
    /// attempts log as 1, 2 and 3, and a CRC match ends the loop early. Bytes from the last attempt
    /// are passed to SaveABToLoaclFile even after a CRC mismatch, and it rejects them. loadedCount
    /// grows whether or not a file succeeded, and the callback runs after every file.
    /// </summary>
    private static IEnumerator BeginDownloadAsset(string[] pathArr, Action<string, DownloadAssetsInfo> progressCallBack, string key)
    {
        DownloadAssetsInfo info = new DownloadAssetsInfo();
        info.maxCount = pathArr.Length;
        info.loadedCount = 0;
        m_downloadProgressDic[key] = info;

        for (int i = 0; i < pathArr.Length; i++)
        {
            // Names from StartFixAsset may already end in ".assetbundle" and names from
            // DownloadAsset do not; this makes both the same before the CRC lookup.
            string resourceName = pathArr[i].EndsWith(".assetbundle", StringComparison.Ordinal) ? pathArr[i] : pathArr[i] + ".assetbundle";
            string crc = ExtendFuncHelper.GetValue(m_serverFileVerion, resourceName, string.Empty);
            // The "?v=<crc>" query gives a changed file a different URL from its old version.
            // Example: update URL + "1.2/" + "UI/Main.assetbundle?v=" + crc.
            string url = m_update_url + Global.currentVersion + "/" + resourceName + "?v=" + crc;

            byte[] cache = null;
            int redownloadCount = 0;
            while (redownloadCount++ < 3)
            {
                WWW www = new WWW(url);
                // info.www exposes the request in progress so callers reading DownloadProgressDic
                // can show partial progress.
                info.www = www;
                yield return www;
                // The loop keeps waiting until the request finishes or reports an error, so a
                // stalled request does not pass as done.
                while (www.isDone == false && string.IsNullOrEmpty(www.error))
                {
                    yield return null;
                }
                
                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    cache = www.bytes;
                }
                else
                {
                    cache = null;
                }
                www.Dispose();
                info.www = null;
                if (cache != null)
                {
                    if (crc == null)
                    {
                        break;
                    }
                    var calcCRC = Util.CRC32String(cache);
                    if (crc == calcCRC)
                    {
                        break;
                    }
                    Logger.Log(string.Format("校验失败{0} SerCRC:{1} fileCRC:{2} {3}", redownloadCount, crc, calcCRC, url));
                }
                else
                {
                    Logger.Log("下载失败" + redownloadCount + " " + url);
                }
            }
            if (cache != null)
            {
                m_monoDriver.StartCoroutine(SaveABToLoaclFile(resourceName, url, cache));
            }
            info.loadedCount++;

            if (progressCallBack != null)
            {
                progressCallBack(key, m_downloadProgressDic[key]);
            }
        }

        // An empty list never enters the loop, so this single call still tells the caller the job
        // finished, with maxCount 0.
        if (pathArr.Length == 0)
        {
            if (progressCallBack != null)
            {
                progressCallBack(key, m_downloadProgressDic[key]);
            }
        }
    }

    /// <summary>
    /// Expands each path with its dependencies and sums the sizes of the bundles that would be
    /// downloaded, using the same CRC test as DownloadAsset. Each size is divided by 1024 with
    /// integer division before adding. Files of 1500 and 800 give 1 + 0 = 1. An unparsable size
    /// counts as 0, and the result is at least 1 even when nothing needs downloading.
    /// </summary>
    public static int GetAssetsSize(string[] paths)
    {
        if (m_serverFileSize == null)
        {
            return 0;
        }

        Queue<string> dependList = new Queue<string>();
        for (int i = 0; i < paths.Length; i++)
        {
            dependList.Enqueue(paths[i]);
            GetAllDependResources(paths[i], dependList);
        }

        List<string> downloadAssetPath = new List<string>();
        foreach (var path in dependList)
        {
            if (!ExtendFuncHelper.IsNullOrEmpty(path))
            {
                string sufixPath = path + ".assetbundle";
                string sdFullPath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + sufixPath;
                string apkFullPath = UpdateWorker.AppRootPath + sufixPath;

                if (!(File.Exists(sdFullPath) && Util.CRC32String(File.ReadAllBytes(sdFullPath)) == ExtendFuncHelper.GetValue(m_serverFileVerion, sufixPath, null)))
                {
                    if (!(File.Exists(apkFullPath) && Util.CRC32String(File.ReadAllBytes(apkFullPath)) == ExtendFuncHelper.GetValue(m_serverFileVerion, sufixPath, null)))
                    {
                        downloadAssetPath.Add(path);
                    }
                }
            }
        }

        int size = 0;
        foreach (var path in downloadAssetPath)
        {
            int fsize = 0;
            string sufixPath = path + ".assetbundle";
            if (m_serverFileSize.ContainsKey(sufixPath))
            {
                int.TryParse(m_serverFileSize[sufixPath], out fsize);
            }
            size += (int)fsize / 1024;
        }
        return Mathf.Max(1, size);
    }

    /// <summary>
    /// 校验资源列表，是否有外部的资源与服务器FileList中的crc不同
    /// </summary>
    /// <param name="paths"></param>
    /// <returns></returns>
    public static bool CheckOutsideAssetsCrc(string[] paths)
    {
        // Only files listed in the outside table are checked; others are ignored. The persistent
        // copy is used whenever it exists, and the package copy only when it does not. The method
        // returns false at the first listed file that is missing from both places or whose CRC
        // differs, and true when there is no outside table.
        if (m_outsideFileVersion == null)
        {
            return true;
        }

        Queue<string> dependList = new Queue<string>();
        for (int i = 0; i < paths.Length; i++)
        {
            dependList.Enqueue(paths[i]);
            GetAllDependResources(paths[i], dependList);
        }

        foreach (var path in dependList)
        {
            if (!ExtendFuncHelper.IsNullOrEmpty(path))
            {
                string sufixPath = path + ".assetbundle";
                if (m_outsideFileVersion.ContainsKey(sufixPath))
                {
                    string fullPath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + sufixPath;
                    if (!File.Exists(fullPath))
                    {
                        fullPath = UpdateWorker.AppRootPath + sufixPath;
                        if (!File.Exists(fullPath))
                        {
                            return false;
                        }
                    }
                    
                    var fileCrc = Util.CRC32String(File.ReadAllBytes(fullPath));
                    if (m_outsideFileVersion[sufixPath] != fileCrc)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
    #region 远程服务器下载

    /// <summary>
    /// 从服务器获取数据
    /// </summary>
    /// <param name="pathURL"></param>
    /// <param name="loadedCallBack"></param>
    public static void LoadWebData(string pathURL, Action<string> loadedCallBack)
    {
        // The callback runs only for a request with no error and non-empty text, so a failure or
        // an empty URL produces no call at all.
        m_monoDriver.StartCoroutine(LoadWebDataByURL(pathURL, loadedCallBack));
    }

    static IEnumerator LoadWebDataByURL(string pathURL, Action<string> loadedCallBack)
    {
        if (string.IsNullOrEmpty(pathURL))
        {
            yield break;
        }

        WWW www = new WWW(pathURL);
        yield return www;
        if (www.error == null && !string.IsNullOrEmpty(www.text))
        {
            if (loadedCallBack != null)
            {
                loadedCallBack(www.text);
            }
        }

        yield break;
    }
    #endregion
    /// <summary>
    /// An entry's bundle-keeping, CRC and tag settings are fixed by the first request for its path.
    /// Later calls only update its type and clear-after-load flag. A load starts only while
    /// item.IsLoaded is false. The callback is added before the IsCompleted check, so a finished
    /// item calls back right away, before this method returns. For a path ending in '/' or '\\',
    /// Resources mode logs and returns without ever calling back, while AssetBundle mode calls back
    /// with null.
    /// </summary>
    static void LoadCore(string path, Action<ResourceItem> callBack, EResType type = EResType.None, bool saveAssetBundle = false, bool clearAfterLoaded = false, bool dependLoad = true, bool needCRC = false, int tag = 0)
    {
        if (ExtendFuncHelper.IsNullOrEmpty(path))
        {
            if (callBack != null)
            {
                callBack(null);
            }
            return;
        }

        if (!m_resourceItemDic.ContainsKey(path))
        {
            ResourceItem newItem = new ResourceItem(path, saveAssetBundle);
            newItem.NeedCRC = needCRC;
            newItem.AddTags(tag);
            m_resourceItemDic.Add(path, newItem);
        }

        ResourceItem item = m_resourceItemDic[path];
        item.SetType(type);
        // The stack trace is kept only when logging is on, and it is added to the load-failure
        // messages.
        if (Logger.IsShowLog)
            item.StackInfo = UnityEngine.StackTraceUtility.ExtractStackTrace();
        // The last caller decides whether the entry is dropped after loading, so a later request
        // can change an earlier one's setting.
        item.IsClearAfterLoaded = clearAfterLoaded;

        if (!item.IsLoaded)
        {
            if (m_loadMode == ELoadMode.Resources)
            {
                if (path[path.Length - 1] == '/' || path[path.Length - 1] == '\\')
                {
                    Logger.Error("资源不存在：\n路径：" + item.Path + "\n" + item.StackInfo + "\n");
                    return;
                }
                m_monoDriver.StartCoroutine(BeginResourceLoadAsync(item));
            }
            else if (m_loadMode == ELoadMode.AssetBundle)
            {
                if (path[path.Length - 1] == '/' || path[path.Length - 1] == '\\')
                {
                    if (callBack != null)
                    {
                        callBack(null);
                    }
                    return;
                }
                // All dependencies, found recursively, go through the batch queue, and the bundle
                // itself starts loading only when that batch completes.
                if (dependLoad && m_dependDic.ContainsKey(item.Path))
                {
                    Queue<string> dependList = new Queue<string>();
                    GetAllDependResources(item.Path, dependList);
                    LoadMulti(dependList.ToArray(), null, () =>
                    {
                        m_monoDriver.StartCoroutine(BeginAssetBundleLoadAsync(item));
                    });
                }
                else if (dependLoad && (!m_dependDic.ContainsKey(item.Path) && item.Type == EResType.Atlas))
                {
                    Queue<string> dependList = new Queue<string>();
                    if (UIHelper.IsEnableEtcAtlas())
                    {
                        string alphaPath = UIHelper.TryGetAtlasAlphaPath(item.Path);
                        if (!string.IsNullOrEmpty(alphaPath))
                        {
                            dependList.Enqueue(alphaPath);
                        }
                    }

                    LoadMulti(dependList.ToArray(), null, () =>
                    {
                        m_monoDriver.StartCoroutine(BeginAssetBundleLoadAsync(item));
                    });
                }
                else
                {
                    m_monoDriver.StartCoroutine(BeginAssetBundleLoadAsync(item));
                }
            }
        }


        item.AddCallBackFunc(callBack);

        if (item.IsCompleted)
        {
            item.LaunchCallBack();
        }
    }

    /// <summary>
    /// Used by the batch runner. dependLoad is false because LoadMultiCore has already queued the
    /// dependencies ahead of this item.
    /// </summary>
    static void LoadCore(ResourceItem item, Action<ResourceItem> callBack, bool dependLoad = true)
    {
        LoadCore(item.Path, callBack, item.Type, item.IsSaveAssetBundle, item.IsClearAfterLoaded, dependLoad, item.NeedCRC, item.Tag);
    }

    /// <summary>
    /// Looks up an entry without starting any load. A missing path is logged and gives null, and an
    /// existing entry has its type set to the given value, None included.
    /// </summary>
    static ResourceItem LoadCore(string path, EResType type = EResType.None)
    {
        if (m_resourceItemDic.ContainsKey(path))
        {
            ResourceItem item = m_resourceItemDic[path];
            item.SetType(type);
            return item;
        }
        else
        {
            Logger.Log("资源还未加载 {0}", path);
            return null;
        }
    }

    /// <summary>
    /// Unknown paths get new items that keep their bundles. They are not added to the cache here,
    /// and index is passed on unchanged.
    /// </summary>
    static MultiLoadItem LoadMultiCore(string[] paths, int index, Action<ResourceItem> eachCallBack, Action completeCallBack)
    {
        List<ResourceItem> list = new List<ResourceItem>();
        for (int i = 0; i < paths.Length; i++)
        {
            if (m_resourceItemDic.ContainsKey(paths[i]))
            {
                list.Add(m_resourceItemDic[paths[i]]);
            }
            else
            {
                list.Add(new ResourceItem(paths[i], true));
            }
        }
        return LoadMultiCore(list.ToArray(), index, eachCallBack, completeCallBack);
    }

    /// <summary>
    /// Builds one flat queue in which each item's dependencies come before the item. A dependency
    /// that is also in the same call reuses that ResourceItem. Nothing is removed across items, so
    /// a shared dependency can appear twice; its second turn finds it completed and calls back at
    /// once. Without a dependency entry, the alpha atlas of an item is queued ahead of it when ETC
    /// is enabled.
    /// </summary>
    static MultiLoadItem LoadMultiCore(ResourceItem[] items, int index, Action<ResourceItem> eachCallBack, Action completeCallBack)
    {
        MultiLoadItem mul = new MultiLoadItem();

        for (int i = 0; i < items.Length; i++)
        {
            if (m_dependDic.ContainsKey(items[i].Path))
            {
                Queue<string> dependList = new Queue<string>();
                GetAllDependResources(items[i].Path, dependList);
                while (dependList.Count > 0)   //加载依赖资源
                {
                    string path = dependList.Dequeue();
                    if (m_resourceItemDic.ContainsKey(path))
                    {
                        mul.items.Enqueue(m_resourceItemDic[path]);
                    }
                    else
                    {
                        bool exist = false;
                        for (int j = 0; j < items.Length; j++)
                        {
                            if (items[j].Path == path)
                            {
                                exist = true;
                                mul.items.Enqueue(items[j]);
                                break;
                            }
                        }
                        if (!exist)
                        {
                            mul.items.Enqueue(new ResourceItem(path, true));
                        }
                    }
                }
            }
            else if (UIHelper.IsEnableEtcAtlas())
            {
                string alphaPath = UIHelper.TryGetAtlasAlphaPath(items[i].Path);
                if (!string.IsNullOrEmpty(alphaPath))
                {
                    mul.items.Enqueue(new ResourceItem(alphaPath, items[i].Type, items[i].Tag, false));
                }
            }

            mul.items.Enqueue(items[i]);
        }

        mul.eachCallBack = eachCallBack;
        mul.completeCallBack = completeCallBack;
        m_multiLoad.Enqueue(mul);
        // Calling Update here starts the batch at once if the queue is idle, instead of waiting
        // for the next Update call.
        Update();
        return mul;
    }

    /// <summary>
    /// 获取依赖资源列表
    /// </summary>
    /// <param name="path"></param>
    /// <param name="dependList"></param>
    public static void GetAllDependResources(string path, Queue<string> dependList)
    {
        // Each direct dependency is queued, then its alpha atlas when ETC is on, then its own
        // dependencies, so a dependency comes before its sub-dependencies. With
        // "UI/A:Atlas/X|Atlas/Y" and "Atlas/X:Font/F", the order is Atlas/X, Font/F, Atlas/Y. The
        // Contains check stops cycles and skips paths already queued, and the requested path
        // itself is not added.
        if (!m_dependDic.ContainsKey(path))
        {
            return;
        }

        string[] path_arr = m_dependDic[path];
        for (int i = 0; i < path_arr.Length; i++)
        {
            if (!dependList.Contains(path_arr[i]))
            {
                dependList.Enqueue(path_arr[i]);

                if (UIHelper.IsEnableEtcAtlas())
                {
                    string alphaPath = UIHelper.TryGetAtlasAlphaPath(path_arr[i]);
                    if (!string.IsNullOrEmpty(alphaPath))
                    {
                        dependList.Enqueue(alphaPath);
                    }
                }

                GetAllDependResources(path_arr[i], dependList);
            }

        }
    }

    #region GameObject实例化

    /// <summary>
    /// One pending instantiation: the source asset and the callback that receives the clone.
    /// </summary>
    class InstanceItem
    {
        public UnityEngine.Object go;
        public Action<GameObject> callBack;
    }

    /// <summary>
    /// Update takes one entry per call, so a burst of requests is spread over several calls.
    /// </summary>
    static readonly Queue<InstanceItem> m_instanceQueue = new Queue<InstanceItem>();

    /// <summary>
    /// Queues the asset and returns at once. The callback runs inside a later Update call.
    /// </summary>
    static void InstanceAsync(UnityEngine.Object go, Action<GameObject> callBack)
    {
        m_instanceQueue.Enqueue(new InstanceItem() { go = go, callBack = callBack });
    }
    #endregion
    /// <summary>
    /// Batches run strictly first in, first out. Only the head batch makes progress, one item at a
    /// time.
    /// </summary>
    static Queue<MultiLoadItem> m_multiLoad = new Queue<MultiLoadItem>();

    public static bool start_crash = false;

    /// <summary>
    /// Meant to be called every frame. It also runs from LoadMultiCore and OnMuiltItemLoaded, which
    /// move the batch queue forward without waiting a frame.
    /// </summary>
    public static void Update()
    {
        if (Time.time > m_save_filelist_time)
        {
            m_save_filelist_time = float.MaxValue;

            SaveLocalFileList();
        }

        if (m_instanceQueue.Count > 0)
        {
            var instanceItem = m_instanceQueue.Dequeue();
            if (instanceItem.callBack != null)
            {
                // Unity's implicit bool is false for both null and destroyed objects, so either
                // case gets null.
                if (instanceItem.go) instanceItem.callBack(UnityEngine.Object.Instantiate(instanceItem.go) as GameObject);
                else instanceItem.callBack(null);
            }
        }

        if (m_multiLoad.Count == 0)
        {
            return;
        }

        if (m_isMultiLoading)
        {
            // If the path being waited on is no longer in the cache, the wait is given up and the
            // next item is taken.
            if (!string.IsNullOrEmpty(m_curLoadingPath) && !m_resourceItemDic.ContainsKey(m_curLoadingPath))
            {
                m_isMultiLoading = false;
            }
            else
            {
                return;
            }
        }

        m_multiLoadItem = m_multiLoad.Peek();
        if (m_multiLoadItem.items.Count == 0)   //批量加载完成
        {
            m_multiLoadItem = null;
            MultiLoadItem multi = m_multiLoad.Dequeue();
            // The batch is dequeued before its callback runs, and an exception is only logged.
            // This keeps a failing callback from blocking the batches behind it.
            try
            {
                if (multi.completeCallBack != null)
                    multi.completeCallBack();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return;
        }

        ResourceItem item = m_multiLoadItem.items.Dequeue();

        // The flag and path are set before LoadCore, because a cached item calls OnMuiltItemLoaded
        // synchronously, which clears them and calls Update again.
        m_isMultiLoading = true;
        m_curLoadingPath = item.Path;
        LoadCore(item, OnMuiltItemLoaded, false);
    }

    /// <summary>
    /// True from the moment a batch item is handed to LoadCore until its callback arrives, so only
    /// one batch item is in flight at a time.
    /// </summary>
    static bool m_isMultiLoading;
    /// <summary>
    /// The head batch, whose eachCallBack OnMuiltItemLoaded uses.
    /// </summary>
    static MultiLoadItem m_multiLoadItem;
    /// <summary>
    /// Path of the batch item in flight, or null once it calls back. Update uses it to spot an
    /// entry that was removed.
    /// </summary>
    static string m_curLoadingPath;

    /// <summary>
    /// Clears the in-flight state and calls Update, so a run of already-cached items is worked
    /// through by nested calls within one frame.
    /// </summary>
    static void OnMuiltItemLoaded(ResourceItem item)
    {
        m_curLoadingPath = null;
        if (m_multiLoadItem.eachCallBack != null)
            m_multiLoadItem.eachCallBack(item);
        m_isMultiLoading = false;
        Update();
    }

    /// <summary>
    /// 资源文件同步加载
    /// </summary>
    /// <param name="item"></param>
    static void BeginResourceLoad(ResourceItem item)
    {
        // Resources.Load returns null for a folder, so LoadAll is tried next. When neither finds
        // anything, the method logs and returns with the state still Loading and no callbacks
        // launched, since this version never calls LaunchCallBack.
        item.SetLoadState(EResItemLoadState.Loading);
        UnityEngine.Object obj = Resources.Load(item.Path);
        if(obj == null)
        {
            UnityEngine.Object[] objs = Resources.LoadAll(item.Path);
            if (objs == null || objs.Length == 0)
            {
                Logger.Error("资源不存在：\n路径：" + item.Path);
                return;
            }
            else
            {
                item.SetAssets(objs);
            }
        }
        else
        {
            item.SetMainAsset(obj);
        }
        
        item.SetLoadState(EResItemLoadState.Completed);

        if (item.IsClearAfterLoaded)
        {
            if (m_resourceItemDic.ContainsKey(item.Path))
            {
                m_resourceItemDic.Remove(item.Path);
            }
        }
    }

    /// <summary>
    /// 资源文件异步加载
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    static IEnumerator BeginResourceLoadAsync(ResourceItem item)
    {
        // After the request, the path is retried with LoadAll as a folder.
        item.SetLoadState(EResItemLoadState.Loading);
        ResourceRequest rr = Resources.LoadAsync(item.Path);
        yield return rr;
        // hasError stays true on success and is set false when nothing was found; false selects
        // the Error state. Either way the entry may be removed and the callbacks still run, with
        // the item passed to them.
        bool hasError = true;

        UnityEngine.Object obj = rr.asset;

        if (obj == null)
        {
            UnityEngine.Object[] objs = Resources.LoadAll(item.Path);
            if (objs == null || objs.Length == 0)
            {
                // A missing "Text/ImageRefer" is the one path not logged, though it still ends in
                // the Error state.
                if (item.Path != "Text/ImageRefer")
                    Logger.Error("资源不存在：\n路径：" + item.Path + "\n" + item.StackInfo + "\n");
                hasError = false;
            }
            else
            {
                item.SetAssets(objs);
            }
        }
        else
        {
            item.SetMainAsset(obj);
        }

        if (!hasError)
        {
            item.SetLoadState(EResItemLoadState.Error);
        }
        else
        {
            item.SetLoadState(EResItemLoadState.Completed);
        }

        if (item.IsClearAfterLoaded)
        {
            if (m_resourceItemDic.ContainsKey(item.Path))
            {
                m_resourceItemDic.Remove(item.Path);
            }
        }

        item.LaunchCallBack();
    }

    /// <summary>
    /// AB包加载
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    static IEnumerator BeginAssetBundleLoadAsync(ResourceItem item)
    {
        // An item already loaded exits without launching callbacks; LoadCore's IsCompleted check
        // covers callers in that case. On the web platform the loop also waits until done or
        // failed. When NeedCRC is set, the CRC of the raw bytes is stored on the item, and the
        // LoadBattlePrefab methods pass it on. An item flagged for clearing is dropped only after
        // its callbacks, subject to Clear's tag-1 and loading checks.
        if (item != null && !string.IsNullOrEmpty(item.Path))
        {
            if (item.IsLoaded)
            {
                yield break;
            }
            float startTime = Time.realtimeSinceStartup;
            string path = GetResFullPathWww(item.Path + ".assetbundle");

            if (path == null)
            {
                item.SetLoadState(EResItemLoadState.Error);
                Logger.Error(string.Format("加载资源失败，资源地址不存在：{0}.assetbundle\n{1}\n", item.Path, item.StackInfo));
                item.LaunchCallBack();
                yield break;
            }
            item.SetLoadState(EResItemLoadState.Loading);

            WWW www = new WWW(path);
            yield return www;

            if(Driver.m_platform == EnumPlatform.web)
            {
                while (www.isDone == false && string.IsNullOrEmpty(www.error))
                {
                    yield return null;
                }
            }

            // Loads slower than one second are logged, except on mobile.
            if (!Driver.isMobilePlatform && Time.realtimeSinceStartup - startTime > 1)
            {
                Logger.Log(string.Format("加载耗时：[{0}]\nUrl:{1}", Time.realtimeSinceStartup - startTime, path));
            }

            if (string.IsNullOrEmpty(www.error))
            {
                item.SetLoadState(EResItemLoadState.Completed);

                if (item.NeedCRC)
                {
                    item.CRC = Util.CRC32(www.bytes);
                    VerifyResCrc(item.Path + ".assetbundle", item.CRC);
                    Logger.Log(string.Format("calc assetbundle crc of {0}:{1}", item.Path + ".assetbundle", item.CRC));
                }
                else
                {
                    item.CRC = 0;
                }

                if (m_save_loaded_file)
                {
                    m_monoDriver.StartCoroutine(SaveABToLoaclFile(item.Path + ".assetbundle", www.url, www.bytes));
                }
                // A bundle that is not kept has its main and all assets copied out, callbacks run,
                // and the bundle is then unloaded with false. That frees the bundle data while
                // keeping the loaded objects usable.
                if (!item.IsSaveAssetBundle)
                {
                    if (www.assetBundle != null)
                    {
                        item.SetMainAsset(www.assetBundle.mainAsset);
                        item.SetAssets(www.assetBundle.LoadAllAssets());
                    }
                    
                    item.LaunchCallBack();

                    if (www.assetBundle != null)
                    {
                        www.assetBundle.Unload(false);
                    }
                    www.Dispose();
                }
                else
                {
                    // A kept bundle stays in the item so later named loads, such as atlas sprites
                    // or scenes, can read from it.
                    item.SetAssetBundle(www.assetBundle);
                    item.LaunchCallBack();
                    www.Dispose();
                }
            }
            else
            {
                // On failure, callbacks still run so waiting callers and the batch queue do not
                // hang, but the item holds no assets.
                item.SetLoadState(EResItemLoadState.Error);

                Logger.Error(string.Format("加载资源失败：url-{0}, message-{1}\n{2}\n", www.url, www.error, item.StackInfo));

                item.LaunchCallBack();
            }

            if (item.IsClearAfterLoaded)
            {
                Clear(item.Path, false);
            }
        }
    }

    /// <summary>
    /// Writes a Windows batch file into the working directory that copies bundles from the
    /// StandaloneWindows build folder into StreamingAssets. The header and fixed bootstrap files
    /// are written only when the file does not exist yet. Every call then appends one line for this
    /// item, with '/' turned into '\\', so "UI/Main" becomes "UI\\Main.assetbundle".
    /// </summary>
    static void CreateCopyResBat(ResourceItem item)
    {
        if (!File.Exists("CopyRes.bat"))
        {
            const string WORKPATH = @"StreamingAssetsLib\StandaloneWindows";
            const string OUTPUT_PATH = @"Assets\StreamingAssets";

            File.AppendAllText("CopyRes.bat", "@echo off\r\n");
            File.AppendAllText("CopyRes.bat", string.Format("set WORK_PATH={0}\r\n", WORKPATH));
            File.AppendAllText("CopyRes.bat", string.Format("set OUTPUT_PATH={0}\r\n", OUTPUT_PATH));

            string[] files = new string[] {
                @"Managed\Client.dll.bytes",
                @"Managed\UpdateWorker.dll.bytes",
                @"VersionInfo\FileList.txt",
                @"VersionInfo\FileSize.txt",
                @"Atlas\UpdateWorkerBg.assetbundle",
                @"Atlas\UpdateWorker.assetbundle",
                @"UI\Update\PanelUpdateBg.assetbundle",
                @"UI\Update\PanelUpdate.assetbundle",
            };

            for (int i = 0; i < files.Length; i++)
            {
                File.AppendAllText("CopyRes.bat", string.Format("echo f | xcopy /y \"%WORK_PATH%\\{0}\" \"%OUTPUT_PATH%\\{0}\"\r\n", files[i]));
            }
        }
        File.AppendAllText("CopyRes.bat", string.Format("echo f | xcopy /y \"%WORK_PATH%\\{0}.assetbundle\" \"%OUTPUT_PATH%\\{0}.assetbundle\"\r\n", item.Path.Replace('/', '\\')));
    }

    /// <summary>
    /// 保存AB包文件到本地
    /// </summary>
    /// <returns></returns>
    public static IEnumerator SaveABToLoaclFile(string path, string url, byte[] bytes)
    {
        // Saves only bytes fetched over http, or from a file URL in the editor. Bytes whose CRC
        // differs from the server table, or that have no server entry, are logged and not written.
        // A failed write stops before the local version map changes. With no yield return, the
        // whole body runs during StartCoroutine itself.
        if (url != null)
        {
            if ((Application.isEditor && url.StartsWith("file")) || url.StartsWith("http"))
            {
                string fullPath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + path;
                var fileCrc = Util.CRC32String(bytes);
                if (fileCrc != ExtendFuncHelper.GetValue(m_serverFileVerion, path, null))
                {
                    Logger.Error("文件保存校验失败：" + fileCrc + " " + ExtendFuncHelper.GetValue(m_serverFileVerion, path, null) + "\n" + url);
                }
                else
                {
                    try
                    {
                        string dir = Path.GetDirectoryName(fullPath);
                        if (!string.IsNullOrEmpty(dir))
                        {
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                        }

                        File.WriteAllBytes(fullPath, bytes);

                        Logger.Log("保存资源文件：" + fullPath);

                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message);
                        yield break;
                    }

                    // With no local version table, nothing records the saved file and no rewrite
                    // of FileList.txt is scheduled.
                    if (m_localFileVerion != null)
                    {
                        m_localFileVerion[path] = fileCrc;
                        m_save_filelist_time = Time.time + 3;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 记录已存在的文件列表
    /// </summary>
    static void SaveLocalFileList()
    {
        // Rewrites the whole list each time, one line per entry: "name=crc", or "name=crc=outside"
        // when the name is also in the outside table. An empty or null map writes nothing. A
        // failed write is logged, and the timing message is logged either way.
        if (m_localFileVerion != null && m_localFileVerion.Count > 0)
        {
            float beginTime = Time.realtimeSinceStartup;

            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in m_localFileVerion)
            {
                if (m_outsideFileVersion.ContainsKey(kv.Key))
                {
                    sb.AppendLine(kv.Key + "=" + kv.Value + "=outside");//外部下载的资源
                }
                else
                {
                    sb.AppendLine(kv.Key + "=" + kv.Value);
                }
            }
            string fileListPath = UpdateWorker.SdRootPath + UpdateWorker.InfoDir + "FileList.txt";
            try
            {
                string dir = Path.GetDirectoryName(fileListPath);
                if (!string.IsNullOrEmpty(dir))
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                File.WriteAllText(fileListPath, sb.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            Logger.Log((Time.realtimeSinceStartup - beginTime) + "s====================重写本地FileList.txt");
        }
    }

    /*获取资源完整url
        优先从sd卡加载，不存在时从包内加载
    */
    public static string GetResFullPathWww(string path)
    {
        // Returns the WWW URL of the persistent copy when that file exists, and otherwise the
        // package URL. It never returns null.
        string fullpath = UpdateWorker.SdRootPath + UpdateWorker.ResDir + path;
        if (File.Exists(fullpath))
        {
            return UpdateWorker.SdRootPathWww + UpdateWorker.ResDir + path;
        }
        return UpdateWorker.AppRootPathWww + path;
    }

    /// <summary>
    /// Uses the same three-attempt download and CRC check as BeginDownloadAsset. The last yielded
    /// value is the downloaded bytes, or null after three failures, so a caller stepping through
    /// the enumerator can read the result from Current. A null crc accepts the first successful
    /// download.
    /// </summary>
    static IEnumerator BeginSafeDownload(string url, string crc = null)
    {
        byte[] cache = null;
        int redownloadCount = 0;
        while (redownloadCount++ < 3)
        {
            WWW www = new WWW(url);
            yield return www;
            while (www.isDone == false && string.IsNullOrEmpty(www.error))
            {
                yield return null;
            }

            if (string.IsNullOrEmpty(www.error) && www.isDone)
            {
                cache = www.bytes;
            }
            else
            {
                cache = null;
            }
            www.Dispose();
            if (cache != null)
            {
                if (crc == null)
                {
                    break;
                }
                var calcCRC = Util.CRC32String(cache);
                if (crc == calcCRC)
                {
                    break;
                }
                Logger.Log(string.Format("校验失败{0} SerCRC:{1} fileCRC:{2} {3}", redownloadCount, crc, calcCRC, url));
            }
            else
            {
                Logger.Log("下载失败" + redownloadCount + " " + url);
            }
        }
        yield return cache;
    }

    static void VerifyResCrc(string path, uint crc)
    {
        if (Driver.m_platform == EnumPlatform.web)
        {
            return;
        }
    }

    /// <summary>
    /// Entries tagged 1, or still loading, stay cached. Otherwise the item releases its contents
    /// and the path leaves the cache, so the next request loads it again.
    /// </summary>
    static void Clear(string path, bool unloadAllLoadedObjects = false)
    {
        if (path == null)
        {
            return;
        }
        if (m_resourceItemDic.ContainsKey(path))
        {
            var rItem = m_resourceItemDic[path];
            if (rItem.HasTags(1) || rItem.IsLoading)
                return;
            rItem.Clear(unloadAllLoadedObjects);
            m_resourceItemDic.Remove(path);
        }
    }

    /// <summary>
    /// Selects entries for which HasTags(tags) is true, or false when opposite is set. Paths are
    /// collected first because removing entries while enumerating the dictionary would throw. Each
    /// removal still goes through Clear(path), so tag-1 and loading entries survive.
    /// </summary>
    public static void Clear(int tags, bool opposite = false, bool unloadAllLoadedObjects = false)
    {
        List<string> clearItems = new List<string>();
        foreach (var kv in m_resourceItemDic)
        {
            if ((!opposite && kv.Value.HasTags(tags)) || (opposite && !kv.Value.HasTags(tags)))
            {
                clearItems.Add(kv.Value.Path);
            }
        }
        for (int i = 0; i < clearItems.Count; i++)
        {
            Clear(clearItems[i], unloadAllLoadedObjects);
        }
        clearItems.Clear();
    }

    /// <summary>
    /// With clearDepend, every dependency of a matching item is cleared too, even when other cached
    /// items list the same dependency. dependList is reused for each item, and AddRange copies its
    /// contents before the next reset.
    /// </summary>
    public static void Clear(EResType resType, bool clearDepend = false)
    {
        List<string> clearItems = new List<string>();
        Queue<string> dependList = new Queue<string>();
        foreach (var kv in m_resourceItemDic)
        {
            if (kv.Value.Type == resType)
            {
                clearItems.Add(kv.Value.Path);

                if (clearDepend)
                {
                    dependList.Clear();
                    GetAllDependResources(kv.Value.Path, dependList);
                    clearItems.AddRange(dependList);
                }
            }
        }
        for (int i = 0; i < clearItems.Count; i++)
        {
            Clear(clearItems[i]);
        }
        clearItems.Clear();
    }

    /// <summary>
    /// 获取流媒体路径
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string GetStreamingImage(string name)
    {
        // Returns the persistent path right away, even while the copy from StreamingAssets is
        // still running, so the file may not exist yet when the path is used.
        string loadPath = string.Format("{0}{1}{2}", UpdateWorker.SdRootPath, UpdateWorker.ResDir, "ProjImg");
        string loadName = string.Format("{0}/{1}", loadPath, name);
        if (!File.Exists(loadName))
        {
            Directory.CreateDirectory(loadPath);
            m_monoDriver.StartCoroutine(CopyProjImage(name, loadName));
        }
        return loadName;
    }

    /// <summary>
    /// A streamingAssetsPath containing "://" cannot be read with File APIs, so WWW fetches it;
    /// otherwise File.Copy is used, which throws if dest already exists.
    /// </summary>
    static IEnumerator CopyProjImage(string name, string dest)
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, "ProjImg/" + name);

        if (filePath.Contains("://"))
        {
            var www = new WWW(filePath);
            
            yield return www;

            var bytes = www.bytes;
            File.WriteAllBytes(dest, bytes);
        }
        else
            File.Copy(filePath, dest);
    }

    /// <summary>
    /// 界面上有用到的图集资源，不能Clear
    /// </summary>
    /// <param name="name"></param>
    public static void ClearAtlas(string name)
    {
        // Clears both the color atlas and its alpha atlas, whose path is the atlas name with "_a"
        // appended. Either one is kept if it is tagged 1 or still loading.
        Clear("Atlas/" + name);
        Clear("AtlasAlpha/" + name + "_a");
    }

    public static bool ResLoadCompleted(string path)
    {
        // True only for a cached entry whose load has finished; a path never requested gives
        // false.
        return m_resourceItemDic.ContainsKey(path) && m_resourceItemDic[path].IsCompleted;
    }

    /// <summary>
    /// 卸载资源依赖
    /// </summary>
    /// <param name="path"></param>
    public static void ClearDepend(string path)
    {
        // Does nothing for a path that is not cached. Otherwise the path and all its dependencies,
        // found recursively, are cleared, and each one is still protected by Clear's tag-1 and
        // loading checks.
        List<string> clearItems = new List<string>();
        Queue<string> dependList = new Queue<string>();
        if (m_resourceItemDic.ContainsKey(path))
        {
            clearItems.Add(path);

            dependList.Clear();
            GetAllDependResources(path, dependList);
            clearItems.AddRange(dependList);
        }

        for (int i = 0; i < clearItems.Count; i++)
        {
            Clear(clearItems[i]);
        }
        clearItems.Clear();
    }

    public static Dictionary<string, DownloadAssetsInfo> DownloadProgressDic
    {
        get
        {
            // Gives out the live dictionary, so callers see each DownloadAssetsInfo as
            // BeginDownloadAsset updates it.
            return m_downloadProgressDic;
        }
    }


    public static String UpdateUrl
    {
        get
        {
            return m_update_url;
        }
        set 
        {
            m_update_url = value;
        }
    }

    /// <summary>
    /// 垃圾回收
    /// </summary>
    public static void GarbageCollect()
    {
        // The managed GC runs first so objects that held assets are collected before Unity looks
        // for unused assets. The UnloadUnusedAssets operation is started but not waited on.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        // Unity's overloaded comparison treats destroyed objects as null, so an object already
        // destroyed is skipped.
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
