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
	public class FNSDKClient : FNSDKClientAndroid 
	{
		/// <summary>
		/// Inherits the Android bridge, so calls made through FNSDK go to the Java class loaded in
		/// the base constructor.
		/// </summary>
		public FNSDKClient() : base()
		{
		}
	}
}
