/*
 * Collects a feedback message with a category and up to five attached pictures, and sends it to
 * the server. The category toggles set m_type, and lstURL holds the picture slots shown in
 * m_photoGrid, where a null entry is the empty slot carrying the camera button. Three event
 * listeners form a chain: a selected picture path is cropped, the cropped file is uploaded, and
 * the uploaded URL takes the empty slot. Sending appends device and network details to the text
 * and joins the slots into one string. It then clears the text and the slots.
 */
using System.Collections.Generic;
using System.IO;
using FNSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class viewAdvice : BasePanel
{
    private InputField m_adviceInput;

    private Toggle m_tgMatch;//对战
    private Toggle m_tgBattle;//充值
    private Toggle m_tgLag;//卡顿
    private Toggle m_tgMove;//搬迁
    private Toggle m_tgOther;//其他
    private Toggle m_tgAdvice;//建议

    private Text m_txtQQNumber;
    private Text m_txtQQGroup;
    private Button m_btnSend;

    private Button m_btnOpenQQ;
    private Button m_btnJoinQQGroup;

    private GameObject m_goLine;
    private GameObject m_btnGroup;

    private DataGrid m_photoGrid;

    /// <summary>
    /// Ends in one null entry while fewer than five pictures are attached; ResetPhoto brings it
    /// back to that single null.
    /// </summary>
    private List<string> lstURL = new List<string>();

    /// <summary>
    /// Category sent as complain_type: 1 to 6 in the order of the toggles from tgMatch to tgAdvice.
    /// It starts at 1 and is not reset after sending.
    /// </summary>
    private int m_type = 1;

    public viewAdvice()
    {
        SetPanelPrefabPath("bg/viewAdvice");
    }

    override public void Init()
    {
        m_adviceInput = m_tran.Find("InputField").GetComponent<InputField>();
        m_adviceInput.onValidateInput += Util.OnValidateEmojiInput;

        m_tgMatch = m_tran.Find("typeGroup/tgMatch").GetComponent<Toggle>();
        m_tgBattle = m_tran.Find("typeGroup/tgBattle").GetComponent<Toggle>();
        m_tgLag = m_tran.Find("typeGroup/tgLag").GetComponent<Toggle>();
        m_tgMove = m_tran.Find("typeGroup/tgMove").GetComponent<Toggle>();
        m_tgOther = m_tran.Find("typeGroup/tgOther").GetComponent<Toggle>();
        m_tgAdvice = m_tran.Find("typeGroup/tgAdvice").GetComponent<Toggle>();

        m_txtQQNumber = m_tran.Find("btnGroup/btnOpenQQ/txtContent").GetComponent<Text>();
        m_txtQQGroup = m_tran.Find("btnGroup/btnJoinQQGroup/txtContent").GetComponent<Text>();

        m_btnSend = m_tran.Find("btnSend").GetComponent<Button>();

        m_btnOpenQQ = m_tran.Find("btnGroup/btnOpenQQ").GetComponent<Button>();
        m_btnJoinQQGroup = m_tran.Find("btnGroup/btnJoinQQGroup").GetComponent<Button>();

        m_goLine = m_tran.Find("line").gameObject;
        m_btnGroup = m_tran.Find("btnGroup").gameObject;

        // The item under photoGroup is the template for each slot, rendered by ItemPhotoRender.
        m_photoGrid = m_tran.Find("photoGroup").gameObject.AddComponent<DataGrid>();
        m_photoGrid.SetItemRender(m_tran.Find("photoGroup/photoItem").gameObject, typeof(ItemPhotoRender));
        m_photoGrid.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        AddEventListener<string>("UI_SELECT_EXTERN_PIC", (path) =>
        {
            string inputPath = path;
            // The cropped copy goes to the cache directory under the source file's name, e.g. a
            // picture at .../a.jpg is written as ExternalCacheDir + "a.jpg".
            string outputPath = ResourceManager.ExternalCacheDir + Path.GetFileName(path);//裁剪保存到固定路径
            // An empty path stops the chain here, so nothing is cropped or uploaded.
            if (!string.IsNullOrEmpty(inputPath))
            {
                //截取图片
                SdkManager.Instance.CropPic(
                    inputPath,
                    outputPath,
                    0,
                    0,
                    960,
                    480);
            }
        });
        AddEventListener<string, string>("UI_CROP_EXTERN_PIC", (inputPath, outputPath) =>
        {
            SdkManager.Instance.UploadPic(outputPath);
            // The mask shown here stays up until the upload listener below hides it.
            UIManager.ShowMask("图片上传中...");
        });
        AddEventListener<string, string>("UI_UPLOAD_EXTERN_PIC", (path, url) =>
        {
            string shortUrl = GetShortUrl(url);
            Logger.Log("线上图片地址: {0}", shortUrl);
            List<string> urls = new List<string>();
            // The loop copies every slot except the last, which is the empty one, and the new URL
            // takes its place. A new empty slot is added only while the list has under five
            // entries. E.g. [u1, null] becomes [u1, u2, null], and [u1..u4, null] becomes [u1..u5]
            // with no camera slot left.
            for (int i = 0; i < lstURL.Count - 1; i++)
            {
                urls.Add(lstURL[i]);
            }
            urls.Add(shortUrl);
            if (urls.Count < 5)
            {
                urls.Add(null);
            }
            lstURL = urls;
            m_photoGrid.Data = lstURL.ToArray();
            UIManager.HideMask();
        });

        UGUIClickHandler.Get(m_btnOpenQQ, true).onPointerClick += (target, evt) =>
        {
            // Contact targets come from platform content keys, not from the texts set in OnShow.
            SdkManager.Instance.OpenQQContacterNative(Util.GetPlatformContent("CustomerService"));
        };
        UGUIClickHandler.Get(m_btnJoinQQGroup, true).onPointerClick += (target, evt) =>
        {
            SdkManager.Instance.JoinQQGroupNative(Util.GetPlatformContent("AddGroupKey"));
        };

        UGUIClickHandler.Get(m_tgMatch, true).onPointerClick += (target, evt) =>
        {
            m_type = 1;
        };
        UGUIClickHandler.Get(m_tgBattle, true).onPointerClick += (target, evt) =>
        {
            m_type = 2;
        };
        UGUIClickHandler.Get(m_tgLag, true).onPointerClick += (target, evt) =>
        {
            m_type = 3;
        };
        UGUIClickHandler.Get(m_tgMove, true).onPointerClick += (target, evt) =>
        {
            m_type = 4;
        };
        UGUIClickHandler.Get(m_tgOther, true).onPointerClick += (target, evt) =>
        {
            m_type = 5;
        };
        UGUIClickHandler.Get(m_tgAdvice, true).onPointerClick += (target, evt) =>
        {
            m_type = 6;
        };
        UGUIClickHandler.Get(m_btnSend, true).onPointerClick += OnClickBtnSend;
    }

    public override void OnShow()
    {
        m_txtQQNumber.text = Util.GetPlatformContent("QQNumber");
        m_txtQQGroup.text = Util.GetPlatformContent("QQGroup");

        // The divider and the contact buttons are shown together, driven by one config switch.
        m_goLine.TrySetActive(GlobalConfig.tSwitch.btn_contactus);
        m_btnGroup.TrySetActive(GlobalConfig.tSwitch.btn_contactus);

        // Reopening the view drops any pictures attached earlier and leaves a single empty slot.
        ResetPhoto();
    }
    
    public override void OnHide()
    {
    }
    
    override public void OnDestroy()
    {
    }

    private void OnClickBtnSend(GameObject target, PointerEventData eventData)
    {
        if (string.IsNullOrEmpty(m_adviceInput.text))
        {
            TipsManager.Instance.showTips("反馈内容不能为空");
            return;
        }
        // Any reachability other than local network or carrier data, including none, is reported
        // as "Unknow".
        string netDes = "Unknow";
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            netDes = "Wifi";
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            netDes = "数据";
        }
        // The placeholders are not in argument order: {10} takes processorFrequency, the eleventh
        // argument, and {4} takes processorCount, so the CPU part reads e.g. "2000MHz x8".
        string debugInfo = string.Format("【fps:{0},ping:{1},机型:{2},网络:{3},CPU:{10}MHz x{4},内存:{5}M,显卡:{6},显存:{7}M,屏幕:{8}x{9},版本:{11},延迟统计:({12})】",
            Driver.LastBattleAvgFps,
            Driver.LastBattleAvgPing,
            SystemInfo.deviceModel,
            netDes,
            SystemInfo.processorCount,
            SystemInfo.systemMemorySize,
            SystemInfo.graphicsDeviceName,
            SystemInfo.graphicsMemorySize,
            Screen.width,
            Screen.height,
            SystemInfo.processorFrequency,
            Global.currentVersion,
            Driver.singleton.GetDebugInfo(true));

        // The url field joins every slot with ';', and the trailing null slot joins as an empty
        // string, so two pictures give "u1;u2;".
        NetLayer.Send(new tos_player_complain()
        {
            complain_type = m_type,
            content = m_adviceInput.text + debugInfo,
            url = string.Join(";", lstURL.ToArray())
        });
        TipsManager.Instance.showTips("反馈成功，感谢您的参与");

        m_adviceInput.text = "";
        ResetPhoto();
    }

    private void ResetPhoto()
    {
        lstURL.Clear();
        lstURL.Add(null);
        m_photoGrid.Data = lstURL.ToArray();
    }

    private string GetShortUrl(string url)
    {
        if (url.StartsWith("http"))
        {
            List<string> parts = new List<string>();
            string[] array = url.Split('~');
            for (int i = 0; i < array.Length - 1; i++)
            {
                parts.Add(array[i]);
            }
            return string.Join("~", parts.ToArray());
        }
        return url;
    }

    #region itemRender

    //建议图片每项
    class ItemPhotoRender : ItemRender
    {
        private Image m_imgPhoto;
        private Button m_btnCamera;

        public override void Awake()
        {
            m_imgPhoto = m_tran.Find("imgPhoto").GetComponent<Image>();
            m_btnCamera = m_tran.Find("btnCamera").GetComponent<Button>();
            UGUIClickHandler.Get(m_btnCamera, true).onPointerClick += OnClickBtnCamera;
        }

        protected override void OnSetData(object data)
        {
            // A null or empty entry is the empty slot and shows only the camera button, kept
            // enabled. A URL shows the image, loaded through the cache.
            string url = data as string;
            bool isEmpty = string.IsNullOrEmpty(url);
            m_imgPhoto.gameObject.TrySetActive(!isEmpty);
            m_btnCamera.gameObject.TrySetActive(isEmpty);
            m_btnCamera.enabled = isEmpty; 
            if (!isEmpty)
            {
                ResourceManager.LoadCacheSprite(url, (sprite) =>
                {
                    m_imgPhoto.sprite = sprite;
                    m_imgPhoto.material = null;
                });
            }
        }

        private void OnClickBtnCamera(GameObject target, PointerEventData eventData)
        {
            // The enabled flag, set in OnSetData, keeps filled slots from starting a picture
            // selection.
            if (!m_btnCamera.enabled) return;
            SdkManager.Instance.SelectPic();
        }
    }

    #endregion
}
