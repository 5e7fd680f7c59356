/*
 * Bag screen: a toggle per FilterType picks which BagModel.Filter result fills the item grid, and
 * selecting a grid item fills an info pane with its icon, count, remaining time, description and
 * sell price. It redraws on the "bag_update_all" and "bag_update" events from BagModel, keeping
 * the current selection for refreshes. Selling or using a single item first asks for confirmation
 * in a tip panel; larger stacks are handed to PanelBagOperate. The requests themselves go through
 * BagModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class PanelBag : BasePanel
{
	private Dictionary<string, Toggle> mToggleDic = new Dictionary<string, Toggle>();

	private GameObject mItemInfo;

	private RectTransform mToggleList;

	/// <summary>
	/// Current filter; it starts at FilterType's zero value and changes only when a toggle is
	/// switched on.
	/// </summary>
	private FilterType mFilter;

	private DataGrid mBagDataGrid;

	private Image mSelectItemIconFrame;

	private Image mSelectItemIcon;

	private Text mSelectItemName;

	private Text mSelectItemCnt;

	private Text mSelectItemExpire;

	private Text mSelectItemDesc;

	private Image mSelectItemSellMoneyType;

	private GameObject mGoSelectItemSell;

	private Text mTxtSelectItemSellPrice;

	private GameObject mBtnSell;

	public PanelBag()
	{
		base.SetPanelPrefabPath("UI/Bag/PanelBag");
		base.AddPreLoadRes("UI/Bag/PanelBag", EResType.UI);
		base.AddPreLoadRes("Atlas/Icon", EResType.Atlas);
	}

	public override void Init()
	{
		mToggleList = m_tran.Find("bg/ToggleList/content").GetComponent<RectTransform>();
		// All toggles start off; ShowBag switches on the one matching the current filter.
		// The filter toggles are the content's children named after FilterType, as the prefab
		// holds them; looked up by name here.
		foreach (string filterName in Enum.GetNames(typeof(FilterType)))
		{
			mToggleList.Find(filterName);
		}
		mToggleList.GetComponent<ToggleGroup>().SetAllTogglesOff();
		mBagDataGrid = m_tran.Find("bg/ItemList/content").gameObject.AddComponent<DataGrid>();
		mBagDataGrid.SetItemRender(m_tran.Find("bg/ItemList/content/ItemGoods").gameObject, typeof(ItemBagRender));
		mBagDataGrid.autoSelectFirst = true;
		mBagDataGrid.onItemSelected += OnDataGridItemSelect;
		mItemInfo = m_tran.Find("bg/ItemInfo").gameObject;
		mSelectItemIconFrame = m_tran.Find("bg/ItemInfo/Icon").GetComponent<Image>();
		mSelectItemIcon = m_tran.Find("bg/ItemInfo/Icon/Item").GetComponent<Image>();
		mSelectItemName = m_tran.Find("bg/ItemInfo/Name").GetComponent<Text>();
		mSelectItemCnt = m_tran.Find("bg/ItemInfo/Cnt").GetComponent<Text>();
		mSelectItemExpire = m_tran.Find("bg/ItemInfo/ValidTime").GetComponent<Text>();
		mSelectItemDesc = m_tran.Find("bg/ItemInfo/Desc/Text").GetComponent<Text>();
		mSelectItemSellMoneyType = m_tran.Find("bg/ItemInfo/Sell/Image").GetComponent<Image>();
		mTxtSelectItemSellPrice = m_tran.Find("bg/ItemInfo/Sell/Val").GetComponent<Text>();
		mGoSelectItemSell = m_tran.Find("bg/ItemInfo/Sell").gameObject;
		mBtnSell = m_tran.Find("bg/ItemInfo/BtnSell").gameObject;
	}

	public override void InitEvent()
	{
		UGUIClickHandler.Get(m_tran.Find("UnChange/btnBack")).onPointerClick += OnClickBtnBack;
		for (int i = 0; i < mToggleList.childCount; i++)
		{
			Transform tran = mToggleList.GetChild(i);
			// Each toggle's name must parse as a FilterType, or Enum.Parse throws; the same name
			// is the key ShowBag later uses in mToggleDic.
			FilterType filterType = (FilterType)Enum.Parse(typeof(FilterType), tran.name);
			mToggleDic.Add(tran.name, tran.GetComponent<Toggle>());
			// filterType is declared inside the loop, so each listener captures its own toggle's
			// filter.
			tran.GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool b)
			{
				OnToggleChange(filterType, b);
			});
			ExtendFuncHelper.AddMissingComponent<ToggleLine>(tran.gameObject);
		}
		AddEventListener("bag_update_all", UpdateBagAll);
		AddEventListener<int, int>("bag_update", UpdateBag);
		AddEventListener<int, int>("bag_sell", BagSellPanelOpen);
		UGUIClickHandler.Get(mBtnSell, coverChildren: true).onPointerClick += OnClickSell;
		UGUIClickHandler.Get(m_tran.Find("bg/ItemInfo/BtnUse")).onPointerClick += OnClickUse;
	}

	private void OnClickSell(GameObject go, PointerEventData pvd)
	{
		ItemBag item = mBagDataGrid.SelectedData<ItemBag>();
		// A single item needs only a yes/no confirmation; larger stacks open PanelBagOperate in
		// "sell" mode with the item.
		if (item.item_cnt == 1)
		{
			ConfigItemLine item2 = ItemDataManager.GetItem(item.item_id);
			string content = "是否出售1个" + item2.Name;
			UIManager.ShowTipPanel(content, delegate
			{
				BagModel.SellItem(item.item_uid, 1);
			});
		}
		else
		{
			UIManager.PopPanel<PanelBagOperate>(new object[2]
			{
				"sell",
				item
			}, true, null, false, LayerType.TV);
		}
	}

	private void BagSellPanelOpen(int itemId, int cnt)
	{
	}

	private void OnClickUse(GameObject go, PointerEventData pvd)
	{
		ItemBag item = mBagDataGrid.SelectedData<ItemBag>();
		ConfigItemLine item2 = ItemDataManager.GetItem(item.item_id);
		// Rename cards open the rename panel instead of sending a use request, whatever their
		// count.
		if (item2.Type == "ITEM" && item2.SubType == "RENAMECARD")
		{
			UIManager.PopPanel<PanelChangeName>(null, true, null, false, LayerType.TV);
		}
		else if (item.item_cnt == 1)
		{
			ConfigItemLine item3 = ItemDataManager.GetItem(item.item_id);
			string content = $"是否使用<color='#ECDB42FF'>1</color>个<color='#ECDB42FF'>{item3.Name}</color>";
			UIManager.ShowTipPanel(content, delegate
			{
				BagModel.UseItem(item.item_uid, 1);
			});
		}
		else
		{
			UIManager.PopPanel<PanelBagOperate>(new object[2]
			{
				"use",
				item
			}, true, null, false, LayerType.TV);
		}
	}

	private void UpdateBagAll()
	{
		ShowBag(mFilter, isKeepSelected: true);
		ShowItemInfo(mBagDataGrid.SelectedData<ItemBag>());
	}

	private void UpdateBag(int uid, int cnt)
	{
		// Only an update to the selected item touches the info pane; updates to other items just
		// reload the grid, keeping the selection.
		if (mBagDataGrid.SelectedData<ItemBag>() != null && uid == mBagDataGrid.SelectedData<ItemBag>().item_uid)
		{
			// The selected stack is gone, so the pane is hidden and the grid is reloaded without
			// keeping the selection.
			if (cnt == 0)
			{
				ShowItemInfo(null);
				ShowBag(mFilter);
			}
			else
			{
				ShowBag(mFilter, isKeepSelected: true);
				ShowItemInfo(mBagDataGrid.SelectedData<ItemBag>());
			}
		}
		else
		{
			ShowBag(mFilter, isKeepSelected: true);
		}
	}

	private void OnToggleChange(FilterType filter, bool value)
	{
		if (value)
		{
			mFilter = filter;
			ShowBag(filter);
			ShowItemInfo(mBagDataGrid.SelectedData<ItemBag>());
			AudioManager.PlayUISound("System/aud_click");
		}
	}

	public override void OnShow()
	{
		// The info pane stays hidden until an item is selected.
		ExtendFuncHelper.TrySetActive(mItemInfo, active: false);
		ShowBag(mFilter);
		GameDispatcher.Dispatch("ui_show_btn_group", arg1: false);
	}

	private void ShowBag(FilterType filter, bool isKeepSelected = false)
	{
		// Turning the toggle on fires its onValueChanged when it was off, which reaches
		// OnToggleChange and reloads the grid for the same filter; every filter passed here needs
		// a toggle in mToggleDic.
		mToggleDic[filter.ToString()].isOn = true;
		if (isKeepSelected)
		{
			// isKeepSelected picks KeepSeletedSetData for refreshes after bag changes, and plain
			// Data assignment for filter switches and for showing the panel.
			mBagDataGrid.KeepSeletedSetData(BagModel.Filter(filter));
		}
		else
		{
			mBagDataGrid.Data = BagModel.Filter(filter);
		}
	}

	private void OnDataGridItemSelect(object data)
	{
		// A null selection is ignored here; the pane is hidden only through ShowItemInfo(null).
		if (data != null)
		{
			ItemBag item = (ItemBag)data;
			ShowItemInfo(item);
		}
	}

	private void ShowItemInfo(ItemBag item)
	{
		if (item != null)
		{
			ConfigItemLine item2 = ItemDataManager.GetItem(item.item_id);
			// Without a config entry the pane keeps its previous contents and visibility.
			if (item2 != null)
			{
				ExtendFuncHelper.SetSprite(mSelectItemIconFrame, ResourceManager.LoadItemFrame(item2.Grade));
				ExtendFuncHelper.SetSprite(mSelectItemIcon, ResourceManager.LoadSprite("Icon", item2.Icon));
				mSelectItemIcon.SetNativeSize();
				mSelectItemName.text = item2.Name;
				mSelectItemCnt.text = "数量：" + item.item_cnt;
				mSelectItemExpire.text = "时间：" + TimeUtil.GetRemainTimeString(item.time_limit);
				mSelectItemDesc.text = item2.Descript;
				// Items without a Price hide both the price row and the sell button.
				if (item2.Price != null)
				{
					ExtendFuncHelper.SetSprite(mSelectItemSellMoneyType, ResourceManager.LoadMoneyIcon(item2.Price.Key));
					mTxtSelectItemSellPrice.text = item2.Price.Val.ToString();
					ExtendFuncHelper.TrySetActive(mBtnSell, active: true);
					ExtendFuncHelper.TrySetActive(mGoSelectItemSell, active: true);
				}
				else
				{
					ExtendFuncHelper.TrySetActive(mGoSelectItemSell, active: false);
					ExtendFuncHelper.TrySetActive(mBtnSell, active: false);
				}
				ExtendFuncHelper.TrySetActive(mItemInfo, active: true);
			}
		}
		else
		{
			ExtendFuncHelper.TrySetActive(mItemInfo, active: false);
		}
	}

	public override void OnHide()
	{
	}

	private void OnClickBtnBack(GameObject target, PointerEventData eventData)
	{
		// Back shows PanelMain rather than hiding this panel directly.
		UIManager.ShowPanel<PanelMain>();
	}

	public override void OnDestroy()
	{
	}
}
