/*
 * Drives one HUD skill button from a skill config and an actor: it wires pointer down/up to the
 * game input, sets up the icon and visibility when data is assigned, and refreshes the cooldown,
 * energy, count and disabled mask on each UpdateSlow. SetActor must be called before OnSetData,
 * since OnSetData reads the actor's role and skill state. UpdateSlow stores the mask state, which
 * the pointer-down handler reads to decide whether to show the disable tip.
 */
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// For HUD Render
internal class ItemSkillRender
{
    private Transform mTran;
    /// <summary>
    /// The -999 start value makes the first UpdateSlow write the count text unless the actor
    /// reports exactly -999.
    /// </summary>
    private int mLastCount = -999;
    private string mLastSkillSpriteName;
    private Button mBtnSkill;
    private Image mImgSkill;
    private Image mImgSkillMask;
    private Text mTxtSkillCd;
    private GameObject mGoEnergy;
    private Image mImgEnergy;
    private GameObject mGoCount;
    private Text mTxtCount;
    private ConfigSkillCastLine mCfg;
    /// <summary>
    /// Mask state from the last UpdateSlow; it is false until the first update runs.
    /// </summary>
    private bool mLastMaskEnable;
    private IActor mActor;

    private bool mCanOperate;

    public ItemSkillRender(Transform tran){
        mTran = tran;
        mBtnSkill = mTran.Find("Item").GetComponent<Button> ();
        mImgSkill = mTran.Find ("Item/Image").GetComponent<Image> ();
        mImgSkillMask = mTran.Find ("Item/imgMask").GetComponent<Image> ();
        mTxtSkillCd = mTran.Find ("Item/Text").GetComponent<Text> ();

        mGoEnergy = mTran.Find ("Item/imgEnergyBg").gameObject;
        mImgEnergy = mTran.Find ("Item/imgEnergyBg/Image").GetComponent<Image>();
        mGoCount = mTran.Find ("Item/imgCount") .gameObject;
        mTxtCount =   mTran.Find ("Item/imgCount/Text") .GetComponent<Text>();

        // A masked press still forwards button-down to the input; it only adds the disable-tip
        // event first.
        UGUIUpDownHandler.Get (mBtnSkill).onPointerDown += delegate(GameObject arg1, PointerEventData arg2) {
            if (mCfg == null)return;
            if (mLastMaskEnable) {
                GameDispatcher.Dispatch("skill_disable_tip", mCfg.DisableTip);
            }
            Driver.singleton.mViewGame.Input.SetButtonDown(mCfg.InputType);
        };
        UGUIUpDownHandler.Get (mBtnSkill).onPointerUp += delegate(GameObject arg1, PointerEventData arg2) {
            if (mCfg == null)return;
            Driver.singleton.mViewGame.Input.SetButtonUp(mCfg.InputType);
        };
    }
    public void SetActor(IActor actor){
        mActor = actor;
    }
    public void SetCanOperate( bool can){
        mCanOperate = can;
    }
    /// <summary>
    /// A null cfg hides the button and stops UpdateSlow, and the pointer handlers then ignore
    /// presses.
    /// </summary>
    public void OnSetData(ConfigSkillCastLine cfg){
        mCfg = cfg;
        mBtnSkill.gameObject.TrySetActive (cfg != null);
        if (cfg == null)return;
        string skillSpriteName = mActor.IsKiller? cfg.IconKiller : cfg.IconSurvivor;
        // The sprite is reloaded only when the icon name changes, for example after the actor
        // switches between killer and survivor.
        if (mLastSkillSpriteName != skillSpriteName) {
            mLastSkillSpriteName = skillSpriteName;
            mImgSkill.SetSprite (ResourceManager.LoadSprite ("SkillIcon", skillSpriteName), ""); 
            mImgSkill.SetNativeSize ();
        }

        float remainEnergy = (float)mActor.SkillRemainEnergy(cfg.Id);
        int remainCount = mActor.SkillRemainCount(cfg.Id);
        // The button is hidden when a configured energy pool is empty or a configured count is
        // used up; cfg.Count 0 means no count limit, so remainCount is ignored.
        if ((cfg.Energy != null && cfg.Energy.max > 0 && remainEnergy == 0) || (cfg.Count > 0 && remainCount == 0)) {
            mBtnSkill.gameObject.TrySetActive(false);
        }

        mGoEnergy.TrySetActive (cfg.Energy != null && cfg.Energy.max > 0);
        mGoCount.TrySetActive (cfg.Count > 0);
    }
    public void UpdateSlow(){
        // A hidden button skips all refreshing, so its mask and texts keep their last values.
        if (mCfg == null || !mBtnSkill.gameObject.activeSelf)return;
        float remainCD = (float)(mActor.SkillRemainCDTime(mCfg.Id));
        if (remainCD == 0) {
            mTxtSkillCd.enabled = false;
        } else {
            mTxtSkillCd.enabled = true;
            // Rounds up so the text never shows 0 while time remains: 2.3 seconds shows "3".
            mTxtSkillCd.text = Mathf.CeilToInt (remainCD).ToString ();
        }

        float remainEnergy = (float)mActor.SkillRemainEnergy(mCfg.Id);
        float percent = 0;
        if (mCfg.Energy == null || mCfg.Energy.max == 0) {
            percent = 0;
        } else {
            // For example, remainEnergy 30 with max 120 gives a fill of 0.25.
            percent = remainEnergy / (float)mCfg.Energy.max;
        }
        if (percent != mImgEnergy.fillAmount) {
            mImgEnergy.fillAmount = percent;
        }

        int remainCount = mActor.SkillRemainCount(mCfg.Id);
        if (remainCount != mLastCount) {
            mLastCount = remainCount;
            mTxtCount.text = remainCount.ToString ();
        }
            
        // The mask comes off only when every condition holds; with no Energy config the energy
        // check passes, and with Count 0 the count check passes.
        if (mCanOperate && remainCD == 0 && (mCfg.Energy == null || remainEnergy >= mCfg.Energy.cost)
            && (mCfg.Count == 0 || remainCount > 0)) {
            mImgSkillMask.enabled = false;
        } else {
            mImgSkillMask.enabled = true;
        }

        // The effect plays only on the frame the mask turns off.
        if (mLastMaskEnable && !mImgSkillMask.enabled) {
            UIEffect.ShowEffectAfter (mBtnSkill.transform, "UI_button1");
        }
        mLastMaskEnable = mImgSkillMask.enabled;
    }
    public void SetBtnActive(bool isActive){
        mBtnSkill.gameObject.TrySetActive (isActive);
    }

}
