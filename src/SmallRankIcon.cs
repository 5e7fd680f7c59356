/*
 * Shows a compact rank badge for a score: a background sprite from the rank row, plus either a
 * level sprite or a star for the top groups. Awake caches the three child parts that SetData fills
 * in.
 */
using UnityEngine;

public class SmallRankIcon : MonoBehaviour 
{
    private UnityEngine.UI.Image m_imgBg;
    private UnityEngine.UI.Image m_imgLevel;
    private GameObject m_imgStar;

    private void Awake()
    {
        m_imgBg = transform.Find("bg").GetComponent<UnityEngine.UI.Image>();
        m_imgLevel = transform.Find("level").GetComponent<UnityEngine.UI.Image>();
        m_imgStar = transform.Find("star").gameObject;
    }

    void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

    public void SetData(int score, bool isTop100)
    {
        // Awake is run here when SetData comes before Unity has awakened the component, e.g. on an
        // inactive object, so the cached parts are set.
        if (m_imgBg == null)
        {
            Awake();
        }
        ConfigRankLevelLine cfg = Logic.ConfigMgr.GetTextCfg<ConfigRankLevel>().GetLineByScore(score);
        // A score with no rank row leaves the icon unchanged.
        if (cfg != null)
        {
            // isTop100 swaps the row's background for the smallbadge_8 sprite; the level or star
            // choice still follows the score.
            ExtendFuncHelper.SetSprite(m_imgBg, ResourceManager.LoadSprite("MatchRank", isTop100 ? "smallbadge_8" : cfg.SmallRankIcon));
            m_imgBg.SetNativeSize();
            if (cfg.GroupId >= MatchRankModel.MaxRankLevel)
            {
                ExtendFuncHelper.TrySetActive(m_imgLevel.gameObject, false);
                ExtendFuncHelper.TrySetActive(m_imgStar, true);
            }
            else
            {
                ExtendFuncHelper.TrySetActive(m_imgLevel.gameObject, true);
                ExtendFuncHelper.TrySetActive(m_imgStar, false);
                ExtendFuncHelper.SetSprite(m_imgLevel, ResourceManager.LoadSprite("MatchRank", string.Format("level_{0}", cfg.GroupLevel)));
            }
            m_imgLevel.SetNativeSize();
        }
    }
}
