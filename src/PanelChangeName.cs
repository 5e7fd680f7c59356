/*
 * Shows a rename dialog: opening it resets the prompt and clears the input, and confirming checks
 * the typed name locally before sending a rename request. The dialog closes on the close button or
 * when a role_info_update event arrives, so after a valid confirm it stays open until that update
 * is received.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelChangeName : BasePanel
{
    private Text m_txtDesc;
    private InputField m_inputField;

    public PanelChangeName()
    {
        SetPanelPrefabPath("UI/PlayerInfo/PanelChangeName");

        AddPreLoadRes("UI/PlayerInfo/PanelChangeName", EResType.UI);
    }

    public override void Init()
    {
        m_txtDesc = m_tran.Find("bg/txtDesc").GetComponent<Text>();
        m_inputField = m_tran.Find("bg/InputField").GetComponent<InputField>();
        // Each typed character passes through Util.OnValidateEmojiInput before it is inserted into
        // the field.
        m_inputField.onValidateInput += Util.OnValidateEmojiInput;
    }

    public override void InitEvent()
    {
        AddEventListener("role_info_update", HidePanel);

        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_tran.Find("bg/btnConfirm")).onPointerClick += OnClickBtnConfirm;
    }

    public override void OnShow()
    {
        m_txtDesc.text = "消耗一张改名卡，可以更改自己的名字";
        m_inputField.text = "";
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnConfirm(GameObject target, PointerEventData eventData)
    {
        var name = m_inputField.text;
        if (string.IsNullOrEmpty(name))
        {
            TipsManager.Instance.showTips("名字不能为空");
            return;
        }
        // Length counts UTF-16 chars, so a 12-character name passes and a 13-character one is
        // rejected; the sensitive-word check runs only after both size checks pass.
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
        NetLayer.Send(new tos_player_rename() { name = name });
    }
};
