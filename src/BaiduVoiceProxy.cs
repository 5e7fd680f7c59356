/*
 * Sends a recorded audio file to a remote speech-recognition web service and hands the recognized
 * text back through a callback. The GetAccessToken coroutine must finish first, because it is the
 * only code that sets the token placed in each request URL. SpeechToText stores the file path and
 * callback, then runs Commit on a thread-pool thread through an asynchronous delegate. Commit
 * moves the shared state field through LoadingFile and Sending to Success or Failure and stores a
 * result message. Update, polled from the caller's loop, notices the finished call and invokes the
 * callback with that state and message.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Thrift.Protocol;
using UnityEngine;

public class BaiduVoiceProxy
{
    /// <summary>
    /// Client id sent with every request: the 32-character uppercase hex MD5 of the construction
    /// time plus a random number, fixed for the life of the singleton.
    /// </summary>
    private readonly string mCuid;
    /// <summary>
    /// Empty until GetAccessToken succeeds; Commit reads it on the worker thread.
    /// </summary>
    private string mToken;
    /// <summary>
    /// Written by Commit on the worker thread and read by SpeechToText and Update; any value other
    /// than the default, Success or Failure means a request is running.
    /// </summary>
    private RecognitionState mState;
    private string mFilePath;
    private Action<RecognitionState, string> mCallBackAction;
    private readonly string TokenUrl;
    private const string Format = "amr";
    private const int Rate = 8000;
    private const string ApIKey = "YOUR_API_KEY";
    private const string SecretKey = "YOUR_SECRET_KEY";

    private static BaiduVoiceProxy _instance;
    public static BaiduVoiceProxy Instance
    {
        get { return _instance ?? (_instance = new BaiduVoiceProxy()); }
    }

    /// <summary>
    /// Handle of the running Commit call; Update sets it back to null when it reports completion,
    /// so each request's callback fires once.
    /// </summary>
    private IAsyncResult commitResult;
    private string mMsg;

    private BaiduVoiceProxy()
    {
        // Process-wide setting that raises how many concurrent connections per host HttpWebRequest
        // may open.
        ServicePointManager.DefaultConnectionLimit = 50;
        TokenUrl = string.Format(
           "https://openapi.baidu.com/oauth/2.0/token?grant_type=client_credentials&client_id={0}&client_secret={1}",
           ApIKey,
           SecretKey);

        // The time is formatted with the current culture and a random value in 0..9999 is
        // appended; only the hash of this string is kept.
        var cuid = DateTime.Now + new System.Random().Next(0, 10000).ToString();
        mCuid = Md5(cuid);
    }

    public bool SpeechToText(string filePath, Action<RecognitionState, string> callBack)
    {
        // Rejects a second request while one is in flight; a finished Success or Failure counts as
        // idle, as does the enum's default value before the first call.
        if (mState != default(RecognitionState) && mState != RecognitionState.Success && mState != RecognitionState.Failure)
        {
            Debug.LogError("语音识别不支持并发，当前状态:" + mState);
            return false;
        }
        mState = RecognitionState.Begin;
        mCallBackAction = callBack;
        mFilePath = filePath;

        // Reset before the worker starts; Commit overwrites it on every path, including both catch
        // blocks.
        mMsg = "";
        var action = new Asyncdelegate(Commit);
        // Commit receives a null proxy here, so the request keeps the default proxy settings;
        // CallbackMethod ends the asynchronous call when Commit returns.
        commitResult = action.BeginInvoke(null, CallbackMethod, action);

        return true;
    }

    /// <summary>
    /// Coroutine to run through a MonoBehaviour before SpeechToText. It requests a
    /// client-credentials token and stores the access_token field, or an empty string if that field
    /// is absent, unless the JSON reply has an error key; an empty reply changes nothing.
    /// </summary>
    public System.Collections.IEnumerator GetAccessToken()
    {
        WWW www = new WWW(TokenUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.text))
        {
            var responseData = CJsonHelper.LoadCDict(www.text);
            if (responseData.ContainsKey("error"))
            {
                Debug.LogError(responseData);
            }
            else
            {
                mToken = responseData.Str("access_token", "");
            }
        }
    }

    private void Commit(WebProxy objName)
    {
        try
        {
            var request = (HttpWebRequest)WebRequest.Create(string.Format("https://vop.baidu.com/server_api?cuid={0}&token={1}", mCuid, mToken));
            request.Method = "POST";
            request.Timeout = 10000;
            // Built from the constants as audio/amr;rate=8000, declaring the body as AMR sampled
            // at 8000 Hz.
            request.ContentType = string.Format("audio/{0};rate={1}", Format, Rate);
            // Sends the body at once instead of waiting for an HTTP 100-Continue reply.
            request.ServicePoint.Expect100Continue = false;
            if (objName!=null)
            {
                request.Proxy = objName;
            }

            // Web, file or JSON errors end the delegate with the state set to Failure.
            mState = RecognitionState.LoadingFile;

            var info = new FileInfo(mFilePath);
            var fs = info.OpenRead();

            // The whole file is read into memory so ContentLength can be set before the request
            // stream is opened, which HttpWebRequest requires.
            byte[] bytes = new byte[info.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Flush();
            fs.Close();
            request.ContentLength = bytes.Length;

            var newStream = request.GetRequestStream();

            newStream.Write(bytes, 0, bytes.Length);
            newStream.Close();

            mState = RecognitionState.Sending;
            var response = request.GetResponse();
            newStream = response.GetResponseStream();
            string msg = "";
            if (newStream != null)
            {
                var sr = new StreamReader(newStream);
                var result = sr.ReadToEnd();
                var responseData = CJsonHelper.LoadCDict(result);
                // A missing err_no counts as 0, that is, success.
                int err_no = responseData.Int("err_no", 0);
                if (err_no == 0)
                {
                    mState = RecognitionState.Success;
                    string[] results = responseData.Ary<string>("result");
                    // Only the first entry of the result array is returned.
                    msg = results[0];
                }
                else
                {
                    mState = RecognitionState.Failure;
                    // Known error codes become fixed messages; any other code reports the raw
                    // response body.
                    switch (err_no)
                    {
                        case 3300:
                            msg = "输入参数不正确";
                            break;
                        case 3301:
                            msg = "音频质量差，请上传清晰的音频";
                            break;
                        case 3302:
                            msg = "鉴权失败";
                            break;
                        case 3303:
                            msg = "转pcm失败";
                            break;
                        case 3304:
                            msg = "请求QPS超限";
                            break;
                        case 3305:
                            msg = "日请求量超限";
                            break;
                        case 3307:
                            msg = "语音服务器后端识别出错";
                            break;
                        case 3308:
                            msg = "音频过长";
                            break;
                        case 3309:
                            msg = "音频数据问题";
                            break;
                        case 3310:
                            msg = "音频文件过大(超过10m)";
                            break;
                        case 3311:
                            msg = "音频采样率参数异常";
                            break;
                        case 3312:
                            msg = "音频格式参数异常";
                            break;
                        default:
                            msg = result;
                            break;
                    }
                }

                sr.Close();
                newStream.Close();
            }
            else
            {
                // No response stream: Failure with an empty message.
                mState = RecognitionState.Failure;
            }
            response.Close();
            mMsg = msg;

        }
        catch (WebException ex)
        {
            mState = RecognitionState.Failure;
            // Reports the WebException status name, such as Timeout after the 10 second limit,
            // rather than its message text.
            mMsg = ex.Status.ToString();
        }
        catch (Exception ex)
        {
            mState = RecognitionState.Failure;
            mMsg = ex.Message;
        }
    }

    /// <summary>
    /// Runs on the worker thread when Commit finishes; EndInvoke completes the asynchronous
    /// delegate call, and since Commit catches every Exception there is nothing for it to rethrow.
    /// </summary>
    private void CallbackMethod(IAsyncResult result)
    {
        Asyncdelegate caller = (Asyncdelegate)result.AsyncState;
        caller.EndInvoke(result);
    }

    /// <summary>
    /// Must be called regularly, typically once a frame, or the callback never runs; the callback
    /// then runs on the thread calling Update, not on the worker.
    /// </summary>
    public void Update()
    {
        if (commitResult != null && commitResult.IsCompleted)
        {
            commitResult = null;
            if (mCallBackAction != null)
            {
                mCallBackAction(mState, mMsg);
            }
        }
    }


    /// <summary>
    /// Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two uppercase hex digits,
    /// giving 32 characters.
    /// </summary>
    private string Md5(string str)
    {
        MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
        byte[] buffer = provider.ComputeHash(Encoding.UTF8.GetBytes(str));
        string result = "";
        foreach (byte num in buffer)
        {
            result = result + num.ToString("X2");
        }
        return result;
    }

    private delegate void Asyncdelegate(WebProxy proxy);
}
