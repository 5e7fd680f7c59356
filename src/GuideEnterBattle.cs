/*
 * Starts a battle on the map named first in Body, either directly or as a scripted tutorial battle
 * behind a loading screen.
 */
using Logic;
using System.Collections.Generic;

class GuideEnterBattle : Guide
{
    public string map = null;

    public GuideEnterBattle(int lineNum)
        : base(lineNum)
    {
    }

    protected override void OnDoGuide()
    {
        string[] arr = mCfg.Body.Split(',');
        map = arr[0];

        ConfigMapListLine map_cfg = ConfigMgr.GetTextCfg<ConfigMapList>()[map];

        // An empty Target starts a normal game with the map's first GameRule; otherwise a fixed
        // roster is used.
        if (string.IsNullOrEmpty(mCfg.Target))
        {
            Driver.singleton.StartGame(arr[0], int.Parse(arr[1]), map_cfg.GameRule[0]);
        }
        else
        {
            // There are eight players: slots 0 and 1 are in camp 1 with hero 1002, and slots 2 to
            // 7 are in camp 2 with hero 2001. Each uses its hero's configured skin.
            Player[] players = new Player[8];
            for (int i = 0; i < 2; ++i)
            {
                players[i] = new Player() { camp = 1, hero_id = 1002, skin_id = ConfigMgr.GetTextCfg<ConfigActor>()[1002].SkinId };
            }
            for (int i = 2; i < players.Length; ++i)
            {
                players[i] = new Player() { camp = 2, hero_id = 2001, skin_id = ConfigMgr.GetTextCfg<ConfigActor>()[2001].SkinId };
            }

            // The running game stops before loading; the guide game starts only in the loading
            // screen's callback.
            Driver.singleton.StopGame();

            List<ResourceItem> list =  UISystem.GetPreLoadRes(map, players);

            UIManager.ShowLoadingWithProBar(list, () => 
            {
                Driver.singleton.StartGuideGame(arr[0], int.Parse(arr[1]));
            }, map, "teach", "Classic_1", players);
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
    }
}
