namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端基类：the bridge to one host (Android, iOS, or the editor's simulation).
	/// Parameters and results travel as JSON text.
	/// </summary>
	public abstract class FNClient
	{
		/// <summary>
		/// Calls apiName with the parameters as JSON and gives back the host's immediate answer.
		/// A reply that comes later goes to the default callback.
		/// </summary>
		public abstract string invoke(string apiName, string jsonStr);

		/// <summary>
		/// Whether the host implements apiName.
		/// </summary>
		public abstract bool isSupport(string apiName);

		/// <summary>
		/// Tells the host which object and method receive its replies.
		/// </summary>
		public abstract bool setCallbackDefault(string callbackFuncName, string callbackObjectName);
	}
}
