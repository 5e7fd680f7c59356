/*
 * Adds players to the running game from the row's Body, then finishes immediately.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Logic;

/// <summary>
/// 添加AI
/// </summary>
class GuideAddAI : Guide
{
    public GuideAddAI(int lineNum)
        : base(lineNum)
    {
    }
    protected override void OnDoGuide()
    {
        // Body is "chapter,camp,index,count,ids". For "c1,2,0,3,1001#1002" it passes camp 2, index
        // 0, count 3 and actor ids {1001,1002} to Dbg_AddPlayer; empty entries between '#' are
        // dropped.
        string[] parameters = Cfg.Body.Split(',');
        string chapter = parameters[0];
        int camp = int.Parse(parameters[1]);
        int index = int.Parse(parameters[2]);
        int nAddNum = int.Parse(parameters[3]);
        string[] strIDs = parameters[4].Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
        int[] actorIDs = new int[strIDs.Length];
        for (int i = 0; i < actorIDs.Length; i++)
        {
            actorIDs[i] = int.Parse(strIDs[i]);
        }
        Driver.singleton.mViewGame.Dbg_AddPlayer(chapter, camp, index, nAddNum,actorIDs);
        FinishGuide();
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
