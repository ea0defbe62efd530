/*
 * Plays the puzzle stage through the cursor and virtual pads, then tests its rules directly on a
 * shared running stage. StartStage signs a player in, activates them, builds Challenge choices
 * from the rule's default option items and installs a ScenePuzzle in place of the selection
 * screen, waiting until its players exist. StageTests drives whole rounds through to their
 * results. StageFixture starts one stage on the second pad, and xUnit shares it across all
 * StageRuleTests, so those tests remove every aura they add. Those tests call the score, item,
 * records, driver, loot, spawner, aura and chaining code directly and check worked numbers.
 */
using System;
using System.Linq;
using BefuddledBears.Common;
using BefuddledBears.Puzzle;
using BefuddledBears.Puzzle.Driver;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.Pause;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Results;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Selection;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class StageTests
    {
        // The stage entered as SceneCharSelect enters it (the selection is mended elsewhere): one joined player,
        // the Score Race rule with each option's default item (pairs of position, item override them), bear 0, items 1-3.
        internal static ScenePuzzle StartStage(GameHarness game, PlayerIndex pad, params int[] options)
        {
            game.WaitFor<SceneTitle>(30);
            // Pad index 0 signs in as Player1 and index 1 as Player2.
            LocalProfiles.SignIn(pad, "Player" + ((int)pad + 1), false);
            // The player is activated two steps after signing in, and the stage is built only once
            // their settings exist.
            game.Step(2);
            game.Players.ActivatePlayer(pad);
            game.StepUntil(() => game.Players.HasSettings(pad));
            DataSettingsManager data = game.Field<DataSettingsManager>(game.Game, "dataManager");
            // There are four player slots, and only the slot for this pad is filled.
            ChoicesCollection choices = new ChoicesCollection(4) { Mode = ChoicesMode.Challenge };
            ChoicesPlayer player = choices.PlayerChoices[(int)pad];
            // The chained assignment sets both the rule and the character to 0.
            choices.ChallengeChoices.RuleID = player.CharacterID = 0;
            // The rule lists its option IDs, and chosen is indexed by position in that list, not
            // by option ID.
            int[] rule = data.ChallengeRuleSettings[0].Options, chosen = choices.ChallengeChoices.OptionItemIDs;
            for (int i = 0; i < rule.Length; i++)
                chosen[i] = data.ChallengeOptionSettings[rule[i]].DefaultItem;
            for (int i = 0; i < options.Length; i += 2)
                chosen[options[i]] = options[i + 1];
            for (int i = 0; i < 3; i++)
                player.Items[i] = i + 1;
            // The stage becomes the current scene directly, with no selection screen in between.
            game.Scenes.Scene = new ScenePuzzle(choices);
            // Players is checked for null so that the scene is returned only after it has set up
            // its players.
            game.StepUntil(() => game.Scene is ScenePuzzle && ((ScenePuzzle)game.Scene).Players != null);
            return (ScenePuzzle)game.Scene;
        }

        [Fact]
        public void DrivenBearFiresUntilBallsBreakScoreReachesGoalAndResultsLeadBackToSelection()
        {
            using (GameHarness game = new GameHarness())
            {
                ScenePuzzle puzzle = StartStage(game, PlayerIndex.One, 1, 0); // score goal 500
                Assert.Equal(ScenePuzzleState.Startup, puzzle.State); // objective splashes, ready, 3, 2, 1
                game.StepUntil(() => puzzle.State == ScenePuzzleState.Play, 30);

                PlayerBody body = puzzle.Stage.PlayerBodies[0]; // from the bottom of the ring to its left
                // Holding the right stick left moves the bear round the ring until the magnitude
                // of its angle passes 3.1, just under pi, which is half a turn from its start.
                VirtualPads.SetStick(0, Buttons.RightStick, new Vector2(-1, 0));
                game.StepUntil(() => Math.Abs(body.PositionAngle) > 3.1f, 10);
                VirtualPads.SetStick(0, Buttons.RightStick, Vector2.Zero);
                // After release, fifteen steps let it stop, and it must sit on the circle of
                // radius WorldBoundsRadius around WorldCenter.
                game.Step(15);
                Vector2 rested = body.WorldPosition;
                Assert.Equal(PuzzleStage.WorldBoundsRadius, (rested - PuzzleStage.WorldCenter).Length(), 3);

                VirtualPads.SetStick(0, Buttons.LeftStick, new Vector2(1, 0)); // aim at the centre, fire till the end
                // Each pass holds the trigger for two steps and releases it for twenty-four, for
                // at most 200 passes, and stops as soon as the state leaves Play.
                for (int i = 0; i < 200 && puzzle.State == ScenePuzzleState.Play; i++)
                {
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, 1f);
                    game.Step(2);
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, 0f);
                    game.Step(24);
                }
                Assert.Equal(ScenePuzzleState.Results, puzzle.State);
                // The round ends because the 500-point goal set through the option override has
                // been reached.
                Assert.True(puzzle.RecordsKeeper.BallDestroys > 0 && puzzle.RecordsKeeper.Players[0].Score >= 500);
                Assert.True(puzzle.RecordsKeeper.IsWin);
                Assert.Equal(rested, body.WorldPosition); // neither the rim nor loot moved the idle bear

                game.Step(100); // the end splash
                game.PointAt(h => h is CHandleResultsButton b && b.Button == 1); // Next
                game.Tap(Buttons.A);
                // Up to eight screens are passed with A until the selection screen appears.
                for (int i = 0; i < 8 && !(game.Scene is SceneCharSelect); i++)
                {
                    game.Step(40); // a won round's unlock and new-score screens, each left with A
                    game.Tap(Buttons.A);
                }
                Assert.IsType<SceneCharSelect>(game.Scene);
            }
        }

        [Fact]
        public void StartPausesContinuesShowsControlsQuitsToLostResultsAndReplayRestarts()
        {
            using (GameHarness game = new GameHarness())
            {
                ScenePuzzle puzzle = StartStage(game, PlayerIndex.One);
                game.StepUntil(() => puzzle.State == ScenePuzzleState.Play, 30);
                // The pause's private sprites hold both the command handles and the controls
                // window.
                SpritesetPause pause = game.Field<SpritesetPause>(puzzle.PauseManager, "sprites");

                game.Tap(Buttons.Start);
                // The play time taken at the Start press must stay the same through thirty paused
                // steps.
                TimeSpan played = puzzle.RecordsKeeper.PlayTime;
                game.Step(30);
                Assert.Equal(ScenePuzzleState.Pause, puzzle.State);
                Assert.Equal(played, puzzle.RecordsKeeper.PlayTime);
                game.Tap(Buttons.A); // the cursors start on Continue
                Assert.Equal(ScenePuzzleState.Play, puzzle.State);

                game.Tap(Buttons.Start);
                // Command handle 1 opens the controls window, and handle 2 quits the round.
                game.PointAt(h => h == pause.HandleCommands[1]);
                game.Tap(Buttons.A);
                Assert.True(pause.ControlsWindow.Visible);
                game.Tap(Buttons.A);
                Assert.False(pause.ControlsWindow.Visible);
                game.PointAt(h => h == pause.HandleCommands[2]);
                game.Tap(Buttons.A);
                Assert.Equal(ScenePuzzleState.Results, puzzle.State);
                // Quitting from the pause counts as a loss.
                Assert.False(puzzle.RecordsKeeper.IsWin);

                game.PointAt(h => h is CHandleResultsButton b && b.Button == 0); // Replay
                game.Tap(Buttons.A);
                // Replay installs a new ScenePuzzle rather than reusing the old one.
                Assert.NotSame(puzzle, Assert.IsType<ScenePuzzle>(game.Scene));
            }
        }
    }

    /// <summary>A stage in play for the rule tests, its one player on the second pad (team 1).</summary>
    public sealed class StageFixture : IDisposable
    {
        public readonly GameHarness Game = new GameHarness(2);
        internal readonly ScenePuzzle Puzzle;

        /// <summary>
        /// As an xUnit class fixture, it is built once before the StageRuleTests and disposed after
        /// them, so each of those tests starts on the same stage, already in Play.
        /// </summary>
        public StageFixture()
        {
            Puzzle = StageTests.StartStage(Game, PlayerIndex.Two);
            Game.StepUntil(() => Puzzle.State == ScenePuzzleState.Play, 30);
        }

        public void Dispose() { Game.Dispose(); }
    }

    public class StageRuleTests : IClassFixture<StageFixture>
    {
        /// <summary>
        /// The index of the second pad, the fixture's only player.
        /// </summary>
        const int P = 1;
        readonly GameHarness game;
        readonly ScenePuzzle puzzle;
        PlayerInfo Player { get { return puzzle.Players[P]; } }

        public StageRuleTests(StageFixture fixture) { game = fixture.Game; puzzle = fixture.Puzzle; }

        /// <summary>
        /// Elapsed time is s seconds and total time is zero.
        /// </summary>
        static GameTime Seconds(double s) { return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(s)); }

        // Adds (or removes) an aura and refreshes the player's flags, as PlayerManager.Update does.
        bool Aura(int id, bool add = true)
        {
            // TryAddAura's result is returned only when adding; a removal always returns false.
            bool added = add && Player.Auras.TryAddAura(id);
            if (!add) Player.Auras.RemoveAura(id);
            // Refreshing straight away lets the assertions that follow see the change without
            // stepping a frame.
            Player.ApplyStatChanges();
            return added;
        }

        [Fact]
        public void ScoreCalculatorWeighsDestroyOverDamageThenChainBonusAndCritical()
        {
            ScoreCalculator scorer = puzzle.ItemManager.Scorer;
            BallScoring ball = puzzle.Stage.BallScoringCollection.First();
            // Item 0's ball effect supplies the score arguments used here.
            int effect = puzzle.DataManager.ItemSettings[0].BallEffect;
            var args = (SettingsBallEffectArgsScore)puzzle.DataManager.BallEffectSettings[effect].EffectArgs;
            scorer.Reset();
            scorer.CurrentPlayer = P;
            scorer.CurrentBEID = effect;
            // A chain number equal to the average adds no chain bonus, as the first expected score
            // shows.
            scorer.ChainNumber = args.ChainAverage;
            // One destroy tally and two damage tallies add up to a base of 3.5 before the effect's
            // ScoreMultiplier is applied.
            scorer.Tally(1, ball, PointGainMethod.Destroy);
            scorer.Tally(2, ball, PointGainMethod.Damage);
            scorer.AddToPosition(ball);
            scorer.FigureScore();
            Assert.Equal(3.5f * args.ScoreMultiplier, scorer.CalculatedScore, 3);
            // Power is a tenth of the score times the effect's PowerMultiplier.
            Assert.Equal(scorer.CalculatedScore * args.PowerMultiplier * 0.1f, scorer.CalculatedPower, 3);
            // With a single position added, the cumulative centre is that ball's position.
            Assert.Equal(ball.WorldPosition, scorer.CumulativeCenter);
            scorer.ChainNumber++; // one over the chain average: +10 %
            scorer.Critical = true;
            scorer.FigureScore();
            // One over the average multiplies by 1.1 and a critical by 1.5, giving 3.5 ×
            // ScoreMultiplier × 1.65.
            Assert.Equal(3.5f * args.ScoreMultiplier * 1.1f * 1.5f, scorer.CalculatedScore, 3);
        }

        [Fact]
        public void CriticalsFollowTheMeterAndAurasAndItemsNeedCooldownPowerAndAim()
        {
            ItemManager items = puzzle.ItemManager;
            // A meter filled to its limit makes the next call critical.
            Player.ScoreSinceLastCrit = Player.CritScoreLimit;
            Assert.Equal(CriticalMode.Critical, items.DetermineCritical(P, true, false));
            Assert.Equal(CriticalMode.NormalAddMeter, items.DetermineCritical(P, true, false)); // the meter emptied
            Aura(1); // next is critical, once
            Assert.Equal(CriticalMode.Critical, items.DetermineCritical(P, true, true));
            Assert.False(Player.Auras.HasAura(1));
            Aura(16); // no criticals
            Player.ScoreSinceLastCrit = Player.CritScoreLimit;
            // Under aura 16, even a full meter gives NormalSkipMeter rather than Critical.
            Assert.Equal(CriticalMode.NormalSkipMeter, items.DetermineCritical(P, true, true));
            Aura(16, false);

            Player.Resources[0].Current = 1; // slot 1 holds item 1, a projectile costing one of resource 0
            Player.TargetAngleValid = false;
            // Without a valid target angle the item can't be used, even though its cost is
            // covered.
            Assert.False(items.CanUseItem(P, 1));
            Player.TargetAngleValid = true;
            Assert.True(items.CanUseItem(P, 1));
            // A running cooldown blocks use, and Set(0f) clears it again.
            Player.ItemCooldowns[1].Set(1f);
            Assert.False(items.CanUseItem(P, 1));
            Player.ItemCooldowns[1].Set(0f);
            // Half a unit is below the cost of one, so use is refused until aura 3 waives the
            // cost.
            Player.Resources[0].Current = 0.5f;
            Assert.False(items.CanUseItem(P, 1));
            Aura(3); // free use
            Assert.True(items.CanUseItem(P, 1));
            Aura(3, false);
        }

        [Fact]
        public void RecordsKeeperNeverGoesBelowZeroAndCountsSlotsTeamsAndCriticals()
        {
            // A fresh RecordsKeeper on the shared stage, so the totals checked here include only
            // these calls.
            RecordsKeeper records = new RecordsKeeper(puzzle);
            records.RecordScore(10, P, 2);
            // From 10, a loss of 25 clamps the score at 0 rather than -15, and ScoreLost records
            // 10, the amount actually taken; the slot score and largest score stay at 10.
            records.RecordScore(-25, P, -1);
            // The true flag counts one critical along with the use of slot 2.
            records.RecordItemUsed(P, 2, true);
            ScoreKeeperPlayer kept = records.Players[P];
            // The team score ends at 0 too.
            Assert.Equal(new float[] { 0, 10, 10, 10, 0 }, new[] { kept.Score, kept.ScoreLost, kept.SlotScore[2], kept.LargestScore, records.Teams[Player.TeamID].Score });
            Assert.Equal(new[] { 1, 1, 1 }, new[] { kept.SlotsUsed[2], kept.Criticals, records.Teams[Player.TeamID].ItemsUsed });
            // With Collect off, new scores are ignored, so adding 50 leaves the score at 0.
            records.Collect = false;
            records.RecordScore(50, P, 0);
            Assert.Equal(0, records.Players[P].Score);
        }

        [Fact]
        public void DriverConditionsMeetTheirLimitsAndTheWinnerIsAnActiveTeam()
        {
            puzzle.RecordsKeeper.ResetScore(); // no score yet: the winner is the team in play, not empty team 0 (R9)
            Assert.NotEqual(0, Player.TeamID);
            Assert.Equal(Player.TeamID, ConditionScore.FindHighestScoringTeam(puzzle));
            // A limit of 100 is met once the player's team reaches exactly 100.
            ConditionScore score = new ConditionScore(puzzle, true) { Limit = 100 };
            Assert.False(score.IsMet());
            puzzle.RecordsKeeper.RecordScore(100, P, 0);
            Assert.True(score.IsMet());
            Assert.Equal(Player.TeamID, score.WinningTeam);

            // The condition is not met at a limit equal to the current ball count but is met one
            // below it, so the count must exceed the limit.
            ConditionTargetLimit targets = new ConditionTargetLimit(puzzle, false) { Limit = puzzle.Stage.State.BallCount };
            Assert.False(targets.IsMet());
            targets.Limit--;
            Assert.True(targets.IsMet());
            // The timer is set to the play time so far, and a single step of play carries PlayTime
            // past it.
            ConditionTimer timer = new ConditionTimer(puzzle, true) { Limit = puzzle.RecordsKeeper.PlayTime };
            Assert.False(timer.IsMet());
            game.Step();
            Assert.True(timer.IsMet());
        }

        [Fact]
        public void LootSpawnsByItsTablesAndPickupsScoreGuardAndClimbTheStatLadder()
        {
            LootManager loot = puzzle.LootManager;
            // Every loot type's spawn table is emptied so that only the one set next can spawn.
            foreach (LootType type in LootManager.LootOrdering)
                loot.LootValues[type].SetSpawnPercs(new int[0]);
            loot.LootValues[LootType.ScorePlus].SetSpawnPercs(new[] { 0, 0, 1 }); // always two
            int before = loot.LootCollection.Count;
            // Transition is run before the spawned loot is counted.
            loot.TrySpawn(PuzzleStage.WorldCenter, 0, 0f);
            loot.TrySpawn(PuzzleStage.WorldCenter, 0, 1f);
            puzzle.ChangeManager.Transition();
            BallLoot[] spawned = loot.LootCollection.Where(l => l.LootType == LootType.ScorePlus).ToArray();
            Assert.Equal(before + 2, loot.LootCollection.Count);

            float score = puzzle.RecordsKeeper.Players[P].Score;
            // The net gain is +5: the ScorePlus pickup adds it, and under aura 8 the ScoreMinus
            // pickup takes nothing away.
            loot.LootTouched(P, spawned[0]);
            Aura(8); // score guard
            spawned[1].LootType = LootType.ScoreMinus;
            loot.LootTouched(P, spawned[1]);
            Assert.Equal(score + 5, puzzle.RecordsKeeper.Players[P].Score);
            // After the next Transition, both touched pieces are gone.
            puzzle.ChangeManager.Transition();
            Assert.Equal(before, loot.LootCollection.Count);
            Aura(8, false);

            // A single StatBoost touched twice climbs the ladder twice.
            BallLoot boost = loot.Spawn(PuzzleStage.WorldCenter, 0, LootType.StatBoost);
            loot.LootTouched(P, boost);
            loot.LootTouched(P, boost);
            puzzle.ChangeManager.Deactivate.Clear();
            // Aura IDs 24 to 35 form the ladder, three tiers to a column, and exactly one of them
            // must be held; for example, 25 gives (25 − 24) % 3 = 1.
            int ladder = Enumerable.Range(24, 12).Single(id => Player.Auras.HasAura(id));
            Assert.Equal(1, (ladder - 24) % 3); // the second tier of one column
            Aura(ladder, false);
        }

        [Fact]
        public void SpawnersPaceTheirSpawns()
        {
            // Spawns are counted over a span simulated in steps of a thirtieth of a second; 10.5
            // seconds makes 315 calls.
            Func<ISpawner, double, int> count = (spawner, seconds) =>
                Enumerable.Range(0, (int)(seconds * 30)).Sum(i => spawner.ShouldSpawn(Seconds(1.0 / 30)));
            // With a period of 2, spawns come at 2, 4, 6, 8 and 10 seconds, which is five within
            // 10.5 seconds.
            Assert.Equal(5, count(new SpawnerConstant { Period = 2 }, 10.5));
            // It starts with a one-second period, shortened once by half a second after two
            // seconds, which gives spawns at 1, 2, 2.5, 3, 3.5 and 4 seconds.
            SpawnerIncreasing faster = new SpawnerIncreasing { SpawnPeriodStart = 1, SpawnPeriodIncrement = -0.5, IncreasePeriod = 2, SpawnPeriodNumIncreases = 1 };
            faster.Start();
            Assert.Equal(6, count(faster, 4.4)); // at 1 and 2 s, then every half second
            int onStage = puzzle.Stage.State.BallCount + puzzle.Stage.State.IncomingSpawnCount;
            // Maintain asks for the gap between its count and the balls on or coming onto the
            // stage, which is 3 here.
            Assert.Equal(3, new SpawnerMaintain(puzzle) { MaintainCount = onStage + 3 }.ShouldSpawn(Seconds(0)));
            SpawnerMaintain spaced = new SpawnerMaintain(puzzle) { MaintainCount = onStage + 3, Spacing = 1 };
            // With a spacing of 1, the first call spawns one, half a second later none, and after
            // 0.6 more (1.1 seconds in all) another.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { 0, 0.5, 0.6 }.Select(s => spaced.ShouldSpawn(Seconds(s))));
        }

        [Fact]
        public void AurasReplaceByPriorityAddStatsAndDrainPowerUnlessNoDrain()
        {
            // Stat addition 0 before any ladder aura is added.
            int speed = Player.Auras.StatAdditions[0];
            Assert.True(Aura(24) && Aura(25)); // same key, higher priority: replaces
            Assert.False(Aura(24)); // lower priority: refused
            // Only aura 25's bonus counts, giving speed + 2.
            Assert.Equal(speed + 2, Player.Auras.StatAdditions[0]);
            Aura(25, false);
            Assert.Equal(speed, Player.Auras.StatAdditions[0]);

            Player.Resources[1].Current = 5; // aura 0, the claw, drains half of resource 1 a second (R10)
            Aura(0);
            Player.Auras.CheckForRemoves(Seconds(1));
            // 5 less 0.5 over one second leaves 4.5.
            Assert.Equal(4.5f, Player.Resources[1].Current, 3);
            Aura(12); // no drain
            Player.Auras.CheckForRemoves(Seconds(1));
            // Under aura 12, a second passes and 4.5 is kept.
            Assert.Equal(4.5f, Player.Resources[1].Current, 3);
            Aura(12, false);
            Player.Resources[1].Current = 0.2f;
            Player.Auras.CheckForRemoves(Seconds(1));
            // With 0.2 left, less than one second's drain, the claw aura is removed.
            Assert.False(Player.Auras.HasAura(0));
        }

        [Fact]
        public void AurasKeepTheirOrderByTimeLeftAndTheCornerHidesEachEndedOne()
        {
            Aura(9); Aura(2); Aura(8); // 6, 10 and 20 seconds
            int[] order = Enumerable.Range(0, Player.Auras.Count).Select(i => Player.Auras[i].AuraID).Where(id => id == 9 || id == 2 || id == 8).ToArray();
            // They are held in order of time left (6, 10, then 20 seconds), not in the order they
            // were added.
            Assert.Equal(new[] { 9, 2, 8 }, order);
            game.Step();
            Aura(2, false); Aura(8, false); // two slots end in one frame
            game.Step();
            SpritesetCorner corner = game.Field<SpritesetCorner[]>(puzzle.HUD, "corners")[P];
            // The visible icons must match the auras that remain, so both ended slots have been
            // hidden.
            Assert.Equal(Player.Auras.Count, corner.AuraIcons.Count(icon => icon.Visible));
            Aura(9, false);
        }

        [Fact]
        public void TouchDestroyStrikesFromTheSlotThatHoldsTheClaw()
        {
            int[] items = Player.ItemIDs;
            // The item manager's private queue of waiting effects, read once both calls have run.
            var waiting = game.Field<System.Collections.Generic.List<ItemEffectWaiting>>(puzzle.ItemManager, "waitingEffects");
            foreach (int slot in new[] { 2, 3 })
            {
                // A fresh copy on each pass puts the claw in just one slot.
                Player.ItemIDs = (int[])items.Clone();
                Player.ItemIDs[slot] = PlayerManager.ClawItemID;
                puzzle.Players.DoTouchDestroy(P);
            }
            // The player's own array is put back.
            Player.ItemIDs = items;
            // The last two queued effects come from slots 2 and 3, in that order.
            Assert.Equal(new[] { 2, 3 }, waiting.Skip(waiting.Count - 2).Select(w => w.FromSlot));
        }

        [Fact]
        public void ChainsFollowTouchingBallsOfMatchingColourUpToTheDepth()
        {
            BallScoring[] balls = puzzle.Stage.BallScoringCollection.Take(4).ToArray();
            BallColor[] colors = { BallColor.Red, BallColor.Wild, BallColor.Blue, BallColor.Red };
            for (int i = 0; i < balls.Length; i++)
            {
                balls[i].Color = colors[i];
                // Neighbouring centres are 1.3 apart and balls two places apart are 2.6 apart, at
                // y offsets of -2, -0.7, 0.6 and 1.9.
                balls[i].WorldPosition = PuzzleStage.WorldCenter + new Vector2(-6, -2 + 1.3f * i); // a touching column
            }
            game.Step();
            var chained = new System.Collections.Generic.List<BallScoring>();
            ChainingLogic.FigureChainedBalls(balls[0], 10, 1.6770833f, chained);
            // From the first red, the chain takes red, wild and blue, and the last red beyond the
            // blue is left out.
            Assert.Equal(balls.Take(3), chained.OrderBy(b => Array.IndexOf(balls, b)));
            chained.Clear();
            ChainingLogic.FigureChainedBalls(balls[0], 1, 1.6770833f, chained);
            // A depth of 1 stops after one link: the start ball and its wild neighbour.
            Assert.Equal(2, chained.Count);
        }
    }
}
