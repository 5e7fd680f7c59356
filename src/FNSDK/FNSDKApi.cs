using System;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 接口：calls into the SDK through one client of type T. The editor and iOS clients
	/// return results through the invoker; the Android client through the default callback object.
	/// </summary>
	public class FNSDKApi<T> where T : FNClient, new()
	{
		private static readonly T mClient = new T();
		private static readonly FNInvoker mInvoker = new FNInvoker();

		static FNSDKApi()
		{
			FNClient client = mClient;
			if (client is FNSDKClientEditor)
			{
				((FNSDKClientEditor)client).setInvoker(mInvoker);
			}
			else if (client is FNSDKClientIOS)
			{
				((FNSDKClientIOS)client).setInvoker(mInvoker);
			}
		}

		public static string invoke(string apiName)
		{
			return invoke(apiName, null, null);
		}

		public static string invoke(string apiName, FNParam param)
		{
			return invoke(apiName, param, null);
		}

		public static string invoke(string apiName, FNBack callback)
		{
			return invoke(apiName, null, callback);
		}

		/// <summary>
		/// With a callback, returns the call's "_id_"; without one, the host's immediate answer.
		/// </summary>
		public static string invoke(string apiName, FNParam param, FNBack callback)
		{
			return mInvoker.invoke(mClient, apiName, param, callback);
		}

		public static bool isSupport(string apiName)
		{
			return mClient.isSupport(apiName);
		}

		/// <summary>
		/// Registers the method that receives results, by name, on the named object.
		/// </summary>
		public static bool setCallbackDefault(Action<string> callback, string callbackObjectName)
		{
			return mClient.setCallbackDefault(callback.Method.Name, callbackObjectName);
		}

		public static void onCallbackDefault(string jsonStr)
		{
			mInvoker.onCallbackDefault(jsonStr);
		}
	}
}
