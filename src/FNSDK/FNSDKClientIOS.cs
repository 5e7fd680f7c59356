/*
 * Forwards SDK calls to native code linked into the app (__Internal) and gets answers through one
 * static callback. Native code calls CallBackFunc with a C string, which goes to the invoker last
 * passed to setInvoker. That invoker is kept in a static field because the callback must be a
 * static method. sCallBack keeps one delegate instance alive for the app's lifetime while native
 * code may hold its pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端 - iOS版实现
	/// </summary>
	public class FNSDKClientIOS : FNClient
	{
		//******** iOS特定实现 *********
		[DllImport("__Internal")]
		private static extern IntPtr _nativeInvokeFNSDK(string apiName, string jsonStr, FNClientIOSCallBack callback);

		[DllImport("__Internal")]
		private static extern int _nativeIsSupportFNSDK(string apiName);

		//Unity 调用 iOS 的回调 定义的委托类型
		private delegate void FNClientIOSCallBack(IntPtr param);

		//基本上iOS上的回调都设置一个默认回调模式，不需要除了 setCallbackInitState 和 setCallbackLoginState 这两个回调其他的每个调用传递进去
		[AOT.MonoPInvokeCallback(typeof(FNClientIOSCallBack))]
		private static void CallBackFunc(IntPtr param)
		{
			FNInvoker current = sInvoker;
			if(current != null)
			{
				string str = Marshal.PtrToStringAnsi(param);
				current.onCallbackDefault(str);
			}
		}
		//********************************

		private FNInvoker invoker;

		private static FNInvoker sInvoker;

		private static readonly FNClientIOSCallBack sCallBack = CallBackFunc;

		public void setInvoker(FNInvoker invoker)
		{
			this.invoker = invoker;
			sInvoker = invoker;
		}

		public override string invoke(string apiName, string jsonStr)
		{
			IntPtr result = _nativeInvokeFNSDK(apiName, jsonStr, sCallBack);
			return Marshal.PtrToStringAnsi(result);
		}

		public override bool isSupport(string apiName)
		{
			int ret = _nativeIsSupportFNSDK(apiName);
			// The native function reports support with 1; any other value means the api is not
			// supported.
			return ret == 1;
		}
			
		//iOS平台上设置默认回调
		public override bool setCallbackDefault(string callbackFuncName, string callbackObjectName) {
			return true;
		}
	}
}
