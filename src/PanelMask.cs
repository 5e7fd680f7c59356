using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Waiting mask over the whole screen (UIManager.ShowMask/HideMask): blocks input and shows the
/// message in m_params[0], e.g. "图片上传中...".
/// </summary>
public class PanelMask : BasePanel
{
    private Text m_txtMsg;

    public PanelMask()
    {
        SetPanelPrefabPath("UI/Common/PanelMask");
        AddPreLoadRes("UI/Common/PanelMask", EResType.UI);
    }

    public override void Init()
    {
        m_txtMsg = m_tran.Find("txtMsg").GetComponent<Text>();
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
        m_txtMsg.text = HasParams(1) ? m_params[0] as string : "";
    }

    public override void OnHide()
    {
        m_params = null;
    }

    public override void OnDestroy()
    {
    }
}
