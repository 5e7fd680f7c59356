/*
 * Holds a queue of ResourceItem loads with a per-item callback and a completion callback.
 * StopLoading drops both callbacks and empties the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiLoadItem
{
    public Queue<ResourceItem> items = new Queue<ResourceItem>();

    public Action<ResourceItem> eachCallBack = null;
    public Action completeCallBack = null;

    public void StopLoading()
    {
        eachCallBack = null;
        completeCallBack = null;
        items.Clear();
    }
}
