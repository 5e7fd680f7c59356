using UnityEngine;
using UnityEngine.UI;

public class ItemPlayerRecord : ItemRender 
{  
	private Text txt_name;
	private Text txt_online;
	private Image bubble;
	private headPortrait m_headPortrait;
	public override void Awake()
	{
		txt_name = m_tran.Find("txt_name").GetComponent<Text>();
		txt_online = m_tran.Find("txt_online").GetComponent<Text>();
        bubble = m_tran.Find("bubble").GetComponent<Image>();
		m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();
		UGUIClickHandler.Get(transform).onPointerClick += BackClick;
	}

	private void BackClick(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
	{
		PlayerChatRecord pc = new PlayerChatRecord();
		if (m_renderData is FriendData) {
			var record = m_renderData as FriendData;
			pc.Init(record);
			txt_name.text = record.name;
			// The online label here depends only on handle, which is coarser than the state
			// OnSetData shows.
			txt_online.text = record.handle == 0 ? "<color=#c8c8c8>离线</color>" : "<color=#00ff00>在线</color>";

			PanelChatSmall panel = UIManager.GetPanel<PanelChatSmall>();
			if (panel != null && panel.IsOpen())
            {
                panel.SwitchPersonChat(pc);
            }
            if (bubble != null)
            {
                bubble.gameObject.SetActive(false);
            }
			// Clears this friend's unread marker after the conversation is opened.
			NetChatData.DecNewMsgId (pc.m_iPlayerId, true);
		} else if (m_renderData is PlayerChatRecord) {
			PanelChatSmall panel = UIManager.GetPanel<PanelChatSmall>();
			if (panel != null && panel.IsOpen())
			{
				panel.SwitchPersonChat(m_renderData as PlayerChatRecord);
			}
			// pc was never initialised on this branch, so the id passed is 0.
			NetChatData.DecNewMsgId (pc.m_iPlayerId, false);
		}
	}

	private void ArrowClick(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (m_renderData is FriendData) {
			var record = m_renderData as FriendData;
			PopMenu.ShowPopMenu(record.playerId, record.name, transform.position, new string[] {
				PopMenuItem.LookCareer ,
				PopMenuItem.AddTeam,			
			});
		}
	}
		
	protected override void OnSetData(object data)
	{
        if (bubble != null)
        {
            bubble.gameObject.SetActive(false);
        }
        if (data is FriendData) 
		{
			var record = data as FriendData;  
			txt_name.text = record.name;
			switch (FriendModel.GetState(record))
			{
			case FRIEND_STATE.INFIGHT:
				txt_online.text = "<color=#00ff00>战斗中</color>";
				break;
			case FRIEND_STATE.ONLINE:
				txt_online.text = "<color=#00ff00>在线</color>";
				break;
			default:
				txt_online.text = "<color=#c8c8c8>离线</color>";
				break;
			}
            updateBubble();
            m_headPortrait.SetData(record.icon);
		}
		else if (data is PlayerChatRecord) 
		{
			var record = data as PlayerChatRecord; 
			txt_name.text = record.m_strName;
			if (record.m_bOnline)
				txt_online.text = string.Format("<color='#00FF00'>{0}</color>", "在线");
			else
				txt_online.text = string.Format("<color='#A0A0A0'>{0}</color>", "离线");
				
		}	 
	}
    public void updateBubble() {
        if (m_renderData is FriendData) {
            var record = m_renderData as FriendData;
            // Only ever shows the bubble; OnSetData hides it first so reused rows start out
            // hidden.
            if (NetChatData.m_lstHasMsgPlayerId.IndexOf(record.playerId) > -1 && bubble!=null)
            {
                bubble.gameObject.SetActive(true);
            }
        }
    } 
}
