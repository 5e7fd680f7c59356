/*
 * Lets the player pick a camp before matchmaking, or open the tutorial or a custom room instead.
 * OnShow stores the match type from m_params[0], clears the recommendation and asks the server for
 * a recommended camp. The reply lights the recommended button's marker and, outside the chapter2-1
 * guide, its tip effect. Picking a camp opens PanelMatchRoom with the match type and that camp,
 * but picking the camp opposite a recommendation first shows a prompt offering the recommended
 * one. Every choice, and a click on the UnChange root, closes this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;

public class PanelSelectCamp : BasePanel
{
    private GameObject m_SRecommend; //求生 mtest
    private GameObject m_KRecommend; //杀手 mtest

    /// <summary>
    /// 服务器推荐的阵营  
    /// 1-杀手 2-求生
    /// </summary>
    private int mRecmdCamp;

    private string mMatchType = "";

    private GameObject mGoTipSurvivor;
    private GameObject mGoTipKiller;
    public PanelSelectCamp()
    {
        SetPanelPrefabPath("UI/Main/PanelSelectCamp");

        AddPreLoadRes("UI/Main/PanelSelectCamp", EResType.UI);

        AddPreLoadRes("Atlas/Main", EResType.Atlas);
    }

    public override void Init()
    {
        m_SRecommend = m_tran.Find("UnChange/btnSurvivor/Image").gameObject;
        m_KRecommend = m_tran.Find("UnChange/btnKiller/Image").gameObject;
        ExtendFuncHelper.TrySetActive(m_SRecommend, false);
        ExtendFuncHelper.TrySetActive(m_KRecommend, false);

        mGoTipSurvivor = m_tran.Find("UnChange/btnSurvivor/tip").gameObject;
        mGoTipKiller = m_tran.Find("UnChange/btnKiller/tip").gameObject;
        ExtendFuncHelper.TrySetActive(mGoTipSurvivor, false);
        ExtendFuncHelper.TrySetActive(mGoTipKiller, false);

               // Effects are attached to the tip objects once here, and the tips stay hidden until
               // a recommendation reply shows them.
               UIEffect.ShowEffect(mGoTipSurvivor.transform, "UI_zhishi", false);
               UIEffect.ShowEffect(mGoTipKiller.transform, "UI_zhishi", false);
    }

    public override void InitEvent()
    {
        // A click on the UnChange root closes the panel.
        UGUIClickHandler.Get(m_tran.Find("UnChange")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnSurvivor")).onPointerClick += OnClickBtnSurvivor;
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnKiller")).onPointerClick += OnClickBtnKiller;

        UGUIClickHandler.Get(m_tran.Find("UnChange/btnTutorial")).onPointerClick += OnClickBtnTutorial;
        UGUIClickHandler.Get(m_tran.Find("UnChange/btnCustom")).onPointerClick += OnClickBtnCustom;
    }

    public override void OnShow()
    {
        mMatchType = (string)m_params[0];
        // Reset to 0 so that, until the reply arrives, neither camp button shows the switch
        // prompt.
        mRecmdCamp = 0;
        NetLayer.Send(new tos_player_get_recommand_camp() { match_type = mMatchType });
        // PanelMain's battle and ranking tips are refreshed on both show and hide.
        var panelMain = UIManager.GetPanel<PanelMain>();
        if (panelMain != null)
            panelMain.UpdateBattleAndRankingTip();
    }

    public override void OnHide()
    {
        var panelMain = UIManager.GetPanel<PanelMain>();
        if (panelMain != null)
            panelMain.UpdateBattleAndRankingTip();
    }

    public override void OnDestroy()
    {
        
    }

    //选择求生
    private void OnClickBtnSurvivor(GameObject target, PointerEventData eventData)
    {
        //求生推荐时，直接跳过
        if (mRecmdCamp == (int)CAMP.Killer)
        {
            // Reached when Killer is recommended: the first callback opens the match room as
            // Killer, the second keeps Survivor.
            string _msg = "<size='21'>当前选择<size='22'><color='#ECDB42FF'>挑战者</color></size>阵营的玩家人数较多，预计匹配时间较长\n是否切换至<size='22'><color='#ECDB42FF'>馆长</color></size>阵营？</size>";
            UIManager.ShowTipPanel(_msg,
                () => UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Killer }, true, null), () => UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Survivor }, true, null), false, true);
        }
        else
            UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Survivor }, true);
        // The panel closes right away, without waiting for the prompt's answer, and the prompt's
        // callbacks open the match room on their own.
        HidePanel();
    }

    //选择杀手
    private void OnClickBtnKiller(GameObject target, PointerEventData eventData)
    {
        // Mirror of the survivor case: with Survivor recommended, the first callback opens the
        // match room as Survivor and the second keeps Killer.
        if (mRecmdCamp == (int)CAMP.Survivor)
        {
            string _msg = "<size='21'>当前选择<size='22'><color='#ECDB42FF'>馆长</color></size>阵营的玩家人数较多，预计匹配时间较长\n是否切换至<size='22'><color='#ECDB42FF'>挑战者</color></size>阵营？</size>";
            UIManager.ShowTipPanel(_msg,() => UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Survivor }, true),
                () => UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Killer }, true),false,true);
        }
        else
            UIManager.PopPanel<PanelMatchRoom>(new object[] { mMatchType, CAMP.Killer }, true);
        HidePanel();
    }

    //选择教程
    private void OnClickBtnTutorial(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelTutorial>();
        HidePanel();
    }

    //进入自定义房间界面
    private void OnClickBtnCustom(GameObject target, PointerEventData eventData)
    {
        CustomRoomModel.Instance.CreatRoom();
        HidePanel();
    }

    private void HandleProto(toc_player_get_recommand_camp proto)
    {
        mRecmdCamp = proto.camp;

        // Each marker shows only when its camp is the recommended one, so a camp value matching
        // neither hides both.
        ExtendFuncHelper.TrySetActive(m_SRecommend, mRecmdCamp == (int)Logic.CAMP.Survivor);
        ExtendFuncHelper.TrySetActive(m_KRecommend, mRecmdCamp == (int)Logic.CAMP.Killer);
        bool guiding = GuideManager.Instance.IsGuiding("chapter2-1");
        // Tip effects follow their markers but stay hidden while the chapter2-1 guide is running.
        ExtendFuncHelper.TrySetActive(mGoTipSurvivor, !guiding && m_SRecommend.activeSelf);
        ExtendFuncHelper.TrySetActive(mGoTipKiller, !guiding && m_KRecommend.activeSelf);
    }
}
