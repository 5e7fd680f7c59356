/*
 * Bridges SDK calls to a static Java class through AndroidJavaClass. invoke, isSupport and
 * setCallbackDefault each become a static Java call with the same name and arguments. If the class
 * cannot be loaded, the field stays null and every call returns null or false. Exceptions thrown
 * by a call are logged and give the same fallback values.
 */
using System;
using UnityEngine;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端 - Android版实现
	/// </summary>
	public class FNSDKClientAndroid : FNClient
	{
		private AndroidJavaClass mAndroidJavaClass;

		public FNSDKClientAndroid() 
		{
			loadClass("com.quasator.fnsdk.unity.sdk.FNSDKUnity");
		}

		protected void loadClass(string className)
		{
			try
			{
				mAndroidJavaClass = new AndroidJavaClass(className);
			}
			catch(Exception e)
			{
				Debug.LogError("fnsdk-u3d: U3D加载蜂鸟Android报错，找不到类 " + className + "\n" + e);
			}
		}

		public override String invoke(String apiName, String jsonStr)
		{
			if(mAndroidJavaClass != null)
			{
				try
				{
					// Returns the Java method's string result, which may itself be null.
					return mAndroidJavaClass.CallStatic<String>("invoke", apiName, jsonStr);
				}
				catch(Exception e)
				{
					Debug.LogError("fnsdk-u3d: U3D调用蜂鸟 invoke(" + apiName + ",...) 报错:\n" + e);
				}
			}
			return null;
		}

		public override bool isSupport(String apiName)
		{
			if(mAndroidJavaClass != null)
			{
				try
				{
					return mAndroidJavaClass.CallStatic<bool>("isSupport", apiName);
				}
				catch(Exception e)
				{
					Debug.LogError("fnsdk-u3d: U3D调用蜂鸟 isSupport(" + apiName + ") 报错:\n" + e);
				}
			}
			return false;
		}

		public override bool setCallbackDefault (string callbackFuncName, string callbackObjectName)
		{
			if(mAndroidJavaClass != null)
			{
				try
				{
					return mAndroidJavaClass.CallStatic<bool>("setCallbackDefault", callbackFuncName, callbackObjectName);  
				}
				catch(Exception e)
				{
					Debug.LogError("fnsdk-u3d: U3D调用蜂鸟 setCallbackDefault 报错:\n" + e);
				}
			}
			return false;
		}
	}
}
