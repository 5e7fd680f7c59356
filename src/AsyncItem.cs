/*
 * Holds a Unity AsyncOperation together with an Action callback for it.
 */
using System;
using UnityEngine;

class AsyncItem
{
	public AsyncOperation @async;
	public Action callBack;

	public AsyncItem(AsyncOperation @async, Action callBack)
	{
		this.@async = @async;
		this.callBack = callBack;
	}
}
