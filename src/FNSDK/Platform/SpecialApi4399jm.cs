/*
 * Exposes platform-specific extras (the AssiFunc pages and the Senseless account, bind-info and
 * pay-support calls) as constant API names, parameter keys and result codes, plus static wrappers
 * that call the native SDK. Each wrapper sends a fixed API name, sometimes with an FNParam, and
 * wraps the caller's FNBack in a delegate that first remaps the result code through
 * SpecialApiUtil.GetRawSpecialCode. Is4399jm checks the running platform through SpecialApiUtil,
 * which reads the platform info and caches its fnpidraw.
 */
using UnityEngine;

namespace FNSDK.Platform
{
    public class SpecialApi4399jm
    {
		public const string Ssjj_ASSI_API_VERSION = "3.7.6.0";
		public const string Ssjj_SDK_API_VERSION = "3.7.14.0";

		public const string API_4399CheckAssiSupportFunc = "4399CheckAssiFupportFunc";

		public const string API_4399LoginByQRCodeFunc = "4399LoginByQRCodeFunc";
		public const string API_4399ConfirmQRCodeLoginFunc = "4399ConfirmQRCodeLoginFunc";

		public const string API_4399Share = "4399Share";
		public const string API_4399UploadPictureFunc = "4399UploadPictureFunc";
		public const string API_4399AssiSupportFunc = "4399AssiSupportFunc";

		public const string API_4399SenselessAccountSetFunc = "4399SenselessAccountSetFunc";
		public const string API_4399SenselessGetBindInfo = "4399SenselessGetBindInfo";
		public const string API_4399SenselessIsSupportPay = "4399SenselessIsSupportPay";
		/// <summary>
		/// These are the ids ShowAssiFunc sends; they are grouped by thousands, for example 3001 to
		/// 3006 are the WEB_ entries and 2001 to 2003 are NOTICE and the SHOW_ entries.
		/// </summary>
		public static class AssiFunc
		{
			public const int SHARE_GAME = 1001;
			public const int SHARE_IMG = 1002;
			public const int NOTICE = 2001;
			public const int SHOW_PIC = 2002;
			public const int SHOW_OCS = 2003;
			public const int WEB_USER = 3001;
			public const int WEB_BBS = 3002;
			public const int WEB_CHARGE = 3003;
			public const int WEB_HOME = 3004;
			public const int WEB_ACTIVITY = 3005;
			public const int WEB_GIFT = 3006;
			public const int MENU_HIDE = 4001;
			public const int SHOW_SOCIETY = 5001;

            /// <summary>
            /// Returns a display label for an id; any id not listed, such as 9999, falls through
            /// the switch and keeps the default label set before it.
            /// </summary>
            public static string getNameById(int id)
            {
                string result = "新东西?";

                switch (id)
                {
                    case SHARE_GAME:
                        result = "分享游戏";
                        break;
                    case SHARE_IMG:
                        result = "分享图片";
                        break;
                    case NOTICE:
                        result = "通知";
                        break;
                    case SHOW_PIC:
                        result = "图片";
                        break;
                    case SHOW_OCS:
                        result = "客服";
                        break;
                    case WEB_USER:
                        result = "个人中心";
                        break;
                    case WEB_BBS:
                        result = "论坛";
                        break;
                    case WEB_CHARGE:
                        result = "充值";
                        break;
                    case WEB_HOME:
                        result = "官网";
                        break;
                    case WEB_ACTIVITY:
                        result = "活动";
                        break;
                    case WEB_GIFT:
                        result = "礼包";
                        break;
                    case SHOW_SOCIETY:
                        result = "圈子";
                        break;
                    case MENU_HIDE:
                        result = "隐藏";
                        break;
                }

                return result;
            }
        }        

        /// <summary>
        /// KEY_ASSI_FUNCS is the key ShowAssiFunc uses for the AssiFunc id, written as a decimal
        /// string such as "3002".
        /// </summary>
        public const string KEY_ASSI_FUNCS = "4399_api_assi_funcs";
		public const string KEY_UPLOAD_LOADING_TOTAL_FUNCS = "4399_api_upload_loading_total_funcs";
		public const string KEY_UPLOAD_LOADING_CURRENT_FUNCS = "4399_api_upload_loading_current_funcs";

		public const string PARAM_KEY_QRC_URL = "4399_param_qrc_url";
		public const string PARAM_KEY_SHARE_ITEM_TITLE = "4399_param_share_item_title";
		public const string PARAM_KEY_SHARE_ITEM_DESC = "4399_param_share_item_desc";
		public const string PARAM_KEY_SHARE_ITEM_LINK = "4399_param_share_item_link";
		public const string PARAM_KEY_SHARE_ITEM_IMAGE_PATH = "4399_param_share_item_image_path";
		public const string PARAM_KEY_SHARE_ITEM_IS_ADD_PARMS = "4399_param_share_item_is_add_params";
		public const string PARAM_KEY_SHARE_TYPE = "4399_param_share_type";
		public const string PARAM_KEY_UPLOAD_PICTURE = "4399_param_upload_picture";
		public const string PARAM_KEY_UPLOAD_IS_SHRINK= "4399_param_upload_is_shrink";
		public const string PARAM_KEY_SENSELESS_GET_BINDINFO = "4399_param_get_bindinfo";

