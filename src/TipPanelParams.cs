using System;

/// <summary>
/// Options for PanelTip (UIManager.ShowTipPanel); null labels keep the prefab's texts, and zero
/// width or height keeps the original size. countDownType: 1 presses OK at zero, 2 presses Cancel,
/// 3 only shows the seconds under the message.
/// </summary>
public class TipPanelParams
{
    public string title;
    public string message;
    public bool leftAlign;
    public bool topAlign;
    public bool canScroll;
    public float width;
    public float height;
    public Action onOk;
    public Action onCancel;
    public bool showCancel;
    public bool showCloseBtn;
    public string okLabel;
    public string cancelLabel;
    public float countDownSec;
    public int countDownType;
}
