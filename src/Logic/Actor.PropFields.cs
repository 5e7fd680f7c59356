/*
 * Holds an actor's tuning values as a flat record of public double fields, nested inside the
 * partial Actor class. ActorProp declares no methods or constructors here, so each field starts at
 * 0.0 until some code assigns it, and every read and write goes straight to the field. None of
 * these fields is validated or derived from another. Values with switch-, count- and score-style
 * names share the double type with the times, radii and speeds, so any whole-number or on/off
 * meaning lies with the code that reads them.
 */
using UnityEngine;

namespace Logic
{
    internal partial class Actor : MapObj, IActor
    {
        public partial class ActorProp
        {
            /// <summary>
            /// Each field is public and mutable with no accessor, so any code holding an ActorProp
            /// can overwrite it at any moment, and a field never written reads 0.0 rather than
            /// failing.
            /// </summary>
            public double SurvivorStandHeight;
            public double SurvivorCrouchHeight;
            public double WalkSpeed;
            public double RunSpeed;
            public double CrouchMoveSpeed;
            public double CrawlSpeed;
            public double FallMaxHP;
            public double FallBleedSpeed;
            public double VisualField;
            /// <summary>
            /// The two hanged stages are separate scalar fields rather than an indexed collection,
            /// so a stage is picked by naming HangedMaxHP1 or HangedMaxHP2, and a third stage would
            /// need new fields.
            /// </summary>
            public double HangedMaxHP1;
            public double HangedMaxHP2;
            public double HangedBleedSpeed1;
            public double HangedBleedSpeed2;
            public double SurvivorEnergy;
            public double EnergyRecover;
            public double EnergyRecoverCrouch;
            public double RunUseEnergy;
            /// <summary>
            /// Base values and their Min companions (AcrossWindowTime, AcrossWoodTime,
            /// OpenClosetTime, LeaveClosetTime) are unrelated here: nothing keeps a Min at or below
            /// its base, so that ordering must be kept by whoever fills or reads them.
            /// </summary>
            public double AcrossWindowTime;
            public double AcrossWindowTimeMin;
            public double AcrossWoodTime;
            public double AcrossWoodTimeMin;
            public double EnterExitHoleTime;
            public double AfterJumpSpeed;
            public double JumpBackSwingTime;
            public double FootMarkDuation;
            /// <summary>
            /// Rates that come with a Factor field, such as RepairSpeed with RepairSpeedFactor, are
            /// stored raw side by side, and this class combines none of them.
            /// </summary>
            public double RepairSpeed;
            public double RepairSpeedFactor;
            public double InjuredCureOtherSpeed;
            public double InjuredCureSelfSpeed;
            public double FallCureOtherSpeed;
            public double FallCureSelfSpeed;
            public double CureSelfSpeedFactor;
            public double CureSpeedFactor;
            public double BreakLauncherSpeed;
            public double BreakLauncherSpeedFactor;
            public double OpenGateSpeed;
            public double OpenGateSpeedFactor;
            public double OpenChestSpeed;
            public double OpenClosetTime;
            public double OpenClosetTimeFactor;
            public double OpenClosetTimeMin;
            public double LeaveClosetTime;
            public double LeaveClosetTimeMin;
            public double OpenClosetTime3;
            public double RemoveSacrificeSpeed;
            public double ShakeSpeed;
            public double ShakeSpeedFactor;
            public double FallProgressReward;
            public double ShakeProgressMax;
            /// <summary>
            /// Repair, Cure and Break each declare the same seven fields in the same order:
            /// TestPPoint, PerfectReward, TestPoint, Reward, TestRateFactor, FailNotifyProbability
            /// and StiffTime. Adding a field to one set without the other two breaks that parallel
            /// layout.
            /// </summary>
            public double RepairTestPPoint;
            public double RepairPerfectReward;
            public double RepairTestPoint;
            public double RepairReward;
            public double RepairTestRateFactor;
            public double RepairFailNotifyProbability;
            public double RepairStiffTime;
            public double CureTestPPoint;
            public double CurePerfectReward;
            public double CureTestPoint;
            public double CureReward;
            public double CureTestRateFactor;
            public double CureFailNotifyProbability;
            public double CureStiffTime;
            public double BreakTestPPoint;
            public double BreakPerfectReward;
            public double BreakTestPoint;
            public double BreakReward;
            public double BreakTestRateFactor;
            public double BreakFailNotifyProbability;
            public double BreakStiffTime;
            /// <summary>
            /// Only the Break set carries this extra hook-related time, so it has no Repair or Cure
            /// counterpart.
            /// </summary>
            public double BreakHookQTEFailStillTime;
            public double HatredUpSpeed;
            public double HatredDownSpeed;
            public double CourageScore;
            public double TargetScore;
            public double AssistanceScore;
            public double ExplorationScore;
            /// <summary>
            /// Crouch, Walk and Run each pair a ShockCrow value with a ShockCrowDis value, and
            /// KillerShockCrow with KillerShockCrowDis repeats that pairing further down.
            /// </summary>
            public double CrouchShockCrow;
            public double WalkShockCrow;
            public double RunShockCrow;
            public double CrouchShockCrowDis;
            public double WalkShockCrowDis;
            public double RunShockCrowDis;
            public double AFKDistance;
            public double AFKTime;
            public double CrowsValue;
            public double CrowsProgress1;
            public double CrowsProgress2;
            public double CrowsProgress3;
            public double QTEWarning;
            public double RunAcrossWoodNotifyRadius;
            public double RunAcrossWindowNotifyRadius;
            public double RunEnterClosetNotifyRadius;
            public double PutDownWoodNotifyRadius;
            public double OpenCabinetWarning;
            public double SaveTimeAdd;
            public double RecallFireworksMachine;
            public double RocketTime;
            public double FearBy2Killer;
            public double PutDownWoodStunTimeFactor;
            public double ShakeOffStunTimeFactor;
            public double FindKillerLookAtRadius;
            /// <summary>
            /// BreakSwitch, CureSelfSwitch, NoDamage, NoTrace and NoAutoAttack are doubles, not
            /// booleans. This class sets no threshold, so readers must agree on which number means
            /// on, and each defaults to 0.0.
            /// </summary>
            public double BreakSwitch;
            public double CureSelfSwitch;
            public double DrinkCostFactor;
            public double FallCureSelfMaxRatio;
            public double DeadEyeProgressMax;
            public double NoDamage;
            public double NoTrace;
            public double NoAutoAttack;
            public double WalkSpeed1;
            public double CarrySpeed;
            /// <summary>
            /// Survivor- and Killer-prefixed fields share one class, so every ActorProp instance
            /// carries both sets whichever side it tunes.
            /// </summary>
            public double KillerStandHeight;
            public double DamageAngle;
            public double AimAidRange;
            public double OperateAngle;
            public double AimAidDis;
            public double AttackSpeed;
            public double AttackTime;
            public double DamageDis;
            public double AttackMissBackSwingTime;
            public double AttackWallBackSwingTime;
            public double AttackBackSwingTime;
            public double BackSwingTimeSpeed;
            public double AcrossWindowTime1;
            public double SearchClosetTime1;
            public double SearchClosetTime2;
            public double BreakWoodAfterTime;
            public double BreakFireworksMachineTime;
            public double BleedingRate;
            public double BleedingCount;
            public double BleedingTime;
            public double FrightRadius;
            public double HunterScore;
            public double BrutaityScore;
            public double SacrificeScore;
            public double BreakScore;
            public double HideScore;
            public double KillerShockCrow;
            public double KillerShockCrowDis;
            public double CatchingShakeTriggerCD;
            public double CatchingShakeMoveTimeMin;
            public double CatchingShakeMoveTimeMax;
            public double CatchingShakeMoveDisMin;
            public double CatchingShakeMoveDisMax;
            public double SightDis;
            public double FootMarkDuationFactor;
            /// <summary>
            /// SpotLightEnabled, DeadEyeWorking and ColliderSwitch follow the same numeric
            /// convention as the other switch-style fields.
            /// </summary>
            public double SpotLightEnabled;
            public double ShakeOffStunTime;
            public double PutDownWoodStunTime;
            public double DeadEyeWorking;
            public double DeadEyeRange;
            public double DeadEyeIncVal;
            public double DeadEyeDecVal;
            /// <summary>
            /// The three pursuit stages are three separate fields. Like the hanged and
            /// crow-progress groups, they are reached by name, not by index.
            /// </summary>
            public double PursuitStage1ReduceTime;
            public double PursuitStage2ReduceTime;
            public double PursuitStage3ReduceTime;
            public double ColliderRadius;
            public double ColliderSwitch;
            public double SpeedAcc;
            /// <summary>
            /// No ordering between FogStart and FogEnd is enforced, and FogExponential is stored as
            /// a plain number beside them.
            /// </summary>
            public double FogStart;
            public double FogEnd;
            public double FogExponential;
            /// <summary>
            /// The Limit and SubLimit fields are independent doubles. This class merges none of
            /// them into a combined restriction.
            /// </summary>
            public double LimitMove;
            public double LimitSkill;
            public double SubLimitMove;
            public double SubLimitRot;
            public double SubLimitSwitch;
            public double SubLimitAttack;
            public double SubLimitSkill;
            /// <summary>
            /// Only the survivor and killer X-ray radii have a Factor companion. The gate, hole,
            /// fireworks machine and rocket radii have none.
            /// </summary>
            public double SurvivorXRayRadius;
            public double SurvivorXRayRadiusFactor;
            public double InjuredSurvivorXRayRadius;
            public double BeCuringSurvivorXRayRadius;
            public double KillerXRayRadius;
            public double KillerXRayRadiusFactor;
            public double ExitGateXRayRadius;
            public double ExitHoleXRayRadius;
            public double FireworksMachineXRayRadius;
            public double BeSurvivorXRayRadius;
            public double BeKillerXRayRadius;
            public double RepairingFireworksMachineXRayRadius;
            public double RocketXRayRadius;
            /// <summary>
            /// SpeedFactor is declared apart from WalkSpeed, RunSpeed and the other speeds, and
            /// nothing here multiplies it into them.
            /// </summary>
            public double SpeedFactor;
        }
    }
}
