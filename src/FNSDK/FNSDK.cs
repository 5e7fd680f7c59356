/*
 * Public entry point for SDK calls from game code. invoke makes sure a callback receiver exists,
 * then forwards the call to FNSDKApi<FNSDKClient>. The receiver is a hidden GameObject whose
 * OnCallbackFN hands each incoming callback string back to
 * FNSDKApi<FNSDKClient>.onCallbackDefault.
 */
using UnityEngine;
using FNSDK.Share;
using FNSDK.Image;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 类 包含Unity与Native（Android/iOS）通讯的便于接口
	/// </summary>
	public class FNSDK : FNSDKApi<FNSDKClient> 
	{
		/** FNSDK 的版本号 **/

		public const string VERSION_FNSDK = "3.1.3.2";

        /*** Unity传递自定义的回调方式 **/

        private static bool hasInit = false; //只初始化一次

        /// <summary>
        /// 调用FNSDK的接口，并传递回调函数
        /// </summary>
        /// <returns>调用标识_id_</returns>
        public static string invoke(string apiName, FNParam param, FNBack callback)
        {
            // The receiver is set up on the first invoke, so it is registered before the first
            // call is forwarded.
            if (!hasInit)
            {
                FNCallbackHolder.Init<FNSDKClient>();
                hasInit = true;
            }
            return FNSDKApi<FNSDKClient>.invoke(apiName, param, callback);
        }

		/************* 私有 UnityEngine.MonoBehaviour ***********/

		private class FNCallbackHolder : MonoBehaviour
		{
			/// <summary>
			/// FNSDK Runtime下，需要有挂载的GameObject，用于负责默认回调的调用，由FNSDK提供Prefab复用即可
			/// 注意：Editor模式下不存在的
			/// </summary>
			private static FNCallbackHolder Instance;

			internal static void Init<T>() where T : FNClient
			{
				if(Instance == null)
				{
					GameObject holderObj = new GameObject("FNBackObj:" + typeof(T));
					FNCallbackHolder holder = holderObj.AddComponent<FNCallbackHolder>();

					// Keeps the receiver alive across scene loads, so callbacks that arrive later
					// still find it.
					DontDestroyOnLoad(holderObj);

					//在初始化的时候需告知接口这个对象名称和回调方法名称
					FNSDKApi<FNSDKClient>.setCallbackDefault(holder.OnCallbackFN, holder.gameObject.name);

					Instance = holder;
				}
			}

			private void OnCallbackFN(string str)
			{
				FNSDKApi<FNSDKClient>.onCallbackDefault(str);
			}
		}
	}
}
