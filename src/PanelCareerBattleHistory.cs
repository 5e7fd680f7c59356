/*
 * Ties a panel to the bg/PanelCareerBattleHistory prefab through the base class, while its
 * lifecycle overrides and ReqBattleHistory all have empty bodies.
 */
using Logic;
using UnityEngine.UI;

public class PanelCareerBattleHistory : BasePanel
{
    public PanelCareerBattleHistory() {
        SetPanelPrefabPath("bg/PanelCareerBattleHistory");
    }

    public override void Init()
    {
      
    }
    public override void InitEvent()
    {
            
    }

    public override void OnShow()
    {
      
    }
    public override void OnHide()
    {
       
    }

    public override void OnDestroy()
    {
    }

   private void ReqBattleHistory(long _playerId)
    {

    }
}
