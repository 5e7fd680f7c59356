namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端 类
	/// <para></para>
	/// 必须调用的接口：
	/// <code>
	///		invoke("setCallbackInitState", param, callback)
	///		invoke("setCallbackLoginState", param, callback)		
	/// </code>
	/// </summary>
#if UNITY_ANDROID && !UNITY_EDITOR
	public class FNSDKClient : FNSDKClientAndroid 
#elif UNITY_IOS && !UNITY_EDITOR
	public class FNSDKClient : FNSDKClientIOS
#else
	public class FNSDKClient : FNSDKClientEditor
#endif
	{
		/// <summary>
		/// Inherits the bridge of the platform it is built for: the Android or iOS native client,
		/// or elsewhere the editor client, which simulates the SDK.
		/// </summary>
		public FNSDKClient() : base()
		{
		}
	}
}
