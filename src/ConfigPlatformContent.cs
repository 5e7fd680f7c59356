/*
 * Picks one content string for a group by matching platform and device against that group's rows,
 * falling back to the group's last row.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改
/// 平台差异项
///=====
///GroupName	PlatformId	Device	Content
///string	string	string	string
///分组名	平台编号	机型	展示内容
class ConfigPlatformContent : ConfigText<ConfigPlatformContentLine>
{
    public string GetContent(string groupName, string platformId, string device)
    {
        int defaultIndex = -1;
        for (int i = 0; i < All.Length; i++)
        {
            ConfigPlatformContentLine line = All[i];
            if (line.GroupName != groupName)  continue;
            // Set on every row of the group, so after a full pass it holds the last one.
            defaultIndex = i;
            // An empty or "0" PlatformId matches any platform; the first row that also passes the
            // device test returns, even when its Content is empty.
            if (line.PlatformId == "" || line.PlatformId == "0" || line.PlatformId == platformId)
            {
                if (!string.IsNullOrEmpty(line.Device) && line.Device != device) continue;
                if (!string.IsNullOrEmpty(line.Content))
                {
                    return line.Content;
                }
                else
                {
                    return "";
                }
            }
        }

        // Reached only when no row matched; an unknown group yields "".
        if (defaultIndex != -1)
        {
            if (!string.IsNullOrEmpty(All[defaultIndex].Content))
            {
                return All[defaultIndex].Content;
            }
            else
            {
                return "";
            }
        }
        return "";
    }
}

class ConfigPlatformContentLine
{
    public string GroupName;
    public string PlatformId;
    public string Device;
    public string Content;
}
