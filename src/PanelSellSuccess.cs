/*
 * Confirmation dialog after a sale: OnShow takes an item Id and a count from the panel params and
 * shows the item's icon and the count in highlighted rich text. The confirm button closes it.
 * Missing params log an error and close the panel at once.
 */
#region Using


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
#endregion

/// <summary>
/// 出售成功界面
/// </summary>
internal class PanelSellSuccess : BasePanel
{
    Image mItemIcon;
    Text mTxtItemCnt;
    public PanelSellSuccess()
    {
        SetPanelPrefabPath("UI/Bag/PanelSellSuccess");
        AddPreLoadRes("UI/Bag/PanelSellSuccess", EResType.UI, 0);
    }

    public override void Init()
    {
        mItemIcon = m_tran.Find("ItemInfo/IconBg/Icon").GetComponent<Image>();
        mTxtItemCnt = m_tran.Find("ItemInfo/Cnt").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_tran.Find("btnConfirm")).onPointerClick += delegate
        {
            this.HidePanel();
        };
    }

    public override void OnShow()
    {
        if (HasParams(1))
        {
            int itemId = (int)m_params[0];
            int cnt = (int)m_params[1];
            ConfigItemLine item = ItemDataManager.GetItem(itemId);
            mItemIcon.SetSprite(ResourceManager.LoadSprite("Icon", item.Icon));
            // A count of 5 renders the label followed by 5 in colour F8F49B.
            mTxtItemCnt.text = "数量:<color=#F8F49B>" + cnt + "</color>";
        }
        else
        {
            Logger.Error("param error:no params");
            HidePanel();
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }
}
