/*
 * Finishes when a credit-tip event arrives for the behaviour score named in the config body. The
 * listener lives from step start until the step is destroyed.
 */
using Logic;

internal class GuideWaitingBehaviorScore : Guide
{
    BehaviourScore mTargetBehaviour;
    public GuideWaitingBehaviorScore(int lineNum) : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        // The body must match a BehaviourScore member name exactly, otherwise Enum.Parse throws.
        mTargetBehaviour = (BehaviourScore) System.Enum.Parse(typeof(BehaviourScore), mCfg.Body);
        GameDispatcher.AddEventListener<BehaviourScoreStruct>("credit_tip_add", OnAddCreditTip);
    }

    private void OnAddCreditTip(BehaviourScoreStruct param)
    {
        if (param.cfgId == mTargetBehaviour)
        {
            FinishGuide();
        }
    }

    protected override void OnDestroyGuide()
    {
        GameDispatcher.RemoveEventListener<BehaviourScoreStruct>("credit_tip_add", OnAddCreditTip);
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
    }
}
