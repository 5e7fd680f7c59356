/*
 * Panel life cycle: Init finds the list and the close button in the prefab, InitEvent wires them
 * to OnInputSelected and HidePanel, OnShow refills the list with the camp's lines each time the
 * panel opens, and OnHide clears the list's selection.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Quick chat list of the battle screen (opened by PanelBattle's quick chat button): the lines of
/// ConfigQuickInput for the player's camp. Picking one sends its id to the camp's fight channel,
/// tells PanelBattle ("send_quick_input_info", which starts the button's cooldown) and closes.
/// </summary>
public class PanelBattleQuickInput : BasePanel
{
    private DataGrid m_inputList;
    private GameObject m_btnClose;

    public PanelBattleQuickInput()
    {
        SetPanelPrefabPath("UI/Battle/PanelBattleQuickInput");
        AddPreLoadRes("UI/Battle/PanelBattleQuickInput", EResType.UI);
    }

    public override void Init()
    {
        m_inputList = m_tran.Find("bg/inputList/content").gameObject.AddComponent<DataGrid>();
        m_inputList.SetItemRender(m_tran.Find("bg/inputList/content/item").gameObject, typeof(ItemQuickInputRender));
        // Kept off so that filling the list does not select the first line and so send it through
        // OnInputSelected.
        m_inputList.autoSelectFirst = false;
        m_btnClose = m_tran.Find("bg/btnClose").gameObject;
    }

    public override void InitEvent()
    {
        m_inputList.onItemSelected += OnInputSelected;
        UGUIClickHandler.Get(m_btnClose).onPointerClick += HidePanel;
    }

    public override void OnShow()
    {
        // The camp follows the local view actor: IsKiller gives CAMP.Killer (1), anything else
        // CAMP.Survivor (2), matching the values GetLinesByCamp is given.
        int camp = (int)(Driver.singleton.mViewGame.MyViewActor.IsKiller ? CAMP.Killer : CAMP.Survivor);
        m_inputList.Data = ConfigMgr.GetTextCfg<ConfigQuickInput>().GetLinesByCamp(camp);
    }

    public override void OnHide()
    {
        m_inputList.ClearSelectedData();
    }

    public override void OnDestroy()
    {
    }

    private void OnInputSelected(object renderData)
    {
        ConfigQuickInputLine line = renderData as ConfigQuickInputLine;
        if (line == null)
        {
            return;
        }
        // The channel comes from the line's own CampType, not the viewer's camp: CampType 1 goes
        // to CC_FIGHT_KILLER, any other value to CC_FIGHT_SURVIVOR.
        CHAT_CHANNEL channel = line.CampType == (int)CAMP.Killer ? CHAT_CHANNEL.CC_FIGHT_KILLER : CHAT_CHANNEL.CC_FIGHT_SURVIVOR;
        NetChatData.SndChatInfo((int)channel, 0, line.ID.ToString(), "", 0);
        GameDispatcher.Dispatch("send_quick_input_info", line);
        HidePanel();
    }

    private class ItemQuickInputRender : ItemRender
    {
        private Text m_txtContent;

        public override void Awake()
        {
            m_txtContent = m_tran.Find("Text").GetComponent<Text>();
        }

        protected override void OnSetData(object data)
        {
            ConfigQuickInputLine line = data as ConfigQuickInputLine;
            // Data that is not a quick input line shows empty text, so a reused row keeps no
            // earlier text.
            m_txtContent.text = line != null ? line.Text : "";
        }
    }
}
