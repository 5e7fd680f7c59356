/*
 * Submenu entry bound to a board name string; it shows that board's DispName from ConfigRanklist
 * and renames its GameObject to the board name.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行数据子菜单项
/// </summary>
public class RankMenuItem : ItemRender
{
    private Text m_txtName;
    private string m_data;

    public override void Awake()
    {
        var trans = transform;

        m_txtName = trans.Find("Text").GetComponent<Text>();
    }

    protected override void OnSetData(object data)
    {
        // The bound data must be a board name that ConfigRanklist can resolve.
        m_txtName.text = Logic.ConfigMgr.GetTextCfg<ConfigRanklist>().GetLine(data as string).DispName;
        this.gameObject.name = data as string;
    }
}
