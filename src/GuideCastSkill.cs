/*
 * Presses a skill button, either for the local player or for another given id, then finishes
 * immediately.
 */
using UnityEngine;
using Logic;

/// <summary>
/// 释放玩家某个技能
/// </summary>
class GuideCastSkill : Guide
{
    public GuideCastSkill(int lineNum)
        : base(lineNum)
    {
    }
    protected override void OnDoGuide()
    {
        int serverID = -1;
        int skillID;
        string[] param = mCfg.Body.Split(',');
        // Body holds either "skill" or "id,skill". "3,101" casts skill 101 through a
        // PlayerOperationAlone for id 3 and sends its command. "101", or a negative id, uses the
        // local PlayerOp instead.
        if (param.Length >= 2)
        {
            serverID = int.Parse(param[0]);
            skillID = int.Parse(param[1]);
        }
        else
        {
            skillID = int.Parse(param[0]);
        }

        if (serverID < 0)
        {
            Driver.singleton.mViewGame.PlayerOp.SkillButton(skillID, true);
        }
        else
        {
            PlayerOperationAlone playOpAlone = new PlayerOperationAlone(Driver.singleton.mViewGame.Game, serverID);
            playOpAlone.SkillButton(skillID, true);
            playOpAlone.SendCmd();
        }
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
