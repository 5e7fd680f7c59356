/*
 * Holds custom room rows keyed by the Type string. GetLine looks rows up by that key, not by Name,
 * and returns null after an optional warning when the key is missing.
 */
using Logic;
using System;

class ConfigCustomRoomLine
{
    public string Type;
    public string Name;
    public string GameType;
    public int[] PlayerMax;
    public string[] MapName;
}

class ConfigCustomRoom : ConfigTextKey<ConfigCustomRoomLine, string>
{
    public ConfigCustomRoom()
        : base("Type")
    {
    }
    public ConfigCustomRoomLine GetLine(string name)
    {
        ConfigCustomRoomLine tmpLine = null;

        if (TryGet(name, out tmpLine))
        {
            return tmpLine;
        }

        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("CustomRoom [{0}] not found!", name);
        }

        return tmpLine;
    }

}
