/*
 * Lets the player type a redeem code and sends it to the server as an exchange-code request,
 * clearing the field after each send. The input field filters characters through an emoji check as
 * they are typed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class PanelRedeemGift : BasePanel
{

    InputField m_InputField = null;
    Button m_btnReceive = null;


    public PanelRedeemGift()
    {

        SetPanelPrefabPath("UI/Event/PanelRedeemGift");

        AddPreLoadRes("UI/Event/PanelRedeemGift", EResType.UI);
    }


    public override void Init()
    {

        m_InputField = m_tran.Find("bg/InputField").GetComponent<InputField>();
        // Each typed character passes through this validator before it reaches the field's text.
        m_InputField.onValidateInput += Util.OnValidateEmojiInput;
        m_btnReceive = m_tran.Find("bg/btnReceive").GetComponent<Button>();
    }


    public override void InitEvent()
    {

        UGUIClickHandler.Get(m_btnReceive).onPointerClick += OnClickBtnReceive;
    }

    public override void OnShow()
    {

    }

    public override void OnHide()
    {
        
    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnReceive(GameObject target, PointerEventData eventData)
    {
        // Only an empty field is rejected; a code of spaces is still sent.
        if (string.IsNullOrEmpty(m_InputField.text))
        {
            TipsManager.Instance.showTips("兑换码不能为空");

            return ;
        }

        var code = m_InputField.text;

        NetLayer.Send(new tos_player_use_exchange_code
        {
            exchange_code = code
        });

        Logger.Log(string.Format("redeemCode: {0}", code));

        // Cleared after sending, so pressing again with no new input shows the empty-code tip.
        m_InputField.text = "";
    }


    private void HandleProto(toc_player_use_exchange_code proto)
    {
        if (Driver.m_platform == EnumPlatform.ios)
            Logger.Log("data.exchange_code:{0}", proto.exchange_code);

        UIManager.ShowTipPanel("礼包已领取，请到邮箱查收", null, null, false, false, "确定", null, 0f, 0, null);
    }
}
