using Logic;

// 本文件由KuaFuTool自动生成，请勿手动修改

/// 文本 游戏杂项配置
///=====
///Key;	ValueInt;	ValueStr;	ValueArray
///string;	int;	string;	float[]
///key;	数值;	文本;	数组
class ConfigMiscLine
{
    public string Key;
    public int ValueInt;
    public string ValueStr;
    public float[] ValueArray;
}

/// <summary>
/// Rows are keyed by Key, so each key appears once.
/// </summary>
class ConfigMisc : ConfigTextKey<ConfigMiscLine, string>
{
    public ConfigMisc() : base("Key") { }
}
