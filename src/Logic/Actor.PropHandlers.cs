/*
 * Fills two static lookup tables of ActorProp, keyed by property name, the first time ActorProp is
 * touched. For every name, the msPropAddFunc entry takes an actor, an add-or-remove flag and a
 * PropAddDef, and shifts that actor's mProp field up or down by Param1. The msPropSetFunc entry
 * writes a given double straight into a given ActorProp. This constructor puts the same keys into
 * both tables, each spelled exactly like the field it reaches. Callers can therefore turn a name
 * from data into a field change without reflection. None of the handlers clamps, rounds or checks
 * the value it stores.
 */
namespace Logic
{
    internal partial class Actor : MapObj, IActor, IMapObj
    {
        public partial class ActorProp
        {
            /// <summary>
            /// The static constructor runs once, before the first ActorProp instance is created or
            /// any static member is used, so both tables are full before any name lookup reaches
            /// them. Each block below is a pair: an add handler, then a set handler for the same
            /// name. A new field needs both entries with an identical string. If one key is
            /// misspelled, that table has no route to the field, while the other table still does.
            /// </summary>
            static ActorProp()
            {
                // The flag picks the sign of Param1, so one PropAddDef serves both applying and
                // removing an effect. With SurvivorStandHeight at 1.6 and Param1 0.2, add=true
                // stores 1.8. A later call with add=false and the same config stores 1.6 again.
                // The handler only reads cfg, so the config is still intact for that removal call.
                msPropAddFunc["SurvivorStandHeight"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    // The conditional is evaluated first and its result is cast to double as a
                    // whole, so the sum is done in double arithmetic whatever numeric type Param1
                    // has. The field is read and written back in one statement. The change
                    // therefore builds on every earlier adjustment rather than on a base value.
                    actor.mProp.SurvivorStandHeight = actor.mProp.SurvivorStandHeight + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                // A set handler overwrites the field and ignores earlier adds. A height built as
                // 1.6 plus 0.2 becomes exactly v. A later remove of that 0.2 then subtracts from
                // v: with v = 1.5 it leaves 1.3, not 1.6. Whoever mixes set and add calls has to
                // account for this order.
                msPropSetFunc["SurvivorStandHeight"] = delegate (ActorProp p, double v)
                {
                    p.SurvivorStandHeight = v;
                };
                // The SurvivorCrouchHeight field is kept apart from SurvivorStandHeight. An effect
                // keyed to one name leaves the other unchanged, so a config that should move both
                // heights has to be applied once under each key.
                msPropAddFunc["SurvivorCrouchHeight"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SurvivorCrouchHeight = actor.mProp.SurvivorCrouchHeight + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SurvivorCrouchHeight"] = delegate (ActorProp p, double v)
                {
                    p.SurvivorCrouchHeight = v;
                };
                // No lower bound is applied. With WalkSpeed at 0.3, a remove call whose Param1 is
                // 0.5 stores -0.2. Nothing here stops it, so any limit has to be enforced where
                // the value is read.
                msPropAddFunc["WalkSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.WalkSpeed = actor.mProp.WalkSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["WalkSpeed"] = delegate (ActorProp p, double v)
                {
                    p.WalkSpeed = v;
                };
                // Stacked effects commute. RunSpeed 6 plus effects of 1 and 0.5 gives 7.5 in
                // either order. Removing them in either order returns to 6, up to floating-point
                // rounding, because each call only adds or subtracts its own Param1.
                msPropAddFunc["RunSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunSpeed = actor.mProp.RunSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunSpeed"] = delegate (ActorProp p, double v)
                {
                    p.RunSpeed = v;
                };
                // A config whose Param1 is zero changes nothing in either direction.
                // CrouchMoveSpeed 2.5 stays 2.5 after add or remove, so such an entry can pass
                // through this table without effect.
                msPropAddFunc["CrouchMoveSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrouchMoveSpeed = actor.mProp.CrouchMoveSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrouchMoveSpeed"] = delegate (ActorProp p, double v)
                {
                    p.CrouchMoveSpeed = v;
                };
                // CrawlSpeed follows the same signed-delta rule. Several configs can be active at
                // once, and their sum is what the field holds above its starting value. For
                // example, 1.0 with deltas of 0.2 and -0.1 applied gives 1.1.
                msPropAddFunc["CrawlSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrawlSpeed = actor.mProp.CrawlSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrawlSpeed"] = delegate (ActorProp p, double v)
                {
                    p.CrawlSpeed = v;
                };
                // An add handler always writes to actor.mProp, the actor's own property object. A
                // set handler instead receives the ActorProp to write, so it can target any
                // instance and is not tied to a particular actor. For FallMaxHP this means an add
                // reaches the live actor, while a set reaches whatever object the caller passes.
                msPropAddFunc["FallMaxHP"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallMaxHP = actor.mProp.FallMaxHP + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallMaxHP"] = delegate (ActorProp p, double v)
                {
                    p.FallMaxHP = v;
                };
                // Repeating the same config repeats its effect. Applying a FallBleedSpeed config
                // with Param1 0.5 twice to a value of 1.0 gives 2.0. Removing it once leaves 1.5.
                // Nothing here tracks which configs are already applied, so duplicates are not
                // prevented.
                msPropAddFunc["FallBleedSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallBleedSpeed = actor.mProp.FallBleedSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallBleedSpeed"] = delegate (ActorProp p, double v)
                {
                    p.FallBleedSpeed = v;
                };
                // VisualField is adjusted purely additively. Param1 of 10 on a value of 90 gives
                // 100, and the matching remove gives 90 again. Any proportional scaling has to be
                // expressed as such a fixed delta in the config.
                msPropAddFunc["VisualField"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.VisualField = actor.mProp.VisualField + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["VisualField"] = delegate (ActorProp p, double v)
                {
                    p.VisualField = v;
                };
                // HangedMaxHP1 and HangedMaxHP2 are separate fields under separate keys. A config
                // that names HangedMaxHP1 leaves HangedMaxHP2 as it is, and the reverse also
                // holds.
                msPropAddFunc["HangedMaxHP1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HangedMaxHP1 = actor.mProp.HangedMaxHP1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HangedMaxHP1"] = delegate (ActorProp p, double v)
                {
                    p.HangedMaxHP1 = v;
                };
                msPropAddFunc["HangedMaxHP2"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HangedMaxHP2 = actor.mProp.HangedMaxHP2 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HangedMaxHP2"] = delegate (ActorProp p, double v)
                {
                    p.HangedMaxHP2 = v;
                };
                // HangedBleedSpeed1 and HangedBleedSpeed2 each take their own delta. With both at
                // 1.0 and an add of 0.5 on the first key only, the values become 1.5 and 1.0.
                msPropAddFunc["HangedBleedSpeed1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HangedBleedSpeed1 = actor.mProp.HangedBleedSpeed1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HangedBleedSpeed1"] = delegate (ActorProp p, double v)
                {
                    p.HangedBleedSpeed1 = v;
                };
                msPropAddFunc["HangedBleedSpeed2"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HangedBleedSpeed2 = actor.mProp.HangedBleedSpeed2 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HangedBleedSpeed2"] = delegate (ActorProp p, double v)
                {
                    p.HangedBleedSpeed2 = v;
                };
                // Add followed by remove may not land exactly back on the start value in double
                // arithmetic. For example, SurvivorEnergy 100 plus a delta that has no exact
                // binary form, then minus the same delta, can differ from 100 in the last bits.
                // Exact equality tests on these fields after such cycles can fail.
                msPropAddFunc["SurvivorEnergy"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SurvivorEnergy = actor.mProp.SurvivorEnergy + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SurvivorEnergy"] = delegate (ActorProp p, double v)
                {
                    p.SurvivorEnergy = v;
                };
                // EnergyRecover and EnergyRecoverCrouch are independent. An effect on the first
                // does not reach the second, so a config that should alter both needs one entry
                // per key.
                msPropAddFunc["EnergyRecover"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.EnergyRecover = actor.mProp.EnergyRecover + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["EnergyRecover"] = delegate (ActorProp p, double v)
                {
                    p.EnergyRecover = v;
                };
                msPropAddFunc["EnergyRecoverCrouch"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.EnergyRecoverCrouch = actor.mProp.EnergyRecoverCrouch + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["EnergyRecoverCrouch"] = delegate (ActorProp p, double v)
                {
                    p.EnergyRecoverCrouch = v;
                };
                // RunUseEnergy can be driven below zero by removals that exceed the current value.
                // For example, 0.2 minus 0.5 stores -0.3, because no floor is applied here.
                msPropAddFunc["RunUseEnergy"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunUseEnergy = actor.mProp.RunUseEnergy + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunUseEnergy"] = delegate (ActorProp p, double v)
                {
                    p.RunUseEnergy = v;
                };
                // AcrossWindowTime and AcrossWindowTimeMin are changed independently, so nothing
                // here keeps the time at or above its minimum. With a time of 2.0 and a minimum of
                // 1.0, removing 1.5 from the time stores 0.5 while the minimum stays 1.0.
                msPropAddFunc["AcrossWindowTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AcrossWindowTime = actor.mProp.AcrossWindowTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AcrossWindowTime"] = delegate (ActorProp p, double v)
                {
                    p.AcrossWindowTime = v;
                };
                msPropAddFunc["AcrossWindowTimeMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AcrossWindowTimeMin = actor.mProp.AcrossWindowTimeMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AcrossWindowTimeMin"] = delegate (ActorProp p, double v)
                {
                    p.AcrossWindowTimeMin = v;
                };
                // AcrossWoodTime and AcrossWoodTimeMin follow the same split. An effect on either
                // key leaves the other untouched, and no ordering between them is kept by these
                // handlers.
                msPropAddFunc["AcrossWoodTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AcrossWoodTime = actor.mProp.AcrossWoodTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AcrossWoodTime"] = delegate (ActorProp p, double v)
                {
                    p.AcrossWoodTime = v;
                };
                msPropAddFunc["AcrossWoodTimeMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AcrossWoodTimeMin = actor.mProp.AcrossWoodTimeMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AcrossWoodTimeMin"] = delegate (ActorProp p, double v)
                {
                    p.AcrossWoodTimeMin = v;
                };
                // EnterExitHoleTime takes a plain signed delta. A value of 3.0 with an add of -0.5
                // gives 2.5, the same result as a remove of 0.5. Only the product of flag and sign
                // matters.
                msPropAddFunc["EnterExitHoleTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.EnterExitHoleTime = actor.mProp.EnterExitHoleTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["EnterExitHoleTime"] = delegate (ActorProp p, double v)
                {
                    p.EnterExitHoleTime = v;
                };
                // AfterJumpSpeed and JumpBackSwingTime are each keyed by their own name. A
                // negative Param1 with add=true lowers the field, and the same config with
                // add=false raises it back.
                msPropAddFunc["AfterJumpSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AfterJumpSpeed = actor.mProp.AfterJumpSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AfterJumpSpeed"] = delegate (ActorProp p, double v)
                {
                    p.AfterJumpSpeed = v;
                };
                msPropAddFunc["JumpBackSwingTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.JumpBackSwingTime = actor.mProp.JumpBackSwingTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["JumpBackSwingTime"] = delegate (ActorProp p, double v)
                {
                    p.JumpBackSwingTime = v;
                };
                // The key FootMarkDuation is spelled exactly as the field it changes, so data that
                // refers to this property must use the same spelling. Any other form finds no
                // entry in either table.
                msPropAddFunc["FootMarkDuation"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FootMarkDuation = actor.mProp.FootMarkDuation + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FootMarkDuation"] = delegate (ActorProp p, double v)
                {
                    p.FootMarkDuation = v;
                };
                // RepairSpeed and RepairSpeedFactor are separate entries. Changing the speed
                // leaves the factor alone, so how the two combine is decided wherever they are
                // read, not here.
                msPropAddFunc["RepairSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairSpeed = actor.mProp.RepairSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairSpeed"] = delegate (ActorProp p, double v)
                {
                    p.RepairSpeed = v;
                };
                // Factor fields stack additively, not multiplicatively. RepairSpeedFactor 1.0 with
                // two active effects of 0.2 each becomes 1.4, not 1.44. Removing one effect gives
                // 1.2, whichever of the two is removed first.
                msPropAddFunc["RepairSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairSpeedFactor = actor.mProp.RepairSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.RepairSpeedFactor = v;
                };
                // InjuredCureOtherSpeed and InjuredCureSelfSpeed are separate keys. An effect on
                // healing others does not change healing self, and the reverse also holds.
                msPropAddFunc["InjuredCureOtherSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.InjuredCureOtherSpeed = actor.mProp.InjuredCureOtherSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["InjuredCureOtherSpeed"] = delegate (ActorProp p, double v)
                {
                    p.InjuredCureOtherSpeed = v;
                };
                msPropAddFunc["InjuredCureSelfSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.InjuredCureSelfSpeed = actor.mProp.InjuredCureSelfSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["InjuredCureSelfSpeed"] = delegate (ActorProp p, double v)
                {
                    p.InjuredCureSelfSpeed = v;
                };
                // FallCureOtherSpeed and FallCureSelfSpeed mirror the injured pair above. Each
                // field takes only the deltas configured under its own name.
                msPropAddFunc["FallCureOtherSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallCureOtherSpeed = actor.mProp.FallCureOtherSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallCureOtherSpeed"] = delegate (ActorProp p, double v)
                {
                    p.FallCureOtherSpeed = v;
                };
                msPropAddFunc["FallCureSelfSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallCureSelfSpeed = actor.mProp.FallCureSelfSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallCureSelfSpeed"] = delegate (ActorProp p, double v)
                {
                    p.FallCureSelfSpeed = v;
                };
                // CureSelfSpeedFactor and CureSpeedFactor are distinct keys whose names overlap. A
                // config must name the one it means, and each factor sums its own deltas, for
                // example 1.0 + 0.25 = 1.25.
                msPropAddFunc["CureSelfSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureSelfSpeedFactor = actor.mProp.CureSelfSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureSelfSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.CureSelfSpeedFactor = v;
                };
                msPropAddFunc["CureSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureSpeedFactor = actor.mProp.CureSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.CureSpeedFactor = v;
                };
                // BreakLauncherSpeed and BreakLauncherSpeedFactor are adjusted separately, with
                // the same additive stacking as the other speed and factor pairs in this
                // constructor.
                msPropAddFunc["BreakLauncherSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakLauncherSpeed = actor.mProp.BreakLauncherSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakLauncherSpeed"] = delegate (ActorProp p, double v)
                {
                    p.BreakLauncherSpeed = v;
                };
                msPropAddFunc["BreakLauncherSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakLauncherSpeedFactor = actor.mProp.BreakLauncherSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakLauncherSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.BreakLauncherSpeedFactor = v;
                };
                // OpenGateSpeed and OpenGateSpeedFactor follow the same rule. With a factor of
                // 1.0, an add of 0.5 and a remove of 0.2 from a different config, the factor
                // stands at 1.3 while both stay active.
                msPropAddFunc["OpenGateSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenGateSpeed = actor.mProp.OpenGateSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenGateSpeed"] = delegate (ActorProp p, double v)
                {
                    p.OpenGateSpeed = v;
                };
                msPropAddFunc["OpenGateSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenGateSpeedFactor = actor.mProp.OpenGateSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenGateSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.OpenGateSpeedFactor = v;
                };
                // OpenChestSpeed has no matching factor entry in this constructor. Only its base
                // value can be changed through these tables.
                msPropAddFunc["OpenChestSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenChestSpeed = actor.mProp.OpenChestSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenChestSpeed"] = delegate (ActorProp p, double v)
                {
                    p.OpenChestSpeed = v;
                };
                // OpenClosetTime, its factor and its minimum are three independent entries. With a
                // time of 2.0, a minimum of 0.5 and a remove of 2.0 on the time, the stored time
                // is 0.0, which is below the minimum. Any clamping has to happen where these are
                // read.
                msPropAddFunc["OpenClosetTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenClosetTime = actor.mProp.OpenClosetTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenClosetTime"] = delegate (ActorProp p, double v)
                {
                    p.OpenClosetTime = v;
                };
                msPropAddFunc["OpenClosetTimeFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenClosetTimeFactor = actor.mProp.OpenClosetTimeFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenClosetTimeFactor"] = delegate (ActorProp p, double v)
                {
                    p.OpenClosetTimeFactor = v;
                };
                msPropAddFunc["OpenClosetTimeMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenClosetTimeMin = actor.mProp.OpenClosetTimeMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenClosetTimeMin"] = delegate (ActorProp p, double v)
                {
                    p.OpenClosetTimeMin = v;
                };
                // LeaveClosetTime and LeaveClosetTimeMin work like the open-closet pair. No
                // relation between them is enforced by these handlers.
                msPropAddFunc["LeaveClosetTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.LeaveClosetTime = actor.mProp.LeaveClosetTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["LeaveClosetTime"] = delegate (ActorProp p, double v)
                {
                    p.LeaveClosetTime = v;
                };
                msPropAddFunc["LeaveClosetTimeMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.LeaveClosetTimeMin = actor.mProp.LeaveClosetTimeMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["LeaveClosetTimeMin"] = delegate (ActorProp p, double v)
                {
                    p.LeaveClosetTimeMin = v;
                };
                // OpenClosetTime3 is its own key with its own field. Deltas on OpenClosetTime do
                // not reach it, so configs aimed at it must use this exact name.
                msPropAddFunc["OpenClosetTime3"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenClosetTime3 = actor.mProp.OpenClosetTime3 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenClosetTime3"] = delegate (ActorProp p, double v)
                {
                    p.OpenClosetTime3 = v;
                };
                // RemoveSacrificeSpeed, ShakeSpeed and ShakeSpeedFactor each take additive deltas.
                // For example, ShakeSpeedFactor 1.0 with effects of 0.1 and 0.3 holds 1.4 until
                // either effect is removed.
                msPropAddFunc["RemoveSacrificeSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RemoveSacrificeSpeed = actor.mProp.RemoveSacrificeSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RemoveSacrificeSpeed"] = delegate (ActorProp p, double v)
                {
                    p.RemoveSacrificeSpeed = v;
                };
                msPropAddFunc["ShakeSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ShakeSpeed = actor.mProp.ShakeSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ShakeSpeed"] = delegate (ActorProp p, double v)
                {
                    p.ShakeSpeed = v;
                };
                msPropAddFunc["ShakeSpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ShakeSpeedFactor = actor.mProp.ShakeSpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ShakeSpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.ShakeSpeedFactor = v;
                };
                // FallProgressReward and ShakeProgressMax are adjusted by the same signed delta as
                // every other field. A remove larger than the current ShakeProgressMax leaves it
                // negative, for example 10 minus 12 gives -2.
                msPropAddFunc["FallProgressReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallProgressReward = actor.mProp.FallProgressReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallProgressReward"] = delegate (ActorProp p, double v)
                {
                    p.FallProgressReward = v;
                };
                msPropAddFunc["ShakeProgressMax"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ShakeProgressMax = actor.mProp.ShakeProgressMax + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ShakeProgressMax"] = delegate (ActorProp p, double v)
                {
                    p.ShakeProgressMax = v;
                };
                // RepairTestPPoint and RepairTestPoint differ by one letter but are separate keys
                // and fields. A config has to match the exact spelling to reach the intended one.
                msPropAddFunc["RepairTestPPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairTestPPoint = actor.mProp.RepairTestPPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairTestPPoint"] = delegate (ActorProp p, double v)
                {
                    p.RepairTestPPoint = v;
                };
                // RepairPerfectReward and RepairReward are separate as well. Raising one by 5
                // leaves the other unchanged.
                msPropAddFunc["RepairPerfectReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairPerfectReward = actor.mProp.RepairPerfectReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairPerfectReward"] = delegate (ActorProp p, double v)
                {
                    p.RepairPerfectReward = v;
                };
                msPropAddFunc["RepairTestPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairTestPoint = actor.mProp.RepairTestPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairTestPoint"] = delegate (ActorProp p, double v)
                {
                    p.RepairTestPoint = v;
                };
                msPropAddFunc["RepairReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairReward = actor.mProp.RepairReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairReward"] = delegate (ActorProp p, double v)
                {
                    p.RepairReward = v;
                };
                // RepairTestRateFactor stacks additively like the other factors. For example, 1.0
                // + 0.2 - 0.1 gives 1.1.
                msPropAddFunc["RepairTestRateFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairTestRateFactor = actor.mProp.RepairTestRateFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairTestRateFactor"] = delegate (ActorProp p, double v)
                {
                    p.RepairTestRateFactor = v;
                };
                // No range is imposed on probability fields. RepairFailNotifyProbability 0.9 with
                // an add of 0.3 stores 1.2, and a remove larger than the value stores a negative
                // number. Readers must tolerate values outside 0..1.
                msPropAddFunc["RepairFailNotifyProbability"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairFailNotifyProbability = actor.mProp.RepairFailNotifyProbability + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairFailNotifyProbability"] = delegate (ActorProp p, double v)
                {
                    p.RepairFailNotifyProbability = v;
                };
                // RepairStiffTime closes the repair group. Its delta, like the others, is taken
                // only from Param1.
                msPropAddFunc["RepairStiffTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairStiffTime = actor.mProp.RepairStiffTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairStiffTime"] = delegate (ActorProp p, double v)
                {
                    p.RepairStiffTime = v;
                };
                // The Cure group repeats the Repair layout key for key: TestPPoint, PerfectReward,
                // TestPoint, Reward, TestRateFactor, FailNotifyProbability and StiffTime. Each
                // cure field is distinct from its repair counterpart, so a config under a Repair
                // key never changes a Cure field.
                msPropAddFunc["CureTestPPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureTestPPoint = actor.mProp.CureTestPPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureTestPPoint"] = delegate (ActorProp p, double v)
                {
                    p.CureTestPPoint = v;
                };
                msPropAddFunc["CurePerfectReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CurePerfectReward = actor.mProp.CurePerfectReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CurePerfectReward"] = delegate (ActorProp p, double v)
                {
                    p.CurePerfectReward = v;
                };
                msPropAddFunc["CureTestPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureTestPoint = actor.mProp.CureTestPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureTestPoint"] = delegate (ActorProp p, double v)
                {
                    p.CureTestPoint = v;
                };
                msPropAddFunc["CureReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureReward = actor.mProp.CureReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureReward"] = delegate (ActorProp p, double v)
                {
                    p.CureReward = v;
                };
                msPropAddFunc["CureTestRateFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureTestRateFactor = actor.mProp.CureTestRateFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureTestRateFactor"] = delegate (ActorProp p, double v)
                {
                    p.CureTestRateFactor = v;
                };
                // CureFailNotifyProbability has the same unbounded arithmetic as the repair
                // probability. For example, 0.05 minus 0.1 stores -0.05.
                msPropAddFunc["CureFailNotifyProbability"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureFailNotifyProbability = actor.mProp.CureFailNotifyProbability + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureFailNotifyProbability"] = delegate (ActorProp p, double v)
                {
                    p.CureFailNotifyProbability = v;
                };
                msPropAddFunc["CureStiffTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureStiffTime = actor.mProp.CureStiffTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureStiffTime"] = delegate (ActorProp p, double v)
                {
                    p.CureStiffTime = v;
                };
                // The Break group follows the same seven-key layout. Its fields are independent of
                // both the Repair and the Cure groups.
                msPropAddFunc["BreakTestPPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakTestPPoint = actor.mProp.BreakTestPPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakTestPPoint"] = delegate (ActorProp p, double v)
                {
                    p.BreakTestPPoint = v;
                };
                msPropAddFunc["BreakPerfectReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakPerfectReward = actor.mProp.BreakPerfectReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakPerfectReward"] = delegate (ActorProp p, double v)
                {
                    p.BreakPerfectReward = v;
                };
                msPropAddFunc["BreakTestPoint"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakTestPoint = actor.mProp.BreakTestPoint + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakTestPoint"] = delegate (ActorProp p, double v)
                {
                    p.BreakTestPoint = v;
                };
                msPropAddFunc["BreakReward"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakReward = actor.mProp.BreakReward + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakReward"] = delegate (ActorProp p, double v)
                {
                    p.BreakReward = v;
                };
                msPropAddFunc["BreakTestRateFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakTestRateFactor = actor.mProp.BreakTestRateFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakTestRateFactor"] = delegate (ActorProp p, double v)
                {
                    p.BreakTestRateFactor = v;
                };
                // BreakFailNotifyProbability likewise stores whatever the sum gives, without a
                // 0..1 range check.
                msPropAddFunc["BreakFailNotifyProbability"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakFailNotifyProbability = actor.mProp.BreakFailNotifyProbability + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakFailNotifyProbability"] = delegate (ActorProp p, double v)
                {
                    p.BreakFailNotifyProbability = v;
                };
                msPropAddFunc["BreakStiffTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakStiffTime = actor.mProp.BreakStiffTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakStiffTime"] = delegate (ActorProp p, double v)
                {
                    p.BreakStiffTime = v;
                };
                // BreakHookQTEFailStillTime has no counterpart in the Repair or Cure groups. Only
                // configs under this exact key reach it.
                msPropAddFunc["BreakHookQTEFailStillTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakHookQTEFailStillTime = actor.mProp.BreakHookQTEFailStillTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakHookQTEFailStillTime"] = delegate (ActorProp p, double v)
                {
                    p.BreakHookQTEFailStillTime = v;
                };
                // HatredUpSpeed and HatredDownSpeed are adjusted separately. Raising one by 0.5
                // leaves the other at its current value.
                msPropAddFunc["HatredUpSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HatredUpSpeed = actor.mProp.HatredUpSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HatredUpSpeed"] = delegate (ActorProp p, double v)
                {
                    p.HatredUpSpeed = v;
                };
                msPropAddFunc["HatredDownSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HatredDownSpeed = actor.mProp.HatredDownSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HatredDownSpeed"] = delegate (ActorProp p, double v)
                {
                    p.HatredDownSpeed = v;
                };
                // The score fields CourageScore, TargetScore, AssistanceScore and ExplorationScore
                // take signed deltas like everything else. A value of 10 with adds of 5 and 3 is
                // 18 until those effects are removed.
                msPropAddFunc["CourageScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CourageScore = actor.mProp.CourageScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CourageScore"] = delegate (ActorProp p, double v)
                {
                    p.CourageScore = v;
                };
                msPropAddFunc["TargetScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.TargetScore = actor.mProp.TargetScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["TargetScore"] = delegate (ActorProp p, double v)
                {
                    p.TargetScore = v;
                };
                msPropAddFunc["AssistanceScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AssistanceScore = actor.mProp.AssistanceScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AssistanceScore"] = delegate (ActorProp p, double v)
                {
                    p.AssistanceScore = v;
                };
                msPropAddFunc["ExplorationScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ExplorationScore = actor.mProp.ExplorationScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ExplorationScore"] = delegate (ActorProp p, double v)
                {
                    p.ExplorationScore = v;
                };
                // The crouch, walk and run entries come in pairs, a ShockCrow value and a
                // ShockCrowDis distance. Each of the six fields has its own key, so changing
                // RunShockCrow does not change RunShockCrowDis.
                msPropAddFunc["CrouchShockCrow"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrouchShockCrow = actor.mProp.CrouchShockCrow + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrouchShockCrow"] = delegate (ActorProp p, double v)
                {
                    p.CrouchShockCrow = v;
                };
                msPropAddFunc["WalkShockCrow"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.WalkShockCrow = actor.mProp.WalkShockCrow + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["WalkShockCrow"] = delegate (ActorProp p, double v)
                {
                    p.WalkShockCrow = v;
                };
                msPropAddFunc["RunShockCrow"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunShockCrow = actor.mProp.RunShockCrow + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunShockCrow"] = delegate (ActorProp p, double v)
                {
                    p.RunShockCrow = v;
                };
                msPropAddFunc["CrouchShockCrowDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrouchShockCrowDis = actor.mProp.CrouchShockCrowDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrouchShockCrowDis"] = delegate (ActorProp p, double v)
                {
                    p.CrouchShockCrowDis = v;
                };
                msPropAddFunc["WalkShockCrowDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.WalkShockCrowDis = actor.mProp.WalkShockCrowDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["WalkShockCrowDis"] = delegate (ActorProp p, double v)
                {
                    p.WalkShockCrowDis = v;
                };
                msPropAddFunc["RunShockCrowDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunShockCrowDis = actor.mProp.RunShockCrowDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunShockCrowDis"] = delegate (ActorProp p, double v)
                {
                    p.RunShockCrowDis = v;
                };
                // AFKDistance and AFKTime are independent. A remove larger than the current value
                // drives either below zero, for example AFKTime 30 minus 40 gives -10.
                msPropAddFunc["AFKDistance"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AFKDistance = actor.mProp.AFKDistance + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AFKDistance"] = delegate (ActorProp p, double v)
                {
                    p.AFKDistance = v;
                };
                msPropAddFunc["AFKTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AFKTime = actor.mProp.AFKTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AFKTime"] = delegate (ActorProp p, double v)
                {
                    p.AFKTime = v;
                };
                // CrowsValue and CrowsProgress1, 2 and 3 are each changed on their own. Nothing
                // here keeps the three progress values in ascending order, so a delta on one can
                // move it past another.
                msPropAddFunc["CrowsValue"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrowsValue = actor.mProp.CrowsValue + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrowsValue"] = delegate (ActorProp p, double v)
                {
                    p.CrowsValue = v;
                };
                msPropAddFunc["CrowsProgress1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrowsProgress1 = actor.mProp.CrowsProgress1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrowsProgress1"] = delegate (ActorProp p, double v)
                {
                    p.CrowsProgress1 = v;
                };
                msPropAddFunc["CrowsProgress2"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrowsProgress2 = actor.mProp.CrowsProgress2 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrowsProgress2"] = delegate (ActorProp p, double v)
                {
                    p.CrowsProgress2 = v;
                };
                msPropAddFunc["CrowsProgress3"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CrowsProgress3 = actor.mProp.CrowsProgress3 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CrowsProgress3"] = delegate (ActorProp p, double v)
                {
                    p.CrowsProgress3 = v;
                };
                // QTEWarning and OpenCabinetWarning take plain deltas. A config with Param1 1 and
                // add=true raises either by exactly 1.
                msPropAddFunc["QTEWarning"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.QTEWarning = actor.mProp.QTEWarning + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["QTEWarning"] = delegate (ActorProp p, double v)
                {
                    p.QTEWarning = v;
                };
                // The four NotifyRadius fields each have their own key. A radius of 5 with a
                // remove of 8 stores -3, because no lower bound applies here.
                msPropAddFunc["RunAcrossWoodNotifyRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunAcrossWoodNotifyRadius = actor.mProp.RunAcrossWoodNotifyRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunAcrossWoodNotifyRadius"] = delegate (ActorProp p, double v)
                {
                    p.RunAcrossWoodNotifyRadius = v;
                };
                msPropAddFunc["RunAcrossWindowNotifyRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunAcrossWindowNotifyRadius = actor.mProp.RunAcrossWindowNotifyRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunAcrossWindowNotifyRadius"] = delegate (ActorProp p, double v)
                {
                    p.RunAcrossWindowNotifyRadius = v;
                };
                msPropAddFunc["RunEnterClosetNotifyRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RunEnterClosetNotifyRadius = actor.mProp.RunEnterClosetNotifyRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RunEnterClosetNotifyRadius"] = delegate (ActorProp p, double v)
                {
                    p.RunEnterClosetNotifyRadius = v;
                };
                msPropAddFunc["PutDownWoodNotifyRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PutDownWoodNotifyRadius = actor.mProp.PutDownWoodNotifyRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PutDownWoodNotifyRadius"] = delegate (ActorProp p, double v)
                {
                    p.PutDownWoodNotifyRadius = v;
                };
                msPropAddFunc["OpenCabinetWarning"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OpenCabinetWarning = actor.mProp.OpenCabinetWarning + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OpenCabinetWarning"] = delegate (ActorProp p, double v)
                {
                    p.OpenCabinetWarning = v;
                };
                // SaveTimeAdd, RecallFireworksMachine and RocketTime follow the same
                // add-or-subtract rule, each under its own key.
                msPropAddFunc["SaveTimeAdd"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SaveTimeAdd = actor.mProp.SaveTimeAdd + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SaveTimeAdd"] = delegate (ActorProp p, double v)
                {
                    p.SaveTimeAdd = v;
                };
                msPropAddFunc["RecallFireworksMachine"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RecallFireworksMachine = actor.mProp.RecallFireworksMachine + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RecallFireworksMachine"] = delegate (ActorProp p, double v)
                {
                    p.RecallFireworksMachine = v;
                };
                msPropAddFunc["RocketTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RocketTime = actor.mProp.RocketTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RocketTime"] = delegate (ActorProp p, double v)
                {
                    p.RocketTime = v;
                };
                // FearBy2Killer and the two StunTimeFactor fields stack additively. For example,
                // PutDownWoodStunTimeFactor 1.0 with an effect of -0.3 gives 0.7, and removing
                // that effect gives 1.0 again.
                msPropAddFunc["FearBy2Killer"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FearBy2Killer = actor.mProp.FearBy2Killer + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FearBy2Killer"] = delegate (ActorProp p, double v)
                {
                    p.FearBy2Killer = v;
                };
                msPropAddFunc["PutDownWoodStunTimeFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PutDownWoodStunTimeFactor = actor.mProp.PutDownWoodStunTimeFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PutDownWoodStunTimeFactor"] = delegate (ActorProp p, double v)
                {
                    p.PutDownWoodStunTimeFactor = v;
                };
                msPropAddFunc["ShakeOffStunTimeFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ShakeOffStunTimeFactor = actor.mProp.ShakeOffStunTimeFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ShakeOffStunTimeFactor"] = delegate (ActorProp p, double v)
                {
                    p.ShakeOffStunTimeFactor = v;
                };
                // FindKillerLookAtRadius is a single independent field adjusted by Param1.
                msPropAddFunc["FindKillerLookAtRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FindKillerLookAtRadius = actor.mProp.FindKillerLookAtRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FindKillerLookAtRadius"] = delegate (ActorProp p, double v)
                {
                    p.FindKillerLookAtRadius = v;
                };
                // Fields named as switches are still doubles changed by deltas, so they behave
                // like counters. BreakSwitch 0 with two adds of 1 is 2. One remove leaves 1, and
                // only the second remove returns it to 0. The value stays nonzero until every add
                // has been matched by a remove.
                msPropAddFunc["BreakSwitch"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakSwitch = actor.mProp.BreakSwitch + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakSwitch"] = delegate (ActorProp p, double v)
                {
                    p.BreakSwitch = v;
                };
                // CureSelfSwitch counts the same way. A set call with 0 overwrites the count, and
                // later removes then drive it below zero, for example to -1.
                msPropAddFunc["CureSelfSwitch"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CureSelfSwitch = actor.mProp.CureSelfSwitch + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CureSelfSwitch"] = delegate (ActorProp p, double v)
                {
                    p.CureSelfSwitch = v;
                };
                // DrinkCostFactor and FallCureSelfMaxRatio stack additively. A ratio of 0.5 with
                // an add of 0.6 stores 1.1, without any cap.
                msPropAddFunc["DrinkCostFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DrinkCostFactor = actor.mProp.DrinkCostFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DrinkCostFactor"] = delegate (ActorProp p, double v)
                {
                    p.DrinkCostFactor = v;
                };
                msPropAddFunc["FallCureSelfMaxRatio"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FallCureSelfMaxRatio = actor.mProp.FallCureSelfMaxRatio + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FallCureSelfMaxRatio"] = delegate (ActorProp p, double v)
                {
                    p.FallCureSelfMaxRatio = v;
                };
                // DeadEyeProgressMax is separate from the DeadEye fields further down. Deltas here
                // do not reach DeadEyeRange or the increment and decrement values.
                msPropAddFunc["DeadEyeProgressMax"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DeadEyeProgressMax = actor.mProp.DeadEyeProgressMax + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DeadEyeProgressMax"] = delegate (ActorProp p, double v)
                {
                    p.DeadEyeProgressMax = v;
                };
                // NoDamage, NoTrace and NoAutoAttack are counter-style doubles. Two overlapping
                // effects with Param1 1 hold the value at 2, and removing one still leaves 1.
                // Readers that test for nonzero therefore see the flag until every effect has been
                // removed.
                msPropAddFunc["NoDamage"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.NoDamage = actor.mProp.NoDamage + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["NoDamage"] = delegate (ActorProp p, double v)
                {
                    p.NoDamage = v;
                };
                msPropAddFunc["NoTrace"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.NoTrace = actor.mProp.NoTrace + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["NoTrace"] = delegate (ActorProp p, double v)
                {
                    p.NoTrace = v;
                };
                msPropAddFunc["NoAutoAttack"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.NoAutoAttack = actor.mProp.NoAutoAttack + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["NoAutoAttack"] = delegate (ActorProp p, double v)
                {
                    p.NoAutoAttack = v;
                };
                // WalkSpeed1 and WalkSpeed are different keys and fields. A config under WalkSpeed
                // never changes WalkSpeed1, and the reverse also holds.
                msPropAddFunc["WalkSpeed1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.WalkSpeed1 = actor.mProp.WalkSpeed1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["WalkSpeed1"] = delegate (ActorProp p, double v)
                {
                    p.WalkSpeed1 = v;
                };
                // CarrySpeed and KillerStandHeight are two more independent fields with the same
                // signed-delta handling.
                msPropAddFunc["CarrySpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CarrySpeed = actor.mProp.CarrySpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CarrySpeed"] = delegate (ActorProp p, double v)
                {
                    p.CarrySpeed = v;
                };
                msPropAddFunc["KillerStandHeight"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.KillerStandHeight = actor.mProp.KillerStandHeight + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["KillerStandHeight"] = delegate (ActorProp p, double v)
                {
                    p.KillerStandHeight = v;
                };
                // DamageAngle and OperateAngle are adjusted by plain addition, with no wrapping
                // into a range. An angle of 350 with an add of 20 stores 370, not 10.
                msPropAddFunc["DamageAngle"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DamageAngle = actor.mProp.DamageAngle + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DamageAngle"] = delegate (ActorProp p, double v)
                {
                    p.DamageAngle = v;
                };
                // AimAidRange and AimAidDis are separate keys with separate fields.
                msPropAddFunc["AimAidRange"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AimAidRange = actor.mProp.AimAidRange + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AimAidRange"] = delegate (ActorProp p, double v)
                {
                    p.AimAidRange = v;
                };
                msPropAddFunc["OperateAngle"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.OperateAngle = actor.mProp.OperateAngle + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["OperateAngle"] = delegate (ActorProp p, double v)
                {
                    p.OperateAngle = v;
                };
                msPropAddFunc["AimAidDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AimAidDis = actor.mProp.AimAidDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AimAidDis"] = delegate (ActorProp p, double v)
                {
                    p.AimAidDis = v;
                };
                // AttackSpeed, AttackTime and DamageDis each take their own delta. For example,
                // AttackTime 0.8 with a remove of 0.3 gives 0.5.
                msPropAddFunc["AttackSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AttackSpeed = actor.mProp.AttackSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AttackSpeed"] = delegate (ActorProp p, double v)
                {
                    p.AttackSpeed = v;
                };
                msPropAddFunc["AttackTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AttackTime = actor.mProp.AttackTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AttackTime"] = delegate (ActorProp p, double v)
                {
                    p.AttackTime = v;
                };
                msPropAddFunc["DamageDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DamageDis = actor.mProp.DamageDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DamageDis"] = delegate (ActorProp p, double v)
                {
                    p.DamageDis = v;
                };
                // AttackMissBackSwingTime, AttackWallBackSwingTime and AttackBackSwingTime are
                // three separate fields. BackSwingTimeSpeed is a fourth. An effect on one of them
                // leaves the other three unchanged.
                msPropAddFunc["AttackMissBackSwingTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AttackMissBackSwingTime = actor.mProp.AttackMissBackSwingTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AttackMissBackSwingTime"] = delegate (ActorProp p, double v)
                {
                    p.AttackMissBackSwingTime = v;
                };
                msPropAddFunc["AttackWallBackSwingTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AttackWallBackSwingTime = actor.mProp.AttackWallBackSwingTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AttackWallBackSwingTime"] = delegate (ActorProp p, double v)
                {
                    p.AttackWallBackSwingTime = v;
                };
                msPropAddFunc["AttackBackSwingTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AttackBackSwingTime = actor.mProp.AttackBackSwingTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AttackBackSwingTime"] = delegate (ActorProp p, double v)
                {
                    p.AttackBackSwingTime = v;
                };
                msPropAddFunc["BackSwingTimeSpeed"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BackSwingTimeSpeed = actor.mProp.BackSwingTimeSpeed + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BackSwingTimeSpeed"] = delegate (ActorProp p, double v)
                {
                    p.BackSwingTimeSpeed = v;
                };
                // AcrossWindowTime1 is distinct from AcrossWindowTime, so configs must use the
                // suffixed name to reach this field.
                msPropAddFunc["AcrossWindowTime1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.AcrossWindowTime1 = actor.mProp.AcrossWindowTime1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["AcrossWindowTime1"] = delegate (ActorProp p, double v)
                {
                    p.AcrossWindowTime1 = v;
                };
                // SearchClosetTime1 and SearchClosetTime2 are independent, and a delta on one does
                // not carry over to the other.
                msPropAddFunc["SearchClosetTime1"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SearchClosetTime1 = actor.mProp.SearchClosetTime1 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SearchClosetTime1"] = delegate (ActorProp p, double v)
                {
                    p.SearchClosetTime1 = v;
                };
                msPropAddFunc["SearchClosetTime2"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SearchClosetTime2 = actor.mProp.SearchClosetTime2 + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SearchClosetTime2"] = delegate (ActorProp p, double v)
                {
                    p.SearchClosetTime2 = v;
                };
                // BreakWoodAfterTime and BreakFireworksMachineTime take signed deltas under their
                // own keys.
                msPropAddFunc["BreakWoodAfterTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakWoodAfterTime = actor.mProp.BreakWoodAfterTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakWoodAfterTime"] = delegate (ActorProp p, double v)
                {
                    p.BreakWoodAfterTime = v;
                };
                msPropAddFunc["BreakFireworksMachineTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakFireworksMachineTime = actor.mProp.BreakFireworksMachineTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakFireworksMachineTime"] = delegate (ActorProp p, double v)
                {
                    p.BreakFireworksMachineTime = v;
                };
                // BleedingRate, BleedingCount and BleedingTime are all doubles here, including the
                // count. An add of 0.5 to a count of 2 stores 2.5, because no rounding is applied.
                msPropAddFunc["BleedingRate"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BleedingRate = actor.mProp.BleedingRate + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BleedingRate"] = delegate (ActorProp p, double v)
                {
                    p.BleedingRate = v;
                };
                msPropAddFunc["BleedingCount"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BleedingCount = actor.mProp.BleedingCount + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BleedingCount"] = delegate (ActorProp p, double v)
                {
                    p.BleedingCount = v;
                };
                msPropAddFunc["BleedingTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BleedingTime = actor.mProp.BleedingTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BleedingTime"] = delegate (ActorProp p, double v)
                {
                    p.BleedingTime = v;
                };
                // FrightRadius takes a plain delta. A radius of 8 with an add of 4 gives 12.
                msPropAddFunc["FrightRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FrightRadius = actor.mProp.FrightRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FrightRadius"] = delegate (ActorProp p, double v)
                {
                    p.FrightRadius = v;
                };
                // The score fields HunterScore, BrutaityScore, SacrificeScore, BreakScore and
                // HideScore are each keyed by their exact field name and summed independently.
                msPropAddFunc["HunterScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HunterScore = actor.mProp.HunterScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HunterScore"] = delegate (ActorProp p, double v)
                {
                    p.HunterScore = v;
                };
                msPropAddFunc["BrutaityScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BrutaityScore = actor.mProp.BrutaityScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BrutaityScore"] = delegate (ActorProp p, double v)
                {
                    p.BrutaityScore = v;
                };
                msPropAddFunc["SacrificeScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SacrificeScore = actor.mProp.SacrificeScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SacrificeScore"] = delegate (ActorProp p, double v)
                {
                    p.SacrificeScore = v;
                };
                msPropAddFunc["BreakScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BreakScore = actor.mProp.BreakScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BreakScore"] = delegate (ActorProp p, double v)
                {
                    p.BreakScore = v;
                };
                msPropAddFunc["HideScore"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.HideScore = actor.mProp.HideScore + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["HideScore"] = delegate (ActorProp p, double v)
                {
                    p.HideScore = v;
                };
                // KillerShockCrow and KillerShockCrowDis are separate from the crouch, walk and
                // run pairs above, and from each other.
                msPropAddFunc["KillerShockCrow"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.KillerShockCrow = actor.mProp.KillerShockCrow + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["KillerShockCrow"] = delegate (ActorProp p, double v)
                {
                    p.KillerShockCrow = v;
                };
                msPropAddFunc["KillerShockCrowDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.KillerShockCrowDis = actor.mProp.KillerShockCrowDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["KillerShockCrowDis"] = delegate (ActorProp p, double v)
                {
                    p.KillerShockCrowDis = v;
                };
                // The CatchingShake timing and distance entries come as Min and Max pairs changed
                // independently. With MoveTimeMin 1 and MoveTimeMax 2, an add of 1.5 on the
                // minimum stores 2.5, which is above the maximum. Nothing here restores the order.
                msPropAddFunc["CatchingShakeTriggerCD"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CatchingShakeTriggerCD = actor.mProp.CatchingShakeTriggerCD + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CatchingShakeTriggerCD"] = delegate (ActorProp p, double v)
                {
                    p.CatchingShakeTriggerCD = v;
                };
                msPropAddFunc["CatchingShakeMoveTimeMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CatchingShakeMoveTimeMin = actor.mProp.CatchingShakeMoveTimeMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CatchingShakeMoveTimeMin"] = delegate (ActorProp p, double v)
                {
                    p.CatchingShakeMoveTimeMin = v;
                };
                msPropAddFunc["CatchingShakeMoveTimeMax"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CatchingShakeMoveTimeMax = actor.mProp.CatchingShakeMoveTimeMax + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CatchingShakeMoveTimeMax"] = delegate (ActorProp p, double v)
                {
                    p.CatchingShakeMoveTimeMax = v;
                };
                msPropAddFunc["CatchingShakeMoveDisMin"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CatchingShakeMoveDisMin = actor.mProp.CatchingShakeMoveDisMin + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CatchingShakeMoveDisMin"] = delegate (ActorProp p, double v)
                {
                    p.CatchingShakeMoveDisMin = v;
                };
                msPropAddFunc["CatchingShakeMoveDisMax"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.CatchingShakeMoveDisMax = actor.mProp.CatchingShakeMoveDisMax + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["CatchingShakeMoveDisMax"] = delegate (ActorProp p, double v)
                {
                    p.CatchingShakeMoveDisMax = v;
                };
                // SightDis and FootMarkDuationFactor take signed deltas. The factor stacks
                // additively, so 1.0 + 0.5 + 0.5 gives 2.0.
                msPropAddFunc["SightDis"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SightDis = actor.mProp.SightDis + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SightDis"] = delegate (ActorProp p, double v)
                {
                    p.SightDis = v;
                };
                msPropAddFunc["FootMarkDuationFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FootMarkDuationFactor = actor.mProp.FootMarkDuationFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FootMarkDuationFactor"] = delegate (ActorProp p, double v)
                {
                    p.FootMarkDuationFactor = v;
                };
                // SpotLightEnabled is a counter-style double like the other switches. Two adds of
                // 1 and one remove leave 1. A set call replaces the whole count, so it cancels the
                // record of stacked effects.
                msPropAddFunc["SpotLightEnabled"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SpotLightEnabled = actor.mProp.SpotLightEnabled + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SpotLightEnabled"] = delegate (ActorProp p, double v)
                {
                    p.SpotLightEnabled = v;
                };
                // ShakeOffStunTime and PutDownWoodStunTime are separate from their Factor entries
                // above. A delta on the time leaves the factor unchanged.
                msPropAddFunc["ShakeOffStunTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ShakeOffStunTime = actor.mProp.ShakeOffStunTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ShakeOffStunTime"] = delegate (ActorProp p, double v)
                {
                    p.ShakeOffStunTime = v;
                };
                msPropAddFunc["PutDownWoodStunTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PutDownWoodStunTime = actor.mProp.PutDownWoodStunTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PutDownWoodStunTime"] = delegate (ActorProp p, double v)
                {
                    p.PutDownWoodStunTime = v;
                };
                // DeadEyeWorking, DeadEyeRange, DeadEyeIncVal and DeadEyeDecVal are each changed
                // alone. DeadEyeWorking counts like the other switch fields.
                msPropAddFunc["DeadEyeWorking"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DeadEyeWorking = actor.mProp.DeadEyeWorking + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DeadEyeWorking"] = delegate (ActorProp p, double v)
                {
                    p.DeadEyeWorking = v;
                };
                msPropAddFunc["DeadEyeRange"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DeadEyeRange = actor.mProp.DeadEyeRange + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DeadEyeRange"] = delegate (ActorProp p, double v)
                {
                    p.DeadEyeRange = v;
                };
                msPropAddFunc["DeadEyeIncVal"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DeadEyeIncVal = actor.mProp.DeadEyeIncVal + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DeadEyeIncVal"] = delegate (ActorProp p, double v)
                {
                    p.DeadEyeIncVal = v;
                };
                msPropAddFunc["DeadEyeDecVal"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.DeadEyeDecVal = actor.mProp.DeadEyeDecVal + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["DeadEyeDecVal"] = delegate (ActorProp p, double v)
                {
                    p.DeadEyeDecVal = v;
                };
                // The three PursuitStage ReduceTime fields are independent. A config on stage 2
                // changes only stage 2, for example 4.0 + 1.0 = 5.0.
                msPropAddFunc["PursuitStage1ReduceTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PursuitStage1ReduceTime = actor.mProp.PursuitStage1ReduceTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PursuitStage1ReduceTime"] = delegate (ActorProp p, double v)
                {
                    p.PursuitStage1ReduceTime = v;
                };
                msPropAddFunc["PursuitStage2ReduceTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PursuitStage2ReduceTime = actor.mProp.PursuitStage2ReduceTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PursuitStage2ReduceTime"] = delegate (ActorProp p, double v)
                {
                    p.PursuitStage2ReduceTime = v;
                };
                msPropAddFunc["PursuitStage3ReduceTime"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.PursuitStage3ReduceTime = actor.mProp.PursuitStage3ReduceTime + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["PursuitStage3ReduceTime"] = delegate (ActorProp p, double v)
                {
                    p.PursuitStage3ReduceTime = v;
                };
                // ColliderRadius is a plain additive field. ColliderSwitch below counts
                // overlapping effects, like the other switches.
                msPropAddFunc["ColliderRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ColliderRadius = actor.mProp.ColliderRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ColliderRadius"] = delegate (ActorProp p, double v)
                {
                    p.ColliderRadius = v;
                };
                msPropAddFunc["ColliderSwitch"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ColliderSwitch = actor.mProp.ColliderSwitch + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ColliderSwitch"] = delegate (ActorProp p, double v)
                {
                    p.ColliderSwitch = v;
                };
                // SpeedAcc takes a signed delta under its own key.
                msPropAddFunc["SpeedAcc"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SpeedAcc = actor.mProp.SpeedAcc + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SpeedAcc"] = delegate (ActorProp p, double v)
                {
                    p.SpeedAcc = v;
                };
                // FogStart, FogEnd and FogExponential are changed independently. A remove on
                // FogEnd can put it below FogStart, for example 10 and 20 becoming 10 and 5,
                // because no ordering is kept here.
                msPropAddFunc["FogStart"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FogStart = actor.mProp.FogStart + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FogStart"] = delegate (ActorProp p, double v)
                {
                    p.FogStart = v;
                };
                msPropAddFunc["FogEnd"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FogEnd = actor.mProp.FogEnd + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FogEnd"] = delegate (ActorProp p, double v)
                {
                    p.FogEnd = v;
                };
                msPropAddFunc["FogExponential"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FogExponential = actor.mProp.FogExponential + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FogExponential"] = delegate (ActorProp p, double v)
                {
                    p.FogExponential = v;
                };
                // LimitMove, LimitSkill and the SubLimit entries are counter-style doubles. Each
                // overlapping effect raises the value, and each matching remove lowers it again.
                // The value returns to its starting point only after every effect has been
                // removed.
                msPropAddFunc["LimitMove"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.LimitMove = actor.mProp.LimitMove + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["LimitMove"] = delegate (ActorProp p, double v)
                {
                    p.LimitMove = v;
                };
                msPropAddFunc["LimitSkill"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.LimitSkill = actor.mProp.LimitSkill + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["LimitSkill"] = delegate (ActorProp p, double v)
                {
                    p.LimitSkill = v;
                };
                msPropAddFunc["SubLimitMove"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SubLimitMove = actor.mProp.SubLimitMove + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SubLimitMove"] = delegate (ActorProp p, double v)
                {
                    p.SubLimitMove = v;
                };
                msPropAddFunc["SubLimitRot"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SubLimitRot = actor.mProp.SubLimitRot + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SubLimitRot"] = delegate (ActorProp p, double v)
                {
                    p.SubLimitRot = v;
                };
                msPropAddFunc["SubLimitSwitch"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SubLimitSwitch = actor.mProp.SubLimitSwitch + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SubLimitSwitch"] = delegate (ActorProp p, double v)
                {
                    p.SubLimitSwitch = v;
                };
                msPropAddFunc["SubLimitAttack"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SubLimitAttack = actor.mProp.SubLimitAttack + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SubLimitAttack"] = delegate (ActorProp p, double v)
                {
                    p.SubLimitAttack = v;
                };
                msPropAddFunc["SubLimitSkill"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SubLimitSkill = actor.mProp.SubLimitSkill + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SubLimitSkill"] = delegate (ActorProp p, double v)
                {
                    p.SubLimitSkill = v;
                };
                // SurvivorXRayRadius and SurvivorXRayRadiusFactor stack additively and separately.
                // For example, a radius of 10 with an add of 5 gives 15, while the factor keeps
                // its own sum.
                msPropAddFunc["SurvivorXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SurvivorXRayRadius = actor.mProp.SurvivorXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SurvivorXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.SurvivorXRayRadius = v;
                };
                msPropAddFunc["SurvivorXRayRadiusFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SurvivorXRayRadiusFactor = actor.mProp.SurvivorXRayRadiusFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SurvivorXRayRadiusFactor"] = delegate (ActorProp p, double v)
                {
                    p.SurvivorXRayRadiusFactor = v;
                };
                // InjuredSurvivorXRayRadius and BeCuringSurvivorXRayRadius are distinct keys that
                // do not share deltas with SurvivorXRayRadius.
                msPropAddFunc["InjuredSurvivorXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.InjuredSurvivorXRayRadius = actor.mProp.InjuredSurvivorXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["InjuredSurvivorXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.InjuredSurvivorXRayRadius = v;
                };
                msPropAddFunc["BeCuringSurvivorXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BeCuringSurvivorXRayRadius = actor.mProp.BeCuringSurvivorXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BeCuringSurvivorXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.BeCuringSurvivorXRayRadius = v;
                };
                // KillerXRayRadius and its factor mirror the survivor pair, each under its own
                // key.
                msPropAddFunc["KillerXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.KillerXRayRadius = actor.mProp.KillerXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["KillerXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.KillerXRayRadius = v;
                };
                msPropAddFunc["KillerXRayRadiusFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.KillerXRayRadiusFactor = actor.mProp.KillerXRayRadiusFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["KillerXRayRadiusFactor"] = delegate (ActorProp p, double v)
                {
                    p.KillerXRayRadiusFactor = v;
                };
                // ExitGateXRayRadius, ExitHoleXRayRadius and FireworksMachineXRayRadius each take
                // their own signed deltas.
                msPropAddFunc["ExitGateXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ExitGateXRayRadius = actor.mProp.ExitGateXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ExitGateXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.ExitGateXRayRadius = v;
                };
                msPropAddFunc["ExitHoleXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.ExitHoleXRayRadius = actor.mProp.ExitHoleXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["ExitHoleXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.ExitHoleXRayRadius = v;
                };
                msPropAddFunc["FireworksMachineXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.FireworksMachineXRayRadius = actor.mProp.FireworksMachineXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["FireworksMachineXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.FireworksMachineXRayRadius = v;
                };
                // BeSurvivorXRayRadius and BeKillerXRayRadius are separate from the Survivor and
                // Killer radii above. A config under SurvivorXRayRadius never reaches them.
                msPropAddFunc["BeSurvivorXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BeSurvivorXRayRadius = actor.mProp.BeSurvivorXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BeSurvivorXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.BeSurvivorXRayRadius = v;
                };
                msPropAddFunc["BeKillerXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.BeKillerXRayRadius = actor.mProp.BeKillerXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["BeKillerXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.BeKillerXRayRadius = v;
                };
                // RepairingFireworksMachineXRayRadius and RocketXRayRadius are two more
                // independent additive fields.
                msPropAddFunc["RepairingFireworksMachineXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RepairingFireworksMachineXRayRadius = actor.mProp.RepairingFireworksMachineXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RepairingFireworksMachineXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.RepairingFireworksMachineXRayRadius = v;
                };
                msPropAddFunc["RocketXRayRadius"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.RocketXRayRadius = actor.mProp.RocketXRayRadius + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["RocketXRayRadius"] = delegate (ActorProp p, double v)
                {
                    p.RocketXRayRadius = v;
                };
                // SpeedFactor, the last pair, stacks additively like every other factor. A value
                // of 1.0 with effects of -0.2 and 0.1 gives 0.9, and the value returns to 1.0 once
                // both effects are removed.
                msPropAddFunc["SpeedFactor"] = delegate (Actor actor, bool add, PropAddDef cfg)
                {
                    actor.mProp.SpeedFactor = actor.mProp.SpeedFactor + (double)(add ? cfg.Param1 : (-cfg.Param1));
                };
                msPropSetFunc["SpeedFactor"] = delegate (ActorProp p, double v)
                {
                    p.SpeedFactor = v;
                };
            }
        }
    }
}
