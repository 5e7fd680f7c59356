/*
 * Shows or hides named children of the battle panel, retrying about once a second until that panel
 * exists, then finishes.
 */
using UnityEngine;
using System;
using Logic;
using UnityEngine.UI;

/// <summary>
/// 设置战斗场景UI是否激活
/// </summary>
class GuideBattleUIActive : Guide
{
    private string[] mPaths;
    private bool mValue;

    public GuideBattleUIActive(int lineNum)
        : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        // Body is "flag,path,path...". The first field is parsed as the bool to apply, and the
        // rest are child paths under the panel; for example, "false,Top/Map" hides Top/Map.
        mPaths = mCfg.Body.Split(',');
        mValue = bool.Parse(mPaths[0]);
        Do();
    }

    private void Do()
    {
        PanelBattle mPanelBattle = UIManager.GetPanel<PanelBattle>();
        if (mPanelBattle != null && mPanelBattle.transform != null)
        {
            for (int i = 1; i < mPaths.Length; i++)
            {
                mPanelBattle.transform.Find(mPaths[i]).gameObject.TrySetActive(mValue);
            }
            FinishGuide();
        }
    }

    protected override void OnDestroyGuide()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnSlowUpdate()
    {
        Do();
    }
}
