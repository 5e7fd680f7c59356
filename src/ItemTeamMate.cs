/*
 * Draws one slot of the team list from a TeamPlayer and opens a player pop menu when its portrait
 * is clicked. A playerid of zero marks an empty slot, which shows an invite prompt and a
 * camp-specific sprite instead of the portrait name, level and leader mark.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class ItemTeamMate : ItemRender
{
    Image m_imgInviteIcon;
    Text mTxtName;
    LevelIcon m_levelIcon;
    GameObject mLeaderGo;
    headPortrait m_headPortrait;

    TeamPlayer mData;

    public override void Awake()
    {
        m_imgInviteIcon = m_tran.Find("imgLock").GetComponent<Image>();
        mTxtName = m_tran.Find("Text").GetComponent<Text>();
        // LevelIcon and headPortrait are added as new components on the found nodes rather than
        // fetched from them.
        m_levelIcon = m_tran.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>();
        m_headPortrait = m_tran.Find("headPortrait").gameObject.AddComponent<headPortrait>();
        mLeaderGo = m_tran.Find("headPortrait/isLeader").gameObject;
        // Only the portrait object is wired to OnClickGo.
        UGUIClickHandler.Get(m_headPortrait.gameObject, true).onPointerClick += OnClickGo;
    }

    protected override void OnSetData(object data)
    {
        mData = data as TeamPlayer;
        if(0 != mData.playerid)
        {
            ExtendFuncHelper.TrySetActive(m_imgInviteIcon.gameObject, false);
            m_headPortrait.SetData(mData.icon);
            mTxtName.text = mData.name;
            ExtendFuncHelper.TrySetActive(mLeaderGo, TeamModel.Instance.IsLeader(mData.playerid));
            m_levelIcon.SetData(mData.level);
            ExtendFuncHelper.TrySetActive(m_levelIcon.gameObject, true);
        }
        else
        {
            mTxtName.text = "点击右侧面板\n邀请队友";
            ExtendFuncHelper.TrySetActive(m_imgInviteIcon.gameObject, true);
            // Camp 1 picks the killer invite sprite; any other camp value picks the survivor one.
            ExtendFuncHelper.SetSprite(m_imgInviteIcon, ResourceManager.LoadSprite("Common", TeamModel.Instance.Camp == 1 ? "invite_killer" : "invite_survivor"));
            ExtendFuncHelper.TrySetActive(mLeaderGo, false);
            ExtendFuncHelper.TrySetActive(m_levelIcon.gameObject, false);
        }
    }

    void OnClickGo(GameObject target, PointerEventData eventData)
    {
        // Empty slots ignore the click.
        if(0 != mData.playerid)
        {
            // This checks whether the local player, not the clicked mate, is leader; only a leader
            // gets the set-leader and kick-out entries.
            if(TeamModel.Instance.IsLeader(PlayerSystem.roleId))
            {
                // The menu is placed 6 units to the right of the clicked portrait.
                PopMenu.ShowPopMenu(mData.playerid, target.transform.position + new Vector3(6, 0, 0), PopMenuItem.SetLeader, PopMenuItem.KickOut, PopMenuItem.CheckInfo);
            }
            else
            {
                PopMenu.ShowPopMenu(mData.playerid, target.transform.position + new Vector3(6, 0, 0), PopMenuItem.CheckInfo);
            }
        }
    }
}
