/// <summary>
/// Holds, for each UI prefab name, the list of sprite keys for its Image components in
/// GetComponentsInChildren order. It is used to set those sprites again after loading. Nothing is
/// done in Resources load mode.
/// </summary>
public static class ImageReferManager
{
    /// <summary>
    /// Reads the table: an Int32 entry count, then for each entry a length-prefixed name, an Int32
    /// key count and that many key strings. Old entries are cleared only after the bytes load, so a
    /// missing file keeps the previous table. A repeated name makes Dictionary.Add throw.
    /// </summary>
    public static void Init()
    {
        if (ResourceManager.m_loadMode == ELoadMode.Resources)
        {
            return;
        }
               
        var bytes = ResourceManager.LoadBytes("Text/ImageRefer");
        if (bytes == null)
        {
            return;
        }
        _dicKey.Clear();
        System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes);
        System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);
        int fileNum = reader.ReadInt32();

        for (int i = 0; i < fileNum; i++)
        {
            string fileName;
            var list = new System.Collections.Generic.List<string>();
            fileName = reader.ReadString();
            int num = reader.ReadInt32();
            for(int j = 0;j <  num; ++j)
            {
                list.Add(reader.ReadString());
            }
            _dicKey.Add(fileName, list);
        }
        // Closing the reader also closes the MemoryStream under it.
        reader.Close();
    }

    /// <summary>
    /// "(Clone)" is removed so an instance name matches its prefab key. Images are collected with
    /// inactive ones included, and their count must equal the stored key count exactly. On a
    /// mismatch an error is logged and no sprite is changed.
    /// </summary>
    public static void ResetRefer(UnityEngine.GameObject go)
    {
        if (_dicKey.Count == 0 || ResourceManager.m_loadMode == ELoadMode.Resources)
        {
            return;
        }
        string name = go.name.Replace("(Clone)","");
        UnityEngine.UI.Image[] m_images = go.GetComponentsInChildren<UnityEngine.UI.Image>(true);
        int l_image = m_images.Length;

        if (!_dicKey.ContainsKey(name))
        {
            return;
        }
        if(l_image != _dicKey[name].Count)
        {
            Logger.Error(string.Format("{0} UI数量不匹配！！", name));
            return;
        }
            for(int i = 0; i < l_image; ++i)
        {
            // An empty key leaves that Image untouched. A key must have exactly two dot-separated
            // parts, passed to LoadSprite in order, so "Common.iconA" loads iconA from Common. Bad
            // or unresolved keys are logged and skipped.
            string iconKey = _dicKey[name][i];
            if (!string.IsNullOrEmpty(iconKey))
            {
                string[] iconKeys = iconKey.Split('.');
                if (iconKeys.Length != 2)
                {
                    Logger.Error(string.Format("key值有问题：{0}", iconKey));
                    continue;
                }
                var icon = ResourceManager.LoadSprite(iconKeys[0], iconKeys[1]);
                if (icon == null)
                {
                    Logger.Error(string.Format("{0} 不存在图片！！", iconKey));
                    continue;
                }
                ExtendFuncHelper.SetSprite(m_images[i], icon, "");
            }
        }
    }

    /// <summary>
    /// An empty name empties every list and the dictionary. A given name removes only that entry,
    /// and an unknown name does nothing.
    /// </summary>
    public static void Clear(string fileName = "")
    {
        if (string.IsNullOrEmpty(fileName))
        {
            foreach (var refer in _dicKey)
            {
                var list = refer.Value;
                list.Clear();  
            }
            _dicKey.Clear();
            return;
        }
        if (_dicKey.ContainsKey(fileName))
        {
            _dicKey[fileName].Clear();
            _dicKey.Remove(fileName);
        }
    }

    private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _dicKey = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();     //资源路径和图片资源对应关系
}
