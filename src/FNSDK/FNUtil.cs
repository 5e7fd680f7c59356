namespace FNSDK
{
	/// <summary>
	/// 工具类
	/// </summary>
	public class FNUtil
	{
		/// <summary>
		/// Toast 弹出信息
		/// </summary>
		public static void Toast(string msg)
		{
			FNParam param = new FNParam();
			// A null message is sent as empty content, so the "content" key is always present.
			param.put( "content", msg == null ? "" : msg );
			// No result callback is passed, so the toast outcome is not reported.
			FNSDK.invoke("toast", param);
		}

		/// <summary>
		/// 简易Log日志
		/// </summary>
		public static void Log(string str)
		{
			UnityEngine.Debug.Log("fnsdk-u3d: " + str);
		}

		/// <summary>
		/// 简易LogError日志
		/// </summary>
		public static void LogError(string str)
		{
			UnityEngine.Debug.LogError("fnsdk-u3d: " + str);
		}
	}
}
