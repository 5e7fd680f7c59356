namespace SDK
{

    using UnityEngine;

    /// <summary>
    /// Abstraction over the host bridge. SDKClientEditor returns the same null/false values that
    /// the Android client gives when it has no activity.
    /// </summary>
    public abstract class Client
    {
        /// <summary>
        /// U3D调用Android
        /// </summary>
        /// <returns>返回结果不一定有效，具体看 SDK 接口规定</returns>
        public abstract string invoke(string funcName, params object[] param);

        /// <summary>
        /// U3D调用Android 可不等结果直接返回
        /// </summary>
        public abstract void call(string funcName, params object[] param);

        /// <summary>
        /// 判断API实现状态
        /// </summary>
        /// <returns>true：已实现</returns>
        public abstract bool isSupport(string apiName);

        /// <summary>
        /// 设置Android回调目标函数
        /// </summary>
        /// <param name="callbackFuncName">函数名，不能为空</param>
        /// <param name="callbackObjectName">对象名，可为 null</param>
        /// <returns>true：成功，false：失败</returns>
        public abstract bool setCallbackDefault(string callbackFuncName,
                string callbackObjectName);
    }

    /// <summary>
    /// Android交互类，继承 Client 抽象类
    /// </summary>
    public class SDKClientAndroid : Client
    {
        /// <summary>
        /// Activity
        /// </summary>
        private AndroidJavaObject mActivity = null;

        /// <summary>
        /// If the class cannot be loaded, mActivity stays null and every call below becomes a no-op
        /// returning null or false.
        /// </summary>
        public SDKClientAndroid()
        {
            // 预先加载 Android 类
            loadClass("com.unity3d.player.UnityPlayer");
        }

        /// <summary>
        /// 加载 Android类
        /// </summary>
        protected void loadClass(string className)
        {
            // Whatever class is named, its static currentActivity becomes the target of every
            // later call.
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass(className);
                mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            catch (System.Exception exception)
            {
                Debug.LogError("sdk-u3d: U3D加载Android报错，找不到类 " + className + "\n" + exception);
            }
        }

        /// <summary>
        /// Returns null both when there is no activity and when the Java call throws, so callers
        /// cannot tell those cases from a genuine null result.
        /// </summary>
        public override string invoke(string funcName, params object[] param)
        {
            if (mActivity != null)
            {
                try
                {
                    return mActivity.Call<string>(funcName, param);
                }
                catch (System.Exception exception)
                {
                    Debug.LogError("unity-sdk: U3D调用Android invoke(" + funcName + ",...) 报错:\n" + exception);
                }
            }
            return null;
        }

        /// <summary>
        /// Any value the Java side returns is discarded, and failures are only logged.
        /// </summary>
        public override void call(string funcName, params object[] param)
        {
            if (mActivity != null)
            {
                try
                {
                    mActivity.Call(funcName, param);
                }
                catch (System.Exception exception)
                {
                    Debug.LogError("unity-sdk: U3D调用Android call(" + funcName + ",...) 报错:\n" + exception);
                }
            }
        }

        public override bool isSupport(string apiName)
        {
            if (mActivity != null)
            {
                try
                {
                    // The Java side answers this itself. False also covers a missing activity or a
                    // thrown call.
                    return mActivity.Call<bool>("isSupport", new object[] { apiName });
                }
                catch (System.Exception exception)
                {
                    Debug.LogError("unity-sdk: U3D调用Android isSupport(" + apiName + ") 报错:\n" + exception);
                }
            }
            return false;
        }

        public override bool setCallbackDefault(string callbackFuncName, string callbackObjectName)
        {
            if (mActivity != null)
            {
                try
                {
                    // callbackObjectName is passed through as is, even when null.
                    return mActivity.Call<bool>("setCallbackDefault", new object[] { callbackFuncName, callbackObjectName });
                }
                catch (System.Exception exception)
                {
                    Debug.LogError("unity-sdk: U3D调用Android setCallbackDefault 报错:\n" + exception);
                }
            }
            return false;
        }

    }

    /// <summary>
    /// Concrete name used by callers; it adds nothing to the client of the platform it is built
    /// for: Android, or elsewhere the editor stub.
    /// </summary>
#if UNITY_ANDROID && !UNITY_EDITOR
    public class SDKClient : SDKClientAndroid{}
#else
    public class SDKClient : SDKClientEditor{}
#endif
}
