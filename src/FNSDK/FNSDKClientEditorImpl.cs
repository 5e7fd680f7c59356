/*
 * Stands in for the native SDK in the editor, where FNSDKClientEditor calls its public methods by
 * api name. Info calls return fixed platform and device values. Callback-style calls build an
 * FNResult tagged with the request's _id_ and _keep_ and pass it to the invoker. Login, switch and
 * logout replies go to the param saved by setCallbackLoginState, so that call must come first. The
 * log and pay calls only check required keys.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace FNSDK
{
	/// <summary>
	/// FNSDK 客户端 - 编辑器版实现内部类，模拟SDK的输出
	/// </summary>
	internal class FNSDKClientEditorImpl
	{
		//回调
		private FNInvoker _invoker = null;

		//记录登录状态数据
		private FNParam _paramLoginState = null;

		/// <summary>
		/// Without an invoker, every reply built by doCallback is dropped.
		/// </summary>
		internal void setInvoker(FNInvoker invoker)
		{
			_invoker = invoker;
		}

		private void onCallbackDefault(string jsonStr)
		{
			if(_invoker != null)
			{
				_invoker.onCallbackDefault(jsonStr);
			}
		}
		//**************
		//**** 实现 ******
		//**************

		//记录平台信息
		private FNParam _platformInfo = new FNParam();
		private FNParam _deviceInfo = new FNParam();

		/// <summary>
		/// getPlatformInfo and getDeviceInfo return these values as they are, and fnpid and fngid
		/// are also copied into each simulated login.
		/// </summary>
		internal FNSDKClientEditorImpl()
		{
			//记录平台信息的值
			_platformInfo["fngid"] = "1374740944131310";
			_platformInfo["fnpid"] = "0";
			_platformInfo["fnpidraw"] = "0";
			_platformInfo["fnptag"] = "demo";
			_platformInfo["fnptagraw"] = "demo";
			_platformInfo["channelFN"] = "pellador_demo";
			_platformInfo["channelSY"] = "270";

			//记录设备信息
			_deviceInfo["deviceId"] = "PC_1234888";
			_deviceInfo["deviceName"] = "UnityEditor";
			_deviceInfo["deviceType"] = "pc";
			_deviceInfo["sdkVersion"] = "3.0.0.0";
			_deviceInfo["osVersion"] = "1.0";
			_deviceInfo["networkName"] = "WIFI";
			_deviceInfo["operatorName"] = "未知";
			_deviceInfo["packageName"] = "未知";
		}

		/// <summary>
		/// Gives default messages for simulated codes: 1 gives "succ", -1 gives "fail" and -2 gives
		/// "cancel". Any other code gives its decimal text, so 5 gives "5".
		/// </summary>
		public static string getTag(int code)
		{
			switch(code)
			{
			case 1:	return "succ";
			case -1:	return "fail";
			case -2:	return "cancel";
			}

			return code + "";
		}

		/// <summary>
		/// Lower-case hex MD5 of the ASCII bytes, always 32 characters long. Characters outside
		/// ASCII are encoded as '?' before hashing.
		/// </summary>
		private String md5(String input)
		{
			MD5 md5 = System.Security.Cryptography.MD5.Create();
			byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
			byte[] hash = md5.ComputeHash(inputBytes);

			// step 2, convert byte array to hex string
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}

		private void doCallback(FNParam param, int code, string msg, FNParam data)
		{
			FNResult result = new FNResult();
			result.code = code;
			result.msg = msg;
			result.data = data;

			//传递下该参数信息中包含的 "_id_" 以便于回调时Unity端能找到源头回调给调用方
			result["_id_"] = param["_id_"];
			//传递下该参数信息中包含的 "_keep_" 判断该回调是否只回调一次后即释放还是保持检测状态后续可多次回调
			result["_keep_"] = param["_keep_"];
			onCallbackDefault(result);
		}

		public string getPlatformInfo(FNParam param)
		{
			return _platformInfo;
		}

		public string getDeviceInfo(FNParam param)
		{
			return _deviceInfo;
		}

		/// <summary>
		/// Replies at once with code 1. _keep_ is set to "true" first, so the reply is marked to
		/// keep its callback.
		/// </summary>
		public void setCallbackInitState(FNParam param)
		{
			param["_keep_"] = "true";
			doCallback(param, 1, "succ", null);
		}

		public void setCallbackLoginState(FNParam param)
		{
			//登录回调会回调多次
			param["_keep_"] = "true";

			//记录登录回调信息，当登录后使用相应信息回调
			_paramLoginState = param;
		}

		/// <summary>
		/// The caller may supply code and msg to simulate other outcomes. With neither passed the
		/// reply is code 1, "no update"; with code -1 the message is "fail".
		/// </summary>
		public void checkUpdate(FNParam param)
		{
			int code = param.get<int>("code", 1);
			string msg = param.get<string>("msg", code == 1 ? "no update" : getTag(code));

			doCallback(param, code, msg, null);
		}

		/// <summary>
		/// token is the MD5 of uid + name. An empty name defaults to the uid, as the game takes the
		/// account from the name.
		/// </summary>
		private FNParam getLoginUserData(string uid, string name)
		{
			// For example, uid "u_001" with an empty name gives name "u_001" and token
			// md5("u_001u_001").
			if(name == null || name == "")
			{
				name = uid;
			}
			FNParam param = new FNParam();
			param["uid"] = uid;
			param["name"] = name;
			param["token"] = md5(uid + name);
			param["fnpid"] = _platformInfo["fnpid"];
			param["fngid"] = _platformInfo["fngid"];

			FNParam data = new FNParam();
			data["uid"] = uid;
			data["name"] = name;
			// The result has uid and name at the top level plus the full set, including token,
			// nested under "ext".
			data.putObj("ext", param);

			return data;
		}

		/// <summary>
		/// code and msg may be overridden to simulate failure, so code -2 sends "cancel"; a missing
		/// uid becomes "u_001". The reply carries the _id_ of the saved setCallbackLoginState
		/// param, not this call's.
		/// </summary>
		public void login(FNParam param)
		{
			int code = param.get<int>("code", 1);
			string msg = param.get<string>("msg", getTag(code));
			string uid = param["uid"];
			string name = param["name"];

			if(uid == null || uid == "")
			{
				uid = "u_001";
			}
			FNParam data = getLoginUserData(uid, name);

			//登录回调用之前 setCallbackLoginState 保存起来的回调
			doCallback(_paramLoginState, code, msg, data);
		}

		/// <summary>
		/// Always reports code 3, "switch succ", with "u_002" as the uid when none is given. logout
		/// likewise always reports code 5.
		/// </summary>
		public void switchUser(FNParam param)
		{
			//直接模拟登录成功
			string uid = param["uid"];
			string name = param["name"];

			if(uid == null || uid == "")
			{
				uid = "u_002";
			}
			FNParam data = getLoginUserData(uid, name);

			//登录回调用之前 setCallbackLoginState 保存起来的回调
			doCallback(_paramLoginState, 3, "switch succ", data);
		}

		public void logout(FNParam param)
		{
			//登出成功
			doCallback(_paramLoginState, 5, "logout succ", null);
		}

		public void setOauthData(FNParam param)
		{
			string oauthData = param["oauthData"];
			if(oauthData == null)
			{
				UnityEngine.Debug.LogError("setOauthData参数错误，oauthData没传值 " + param);
				return;
			}

			// The string is converted to an FNParam so that its code can be read; -99 only marks a
			// missing code. No reply is sent either way.
			FNParam map = oauthData;
			int code = map.get<int>("code", -99);
			if(code == -99)
			{
				//无code值
				UnityEngine.Debug.LogError("setOauthData 接口 oauthData 参数的值解析错误，请原样回传服务端http登录验证接口返回的字符串，不用拆散重组 " + oauthData);
			}
		}
		
		public void showExitDialog(FNParam param)
		{
			// Code 2 with no msg tells the game to show its own exit dialog; other codes fall back
			// to the getTag text.
			int code = param.get<int>("code", 2);
			string msg = param.get<string>("msg", code == 2 ? "显示游戏的自定义退出对话框" : getTag(code));

			doCallback(param, code, msg, null);
		}

		public void release(FNParam param)
		{
			int code = param.get<int>("code", 1);
			string msg = param.get<string>("msg", code == 1 ? "release succ" : getTag(code));

			doCallback(param, code, msg, null);
		}

		private bool isEmpty(string key, FNParam param)
		{
			// A null param counts as every key being empty.
			return param == null ?  true : string.IsNullOrEmpty(param.get(key));
		}

		/// <summary>
		/// Only logs: it neither throws nor stops the call, so a missing key shows up only in the
		/// editor log.
		/// </summary>
		private void checkKey(string api, string key, FNParam param)
		{
			if(isEmpty(key, param))
			{
				UnityEngine.Debug.LogError("调用错误！接口 " + api + " 的参数 " + key + " 为空，请传正式值！");
			}
		}

		public void logLoginFinish(FNParam param)
		{
			//登录后的验证接口
			checkKey("logLoginFinish", "uid", param);
		}

		public void logSelectServer(FNParam param)
		{
			//进入选服
			checkKey("logSelectServer", "serverId", param);
		}
		
		public void logCreateRole(FNParam param)
		{
			//创建角色
			checkKey("logCreateRole", "roleId", param);
			checkKey("logCreateRole", "roleName", param);
			checkKey("logCreateRole", "serverId", param);
			checkKey("logCreateRole", "serverName", param);
		}

		public void logRoleLevel(FNParam param)
		{
			//角色升级
			checkKey("logRoleLevel", "roleLevel", param);
			checkKey("logRoleLevel", "serverId", param);
		}

		public void logEnterGame(FNParam param)
		{
			//进入游戏
			checkKey("logEnterGame", "roleId", param);
			checkKey("logEnterGame", "roleName", param);
			checkKey("logEnterGame", "roleLevel", param);
			checkKey("logEnterGame", "serverId", param);
			checkKey("logEnterGame", "serverName", param);
		}

		/// <summary>
		/// Only the fields are checked; no payment result is sent back in the editor.
		/// </summary>
		public void pay(FNParam param)
		{
			//支付
			checkKey("pay", "price", param);
			checkKey("pay", "productId", param);
			checkKey("pay", "productName", param);
			checkKey("pay", "productCount", param);
			checkKey("pay", "rate", param);
			checkKey("pay", "uid", param);
			checkKey("pay", "serverId", param);
			checkKey("pay", "roleId", param);
			checkKey("pay", "roleName", param);
		}
	}
}