		public const int CODE_4399_GET_ASSI_SUPPORT_LIST_SUCCEED = 1;
		public const int CODE_4399_GET_ASSI_SUPPORT_LIST_FAILED = 0;

		/// <summary>
		/// Callbacks from the wrappers below see codes after GetRawSpecialCode: an SDK value of 1,
		/// -1 or -2 arrives as 0, 1 or 2, while 3, 4 and 5 pass through unchanged.
		/// </summary>
		public const int CODE_SUCCEED = 1;
		public const int CODE_FAILED = 0;
		public const int CODE_CANCLE = 2;
        public const int CODE_SUCCESS_SENSELESS_UNBIND = 4;
        public const int CODE_SUCCESS_SENSELESS_BINDED = 5;
        public const int CODE_LOADING = 3;

		/// <summary>
		/// IsSupportPay's callback gets the same remapping, so an SDK value of 1 reaches the caller
		/// as 0 while 2 stays 2.
		/// </summary>
		public const int CODE_PAY_SUPPORT = 1;
		public const int CODE_PAY_NOT_SUPPORT = 2;

		/// <summary>
		/// Compares the raw platform id from SpecialApiUtil with a fixed literal; a call made while
		/// the cache is empty queries the native SDK for platform info.
		/// </summary>
		public static bool Is4399jm()
		{
			return SpecialApiUtil.IsFNPidRaw ("274");
		}

		/// <summary>
		/// ShowOCS through ShowSociety are shortcuts that pass one AssiFunc id to ShowAssiFunc
		/// together with the caller's callback.
		/// </summary>
		public static void ShowOCS(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.SHOW_OCS, callback);
		}

		public static void ShowWebUser(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.WEB_USER, callback);
		}

		public static void ShowWebBBS(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.WEB_BBS, callback);
		}

		public static void ShowWebHome(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.WEB_HOME, callback);
		}

		public static void ShowWebGift(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.WEB_GIFT, callback);
		}

		public static void ShowSociety(FNBack callback)
		{
			ShowAssiFunc (AssiFunc.SHOW_SOCIETY, callback);
		}

		/// <summary>
		/// Sends the AssiFunc id under KEY_ASSI_FUNCS to the native call named by
		/// API_4399AssiSupportFunc, and remaps the result code before the caller sees it.
		/// </summary>
		public static void ShowAssiFunc(int assiFunc , FNBack callback)
		{
			FNParam param = new FNParam();
			// Appending "" turns the int into its decimal text, so SHOW_OCS 2003 is stored as
			// "2003".
			param.put (SpecialApi4399jm.KEY_ASSI_FUNCS, assiFunc + "");

			// This call goes through FNSDK.invoke with a parameter object, whereas the three
			// wrappers below use FNSDKApi<FNSDKClient>.invoke with no parameters.
			FNSDK.invoke (SpecialApi4399jm.API_4399AssiSupportFunc, param, new FNBack(delegate(int code, string msg, string dataStr) {
                
                // Reassigning the parameter changes only the delegate's local copy; an SDK code of
                // -2, for example, becomes 2 before it is forwarded.
                code = SpecialApiUtil.GetRawSpecialCode(code);

                // A null callback is allowed; the remapped result is then simply dropped.
                if (callback != null)
                {
                    callback(code, msg, dataStr);
                }
            }));
		}

        /// <summary>
        /// This and the next two methods share one shape: they invoke a fixed API name with no
        /// parameters, remap the code, and forward the code, message and data to the callback if
        /// there is one.
        /// </summary>
        public static void ShowAccountSetting(FNBack callback)
        {
            FNSDKApi<FNSDKClient>.invoke(SpecialApi4399jm.API_4399SenselessAccountSetFunc, new FNBack(delegate (int code, string msg, string dataStr)
            {
                code = SpecialApiUtil.GetRawSpecialCode(code);
                if (callback != null)
                {
                    callback(code, msg, dataStr);
                }
            }));
        }

        public static void GetBindInfo(FNBack callback)
        {
            FNSDKApi<FNSDKClient>.invoke(SpecialApi4399jm.API_4399SenselessGetBindInfo, new FNBack(delegate (int code, string msg, string dataStr)
                {
                    code = SpecialApiUtil.GetRawSpecialCode(code);
                    if (callback != null)
                    {
                        callback(code, msg, dataStr);
                    }
                })
            );
        }

        public static void IsSupportPay(FNBack callback)
        {
            FNSDKApi<FNSDKClient>.invoke(SpecialApi4399jm.API_4399SenselessIsSupportPay, new FNBack(delegate (int code, string msg, string dataStr)
            {
                code = SpecialApiUtil.GetRawSpecialCode(code);
                if (callback != null)
                {
                    callback(code, msg, dataStr);
                }
            }));
        }
    }
}
