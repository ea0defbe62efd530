/*
 * Turns a challenge rule and the player's picks into setup calls on a StageCreator. The rule lists
 * option IDs, and choices holds, at the same position, the index of the item picked for each
 * option. EnumerateOptions pairs each option with its picked item and hands both to a callback.
 * FindMapID reads only the map option. Interpret makes several passes over the same options, each
 * pulling one kind of setting, and values read in earlier passes (target count, strongest target)
 * feed later ones. Preset rules only load driver settings; other rules build conditions, counters,
 * spawners, attractors, seed targets and extras.
 */
using System;
using System.Linq;
using Dalvaria.Utils;
using BefuddledBearsSettings;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Driver
{
    public class ChallengeInterpreter
    {
        /// <summary>
        /// Returns the map ID from the first number of the Map option's picked item. If the rule
        /// has no Map option the result stays 0; if it has several, the last one visited wins.
        /// </summary>
        internal static int FindMapID(DataSettingsManager data, int ruleID, int[] choices)
        {
            // find rule
            var rset = data.ChallengeRuleSettings[ruleID];

            var mapID = 0;

            EnumerateOptions(data, rset, choices, (oset, choice) =>
            {
                if (oset.Type == SettingsChallengeOptionType.Map)
                {
                    mapID = DriverManager.DoubleToInt(choice.Data[0]);
                }
            });

            return mapID;
        }

        /// <summary>
        /// For non-preset rules the creator is called in a fixed sequence: conditions, counters,
        /// spawn manager, spawn pacing and target makeup, attractors, seed targets, then extras.
        /// Each item's Data array is read by position, and what each index means depends on the
        /// option type handled in that pass.
        /// </summary>
        internal static void Interpret(DataSettingsManager data, int ruleID, int[] choices, StageCreator creator)
        {
            // find rule
            var rset = data.ChallengeRuleSettings[ruleID];

            // depending on type of challenge...
            var type = rset.Rule;

            // if infinite mode, just needs some driver settings from its option
            if (type == SettingsChallengeType.Preset)
            {
                // Preset rules stop here. Each Driver option's first number picks an entry in
                // DriverSettings, which DriverSettingsReader applies to the creator, and no
                // conditions or spawners are built.
                EnumerateOptions(data, rset, choices, (oset, choice) =>
                {
                    if (oset.Type == SettingsChallengeOptionType.Driver)
                    {
                        DriverSettingsReader.Read(data.DriverSettings[DriverManager.DoubleToInt(choice.Data[0])], creator);
                    }
                });
            }
            else
            {
                // challenge stuff
                var usesScore = false;
                // These flags decide which counters are created after the switch. ItemLimit and
                // TimedScore need only a score counter, Survival needs score and time, and
                // ScoreLimit sets neither.
                var usesTime = false;

                // Each limit type reads its own option's first number as the condition value,
                // which stays 0 if that option is absent. A rule type outside these four adds no
                // condition here.
                switch (type)
                {
                    case SettingsChallengeType.ScoreLimit:
                        {
                            // first find the necessary score to win
                            var score = 0;

                            EnumerateOptions(data, rset, choices, (oset, choice) =>
                              {
                                  if (oset.Type == SettingsChallengeOptionType.ScoreLimit)
                                  {
                                      score = DriverManager.DoubleToInt(choice.Data[0]);
                                  }
                              });

                            // create target score mode stuff
                            creator.CreateCondition(StageCreator.ConditionType.Score, true, score);
                        }
                        break;
                    case SettingsChallengeType.ItemLimit:
                        {
                            // first find the necessary uses to win
                            var use = 0;

                            EnumerateOptions(data, rset, choices, (oset, choice) =>
                              {
                                  if (oset.Type == SettingsChallengeOptionType.ItemLimit)
                                  {
                                      use = DriverManager.DoubleToInt(choice.Data[0]);
                                  }
                              });

                            // create target item use mode stuff
                            creator.CreateCondition(StageCreator.ConditionType.ItemUse, true, use);

                            usesScore = true;
                        }
                        break;
                    case SettingsChallengeType.TimedScore:
                        {
                            // first find the time limit
                            var time = 0;

                            EnumerateOptions(data, rset, choices, (oset, choice) =>
                              {
                                  if (oset.Type == SettingsChallengeOptionType.TimeLimit)
                                  {
                                      time = DriverManager.DoubleToInt(choice.Data[0]);
                                  }
                              });

                            // create target time mode stuff
                            creator.CreateCondition(StageCreator.ConditionType.Time, true, time);

                            usesScore = true;
                        }
                        break;
                    // Survival adds no condition of its own here. Its only condition is the
                    // BallCount one below, and it is the only type that passes true there.
                    case SettingsChallengeType.Survival:
                        usesScore = true;
                        usesTime = true;
                        break;
                }


                // how many targets
                var targCount = 0;
                var targMaxStrength = 0;
                var maintenanceSpawner = false;
                var attractorType = 0;

                // The target count is read in its own pass before the spawner pass, because the
                // wave and maintenance spawners below need it. It stays 0 if the rule has no
                // TargetLimit option.
                EnumerateOptions(data, rset, choices, (oset, choice) =>
                {
                    if (oset.Type == SettingsChallengeOptionType.TargetLimit)
                    {
                        targCount = DriverManager.DoubleToInt(choice.Data[0]);
                    }
                });


                // create target clear mode stuff
                creator.CreateCondition(StageCreator.ConditionType.BallCount, type == SettingsChallengeType.Survival, targCount);

                // do the score/time counters as necessary
                if (usesScore)
                {
                    creator.CreateScoreCounter();
                }
                if (usesTime)
                {
                    creator.CreateTimeCounter();
                }

                // = create attractor/spawners
                creator.CreateSpawnManager();

                // settings
                var maxDamage = new RangeInt(1, 1);
                // These defaults apply when the rule has no TargetStrength option: max damage 1 to
                // 1 and start damage 0 to 0.
                var startDamage = new RangeInt(0, 0);

                // All four weights default to 1, so without a TargetColors option every colour
                // gets the same weight.
                var redWeight = 1;
                var yellowWeight = 1;
                var blueWeight = 1;
                var wildWeight = 1;

                // One pass handles colours, strength and spawn pacing. The weights and damage
                // ranges are only applied after it, in SetSpawnTargets, while the pacing calls go
                // to the creator immediately.
                EnumerateOptions(data, rset, choices, (oset, choice) =>
                {
                    // behavioral pace
                    if (oset.Type == SettingsChallengeOptionType.TargetColors)
                    {
                        // A true first number picks random weights, each one more than
                        // creator.Random(5), or creator.Random(3) for wild. Otherwise Data[1] to
                        // Data[4] give red, yellow, blue and wild in that order.
                        if (DriverManager.DoubleToBool(choice.Data[0]))
                        {
                            // random spawner methods
                            redWeight = 1 + creator.Random(5);
                            yellowWeight = 1 + creator.Random(5);
                            blueWeight = 1 + creator.Random(5);
                            wildWeight = 1 + creator.Random(3);
                        }
                        else
                        {
                            // specific
                            redWeight = DriverManager.DoubleToInt(choice.Data[1]);
                            yellowWeight = DriverManager.DoubleToInt(choice.Data[2]);
                            blueWeight = DriverManager.DoubleToInt(choice.Data[3]);
                            wildWeight = DriverManager.DoubleToInt(choice.Data[4]);
                        }
                    }

                    // color makeup
                    if (oset.Type == SettingsChallengeOptionType.TargetStrength)
                    {
                        // The first number selects the strength mode. Every mode also sets
                        // targMaxStrength, which the Loot pass later uses to pick drop tables.
                        switch (DriverManager.DoubleToInt(choice.Data[0]))
                        {
                            case 0:
                                {
                                    var strength = DriverManager.DoubleToInt(choice.Data[1]);
                                    targMaxStrength = strength;
                                    maxDamage = new RangeInt(strength, strength);
                                    startDamage = new RangeInt(0, 0);
                                }
                                break;
                            // In mode 1 the start damage ranges from 0 to one below the strength,
                            // so strength 3 gives 0 to 2.
                            case 1:
                                {
                                    var strength = DriverManager.DoubleToInt(choice.Data[1]);
                                    targMaxStrength = strength;
                                    maxDamage = new RangeInt(strength, strength);
                                    startDamage = new RangeInt(0, strength - 1);
                                }
                                break;
                            case 2:
                                {
                                    // Mode 2 rolls the strength as 1 plus twice creator.Random(4),
                                    // so a roll of 2 gives 5. The result is always odd.
                                    var strength = 1 + (creator.Random(4) * 2);
                                    targMaxStrength = strength;
                                    maxDamage = new RangeInt(strength, strength);
                                    startDamage = new RangeInt(0, 0);
                                }
                                break;
                        }
                    }

                    // spawn pacing
                    if (oset.Type == SettingsChallengeOptionType.Spawning)
                    {
                        // The first number picks the spawner kind. The rest of Data holds that
                        // kind's parameters, mostly passed through as they are.
                        switch (DriverManager.DoubleToInt(choice.Data[0]))
                        {
                            case 0:
                                creator.SetSpawnTypePeriodic(choice.Data[1]);
                                break;
                            case 1:
                                creator.SetSpawnTypeWindow(choice.Data[1], choice.Data[2]);
                                break;
                            case 2:
                                // waves
                                {
                                    // The wave count is the target count scaled by Data[2] and
                                    // truncated. Data[1] divided by that count, capped at 0.33, is
                                    // the third argument. For example, 30 targets with Data[2] =
                                    // 0.5 give 15, and Data[1] = 3 gives 3/15 = 0.2. With a count
                                    // of 0 the double division gives infinity for a positive
                                    // Data[1], so 0.33 is used.
                                    var count = (int)(targCount * choice.Data[2]);
                                    var per = choice.Data[1];

                                    creator.SetSpawnTypeWaves(per, true, Math.Min(0.33f, per / count), count,
                                      new[] { SpawnerWaves.WaveTypes.Radial });
                                } break;
                            case 3:
                                // maintenance spawner
                                creator.SetSpawnTypeMaintain(targCount, 0.33f);
                                // This flag makes the seeding step below skip this spawner.
                                maintenanceSpawner = true;
                                break;
                            case 4:
                                // increasing tension
                                creator.SetSpawnTypeIncreasing(choice.Data[1], choice.Data[2], DriverManager.DoubleToInt(choice.Data[3]), choice.Data[4]);
                                break;
                        }
                    }
                });

                // Applies the weights and damage ranges gathered in the pass above. Values from
                // the last TargetColors or TargetStrength option visited win.
                creator.SetSpawnTargets(redWeight, yellowWeight, blueWeight, wildWeight, maxDamage, startDamage);
                // attractor type
                attractorType = 0;
                // attractorType records the layout for seeding. It is 0 for a single wild
                // attractor (modes 0 and 1, or no Attractor option), 1 for the triple layout, and
                // 2 for mode 3, which creates no attractor.
                EnumerateOptions(data, rset, choices, (oset, choice) =>
                {
                    if (oset.Type == SettingsChallengeOptionType.Attractor)
                    {
                        switch (DriverManager.DoubleToInt(choice.Data[0]))
                        {
                            case 0:
                                attractorType = 0;
                                creator.CreateAttractorSingle(BallColor.Wild, (float)choice.Data[1]);
                                break;
                            case 1:
                                attractorType = 0;
                                {
                                    var power = (float)choice.Data[1];
                                    creator.CreateAttractorSingle(BallColor.Wild, power);
                                    // Mode 1 also adds a power alternator, fed Data[2] and the
                                    // same power as the single attractor.
                                    creator.CreateAttractorPowerAlternator(choice.Data[2], power);
                                }
                                break;
                            case 2:
                                attractorType = 1;
                                creator.CreateTripleAttractors((float)choice.Data[1], 6f, -1f / 12f, 10d);
                                break;
                            case 3:
                                attractorType = 2;
                                break;
                        }
                    }
                });

                // spawn the necessary seed targets

                creator.SetSpawnCharacteristics(0.5f, attractorType == 1 ? 0.5f : 8.5f, true);

                // only do the duplicate seeding if this isn't a maintenance spawner
                if (!maintenanceSpawner)
                {
                    // Targets are seeded only when not maintaining. The triple layout gets
                    // SpawnTargetsManyHexes, and the other layouts get a ring count worked out
                    // from the target count.
                    if (attractorType != 1)
                    {
                        var hexes = 0;
                        // Six targets are taken off first, and one more when no attractor is
                        // present (attractorType 2).
                        var tcount = targCount - 6;

                        if (attractorType == 2)
                        {
                            tcount -= 1;
                        }

                        hexes = 0;

                        // Each pass removes the next ring size, 6, 12, 18 and so on, and counts
                        // rings while targets remain, up to 4. For 30 targets and attractorType 0:
                        // 24 left, minus 6 gives 18 (1 ring), minus 12 gives 6 (2 rings), minus 18
                        // gives -12, so 2 rings. With 12 targets or fewer (13 for attractorType 2)
                        // no ring is counted and SpawnTargetsHex is not called.
                        while (true)
                        {
                            tcount -= 6 * (hexes + 1);
                            if (tcount <= 0 || hexes >= 4)
                            {
                                break;
                            }
                            hexes++;
                        }

                        if (hexes > 0)
                        {
                            creator.SpawnTargetsHex(hexes, attractorType == 2);
                        }
                    }
                    else
                    {
                        // spawn manyyy hexes
                        creator.SpawnTargetsManyHexes(1, false, 3, 6f, -1f / 12f);
                    }
                }

                // = add extra things
                EnumerateOptions(data, rset, choices, (oset, choice) =>
                {
                    // Extras go last. The Loot case relies on targMaxStrength, which the earlier
                    // strength pass set.
                    switch (oset.Type)
                    {
                        case SettingsChallengeOptionType.Gimmick:
                            {
                                // The Gimmick item's first number picks one extra. Values outside
                                // 1 to 6, including 0, add nothing.
                                switch (DriverManager.DoubleToInt(choice.Data[0]))
                                {
                                    case 1:
                                        creator.CreatePeriodicBonus((float)choice.Data[1], DriverManager.DoubleToInt(choice.Data[2]),
                                          DriverManager.DoubleToInt(choice.Data[3]), false);
                                        break;
                                    case 2:
                                        creator.CreateColorBonus((float)choice.Data[1], DriverManager.DoubleToInt(choice.Data[2]), false, false);
                                        break;
                                    case 3:
                                        creator.SetBonusModificationMethod(0f, PointGainMethod.Damage);
                                        creator.SetBonusModificationMethod(0f, PointGainMethod.Transform);
                                        break;
                                    case 4:
                                        creator.SetBonusModificationColor(-1, BallColor.Red);
                                        break;
                                    case 5:
                                        creator.CreateScoreGrantByHealth(DriverManager.DoubleToBool(choice.Data[1]) ?
                                          GrantScoreHealth.HealthType.Undamaged :
                                          GrantScoreHealth.HealthType.Crumbled,
                                          DriverManager.DoubleToInt(choice.Data[2]), (float)choice.Data[3]);
                                        break;
                                    case 6:
                                        // The second amount is passed negated, so a positive
                                        // stored value arrives as a negative number.
                                        creator.CreateTargetHealthChanger(DriverManager.DoubleToInt(choice.Data[1]),
                                          -DriverManager.DoubleToInt(choice.Data[2]));
                                        break;
                                }
                            }
                            break;
                        case SettingsChallengeOptionType.ScoreReset:
                            {
                                // A reset value of zero or below creates no resetter.
                                if (choice.Data[0] > 0)
                                {
                                    creator.CreateScoreResetter(DriverManager.DoubleToInt(choice.Data[0]));
                                }
                            }
                            break;
                        case SettingsChallengeOptionType.Loot:
                            {
                                // chances depend on the strongest target color
                                int[] highChances;
                                int[] lowChances;
                                // The drop tables follow the strongest target: strength up to 2,
                                // up to 4, or above. With no TargetStrength option targMaxStrength
                                // is 0, so the first pair is used.
                                if (targMaxStrength <= 2)
                                {
                                    highChances = LootManager.SpawnAverage1High;
                                    lowChances = LootManager.SpawnAverage1Low;
                                }
                                else if (targMaxStrength <= 4)
                                {
                                    highChances = LootManager.SpawnAverage3High;
                                    lowChances = LootManager.SpawnAverage3Low;
                                }
                                else
                                {
                                    highChances = LootManager.SpawnAverage5High;
                                    lowChances = LootManager.SpawnAverage5Low;
                                }

                                // the actual loot table setup
                                var even = DriverManager.DoubleToBool(choice.Data[0]);
                                // Walks the first five entries of LootManager.LootOrdering. A typ
                                // of 0 skips the entry, 1 uses the low table, and any other
                                // positive value uses the high table.
                                for (var i = 0; i < 5; i++)
                                {
                                    // even split between all options?
                                    var typ = 0;
                                    // In even mode munitions always get the high table. Every
                                    // other type gets the low table when creator.Random(3) returns
                                    // 0, and nothing otherwise.
                                    if (even)
                                    {
                                        if (LootManager.LootOrdering[i] == LootType.Munitions)
                                        {
                                            typ = 2;
                                        }
                                        else
                                        {
                                            typ = creator.Random(3) == 0 ? 1 : 0;
                                        }
                                    }
                                    else
                                    {
                                        // specific: get from the data
                                        typ = DriverManager.DoubleToInt(choice.Data[i + 1]);
                                    }

                                    // apply
                                    if (typ > 0)
                                    {
                                        creator.SetLootDropPercentages(LootManager.LootOrdering[i], typ == 1 ? lowChances : highChances);
                                    }
                                }
                            }
                            break;
                        case SettingsChallengeOptionType.Hazards:
                            {
                                int laserCount, laserScore, dodgeBallCount, dodgeBallScore;

                                // random?
                                if (DriverManager.DoubleToBool(choice.Data[0]))
                                {
                                    // For random hazards the counts come straight from
                                    // creator.Random. The scores are negative multiples of ten, so
                                    // a roll of 4 gives -(1+4)*10 = -50.
                                    laserCount = creator.Random(7);
                                    laserScore = -(1 + creator.Random(10)) * 10;
                                    dodgeBallCount = creator.Random(13);
                                    dodgeBallScore = -(1 + creator.Random(10)) * 10;
                                }
                                else
                                {
                                    // For fixed hazards, Data[1] to Data[4] are the laser count,
                                    // laser score, dodge ball count and dodge ball score, used as
                                    // stored.
                                    laserCount = DriverManager.DoubleToInt(choice.Data[1]);
                                    laserScore = DriverManager.DoubleToInt(choice.Data[2]);
                                    dodgeBallCount = DriverManager.DoubleToInt(choice.Data[3]);
                                    dodgeBallScore = DriverManager.DoubleToInt(choice.Data[4]);
                                }

                                // A count of zero or less creates no hazard of that kind.
                                if (laserCount > 0)
                                {
                                    creator.CreateLasers(laserCount, laserScore, (float)Math.PI / 16);
                                }
                                if (dodgeBallCount > 0)
                                {
                                    creator.CreateDodgeBalls(dodgeBallCount, dodgeBallScore, 3.33333f, true);
                                }
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Visits each option of the rule in order, looks up its settings, and takes the item
        /// chosen at the same index in choices. So choices needs at least as many entries as the
        /// rule has options, and each entry must be a valid item index for its option. The callback
        /// runs once per option, so a later option of the same type overwrites values set by an
        /// earlier one.
        /// </summary>
        private static void EnumerateOptions(DataSettingsManager data, SettingsChallengeRule rset, int[] choices, OptionsEnumerator callback)
        {
            for (var i = 0; i < rset.Options.Length; i++)
            {
                var oset = data.ChallengeOptionSettings[rset.Options[i]];
                callback(oset, oset.Items[choices[i]]);
            }
        }

        /// <summary>
        /// Callback shape for EnumerateOptions: an option's settings and the item picked for it.
        /// </summary>
        private delegate void OptionsEnumerator(SettingsChallengeOption oset, SettingsChallengeOptionItem choice);
    }
}
