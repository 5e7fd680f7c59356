using FNSDK;
using FNSDK.Share;

namespace FNSDK.Share
{
	public class ShareData : FNParam {

		/// <summary>
		/// 跳转的连接
		/// </summary>
		public string url { get; set; }

		/// <summary>
		/// 二维码数据
		/// </summary>
		public string qrdata { get; set; }

		/// <summary>
		/// 二维码图像URL 可以为空，根据qrdata去生产
		/// </summary>
		public string qrcode { get; set; }

		/// <summary>
		/// 完整的分享URL 可以为空，根据url + tk和type平台标识去获取,qzone可以跳转新浪微博
		/// </summary>
		public string fullurl { get; set; }

		/// <summary>
		/// 分享分缩略图URL 有缩略图路径的情况下，平台可能不需要指定iconurl传头图也行
		/// </summary>
		public string iconurl { get; set; }

		/// <summary>
		/// 分享标题/消息体标题
		/// </summary>
		public string title { get; set; }

		/// <summary>
		/// 简单描述，消息体描述
		/// </summary>
		public string desc { get; set; }

		public ShareData() : base()
		{
		}

		public ShareData(string jsonStr) : base(jsonStr)
		{
		}

		/// <summary>
		/// Converting from a JSON string always builds a new ShareData and fills it through
		/// fromJson.
		/// </summary>
		public static implicit operator ShareData(string source)
		{
			ShareData t = new ShareData();
			t.fromJson(source);
			
			return t;
		}
		
		/// <summary>
		/// A null ShareData converts to null, not to an empty JSON string.
		/// </summary>
		public static implicit operator string(ShareData source)
		{
			return source == null ? null : source.toJson();
		}
	}
}
