/*
 * Shows a post-match summary panel with three parts: a behaviour-score breakdown for whichever
 * side the viewing actor played, a result banner, and a reward section with coin, diamond, account
 * experience and hero proficiency. Init wraps three child objects in the nested SurvivorView,
 * KillerView and RewardView helpers, which find their widgets by fixed child paths. OnShow takes
 * two parameters, a killer list and the viewing actor, and fills the score view and banner through
 * UpdateView. Rewards arrive separately through UpdateReward with a settlement message. All bars
 * animate with DOTween over one second, and RewardView creates its level-up effects only when
 * first needed; OnHide hides them and OnDestroy destroys them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelPersonData : BasePanel
{
    /// <summary>
    /// Result banner. UpdateView swaps its sprite and then resizes it to the sprite's native size.
    /// </summary>
    private Image m_imgResult;
    /// <summary>
    /// The three rule buttons share OnClickBtnRule, which tells them apart by GameObject name, so
    /// these objects must keep their names.
    /// </summary>
    private Button m_btnSRule;
    private Button m_btnKRule;
    private Button m_btnRRule;

    #region 存活者

    private SurvivorView survivorView;

    /// <summary>
    /// Wraps the "survivorView" object. The constructor finds every widget by a fixed path, so a
    /// missing child makes Find return null and GetComponent throw a NullReferenceException.
    /// </summary>
    public class SurvivorView
    {
        private GameObject m_go;
        // 总分
        private Text m_totalScore;
        // 目标行为
        private Text m_targetScore;
        // 探索行为
        private Text m_exploreScore;
        // 合作行为
        private Text m_cooperationScore;
        // 勇士行为
        private Text m_braveScore;

        // 目标行为进度条
        private Image m_imgTarget;
        // 探索行为进度条
        private Image m_imgExplore;
        // 合作行为进度条
        private Image m_imgCooperation;
        // 勇士行为进度条
        private Image m_imgBrave;

        public SurvivorView(GameObject go)
        {
            m_go = go;
            Transform txform = go.transform;
            m_totalScore       = txform.Find("totalScore").GetComponent<Text>();
            m_targetScore      = txform.Find("Target/Text").GetComponent<Text>();
            m_exploreScore     = txform.Find("Explore/Text").GetComponent<Text>();
            m_cooperationScore = txform.Find("Cooperation/Text").GetComponent<Text>();
            m_braveScore       = txform.Find("Brave/Text").GetComponent<Text>();
            m_imgTarget        = txform.Find("Target/progressBar").GetComponent<Image>();
            m_imgExplore       = txform.Find("Explore/progressBar").GetComponent<Image>();
            m_imgCooperation   = txform.Find("Cooperation/progressBar").GetComponent<Image>();
            m_imgBrave         = txform.Find("Brave/progressBar").GetComponent<Image>();
        }

        /// <summary>
        /// Skips the call when the root object reference is null.
        /// </summary>
        public void SetActive(bool active)
        {
            if (m_go != null)
                m_go.TrySetActive(active);
        }

        /// <summary>
        /// 设置数值
        /// </summary>
        /// <param name="totalScore">总分</param>
        /// <param name="typeScore">数组索引从0位置开始，第0位写0</param>
        public void SetValue(int totalScore, int[] typeScore)
        {
            // The configured maximum for each category is the divisor when the fill ratio is
            // computed below.
            ConfigBehaviorScore beCfg = ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
            int maxTargetScore       = beCfg.GetTypeMaxScore(BehaviourScoreType.Order);
            int maxExploreScore      = beCfg.GetTypeMaxScore(BehaviourScoreType.Exploration);
            int maxCooperationScore  = beCfg.GetTypeMaxScore(BehaviourScoreType.Assistance);
            int maxBraveScore        = beCfg.GetTypeMaxScore(BehaviourScoreType.Courage);

            // Only slots 1 to 4 are read here, so the array needs at least five entries.
            // KillerView reads slots 5 to 8 of the same kind of array, so an array used for both
            // needs nine.
            int targetScore       = typeScore[1];
            int exploreScore      = typeScore[2];
            int cooperationScore  = typeScore[3];
            int braveScore        = typeScore[4];

            //数值
            m_totalScore.text       = totalScore.ToString();
            m_targetScore.text      = targetScore.ToString();
            m_exploreScore.text     = exploreScore.ToString();
            m_cooperationScore.text = cooperationScore.ToString();
            m_braveScore.text       = braveScore.ToString();
            //进度条
            UpdateProBar(m_imgTarget, (targetScore + 0f) / maxTargetScore);
            UpdateProBar(m_imgExplore, (exploreScore + 0f) / maxExploreScore);
            UpdateProBar(m_imgCooperation, (cooperationScore + 0f) / maxCooperationScore);
            UpdateProBar(m_imgBrave, (braveScore + 0f) / maxBraveScore);
        }

        /// <summary>
        /// Tweens fillAmount from 0 to newValue over one second. The captured local oldValue acts
        /// as the tweened value, so each call starts from an empty bar whatever the image currently
        /// shows.
        /// </summary>
        private void UpdateProBar(Image img, float newValue = 0f)
        {
            float duration = 1f;
            float oldValue = 0f;
            DOTween.To(() => oldValue, x =>
            {
                oldValue       = x;
                img.fillAmount = oldValue;
            }, newValue, duration);
        }
    }

    #endregion

    #region 馆长

    private KillerView killerView;

    /// <summary>
    /// Same layout as SurvivorView, built over the "killerView" object with Cruel, Break, Hunt and
    /// Kill children and the same fixed-path lookups.
    /// </summary>
    public class KillerView
    {
        private GameObject m_go;
        // 总分
        private Text m_totalScore;
        // 残忍行为
        private Text m_cruelScore;
        // 突破行为
        private Text m_breakScore;
        // 狩猎行为
        private Text m_huntScore;
        // 处刑行为
        private Text m_killScore;

        // 残忍行为进度条
        private Image m_imgCruel;
        // 突破行为进度条
        private Image m_imgBreak;
        // 狩猎行为进度条
        private Image m_imgHunt;
        // 处刑行为进度条
        private Image m_imgKill;

        public KillerView(GameObject go)
        {
            m_go = go;
            Transform txform  = go.transform;
            m_totalScore = txform.Find("totalScore").GetComponent<Text>();
            m_cruelScore = txform.Find("Cruel/Text").GetComponent<Text>();
            m_breakScore = txform.Find("Break/Text").GetComponent<Text>();
            m_huntScore  = txform.Find("Hunt/Text").GetComponent<Text>();
            m_killScore  = txform.Find("Kill/Text").GetComponent<Text>();
            m_imgCruel   = txform.Find("Cruel/progressBar").GetComponent<Image>();
            m_imgBreak   = txform.Find("Break/progressBar").GetComponent<Image>();
            m_imgHunt    = txform.Find("Hunt/progressBar").GetComponent<Image>();
            m_imgKill    = txform.Find("Kill/progressBar").GetComponent<Image>();
        }

        public void SetActive(bool active)
        {
            if (m_go != null)
                m_go.TrySetActive(active);
        }

        /// <summary>
        /// 设置数值
        /// </summary>
        /// <param name="totalScore">总分</param>
        /// <param name="typeScore">数组索引从0位置开始，第0位写0</param>
        public void SetValue(int totalScore, int[] typeScore)
        {
            ConfigBehaviorScore beCfg = ConfigMgr.GetTextCfg<ConfigBehaviorScore>();
            int maxCruelScore  = beCfg.GetTypeMaxScore(BehaviourScoreType.Brutaity);
            int maxBreakScore  = beCfg.GetTypeMaxScore(BehaviourScoreType.Break);
            int maxHuntScore   = beCfg.GetTypeMaxScore(BehaviourScoreType.Hunter);
            int maxKillScore   = beCfg.GetTypeMaxScore(BehaviourScoreType.Sacrifice);

            // Killer categories use slots 5 to 8 of the score array. Slots 1 to 4 belong to the
            // survivor categories.
            int cruelScore = typeScore[5];
            int breakScore = typeScore[6];
            int huntScore  = typeScore[7];
            int killScore  = typeScore[8];

            //数值
            m_totalScore.text = totalScore.ToString();
            m_cruelScore.text = cruelScore.ToString();
            m_breakScore.text = breakScore.ToString();
            m_huntScore.text  = huntScore.ToString();
            m_killScore.text  = killScore.ToString();
            //进度条
            UpdateProBar(m_imgCruel, (cruelScore + 0f) / maxCruelScore);
            UpdateProBar(m_imgBreak, (breakScore + 0f) / maxBreakScore);
            UpdateProBar(m_imgHunt, (huntScore + 0f) / maxHuntScore);
            UpdateProBar(m_imgKill, (killScore + 0f) / maxKillScore);
        }

        /// <summary>
        /// Same as SurvivorView.UpdateProBar: a one-second fill from 0 to the target ratio.
        /// </summary>
        private void UpdateProBar(Image img, float newValue = 0f)
        {
            float duration = 1f;
            float oldValue = 0f;
            DOTween.To(() => oldValue, x =>
            {
                oldValue       = x;
                img.fillAmount = oldValue;
            }, newValue, duration);
        }
    }

    #endregion

    #region 奖励

    private RewardView rewardView;

    /// <summary>
    /// Fills the reward section from a fight settlement message. It stays hidden from construction
    /// until SetValue runs.
    /// </summary>
    public class RewardView
    {
        private Text m_txtGold;
        private Text m_txtExp;
        private Text m_txtDiamond;

        private LevelIcon m_levelIcon;
        private Text      m_txtLvl;
        private Text      m_expProgress;
        private Text      m_expIncrease;

        private RectTransform m_expBar;
        private RectTransform m_expFill;

        private GameObject mGoExpEffect;
        private UIEffect   mExpEffect;

        /// <summary>
        /// Current fill fraction of the experience bar, kept between 0 and 1 by ExpBar.
        /// </summary>
        private float mExpValue;

        /// <summary>
        /// The setter clamps values to [0,1] and snaps anything below 1e-05 to 0. It then slides
        /// the Fill child to width × fraction instead of scaling it. For example, a bar 400 wide at
        /// 0.25 puts Fill at x = 100.
        /// </summary>
        private float ExpBar
        {
            get { return mExpValue; }
            set
            {
                if (value > 1f)
                    value = 1f;
                if (value < 1e-05f)
                    value = 0f;

                mExpValue = value;
                Vector3 pos = m_expFill.localPosition;
                pos.x              = m_expBar.sizeDelta.x * mExpValue;
                m_expFill.localPosition = pos;
            }
        }

        private Image m_imgHero;
        private Text  m_txtHeroLvl;
        private Text  m_proProgress;
        private Text  m_proIncrease;

        private RectTransform m_proBar;
        private RectTransform m_proFill;

        private GameObject m_goUpgrade;
        private GameObject mGoProEffect;
        private UIEffect   mProEffect;

        private float mProValue;

        /// <summary>
        /// Same clamping and sliding as ExpBar, applied to the proficiency bar and its Fill child.
        /// </summary>
        private float ProBar
        {
            get { return mProValue; }
            set
            {
                if (value > 1f)
                    value = 1f;
                if (value < 1e-05f)
                    value = 0f;

                mProValue = value;
                Vector3 pos = m_proFill.localPosition;
                pos.x             = m_proBar.sizeDelta.x * mProValue;
                m_proFill.localPosition = pos;
            }
        }

        /// <summary>
        /// Percentage labels for the coin, experience and proficiency bonuses. Their parent badges
        /// below are shown only when the matching bonus is non-zero.
        /// </summary>
        private Text m_txtBuffCoin;
        private Text m_txtBuffExp;
        private Text m_txtBuffPro;

        private GameObject m_buffCoin;
        private GameObject m_buffExp;
        private GameObject m_buffPro;

        private GameObject m_goReward;

        public RewardView(GameObject go)
        {
            m_goReward = go;
            Transform txform = go.transform;
            m_txtGold        = txform.Find("Gold/Num").GetComponent<Text>();
            m_txtDiamond     = txform.Find("Diamond/Num").GetComponent<Text>();
            
            m_txtLvl          = txform.Find("Exp/txtLvl").GetComponent<Text>();
            // Adds a new LevelIcon component to the object rather than fetching an existing one,
            // so this runs once per RewardView construction.
            m_levelIcon       = txform.Find("Exp/LevelIcon").gameObject.AddComponent<LevelIcon>();
            m_expProgress     = txform.Find("Exp/txtProgress").GetComponent<Text>();
            m_expIncrease     = txform.Find("Exp/txtIncrease/Text").GetComponent<Text>();
            m_expBar          = txform.Find("Exp/ExpBar").GetComponent<RectTransform>();
            m_expFill         = txform.Find("Exp/ExpBar/Fill").GetComponent<RectTransform>();
            // These objects only anchor the effects. The UIEffect instances are created on the
            // first level-up animation.
            mGoExpEffect       = txform.Find("Exp/ExpBar/effect").gameObject;
            
            m_imgHero     = txform.Find("Pro/imgHero").GetComponent<Image>();
            m_txtHeroLvl  = txform.Find("Pro/txtHeroLvl").GetComponent<Text>();
            m_proProgress = txform.Find("Pro/txtProgress").GetComponent<Text>();
            m_proIncrease = txform.Find("Pro/txtIncrease").GetComponent<Text>();
            m_proBar      = txform.Find("Pro/ProBar").GetComponent<RectTransform>();
            m_proFill     = txform.Find("Pro/ProBar/Fill").GetComponent<RectTransform>();
            m_goUpgrade   = txform.Find("Pro/imgHero/Upgrade").gameObject;
            mGoProEffect   = txform.Find("Pro/ProBar/effect").gameObject;

            m_txtBuffCoin = txform.Find("Gold/Num/Buff/txtBuff").GetComponent<Text>();
            m_txtBuffExp = txform.Find("Exp/txtIncrease/Text/Buff/txtBuff").GetComponent<Text>();
            m_txtBuffPro = txform.Find("Pro/txtIncrease/Buff/txtBuff").GetComponent<Text>();

            m_buffCoin = txform.Find("Gold/Num/Buff").gameObject;
            m_buffExp = txform.Find("Exp/txtIncrease/Text/Buff").gameObject;
            m_buffPro = txform.Find("Pro/txtIncrease/Buff").gameObject;
            SetActive(false);
        }

        /// <summary>
        /// Sets the plain numbers, runs the experience and proficiency bar animations, sets the
        /// bonus badges, and only then reveals the reward root.
        /// </summary>
        internal void SetValue(toc_fight_settle proto)
        {
            m_txtGold.text    = proto.coin.ToString();
            m_txtDiamond.text = proto.diamond.ToString();

            // These "+N" texts may be replaced by the full-level text inside UpdateRoleLv or
            // UpdateHeroLv, because those methods run afterwards.
            m_expIncrease.text  = string.Format("+{0}", proto.exp);
            m_proIncrease.text  = string.Format("+{0}", proto.degree);
            //级数
            UpdateRoleLv(proto);
            //热气球级数
            UpdateHeroLv(proto);

            //加成
           m_txtBuffCoin.text =  string.Format("+{0}%", proto.buffCoin * 100);
           // Bonus values are multiplied by 100 for display, so a bonus of 0.5 shows as "+50%".
           m_txtBuffExp.text = string.Format("+{0}%", proto.buffExp * 100);
            m_txtBuffPro.text = string.Format("+{0}%", proto.buffDegree * 100);

            // A badge is hidden only when its bonus is exactly zero.
            m_buffCoin.TrySetActive(proto.buffCoin == 0 ? false : true);
            m_buffExp.TrySetActive(proto.buffExp == 0 ? false : true);
            m_buffPro.TrySetActive(proto.buffDegree == 0 ? false : true);

            SetActive(true);
        }

        /// <summary>
        /// Looks up the config lines for the old and new account levels. If either is missing, it
        /// returns before touching the text or the bar. Each bar fraction is exp divided by that
        /// level's NeedExp.
        /// </summary>
        private void UpdateRoleLv(toc_fight_settle proto)
        {
            ConfigRoleLevelLine oldRoleLvLine = null, newRoleLvLine = null;
            ConfigRoleLevel     cfg           = ConfigMgr.GetTextCfg<ConfigRoleLevel>();
            cfg.TryGet(proto.old_level, out oldRoleLvLine);
            cfg.TryGet(proto.new_level, out newRoleLvLine);
            if (oldRoleLvLine == null || newRoleLvLine == null)
                return;

            float oldValue    = (float) proto.old_exp / oldRoleLvLine.NeedExp;
            float newValue    = (float) proto.new_exp / newRoleLvLine.NeedExp;
            bool  hasLevelUp  = proto.old_level < proto.new_level;
            // Experience that reaches the new level's NeedExp is treated as the top level. Below
            // that point the value would have rolled into the next level.
            bool  isMaxLevel  = proto.new_exp >= newRoleLvLine.NeedExp;
            float mDuration   = 1f;

            m_txtLvl.text = string.Format("Lv.{0}", proto.new_level);
            m_levelIcon.SetData(proto.new_level);
            // Exactly one of the plain level text and the level icon is shown: the text when the
            // level's Ribbon is empty, the icon otherwise.
            m_txtLvl.gameObject.TrySetActive(ExtendFuncHelper.IsNullOrEmpty(newRoleLvLine.Ribbon));
            m_levelIcon.gameObject.TrySetActive(!ExtendFuncHelper.IsNullOrEmpty(newRoleLvLine.Ribbon));
            m_expProgress.text = string.Format("{0:D}/{1:D}", proto.new_exp, newRoleLvLine.NeedExp);

            if (hasLevelUp)
            {
                // Splits the one-second animation in proportion to distance travelled: the rest of
                // the old bar plus the new fill. For example, old 0.6 and new 0.2 give 0.4 / 0.6 ≈
                // 0.67 s to fill up, then ≈ 0.33 s from 0 to 0.2. Only one wrap is animated,
                // however many levels were gained.
                float mOldTime = mDuration * (1f - oldValue) / ((1f - oldValue) + newValue);
                // The first leg runs to a full bar. Its OnComplete starts the second leg from zero
                // and plays the level-up effect.
                DOTween.To(() => oldValue, x =>
                {
                    oldValue = x;
                    ExpBar   = oldValue;
                }, 1, mOldTime).OnComplete(() =>
                {
                    DOTween.To(() => 0f, x =>
                    {
                        oldValue = x;
                        ExpBar   = oldValue;
                    }, newValue, mDuration - mOldTime);

                    // The effect is created on the first level-up and reused after that.
                    if (mExpEffect == null)
                    {
                        mExpEffect = UIEffect.ShowEffect(mGoExpEffect.transform, "UI_jingyan", Vector3.zero);
                    }
                    mExpEffect.Play();
                });
            }
            else
            {
                DOTween.To(() => oldValue, x =>
                {
                    oldValue = x;
                    ExpBar   = oldValue;
                }, newValue, mDuration);
            }
            
            // At the top level the bar is set full and the increase label is replaced by the
            // full-level text.
            if (isMaxLevel)
            {
                ExpBar = 1f;
                m_expIncrease.text = "已满级";
            }
        }

        /// <summary>
        /// Sets the hero icon first. A missing icon sprite is logged as an error, while a missing
        /// hero item line skips the icon without logging.
        /// </summary>
        private void UpdateHeroLv(toc_fight_settle proto)
        {
            //图标
            ConfigItemHeroLine line = ItemDataManager.GetHeroItemLine(proto.heroid);
            if (line != null)
            {
                Sprite spr = ResourceManager.LoadIcon(line.Icon);
                if (spr != null)
                {
                    ExtendFuncHelper.SetSprite(m_imgHero, spr);
                    m_imgHero.SetNativeSize();
                }
                else
                {
                    Logger.Error("[ConfigItemHero]找不到Id: {0}对应的Icon: {1}", line.Id, line.Icon);
                }
            }

            float oldValue   = 0;
            float newValue   = 0;
            bool  hasLevelUp = false;
            bool  isMaxLevel = false;

            // With no actor line the method returns after the icon step, which leaves the
            // proficiency text and bar unchanged.
            ConfigActorLine actorLine = ConfigMgr.GetTextCfg<ConfigActor>()[proto.heroid];
            if (actorLine == null)
                return;
            // Camp 1 selects the killer proficiency table; any other camp uses the survivor table.
            // Both branches compute the same fractions and flags.
            bool isKiller = actorLine.Camp == 1;
            if (isKiller)
            {
                // Lines are keyed by both hero id and level. A missing old or new line returns
                // before anything is animated.
                ConfigLevelKillerLine oldHLine = ConfigMgr.GetTextCfg<ConfigLevelKiller>().GetLine(proto.heroid, proto.hero_old_level);
                ConfigLevelKillerLine newHLine = ConfigMgr.GetTextCfg<ConfigLevelKiller>().GetLine(proto.heroid, proto.hero_new_level);
                if (oldHLine == null || newHLine == null)
                    return;
                oldValue = (float) proto.hero_old_degree / oldHLine.NeedExp;
                newValue = (float) proto.hero_new_degree / newHLine.NeedExp;
                hasLevelUp = proto.hero_old_level < proto.hero_new_level;
                isMaxLevel = proto.hero_new_degree >= newHLine.NeedExp;

                m_proProgress.text = string.Format("{0:D}/{1:D}", proto.hero_new_degree, newHLine.NeedExp);
            }
            else
            {
                ConfigLevelSurvivorLine oldHLine = ConfigMgr.GetTextCfg<ConfigLevelSurvivor>().GetLine(proto.heroid, proto.hero_old_level);
                ConfigLevelSurvivorLine newHLine = ConfigMgr.GetTextCfg<ConfigLevelSurvivor>().GetLine(proto.heroid, proto.hero_new_level);
                if (oldHLine == null || newHLine == null)
                    return;
                oldValue = (float) proto.hero_old_degree / oldHLine.NeedExp;
                newValue = (float) proto.hero_new_degree / newHLine.NeedExp;
                hasLevelUp = proto.hero_old_level < proto.hero_new_level;
                isMaxLevel = proto.hero_new_degree >= newHLine.NeedExp;

                m_proProgress.text = string.Format("{0:D}/{1:D}", proto.hero_new_degree, newHLine.NeedExp);
            }

            float mDuration = 1f;
            m_txtHeroLvl.text = string.Format("熟练度Lv.{0}", proto.hero_new_level);
            if (hasLevelUp)
            {
                // Same proportional split as in UpdateRoleLv, applied to the proficiency bar.
                float mOldTime = mDuration * (1f - oldValue) / ((1f - oldValue) + newValue);
                DOTween.To(() => oldValue, x =>
                {
                    oldValue = x;
                    ProBar   = oldValue;
                }, 1, mOldTime).OnComplete(() =>
                {
                    // The second leg restarts from an empty bar, shows the new-level fraction, and
                    // plays the proficiency effect.
                    DOTween.To(()=>0, x =>
                    {
                        oldValue = x;
                        ProBar   = oldValue;
                    }, newValue, mDuration - mOldTime);

                    if (mProEffect == null)
                    {
                        mProEffect = UIEffect.ShowEffect(mGoProEffect.transform, "UI_jingyan", Vector3.zero);
                    }
                    mProEffect.Play();
                });
            }
            else
            {
                DOTween.To(()=>oldValue, x =>
                {
                    oldValue = x;
                    ProBar = oldValue;
                }, newValue, mDuration);
            }
            if (isMaxLevel)
            {
                ProBar = 1f;
                m_proIncrease.text = "已满级";
            }
            // The upgrade marker shows only when the hero level went up and has not reached the
            // top.
            m_goUpgrade.TrySetActive(hasLevelUp && !isMaxLevel);
        }

        /// <summary>
        /// Toggles the whole reward root. The constructor calls it to hide the root and SetValue
        /// calls it to show it.
        /// </summary>
        private void SetActive(bool active)
        {
            if (m_goReward != null)
                m_goReward.TrySetActive(active);
        }

        /// <summary>
        /// Called from the panel's OnHide. Either effect is still null if no level-up animation has
        /// run.
        /// </summary>
        public void HideEffect()
        {
            if (mExpEffect != null)
                mExpEffect.Hide();
            if (mProEffect != null)
                mProEffect.Hide();
        }

        /// <summary>
        /// Called from the panel's OnDestroy, with the same null checks.
        /// </summary>
        public void DestroyEffect()
        {
            if (mExpEffect != null)
                mExpEffect.Destroy();
            if (mProEffect != null)
                mProEffect.Destroy();
        }
    }

    #endregion

    /// <summary>
    /// Registers the prefab path that the base panel uses to load this panel's view.
    /// </summary>
    public PanelPersonData()
    {
        SetPanelPrefabPath("Center/PersonDataView");
    }

    /// <summary>
    /// Set by the first OnShow that fills the views, so later shows that carry parameters leave the
    /// views as they are. Init resets it.
    /// </summary>
    private bool showFlag = false;//防止每次返回主场景的时候，都自动弹出
    /// <summary>
    /// Builds the three helper views. They must exist before OnShow or UpdateReward run, and
    /// rewardView starts hidden.
    /// </summary>
    public override void Init()
    {
        m_imgResult = m_tran.Find("imgResult").GetComponent<Image>();

        m_btnSRule  = m_tran.Find("survivorView/btnSRule").GetComponent<Button>();
        m_btnKRule  = m_tran.Find("killerView/btnKRule").GetComponent<Button>();
        m_btnRRule  = m_tran.Find("rewardView/btnRRule").GetComponent<Button>();

        survivorView = new SurvivorView(m_tran.Find("survivorView").gameObject);
        killerView   = new KillerView(m_tran.Find("killerView").gameObject);
        rewardView   = new RewardView(m_tran.Find("rewardView").gameObject);

        showFlag = false;
    }

    /// <summary>
    /// All three buttons share one click handler, which dispatches on the clicked object's name.
    /// </summary>
    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnSRule, true).onPointerClick += OnClickBtnRule;
        UGUIClickHandler.Get(m_btnKRule, true).onPointerClick += OnClickBtnRule;
        UGUIClickHandler.Get(m_btnRRule, true).onPointerClick += OnClickBtnRule;
    }

    public override void OnShow()
    {
        // Needs at least two parameters: slot 0 holds the killer list and slot 1 the viewing
        // actor. The as casts yield null if those slots hold other types.
        if (HasParams(1))
        {
            if(m_params.Length < 2 || showFlag)
            {
                return;
            }
            showFlag = true;
            UpdateView(m_params[0] as List<Killer>, m_params[1] as ViewActor);
        }
    }

    /// <summary>
    /// Hides any level-up effects that are playing so they do not stay visible after the panel
    /// closes.
    /// </summary>
    public override void OnHide()
    {
        if (rewardView != null)
        {
            rewardView.HideEffect();
        }
    }

    public override void OnDestroy()
    {
        if (rewardView != null)
        {
            rewardView.DestroyEffect();
        }
    }


    #region 事件处理

    /// <summary>
    /// Both score-rule buttons open the "BehaveScore" rule text and the reward button opens
    /// "FightReward". A literal backslash-n in the config content becomes a real newline. Any other
    /// name shows the not-yet-open tip.
    /// </summary>
    private void OnClickBtnRule(GameObject target, PointerEventData eventData)
    {
        if (target.name == "btnSRule" || target.name == "btnKRule")
        {
            ConfigRuleIntroLine line;
            if (ConfigMgr.GetTextCfg<ConfigRuleIntro>().TryGet("BehaveScore", out line))
            {
                UIManager.ShowRuleIntro(line.Title, line.Content.Replace("\\n","\n"), line.LeftAlign, line.CanScroll);
            }
        }
        else if (target.name == "btnRRule")
        {
            ConfigRuleIntroLine line;
            if (ConfigMgr.GetTextCfg<ConfigRuleIntro>().TryGet("FightReward", out line))
            {
                UIManager.ShowRuleIntro(line.Title, line.Content.Replace("\\n", "\n"), line.LeftAlign, line.CanScroll);
            }
        }
        else
        {
            TipsManager.Instance.showTips("暂未开放 敬请期待");
        }
    }

    #endregion


    #region 界面显示
    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="viewKillers">本次战斗参与的馆长</param>
    /// <param name="viewActor">本次战斗执行视野者</param>
    private void UpdateView(List<Killer> viewKillers, ViewActor viewActor)
    {
        // For the killer side, the score view is filled from the viewing killer's own scores,
        // while the banner depends on the whole team's kills.
        if (viewActor.IsKiller)
        {
            //馆长
            ViewKiller actor = viewActor as ViewKiller;
            survivorView.SetActive(false);
            killerView.SetActive(true);
            killerView.SetValue(actor.Killer.TotalScore, actor.Killer.TypeScore);

            // Kills are summed over every killer in viewKillers. A total of 2 or less shows
            // defeat, 3 or 4 victory, and 5 or more excellent; for example, kills of 1 and 2 total
            // 3 and show victory.
            int totalKills = 0;
            for (int i = 0; i < viewKillers.Count; i++)
            {
                totalKills += viewKillers[i].KillNum;
            }

            if (totalKills <= 2)
            {
                ExtendFuncHelper.SetSprite(m_imgResult,ResourceManager.LoadBalance("challenge_defeat"));
            }
            else if (totalKills <= 4)
            {
                ExtendFuncHelper.SetSprite(m_imgResult, ResourceManager.LoadBalance("challenge_victory"));
            }
            else
            {
                ExtendFuncHelper.SetSprite(m_imgResult, ResourceManager.LoadBalance("challenge_excellent"));
            }

        }
        else if (viewActor.IsSurvivor)
        {
            //挑战者
            survivorView.SetActive(true);
            killerView.SetActive(false);

            ViewSurvivor actor = viewActor as ViewSurvivor;
            survivorView.SetValue(actor.Survivor.TotalScore, actor.Survivor.TypeScore);

            // A survivor gets the victory banner only with Escaped status. Every other status
            // shows defeat.
            if(actor.Survivor.Status == SurvivorStatus.Escaped)
            {
                ExtendFuncHelper.SetSprite(m_imgResult, ResourceManager.LoadBalance("challenge_victory"));
            }
            else
            {
                ExtendFuncHelper.SetSprite(m_imgResult, ResourceManager.LoadBalance("challenge_defeat"));
            }
        }
        else
        {
            // An actor on neither side hides both score views and throws before the banner is
            // resized.
            survivorView.SetActive(false);
            killerView.SetActive(false);
            throw new Exception("游戏角色既非挑战者，也非馆长");
        }

        // Applies the new sprite's native size to the banner after either branch has set it.
        m_imgResult.SetNativeSize();
    }

    /// <summary>
    /// Runs independently of OnShow. It returns silently when the message is null or Init has not
    /// yet created rewardView.
    /// </summary>
    internal void UpdateReward(toc_fight_settle proto)
    {
        if(proto == null || rewardView == null)
        {
            return;
        }
        rewardView.SetValue(proto);
    }

    #endregion
}
