/*
 * Runs SDK calls in the editor by reflection against FNSDKClientEditorImpl. The api name must
 * match a public method that takes a single FNParam, which receives a new FNParam built from
 * jsonStr. A string result is returned as is, any other non-null result goes through ToString, and
 * void methods give null. isSupport uses the same lookup. setCallbackDefault does nothing, so
 * callbacks reach the game only through setInvoker.
 */
using System;
using System.Security.Cryptography;
using System.Reflection;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端 - 编辑器版实现
	/// </summary>
	public class FNSDKClientEditor : FNClient
	{
		//**** 模拟SDK实现 ****
		private FNSDKClientEditorImpl _impl = new FNSDKClientEditorImpl();
		private Type _implType = typeof(FNSDKClientEditorImpl);

		//***** 实现方法 *****
		public override string invoke(string apiName, string jsonStr)
		{
			MethodInfo info = _implType.GetMethod(apiName, new Type[]{typeof(FNParam)});

			if(info != null)
			{
                object ret = info.Invoke(_impl, new System.Object[]{new FNParam(jsonStr)});
                if (ret != null)
                {
                    if (ret.GetType() == typeof(String))
                    {
                        return (string)ret;
                    }
                    else
                    {
                        return ret.ToString();
                    }
                }
			}
			else
			{
				UnityEngine.Debug.LogError("调用取消，蜂鸟SDK在Editor无 " + apiName + " 功能，需打Android/iOS包才有");
			}
			return null;
		}

		public override bool isSupport(string apiName)
		{
			MethodInfo info = _implType.GetMethod(apiName, new Type[]{typeof(FNParam)});
			return info != null;
		}

		public override bool setCallbackDefault (string callbackFuncName, string callbackObjectName)
		{
			return false;
		}

		public void setInvoker(FNInvoker invoker)
		{
			_impl.setInvoker(invoker);
		}
	}
}
