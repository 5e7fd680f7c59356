/*
 * Scales each child particle system's start size and start speed by its transform's lossy X scale,
 * using values recorded in Awake. Start applies this once. Setting m_update makes Update apply it
 * again on the next frame and clear the flag.
 */
using UnityEngine;

/// <summary>
/// 修改并自动更新粒子系统大小
/// </summary>
public class ParticleScaler : MonoBehaviour
{
    private class ScaleVo
    {
        public float startSize;
        public float startSpeed;
    }

    /// <summary>
    /// Original start values, parallel to m_psList by index.
    /// </summary>
    private ScaleVo[] m_startList;

    private ParticleSystem[] m_psList;
    public bool m_update = false;


    void Awake()
    {
        m_psList = GetComponentsInChildren<ParticleSystem>();
        m_startList = new ScaleVo[m_psList.Length];
        for (int i = 0; i < m_psList.Length; i++)
        {
            ScaleVo vo = new ScaleVo();
            vo.startSize = m_psList[i].startSize;
            vo.startSpeed = m_psList[i].startSpeed;
            m_startList[i] = vo;
        }
    }
    // Use this for initialization
    void Start()
    {
        UpdateScale();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_update)
        {
            m_update = false;
            UpdateScale();
        }
    }

    public void UpdateScale()
    {
        // Calls made before Awake find no list and return.
        if (m_psList == null)
        {
            return;
        }
        for (int i = 0; i < m_psList.Length; i++)
        {
            var t = m_psList[i].transform;
            var x = t.lossyScale.x;
            // Always multiplies the recorded originals, so repeated calls don't compound. A start
            // size of 2 under lossy X scale 0.5 stays 1 on every call.
            m_psList[i].startSize = m_startList[i].startSize * x;
            m_psList[i].startSpeed = m_startList[i].startSpeed * x;
        }
    }
}
