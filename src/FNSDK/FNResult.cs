namespace FNSDK
{
	/// <summary>
	/// FNSDK 回调结果：what the host sends back for a call. Besides code, msg and data it carries
	/// the call's "_id_", and "_keep_" = "true" when more results will follow for the same call.
	/// </summary>
	public class FNResult : FNParam
	{
		public int code { get; set; }
		public string msg { get; set; }
		public FNParam data { get; set; }
	}
}
