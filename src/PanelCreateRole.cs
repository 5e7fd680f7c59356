/*
 * Runs the create-role screen. It asks the server for a random name whenever it is shown or the
 * random button is clicked, and checks the typed name locally. It then sends a create request for
 * the current server. On success it enters the game with the new role id, remembers the name and
 * hides itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FNSDK.Platform;

public class PanelCreateRole : BasePanel
{
    private InputField mNameInputField;

    private GameObject mBtnRandomName;

    private GameObject mBtnConfirm;

    public PanelCreateRole()
    {
        SetPanelPrefabPath("UI/Login/PanelCreateRole");

        AddPreLoadRes("UI/Login/PanelCreateRole", EResType.UI);

        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/CreateRole", EResType.Atlas);
    }

    public override void Init()
    {
        mNameInputField = m_tran.Find("inputWindow/InputField").GetComponent<InputField>();
        // Emoji input is filtered as each character is typed.
        mNameInputField.onValidateInput += Util.OnValidateEmojiInput;
        mBtnRandomName = m_tran.Find("inputWindow/InputField/btn_random").gameObject;
        mBtnConfirm = m_tran.Find("btn_confirm").gameObject;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(mBtnRandomName).onPointerClick += OnClickRandomName;
        UGUIClickHandler.Get(mBtnConfirm).onPointerClick += OnClickConfirm;
    }

    public override void OnShow()
    {
        // Each show requests a fresh name, and the reply overwrites whatever is already in the
        // input field.
        ReqRandomName();
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void OnClickRandomName(GameObject target, PointerEventData eventData)
    {
        ReqRandomName();
    }

    private void ReqRandomName()
    {
        NetLayer.Send(new tos_login_get_name());
    }

    private void OnClickConfirm(GameObject target, PointerEventData eventData)
    {
        string name = mNameInputField.text;
        if (string.IsNullOrEmpty(name))
        {
            TipsManager.Instance.showTips("名字不能为空");
            return;
        }
        // Length counts UTF-16 code units, so a 12-character Chinese name passes and a
        // 13-character name is refused.
        if (name.Length > 12)
        {
            TipsManager.Instance.showTips("名字不能多于12个字");
            return;
        }

        if (!WordFiterManager.ChatCanSend(name))
        {
            TipsManager.Instance.showTips("昵称包含敏感词");
            return;
        }
        tos_login_create request = new tos_login_create();
        request.name = name;
        // Convert.ToUInt32 throws if serverId cannot be converted to an unsigned value, and in
        // that case the request is never sent.
        request.sid = System.Convert.ToUInt32(ConnectToServer.serverId);
        NetLayer.Send(request);
    }

    private void HandleProto(toc_login_get_name proto)
    {
        Logger.Log("取名:" + proto.name);
        mNameInputField.text = proto.name;
    }

    private void HandleProto(toc_login_create proto)
    {
        FLog.LogCreateRole(proto.id.ToString(), proto.name, ConnectToServer.serverId, ConnectToServer.serverName);
        Logger.Log("创建角色成功，并选择：" + proto.name + "，id=" + proto.id);
        // The returned id is used to enter the game at once. The name is stored under the
        // PlayerPrefs key role and written out with Save.
        tos_login_enter_game request = new tos_login_enter_game();
        request.id = proto.id;
        NetLayer.Send(request);
        string name = proto.name;
        PlayerPrefs.SetString("role", name);
        PlayerPrefs.Save();
        HidePanel();
    }
}
