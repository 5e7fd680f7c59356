/*
 * Read-only contract for an actor: identity and camp, config rows, movement and sight state, the
 * current action and its progress, buffs, and skills with per-skill cooldown, remaining count and
 * energy queries.
 */
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// What other objects and the views read of an actor (Actor implements it).
    /// </summary>
    interface IActor : IMapObj
    {
        bool IsKiller { get; }
        IKiller Killer { get; }
        bool IsSurvivor { get; }
        ISurvivor Survivor { get; }
        IPlayerData Player { get; }
        int TotalScore { get; }
        int[] TypeScore { get; }
        string Name { get; }
        bool IsPlayer { get; }

        int Camp { get; }
        ConfigActorLine Cfg { get; }
        Actor.ActorProp Prop { get; }
        ConfigItemHeroSkinLine CfgSkin { get; }
        ConfigSkillCastLine CfgInHand { get; }
        double BornLogicTime { get; }
        bool CanShowEnterGame { get; }
        V3 SightDir { get; }
        bool IsLockCurDir { get; }
        bool CanMove { get; }
        bool IsGrounded { get; }
        bool StopViewPosSync { get; }
        V3 SkillControlMoveDir { get; }
        double GetSpeed();
        IAction CurAction { get; }
        ProgressInfo CurOpProgress { get; }

        List<IBuff> BuffList { get; }
        /// <summary>
        /// Buffs come in three shapes: IBuff views, the concrete Actor.ActorBuff entries in a
        /// linked list, and passive buffs paired with a skill cast row.
        /// </summary>
        LinkedList<Actor.ActorBuff> BuffLinkedList { get; }
        List<KeyValuePair<ConfigSkillCastLine, IBuff>> PassiveBuffPairList { get; }

        List<int> SkillList { get; }
        /// <summary>
        /// The array is passed by ref, so the implementation may replace the caller's array as well
        /// as fill it; the int result is returned beside it.
        /// </summary>
        int FillCastableSkills(ref ConfigSkillCastLine[] skills);
        double SkillRemainCDTime(int skillId);
        int SkillRemainCount(int skillId);
        double SkillRemainEnergy(int skillId);
    }
}
