using UnityEngine.UI;
using UnityEngine;

// 说明：每个不同于其他面板的panel，都单独创建对象
public class PanelTipMulText : PanelTip
{      
}
