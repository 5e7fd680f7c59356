/*
 * Shows the spectators of a custom room with their count out of 10, and lets the local player ask
 * to join as a spectator. The list and button are rebuilt when the panel is shown and again on
 * each UI_UPDATE_ROOM event. When the player is already among the spectators in the spectator
 * camp, the join button is disabled, grayed and relabelled. Clicking it sends a camp-change
 * request, and the resulting room update redraws the panel.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelCustomRoomViewer : BasePanel
{
    private Text               m_txtNum;
    private Button             m_btnJoinViewer;
    private Text               m_txtBtn;
    private DataGrid           m_grid;
    /// <summary>
    /// Set on each refresh when the local player appears in the viewer list with the spectator
    /// camp.
    /// </summary>
    private bool               isViewer;
    public PanelCustomRoomViewer() {
        SetPanelPrefabPath("UI/CustomRoom/PanelCustomRoomViewer");
        AddPreLoadRes("UI/CustomRoom/PanelCustomRoomViewer", EResType.UI, 0);
        AddPreLoadRes("Atlas/MatchBg", EResType.Atlas, 0);

    }

    public override void Init()
    {
        m_txtNum        = m_tran.Find("bg/txtNum").GetComponent<Text>();
        m_btnJoinViewer = m_tran.Find("mainView/btnJion").GetComponent<Button>();
        m_txtBtn        = m_tran.Find("mainView/btnJion/Text").GetComponent<Text>();
        // The DataGrid is added at runtime and uses the teammateItem child as the template for
        // each row, rendered by ItemRoomMate.
        m_grid          = m_tran.Find("mainView/TeammateList/content").gameObject.AddComponent<DataGrid>();

        m_grid.SetItemRender(m_tran.Find("mainView/TeammateList/content/teammateItem").gameObject, typeof(ItemRoomMate));
        m_grid.autoSelectFirst = false;
        
    }

    public override void InitEvent()
    {
       
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += OnClickBtnClose;
        UGUIClickHandler.Get(m_btnJoinViewer, true).onPointerClick += OnClickJoin;

        AddEventListener(GameEvent.UI_UPDATE_ROOM, UpdateView);
    }
    
    public override void OnDestroy()
    {
       
    }

    public override void OnHide()
    {
        
    }
    
    public override void OnShow()
    {
        // Reset before the scan so that a player who left the spectator camp gets the join button
        // back.
        isViewer = false;
        
        var viewers = CustomRoomModel.Instance.GetViewer();
        // The 10 is a fixed display denominator; the count comes from the model's viewer list.
        m_txtNum.text = $"（{viewers.Count}/10）";
        for(int i = 0; i < viewers.Count; i++) {
            if(viewers[i].playerid == PlayerSystem.roleId && viewers[i].camp == (int)CampPos.CampSpectator) {
                isViewer = true;
                break;
            }
        }

        m_grid.Data = viewers.ToArray();
        
        m_btnJoinViewer.enabled = !isViewer;
        Util.SetGoGrayShader(m_btnJoinViewer.gameObject, isViewer);
        m_txtBtn.text           = isViewer ? "正在观战" : "加入观战";
    }

    void OnClickBtnClose(GameObject target, PointerEventData eventData) {
        HidePanel();
    }
    /// <summary>
    /// Repeats the OnShow refresh whenever UI_UPDATE_ROOM is raised, so the panel follows room
    /// changes while open.
    /// </summary>
    public void UpdateView()
    {
        isViewer = false;
        var viewers = CustomRoomModel.Instance.GetViewer();
        m_txtNum.text = $"（{viewers.Count}/10）";
        for(int i = 0; i < viewers.Count; i++) {
            if(viewers[i].playerid == PlayerSystem.roleId && viewers[i].camp == (int)CampPos.CampSpectator) {
                isViewer = true;
                break;
            }
        }

        m_grid.Data = viewers.ToArray();    
        m_btnJoinViewer.enabled = !isViewer;
        
        Util.SetGoGrayShader(m_btnJoinViewer.gameObject, isViewer);
        m_txtBtn.text           = isViewer ? "正在观战" : "加入观战";
    }
    private void OnClickJoin(GameObject target, PointerEventData eventData) {
        // Returns early once the refresh has disabled the button, so a player already spectating
        // does not send the request again.
        if(!m_btnJoinViewer.enabled) return;

        // Requests a move to the spectator camp at position 0; the panel changes only when a room
        // update arrives.
        NetLayer.Send(new tos_player_room_change_camp() {
                camp = (int)CampPos.CampSpectator,
                pos = 0});
    }
}
