/*
 * Turns a level's driver settings into calls on a StageCreator, so the creator builds the stage
 * from plain number arrays. Read works through the settings in a fixed sequence: win or lose
 * conditions, an optional high score, the spawner, an optional attractor, startup messages, then
 * each extra. Every entry carries a type code and a Parameters array of doubles. The code picks a
 * creator call by type code and reads each slot as an int, a bool, a float or a raw double through
 * DriverManager's converters. A type code that matches no case is skipped, except for condition
 * types, which fall back to Score.
 */
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Driver {

    /// <summary>
    /// Helper class to read the data retrieved from DataManager and ask for
    /// a StageCreator to put the info into context.
    /// </summary>
    internal class DriverSettingsReader {
        /// <summary>
        /// Index in the spawn Parameters where the type-specific values begin; slots 0 to 7 hold
        /// settings that every spawn type shares.
        /// </summary>
        private const int SpawnTypeStart = 8;

        /// <summary>
        /// Reads the settings in one pass with no stored state, so each creator call runs once per
        /// entry and in the order shown; it indexes Parameters directly and assumes each array is
        /// long enough for its type.
        /// </summary>
        public static void Read(SettingsDriver settings, StageCreator creator) {

            #region Conditions

            // Each condition's Parameters begin with the op flag in slot 0, followed by either one
            // fixed value or four values that the creator scales by player count.
            for (int i = 0; i < settings.Conditions.Length; ++i) {
                // Parameters layout: [op] gives no value, [op, v] gives a fixed value, and [op, a,
                // b, c, d] gives MultiplayerScale(a, b, c, d), which is then converted to int.
                var arr = settings.Conditions[i].Parameters;
                // Slot 0 is read as a bool and passed through as the comparison flag for the
                // condition.
                var op = DriverManager.DoubleToBool(arr[0]);
                // Any array length other than 2 or 5 leaves the value at -1.
                var value = -1; // Score is the exception, and doesn't need value yet.
                if (arr.Length == 2)
                    value = DriverManager.DoubleToInt(arr[1]);
                else if (arr.Length == 5)
                    value = DriverManager.DoubleToInt(creator.MultiplayerScale(arr[1], arr[2], arr[3], arr[4]));
                // Score is preset here, so a type code outside 0 to 6 still creates a Score
                // condition.
                var type = StageCreator.ConditionType.Score;
                switch (settings.Conditions[i].Type) {
                    case 0:
                        type = StageCreator.ConditionType.Score;
                        break;
                    case 1:
                        type = StageCreator.ConditionType.BallCount;
                        break;
                    case 2:
                        type = StageCreator.ConditionType.Time;
                        break;
                    case 3:
                        type = StageCreator.ConditionType.ItemUse;
                        break;
                    case 4:
                        type = StageCreator.ConditionType.DestroyAll;
                        break;
                    case 5:
                        type = StageCreator.ConditionType.DestroyAny;
                        break;
                    case 6:
                        type = StageCreator.ConditionType.CrumbleAll;
                        break;
                }
                // One condition is created per array entry, so duplicate entries produce duplicate
                // conditions.
                creator.CreateCondition(type, op, value);
            }
            // A negative HighScore means no high-score target is created; zero counts as a valid
            // target.
            if (settings.HighScore >= 0) {
                creator.CreateHighScore(settings.HighScore);
            }

            #endregion

            #region Core

            // When Spawn is null, no spawn manager is created and none of the spawn setters below
            // are called.
            if (settings.Spawn != null) {
                var arr = settings.Spawn.Parameters;
                var type = settings.Spawn.Type;
                // The manager has to exist before the SetSpawn calls below configure it, so this
                // call comes first.
                creator.CreateSpawnManager();
                // boundaries
                var maxDamage = DriverManager.DoubleToInt(arr[5]);
                // Example: with maxDamage 5 and minStartHealth 3, the first range is 5 to 5 and
                // the second is 0 to 2; if minStartHealth is larger than maxDamage, the second
                // range's upper bound is negative.
                var minStartHealth = DriverManager.DoubleToInt(arr[4]);
                creator.SetSpawnTargets(DriverManager.DoubleToInt(arr[0]), DriverManager.DoubleToInt(arr[1]),
                    DriverManager.DoubleToInt(arr[2]), DriverManager.DoubleToInt(arr[3]),
                    new RangeInt(maxDamage, maxDamage), new RangeInt(0, (maxDamage - minStartHealth)));
                // characteristics
                creator.SetSpawnCharacteristics(DriverManager.DoubleToBool(arr[6]) ? 0.5f : -1,
                    DriverManager.DoubleToBool(arr[7]) ? 0.5f : 8.5f, type > 0);
                // Spawn type 0 matches no case, so it keeps only the shared settings set above.
                switch (type) {
                    case 1: { // periodic
                        var per = 1.0;
                        // Slot 8 chooses between a period scaled by player count from slots 9 to
                        // 12 and the raw value in slot 9.
                        if (DriverManager.DoubleToBool(arr[8])) {
                            per = creator.MultiplayerScale(arr[9], arr[10], arr[11], arr[12]);
                        } else {
                            per = arr[9];
                        }
                        creator.SetSpawnTypePeriodic(per);
                        break;
                    }
                    case 2: {
                        creator.SetSpawnTypeWindow(arr[8], arr[9]);
                        break;
                    }
                    case 3: {
                        creator.SetSpawnTypeIncreasing(arr[8], arr[9], DriverManager.DoubleToInt(arr[10]), arr[11]);
                        break;
                    }
                    case 4: {
                        // Slot 12 gives the number of wave types, which are read from slot 13
                        // onward (8 + 5 + i); for example, a count of 2 reads slots 13 and 14.
                        var len = DriverManager.DoubleToInt(arr[12]);
                        var wt = new SpawnerWaves.WaveTypes[len];
                        for (int i = 0; i < wt.Length; ++i) {
                            // A code outside 0 to 3 leaves that entry at the enum's default value.
                            var tempType = DriverManager.DoubleToInt(arr[SpawnTypeStart + 5 + i]);
                            switch (tempType) {
                                case 0:
                                    wt[i] = SpawnerWaves.WaveTypes.Ring;
                                    break;
                                case 1:
                                    wt[i] = SpawnerWaves.WaveTypes.Bunches;
                                    break;
                                case 2:
                                    wt[i] = SpawnerWaves.WaveTypes.Center;
                                    break;
                                case 3:
                                    wt[i] = SpawnerWaves.WaveTypes.Radial;
                                    break;
                            }
                        }
                        // The fourth argument reads slot SpawnTypeStart + 3, which is slot 11.
                        creator.SetSpawnTypeWaves(arr[8], DriverManager.DoubleToBool(arr[9]), arr[10],
                            DriverManager.DoubleToInt(arr[SpawnTypeStart + 3]), wt);
                        break;
                    }
                    case 5: {
                        creator.SetSpawnTypeMaintain(DriverManager.DoubleToInt(arr[8]), arr[9]);
                        break;
                    }
                }
            }

            // Attractor type 0 uses slot 0 to choose between one fixed attractor and one with an
            // alternator; type 1 creates the triple attractor set.
            if (settings.Attractor != null) {
                var arr = settings.Attractor.Parameters;

                switch (settings.Attractor.Type) {
                    case 0:
                        switch(DriverManager.DoubleToInt(arr[0])) {
                            case 0:
                                // Mode 0 takes the attractor's float argument from slot 1.
                                creator.CreateAttractorSingle(BallColor.Wild, (float)arr[1]);
                                break;
                            case 1:
                                // Mode 1 takes the float from slot 2 and passes slot 1 to the
                                // power alternator, so slots 1 and 2 change roles between the two
                                // modes.
                                creator.CreateAttractorSingle(BallColor.Wild, (float)arr[2]);
                                creator.CreateAttractorPowerAlternator(arr[1], (float)arr[2]);
                                break;
                        }
                        break;
                    case 1:
                        // The arguments are taken in the order 0, 2, 3, 1, so slot 1 goes last as
                        // a double.
                        creator.CreateTripleAttractors((float)arr[0], (float)arr[2], (float)arr[3], arr[1]);
                        break;
                }
            }

            // Startup messages are created only when at least one message exists.
            if (settings.Messages != null && settings.Messages.Length > 0) {
                creator.CreateStartupMessages(settings.Messages);
            }
            #endregion

            #region Extras

            // Each extra is handled on its own by type code; types missing from the switch,
            // including 0, are ignored.
            if (settings.Extras != null) {
                for (int ii = 0; ii < settings.Extras.Length; ++ii) {
                    var arr = settings.Extras[ii].Parameters;
                    switch (settings.Extras[ii].Type) {
                        case 1: { // Periodic Bonus
                            creator.CreatePeriodicBonus((float)(arr[0]), DriverManager.DoubleToInt(arr[1]),
                                DriverManager.DoubleToInt(arr[2]), DriverManager.DoubleToBool(arr[3]));
                            break;
                        }
                        case 2: { // Periodic Resetter
                            creator.CreateScoreResetter(DriverManager.DoubleToInt(arr[0]));
                            break;
                        }
                        case 3: { // Periodic Color
                            creator.CreateColorBonus((float)(arr[0]), DriverManager.DoubleToInt(arr[1]),
                                DriverManager.DoubleToBool(arr[2]), DriverManager.DoubleToBool(arr[3]));
                            break;
                        }
                        case 4: { // Score By Health
                            // Slot 0 set to 0 selects Undamaged, and any other value selects
                            // Crumbled.
                            creator.CreateScoreGrantByHealth(DriverManager.DoubleToInt(arr[0]) == 0 ?
                                GrantScoreHealth.HealthType.Undamaged : GrantScoreHealth.HealthType.Crumbled,
                                DriverManager.DoubleToInt(arr[1]), (float)(arr[2]));
                            break;
                        }
                        case 5: { // Loot Drops
                            // Slot 1 holds the loot count and slots 2 onward hold positions in
                            // LootManager.LootOrdering; for example, [rate, 2, 4, 0] makes a table
                            // of LootOrdering[4] then LootOrdering[0].
                            var len = DriverManager.DoubleToInt(arr[1]);
                            var ld = new LootType[len];
                            for (int i = 0; i < ld.Length; ++i) {
                                ld[i] = LootManager.LootOrdering[
                                    DriverManager.DoubleToInt(arr[2 + i])
                                ];
                            }
                            creator.CreateLootGenerator(arr[0], ld);
                            break;
                        }
                        case 6: { // Bonus Resources
                            // Slot 0 is the player number, slot 1 the amount and slot 2 the
                            // interval.
                            var player = DriverManager.DoubleToInt(arr[0]);
                            var amtRes = (float)(arr[1]);
                            var interval = arr[2];
                            // An interval of zero or less makes the grant a single one at the
                            // start instead of a repeating generator.
                            if (interval <= 0) {
                                creator.GiveStartingResource(player, amtRes);
                            } else {
                                creator.CreateResourceGenerator(player, amtRes, interval);
                            }
                            break;
                        }
                        case 7: { // Cookie
                            // Unknown codes in slot 0 or slot 1 keep these defaults, Cookie and
                            // Center.
                            var ballType = SpecialBallsHelper.BallType.Cookie;
                            var arrangement = SpecialBallsHelper.ArrangementType.Center;
                            switch (DriverManager.DoubleToInt(arr[0])) {
                                case 0:
                                    ballType = SpecialBallsHelper.BallType.Cookie;
                                    break;
                                case 1:
                                    ballType = SpecialBallsHelper.BallType.Hazard;
                                    break;
                            }
                            switch (DriverManager.DoubleToInt(arr[1])) {
                                case 0:
                                    arrangement = SpecialBallsHelper.ArrangementType.Center;
                                    break;
                                case 1:
                                    arrangement = SpecialBallsHelper.ArrangementType.Hex;
                                    break;
                                case 2:
                                    arrangement = SpecialBallsHelper.ArrangementType.Corners;
                                    break;
                            }
                            creator.CreateSpecialBall(ballType, arrangement, DriverManager.DoubleToInt(arr[2]));
                            break;
                        }
                        case 8: { // Loot Lifetime
                            // Slot 0 picks the loot kind by its position in LootOrdering, and slot
                            // 1 gives the lifetime as a float.
                            creator.SetLootLifetime(LootManager.LootOrdering[DriverManager.DoubleToInt(arr[0])],
                                (float)(arr[1]));
                            break;
                        }
                        case 16: { // Loot Chances
                            // Slot 1 chooses between one of eight preset tables, picked by slot 2,
                            // and an explicit list in which slot 2 gives the count and the values
                            // follow from slot 3.
                            var loot = LootManager.LootOrdering[DriverManager.DoubleToInt(arr[0])];
                            int[] per = null;
                            if (DriverManager.DoubleToBool(arr[1])) {
                                // A preset code outside 0 to 7 leaves per as null when it is
                                // passed to the creator.
                                switch (DriverManager.DoubleToInt(arr[2])) {
                                    case 0: per = LootManager.SpawnAverage3High; break;
                                    case 1: per = LootManager.SpawnAverage1High; break;
                                    case 2: per = LootManager.SpawnAverage5High; break;
                                    case 3: per = LootManager.SpawnAverage7High; break;
                                    case 4: per = LootManager.SpawnAverage3Low; break;
                                    case 5: per = LootManager.SpawnAverage1Low; break;
                                    case 6: per = LootManager.SpawnAverage5Low; break;
                                    case 7: per = LootManager.SpawnAverage7Low; break;
                                }
                            } else {
                                // Example: [loot, 0, 3, 10, 20, 30] builds the table {10, 20, 30}.
                                var len = DriverManager.DoubleToInt(arr[2]);
                                per = new int[len];
                                for (int i = 0; i < len; ++i) {
                                    per[i] = DriverManager.DoubleToInt(arr[3 + i]);
                                }
                            }
                            creator.SetLootDropPercentages(loot, per);
                            break;
                        }

                        case 9: { // Laser Grid
                            // The value in slot 1 is negated before it is passed on.
                            creator.CreateLasers(DriverManager.DoubleToInt(arr[0]),
                                - DriverManager.DoubleToInt(arr[1]), (float)(arr[2]));
                            break;
                        }
                        case 10: { // Dodge Balls
                            // The arguments are taken in the order 3, 0 (negated), 1, 2, so the
                            // int in slot 3 comes first.
                            creator.CreateDodgeBalls(DriverManager.DoubleToInt(arr[3]),
                                - DriverManager.DoubleToInt(arr[0]), (float)(arr[1]),
                                DriverManager.DoubleToBool(arr[2]));
                            break;
                        }
                        case 11: { // Bonus Color/Method Modification
                            var percent = (float)(arr[0]);
                            // Slot 1 selects what the bonus percentage applies to: 0 a color, 1 an
                            // item, 2 a scoring method, 3 everything; slot 2 then picks the color
                            // index, item or method.
                            switch (DriverManager.DoubleToInt(arr[1])) {
                                case 0:
                                    creator.SetBonusModificationColor(percent,
                                        BallColorTools.ColorOrder[
                                            DriverManager.DoubleToInt(arr[2])]);
                                    break;
                                case 1:
                                    creator.SetBonusModificationItem(percent,
                                        DriverManager.DoubleToInt(arr[2]));
                                    break;
                                case 2:
                                    // Damage is preset, so a method code outside 0 to 3 ends up as
                                    // Damage.
                                    var method = PointGainMethod.Damage;
                                    switch (DriverManager.DoubleToInt(arr[2])) {
                                        case 0:
                                            method = PointGainMethod.Destroy;
                                            break;
                                        case 1:
                                            method = PointGainMethod.Damage;
                                            break;
                                        case 2:
                                            method = PointGainMethod.Transform;
                                            break;
                                        case 3:
                                            method = PointGainMethod.Grant;
                                            break;
                                    }
                                    creator.SetBonusModificationMethod(percent, method);
                                    break;
                                case 3:
                                    creator.SetBonusModificationGlobal(percent);
                                    break;
                            }
                            break;
                        }
                        case 12: { // Ball Health Changer
                            // As with the laser grid, slot 1 is negated before it is passed on.
                            creator.CreateTargetHealthChanger(DriverManager.DoubleToInt(arr[0]), - DriverManager.DoubleToInt(arr[1]));
                            break;
                        }
                        case 13: { // Target Arrangements
                            // Slot 0 picks hex, many hexes or ring, and the remaining slots are
                            // that layout's arguments; codes above 2 spawn nothing.
                            switch (DriverManager.DoubleToInt(arr[0])) {
                                case 0:
                                    creator.SpawnTargetsHex(DriverManager.DoubleToInt(arr[1]), DriverManager.DoubleToBool(arr[2]));
                                    break;
                                case 1:
                                    creator.SpawnTargetsManyHexes(DriverManager.DoubleToInt(arr[1]), DriverManager.DoubleToBool(arr[2]),
                                        DriverManager.DoubleToInt(arr[3]), (float)arr[4], (float)arr[5]);
                                    break;
                                case 2:
                                    creator.SpawnTargetsRing(DriverManager.DoubleToInt(arr[1]), DriverManager.DoubleToInt(arr[2]));
                                    break;
                            }
                            break;
                        }
                        case 14: { // Target Waves
                            // The whole array is forwarded, so the creator reads this layout
                            // itself.
                            creator.CreateTargetWaves(arr);
                            break;
                        }
                        case 15: { // Starting Aura
                            creator.GiveStartingAura(DriverManager.DoubleToInt(arr[0]));
                            break;
                        }
                    }
                }
            }
            #endregion
        }
    }
}
