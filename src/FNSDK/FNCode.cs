namespace FNSDK
{
	/// <summary>
	/// Result codes of SDK calls: 1 succeeds, -1 fails, -2 is cancelled; an api may define others.
	/// </summary>
	public class FNCode
	{
		public static bool isSucc(int code)
		{
			return code == 1;
		}
	}
}
