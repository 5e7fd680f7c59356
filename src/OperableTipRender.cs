/*
 * Shows the action name from a skill config and turns on one marker for the local player's role
 * and the config's input type.
 */
using Logic;
using UnityEngine.UI;
using UnityEngine;

internal class OperableTipRender : ItemRender
{
    private Text mTipText;
    private GameObject mKillerItemGo;
    private GameObject mKillerActorGo;
    private GameObject mSurvivorItemGo;
    private GameObject mSurvivorActorGo;

    public override void Awake()
    {
        mTipText = m_tran.Find("Text").GetComponent<Text>();
        mKillerItemGo = m_tran.Find("killerItem").gameObject;
        mKillerActorGo = m_tran.Find("killerActor").gameObject;
        mSurvivorItemGo = m_tran.Find("survivorItem").gameObject;
        mSurvivorActorGo = m_tran.Find("survivorActor").gameObject;
    }
    protected override void OnSetData(object data)
    {
        ConfigSkillCastLine config = data as ConfigSkillCastLine;
        // Any data that is not a ConfigSkillCastLine hides the whole tip.
        if (config == null)
        {
            gameObject.TrySetActive(false);
            return;
        }
        gameObject.TrySetActive(true);
        mTipText.text = config.ActionName;

        // With no game view or no local view actor, all four role markers are hidden but the text
        // stays.
        ViewActor actor = Driver.singleton.mViewGame != null ? Driver.singleton.mViewGame.MyViewActor : null;
        if (actor == null)
        {
            mKillerItemGo.TrySetActive(false);
            mKillerActorGo.TrySetActive(false);
            mSurvivorItemGo.TrySetActive(false);
            mSurvivorActorGo.TrySetActive(false);
            return;
        }
        bool isSurvivor = actor.IsSurvivor;
        bool isKiller = actor.IsKiller;
        // Each marker needs both its role and its input type, so an input type other than
        // OperateItem or OperateActor shows no marker.
        mKillerItemGo.TrySetActive(isKiller && config.InputType == InputType.OperateItem);
        mKillerActorGo.TrySetActive(isKiller && config.InputType == InputType.OperateActor);

        mSurvivorItemGo.TrySetActive(isSurvivor && config.InputType == InputType.OperateItem);
        mSurvivorActorGo.TrySetActive(isSurvivor && config.InputType == InputType.OperateActor);
    }
}
