/*
 * Renders one bag slot with the item's icon at native size, its grade frame and its stack count.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ItemBagRender : ItemRender
{
	private Image mIcon;

	private Text mTxtCnt;

	private Image m_imgFrame;

	public override void Awake()
	{
		mIcon = m_tran.Find("Item").GetComponent<Image>();
		mTxtCnt = m_tran.Find("Text").GetComponent<Text>();
		m_imgFrame = m_tran.Find("imgFrame").GetComponent<Image>();
	}

	protected override void OnSetData(object data)
	{
		ItemBag itemBag = data as ItemBag;
		ConfigItemLine item = ItemDataManager.GetItem(itemBag.item_id);
		// Without a config entry the sprites are left as they were and only the count is updated.
		if (item != null)
		{
			ExtendFuncHelper.SetSprite(this.mIcon, ResourceManager.LoadSprite("Icon", item.Icon));
			this.mIcon.SetNativeSize();
			ExtendFuncHelper.SetSprite(this.m_imgFrame, ResourceManager.LoadItemFrame(item.Grade));
		}
		mTxtCnt.text = itemBag.item_cnt.ToString();
	}
}
