/*
 * Keeps a static client copy of the player's bag items and turns it into filtered, sorted arrays
 * for display. Init creates both lists and requests the full item list, so it must run before
 * Filter or the full-list and new-item handlers. The HandleProto overloads replace, extend or
 * change the list and dispatch "bag_update_all", "bag_update" or "bag_sell". SellItem and UseItem
 * only send requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class BagModel
{
	private static List<ItemBag> mBag;

	private static List<ItemBag> mCacheBag;

	/// <summary>
	/// Computed once when the class is first used; the Recent filter keeps items created at or
	/// after its timestamp.
	/// </summary>
	private static DateTime mDtMon = TimeUtil.GetWeekUpOfDateTime(DateTime.Now, DayOfWeek.Monday, 0);

	/// <summary>
	/// Uid of the item last sent for sale, 0 when none is pending; a later SellItem call overwrites
	/// it.
	/// </summary>
	private static int mCacheSellItemUId;

	public static List<ItemBag> Bag => mBag;

	public static ItemBag[] Filter(FilterType filter = FilterType.All)
	{
		// The shared list is refilled on each call, and ToArray hands back a separate array.
		mCacheBag.Clear();
		for (int i = 0; i < mBag.Count; i++)
		{
			ItemBag itemBag = mBag[i];
			ConfigItemLine item = ItemDataManager.GetItem(itemBag.item_id);
			if (item == null || !item.IsVisible)
			{
				continue;
			}
			if (item != null && item.ShowType == (int)filter)
			{
				mCacheBag.Add(itemBag);
				continue;
			}
			if (filter == FilterType.All)
			{
				mCacheBag.Add(itemBag);
				continue;
			}
			// Example: create_time 1000 against a reference of 900 gives 100, so the item is kept.
			if (filter == FilterType.Recent)
			{
				long timeStamp = (long)itemBag.create_time - TimeUtil.GetTimeStamp(mDtMon);
				if (timeStamp >= 0)
				{
					mCacheBag.Add(itemBag);
				}
			}
		}
		// Smallest time_limit comes first; ties go newest create_time first.
		return mCacheBag.OrderBy((ItemBag i) => i.time_limit).ThenByDescending((ItemBag i) => i.create_time).ToArray();
	}

	public static void Init()
	{
		mBag = new List<ItemBag>(16);
		mCacheBag = new List<ItemBag>(16);
		tos_player_item_data tos_player_item_data = new tos_player_item_data();
		NetLayer.Send(tos_player_item_data);
	}

	private static void HandleProto(toc_player_item_data proto)
	{
		mBag.Clear();
		foreach (ItemBag item in proto.item_bag)
		{
			AddItem(item);
		}
		GameDispatcher.Dispatch("bag_update_all");
	}

	private static void HandleProto(toc_player_new_item proto)
	{
		ItemBag item = new ItemBag
		{
			item_id = proto.item_id,
			create_time = proto.create_time,
			item_cnt = proto.item_cnt,
			item_uid = proto.item_uid,
			time_limit = proto.time_limit
		};
		AddItem(item);
		GameDispatcher.Dispatch("bag_update_all");
	}

	private static void HandleProto(toc_player_update_item proto)
	{
		UpdateItem(proto);
		GameDispatcher.Dispatch("bag_update", proto.item_uid, proto.item_cnt);
	}

	private static void HandleProto(toc_player_use_item proto)
	{
		ConfigItemLine item = ItemDataManager.GetItem(proto.item_id);
		if (item.Type == "ITEM" && item.SubType == "BUFFCARD")
		{
			TipsManager.Instance.showTips($"{item.Name}开始生效！", default(Vector4), default(Vector2));
		}
	}

	private static void AddItem(ItemBag item)
	{
		mBag.Add(item);
		ConfigItemLine item2 = ItemDataManager.GetItem(item.item_id);
		// AotoUse items are sent for use with their whole count as soon as they are added.
		if (item2 != null && item2.AotoUse)
		{
			UseItem(item.item_uid, item.item_cnt);
		}
	}

	private static void UpdateItem(toc_player_update_item proto)
	{
		if (mBag != null)
		{
			int item_uid = proto.item_uid;
			for (int num = 0; num < mBag.Count; num++)
			{
				if (mBag[num].item_uid == item_uid)
				{
					// Count 0 removes the entry; for a pending sale the reported count is the old
					// stack size.
					if (proto.item_cnt == 0)
					{
						if (mCacheSellItemUId == proto.item_uid)
						{
							GameDispatcher.Dispatch("bag_sell", proto.item_id, mBag[num].item_cnt);
							mCacheSellItemUId = 0;
						}
						mBag.RemoveAt(num);
					}
					else
					{
						ItemBag itemBag = mBag[num];
						int item_cnt = mBag[num].item_cnt;
						itemBag.item_cnt = proto.item_cnt;
						itemBag.create_time = proto.create_time;
						itemBag.time_limit = proto.time_limit;
						// Example: a pending sale on a stack of 5 updated to 3 dispatches
						// "bag_sell" with 2; an increase dispatches nothing.
						if (mCacheSellItemUId == proto.item_uid && item_cnt > proto.item_cnt)
						{
							GameDispatcher.Dispatch("bag_sell", proto.item_id, item_cnt - proto.item_cnt);
							mCacheSellItemUId = 0;
						}
					}
					break;
				}
			}
		}
	}

	public static void SellItem(int itemUid, int cnt)
	{
		mCacheSellItemUId = itemUid;
		tos_player_sell_item tos_player_sell_item = new tos_player_sell_item();
		tos_player_sell_item.item_uid = itemUid;
		tos_player_sell_item.item_cnt = cnt;
		NetLayer.Send(tos_player_sell_item);
	}

	public static void UseItem(int itemUid, int cnt)
	{
		tos_player_use_item tos_player_use_item = new tos_player_use_item();
		tos_player_use_item.item_uid = itemUid;
		tos_player_use_item.item_cnt = cnt;
		NetLayer.Send(tos_player_use_item);
	}
}
