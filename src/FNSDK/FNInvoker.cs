using System;
using System.Collections.Generic;

namespace FNSDK
{
	/// <summary>
	/// 回调函数：code 1 succeeds (see FNCode), dataStr is the result's data as JSON, or null.
	/// </summary>
	public delegate void FNBack(int code, string msg, string dataStr);

	/// <summary>
	/// FNSDK 调用器：numbers the calls made through one client and hands each result the host
	/// sends back to the callback of its call.
	/// </summary>
	public class FNInvoker
	{
		/// <summary>
		/// Debug observers: every call with its parameters, and every result with its api name.
		/// </summary>
		public static Action<string, FNParam> ObserveOnInvoke;
		public static Action<string, int, string, string> ObserveOnCallback;

		private class Pending
		{
			public string apiName;
			public FNBack callback;
		}

		private readonly Dictionary<string, Pending> mPending = new Dictionary<string, Pending>();
		private int mLastId;

		/// <summary>
		/// Calls apiName on client. With a callback, the call gets an "_id_" that the result brings
		/// back, and that id is returned; without one, the host's immediate answer is returned.
		/// </summary>
		internal string invoke(FNClient client, string apiName, FNParam param, FNBack callback)
		{
			if (param == null)
			{
				param = new FNParam();
			}

			string id = null;
			if (callback != null)
			{
				id = (++mLastId).ToString();
				param["_id_"] = id;
				// Registered before the call, since a simulated host answers within it.
				mPending[id] = new Pending { apiName = apiName, callback = callback };
			}

			if (ObserveOnInvoke != null)
			{
				ObserveOnInvoke(apiName, param);
			}

			string ret = client.invoke(apiName, param.toJson());
			return callback != null ? id : ret;
		}

		/// <summary>
		/// A result from the host, as JSON. The callback of its call runs once, or on every result
		/// while "_keep_" is "true".
		/// </summary>
		public void onCallbackDefault(string jsonStr)
		{
			FNResult result = new FNResult();
			result.fromJson(jsonStr);

			string id = result["_id_"];
			Pending pending;
			if (id == null || !mPending.TryGetValue(id, out pending))
			{
				FNUtil.LogError("回调找不到调用方 " + jsonStr);
				return;
			}
			if (result["_keep_"] != "true")
			{
				mPending.Remove(id);
			}

			string dataStr = result.data;
			if (ObserveOnCallback != null)
			{
				ObserveOnCallback(pending.apiName, result.code, result.msg, dataStr);
			}
			pending.callback(result.code, result.msg, dataStr);
		}
	}
}
