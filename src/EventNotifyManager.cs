/*
 * Manages on-screen HUD items such as event notices and dead-eye markers, pooled per HUD type.
 * Init fills a pool of six idle items for each of the first two HUD_TYPE values and subscribes to
 * the item destroy event. InsertEventItem takes an item from a pool, initialises it and appends it
 * to the active list. Update advances that list every frame. When the event reports that an item
 * ended, RemoveItemHud takes it off the list and back to its pool. Stop unsubscribes and destroys
 * the active items.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;

class EventNotifyManager
{
    private const int POOL_CACHE_CNT = 6;
    private Transform m_rootRectTran;
    private LinkedList<ItemHud> mEventItemList;
    private Dictionary<HUD_TYPE, ObjectPool<ItemHud>> mItemPool;
    private bool mIsStop;

    public void Init(Transform trans)
    {
        // Runs only once. A second call finds the list already created and does nothing.
        if (null == mEventItemList)
        {
            this.m_rootRectTran = trans;
            this.mEventItemList = new LinkedList<ItemHud>();
            this.mIsStop = false;

            var tempArr = new ItemHud[POOL_CACHE_CNT];
            this.mItemPool = new Dictionary<HUD_TYPE, ObjectPool<ItemHud>>();
            // Only HUD_TYPE values 0 and 1 get pools; GetItem for any other type throws
            // KeyNotFoundException.
            for (int i = 0; i < 2; ++i)
            {
                // Declared inside the loop, so each pool's factory captures its own type.
                var hudType = (HUD_TYPE)i;
                var pool = new ObjectPool<ItemHud>(null, null,
                    () =>
                    {
                        return CreateItem(hudType);
                    });

                // Taking six items and releasing them leaves six created, idle items in the pool.
                for (int j = 0; j < POOL_CACHE_CNT; ++j)
                {
                    ItemHud item = pool.Get();
                    tempArr[j] = item;
                }

                for (int j = 0; j < POOL_CACHE_CNT; ++j)
                {
                    pool.Release(tempArr[j]);
                }

                this.mItemPool[hudType] = pool;
            }

            GameDispatcher.AddEventListener<ItemHud, HUD_TYPE>("UI_ITEM_HUB_DESTORY", this.RemoveItemHud);
        }
    }

    private GameObject mDeadEyeHudUIGo;
    public void SetDeadEyeUI(GameObject go)
    {
        this.mDeadEyeHudUIGo = go;
    }
    private ItemHud CreateItem(HUD_TYPE type)
    {
        switch (type)
        {
            case HUD_TYPE.EVENT_NOTIFY: return new ItemHudEventNotify();
            // The template is read when the item is created. Items made during Init therefore get
            // whatever SetDeadEyeUI set before Init.
            case HUD_TYPE.DEADEYE:
                {
                    var item = new ItemHudDeadEye();
                    item.SetTemplateGo(this.mDeadEyeHudUIGo);
                    return item;
                }
            default: return new ItemHud();
        }
    }

    private ItemHud GetItem(HUD_TYPE type)
    {
        return this.mItemPool[type].Get();
    }

    protected void RemoveItemHud(ItemHud item, HUD_TYPE type)
    {
        this.mEventItemList.Remove(item);
        this.mItemPool[type].Release(item);
    }

    private void InitGo(GameObject go)
    {
        go.transform.SetParent(this.m_rootRectTran);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
    }

    public void InsertEventItem(HUD_TYPE type, ViewObject viewObject, object data, bool keepPrev = false)
    {
        if (null == this.mEventItemList)
            return;

        //自身或目标的模型尚未加载时不显示
        if (Driver.singleton.mViewGame.MyViewActor != null && Driver.singleton.mViewGame.MyViewActor.Body != null && viewObject != null && viewObject.Body != null)
        {
            if (this.mEventItemList.Count != 0)
            {
                // An active item for the same object and type is either kept, which cancels this
                // insert, or destroyed before the new one is added.
                for (var node = this.mEventItemList.First; null != node; node = node.Next)
                {
                    if (node.Value.mViewObj == viewObject && node.Value.mHudType == type)
                    {
                        if (keepPrev)
                        {
                            return;
                        }
                        else
                        {
                            node.Value.Destroy();
                        }
                    }
                }
            }

            ItemHud citem = this.GetItem(type);
            citem.Init(this.m_rootRectTran, viewObject, data);
            this.mEventItemList.AddLast(citem);
        }
    }

    public void Update()
    {
        if (null != this.mEventItemList && this.mEventItemList.Count != 0 && !this.mIsStop)
        {
            var node = this.mEventItemList.First;
            while (null != node)
            {
                // Next is read before Update, so the walk continues even if the current node is
                // removed from the list meanwhile, as RemoveItemHud does.
                var next_node = node.Next;
                var item = node.Value;
                item.Update();
                node = next_node;
            }
        }
    }

    public void Stop()
    {
        this.m_rootRectTran = null;
        this.mIsStop = true;
        // Unsubscribing first means the destroy calls below no longer reach RemoveItemHud. The
        // items therefore stay in the list rather than returning to the pools.
        GameDispatcher.RemoveEventListener<ItemHud, HUD_TYPE>("UI_ITEM_HUB_DESTORY", this.RemoveItemHud);
        if (null != this.mEventItemList && this.mEventItemList.Count != 0)
        {
            var node = this.mEventItemList.First;
            while (null != node)
            {
                var next_node = node.Next;
                var item = node.Value;
                item.Destroy();
                node = next_node;
            }
        }
    }
}
