using UnityEngine;

namespace FNSDK
{
    /// <summary>
    /// Thin wrapper over FNSDK.invoke that sends event codes as strings.
    /// </summary>
    public class TLog
    {
        private static FNBack mTlogBackForLastBack;

        /// <summary>
        /// 打点, 仅仅传 code, value 字段设置为空字符串
        /// 打点前, 请确保SDK已初始化完成!
        /// 
        /// 尽量避免使用这个方法, 使用 TLog.SendLog(int code, string value, FNBack back = null)
        /// 
        /// </summary>
        /// <param name="code"></param>
        public static void SendLog(int code)
        {
            // Sends an empty value string and no callback, so the result is never seen.
            SendLog(code, "", null);
        }

        /// <summary>
        /// 打点, 带上 value 字段
        /// 打点前, 请确保SDK已初始化完成!
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        /// <param name="back"></param>
        public static void SendLog(int code, string value, FNBack back = null)
        {
            FNParam param = new FNParam();
            // The code is sent as text, for example 1001 becomes "1001".
            param.put("code", code + "");
            param.put("value", value);

            // The SDK callback is always supplied so the caller's back can stay null.
            FNSDK.invoke("tlog", param, new FNBack(delegate (int c, string msg, string dataStr)
                {
                    if (back != null)
                    {
                        back(c, msg, dataStr);
                    }
                }
            ));
        }

        /// <summary>
        /// 设置是否打印日志
        /// </summary>
        /// <param name="isDebug"></param>
        public static void SetDebug(bool isDebug)
        {
            FNParam param = new FNParam();
            // bool ToString yields "True" or "False", capitalised.
            param.put("debug", isDebug + "");

            FNSDK.invoke("tlogSetDebug", param, new FNBack(delegate(int c, string msg, string dataStr)
                {
                    // The result is read but discarded, so debug switching reports nothing back.
                    FNCode.isSucc(c);
                }
            ));
        }
    }
}
