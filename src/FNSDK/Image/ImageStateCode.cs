using FNSDK;
using FNSDK.Image;

namespace FNSDK.Image
{
	/// <summary>
	/// Image check result codes. 1 passes, 0 means unchecked, and negative values are failures with
	/// different causes.
	/// </summary>
	public class ImageStateCode
	{
		/// <summary>
		/// 状态码：图片安全
		/// </summary>
		public const int CHECK_PASS = 1;
		
		/// <summary>
		/// 状态码：图片未审核（正常情况下遗弃的）
		/// </summary>
		public const int NOT_CHECK = 0;//正常情况下遗弃的
		
		/// <summary>
		/// 状态码：图片违规
		/// </summary>
		public const int CHECK_NOT_PASS = -1;
		
		/// <summary>
		/// 状态码： 图片参数格式错误（需要检查图片是否符合支持或者远程图片的url是否支持）
		/// </summary>
		public const int PARAM_ERROR = -2;
		
		/// <summary>
		/// 状态码：访问超时（可使用使用超时时间接口 timeout 保证检测的时间内返回）
		/// </summary>
		public const int TIMEOUT = -3;
	}
}
