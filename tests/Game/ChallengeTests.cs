/*
 * Plays challenge mode through the game harness: pads join from the title, a rule and its options
 * are set by steering cursors onto handles and pressing buttons, and a loadout of bear and items
 * starts the stage, whose driver is then read by reflection. Other facts skip the menus and build
 * the puzzle scene directly from a choices collection, checking the conditions, spawner, seeded
 * targets, attractors and hazards that each rule and option yields. Handles are matched by runtime
 * type name and the string form of a member, so a renamed class or field makes the cursor search
 * fail before any assert runs.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using BefuddledBears.Common;
using BefuddledBears.Puzzle;
using BefuddledBears.Selection;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Dalvaria.Cursor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class ChallengeTests
    {
        /// <summary>
        /// Covers public and private instance members, since most of the state read here is not
        /// public.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Tries a field first, then a property of that name; when neither exists it returns null,
        /// and the caller's cast or member access then fails.
        /// </summary>
        static object Get(object owner, string name)
        {
            FieldInfo f = owner.GetType().GetField(name, Any);
            if (f != null)
                return f.GetValue(owner);
            PropertyInfo p = owner.GetType().GetProperty(name, Any);
            return p == null ? null : p.GetValue(owner);
        }

        static Func<ICursorInteractive, bool> Handle(string type, string member = null, object value = null)
        {
            // Compares by string form, so an int Index of 2 matches a value of 2 or "2" alike;
            // with no member given, only the class name is checked.
            return h => h.GetType().Name == type && (member == null || Get(h, member).ToString() == value.ToString());
        }

        static void Click(GameHarness game, Func<ICursorInteractive, bool> match, int pad = 0)
        {
            // The harness holds the press for two frames and releases it before returning, since
            // the game acts on release.
            game.PointAt(match, pad);
            game.Tap(Buttons.A, pad);
        }

        // Challenge page buttons by their place in the rule row (top) or the option row.
        static Func<ICursorInteractive, bool> Button(bool top, int index)
        {
            // Both rows number their buttons from zero, so IsTopRow is what tells rule 0 apart
            // from option 0.
            return h => Handle("ChandleChallengeButton", "Index", index)(h) && (bool)Get(h, "IsTopRow") == top;
        }

        // Title, Challenge, and pad 1 presses A: every connected pad signs in and joins.
        static void JoinChallenge(GameHarness game, int pads)
        {
            game.WaitFor<SceneTitle>(30);
            Click(game, h => StartTests.TitleButton(h, "Challenge"));
            game.WaitFor<SceneCharSelect>();
            game.Tap(Buttons.A);
            // Pad indices start at zero, so this waits for the last attached pad, e.g.
            // PlayerIndex.Two when there are two pads.
            game.StepUntil(() => game.Players.IsPlayerActive((PlayerIndex)(pads - 1)));
        }

        // Each pad picks a bear, then three items (X moves to the next slot); the items page's right arrow starts the stage.
        static ScenePuzzle Loadout(GameHarness game, int pads)
        {
            game.Tap(Buttons.RightShoulder);
            IEnumerable arrows = (IEnumerable)Get(Get(game.Scene, "transButtons"), "sprites");
            // Right after the tap, none of the page arrows' handles may be active; the 40 steps
            // that follow let the page settle before the cursors move.
            Assert.DoesNotContain(true, arrows.Cast<object>().Select(s => (bool)Get(Get(s, "Chandle"), "Active"))); // none mid-scroll
            game.Step(40);
            for (int p = 0; p < pads; p++)
                Click(game, Handle("CursorHandlePortrait", "CharID", p), p);
            game.Tap(Buttons.RightShoulder);
            game.Step(40);
            for (int p = 0; p < pads; p++)
                for (int item = 1; item <= 3; item++)
                {
                    // Item IDs start at 1, so pad p takes items p+1 to p+3, pressing X after each
                    // to move on to the next slot.
                    Click(game, Handle("CursorHandleIcon", "ItemID", item + p), p);
                    game.Tap(Buttons.X, p);
                }
            // The transition handle whose Left is false is the right arrow, which starts the
            // stage.
            Click(game, Handle("CHandleSpritesetTransition", "Left", false));
            return game.WaitFor<ScenePuzzle>();
        }

        static object Driver(ScenePuzzle puzzle) { return Get(puzzle, "Driver"); }

        // "Score+1000 TargetLimit-40": each condition in the order the stage checks them, + wins, - loses.
        static string Conditions(ScenePuzzle puzzle)
        {
            // Each condition is its class name without "Condition", a sign taken from
            // IsWinningCondition, and its limit; TimeSpan limits print as total seconds, so a
            // two-minute timer reads Timer+120.
            return string.Join(" ", ((IEnumerable)Get(Driver(puzzle), "Conditions")).Cast<object>().Select(c =>
            {
                object limit = Get(c, "Limit");
                return c.GetType().Name.Replace("Condition", "") + ((bool)Get(c, "IsWinningCondition") ? "+" : "-")
                    + (limit is TimeSpan ? ((TimeSpan)limit).TotalSeconds : limit);
            }));
        }

        static string Spawner(ScenePuzzle puzzle)
        {
            return Get(Get(Driver(puzzle), "SpawnManager"), "SpawnController").GetType().Name;
        }

        /// <summary>
        /// BallCount in the stage state is the number of targets on the board.
        /// </summary>
        static int Targets(ScenePuzzle puzzle) { return (int)Get(Get(Get(puzzle, "Stage"), "State"), "BallCount"); }

        static int Attractors(ScenePuzzle puzzle)
        {
            return ((IEnumerable)Get(Get(Get(puzzle, "Stage"), "ControllerAttractor"), "AttractorSet")).Cast<object>().Count();
        }

        [Fact]
        public void OnePlayerSetsUpAScoreRaceAndGetsThatStage()
        {
            using (GameHarness game = new GameHarness())
            {
                JoinChallenge(game, 1);
                Click(game, Button(true, 0));                                   // Score Race
                game.Tap(Buttons.Y);                                            // Y: the rule's info popup
                Assert.Equal("Info", Get(Get(game.Scene, "popupManager"), "PopupState").ToString());
                game.Tap(Buttons.Y);
                Click(game, Button(false, 1));                                  // its score goal
                // One nudge right from the default 1000 gives the 2000 asserted below.
                Click(game, Handle("CHandleSpriteSlider", "Type", "NudgeRight")); // 1000 -> 2000 points
                Click(game, Button(false, 7));                                  // its spawning
                Click(game, Handle("CHandleSpriteSlider", "Type", "NudgeRight"));
                Click(game, Handle("CHandleSpriteSlider", "Type", "NudgeRight")); // steady -> random -> waves
                ScenePuzzle puzzle = Loadout(game, 1);

                // Only the score goal changed here; the losing target limit keeps its default of
                // 40.
                Assert.Equal("Score+2000 TargetLimit-40", Conditions(puzzle));
                Assert.Equal("SpawnerWaves", Spawner(puzzle));
                // The stage must reach Play within the default 20 s of game time, or StepUntil
                // throws.
                game.StepUntil(() => Get(puzzle, "State").ToString() == "Play");
            }
        }

        [Fact]
        public void TwoPadsOnTwoTeamsSurviveToResultsThatNameTheWinner()
        {
            using (GameHarness game = new GameHarness(2))
            {
                JoinChallenge(game, 2);
                Click(game, Button(true, 2));                                   // Survival
                Click(game, Button(false, 1));                                  // its target limit
                Click(game, Handle("CHandleSpriteSlider", "Type", "NudgeLeft"));  // 40 -> 30 targets
                // Only the second pad's cursor (CursorUnique 1) may press team index 3; pad 1
                // stays on team 0, which gives the active teams 0 and 3 asserted below.
                Click(game, h => Handle("CHandleTeam", "Index", 3)(h) && h.CursorUnique == 1, 1); // pad 2 joins the fourth team
                ScenePuzzle puzzle = Loadout(game, 2);

                Assert.Equal("TargetLimit+30", Conditions(puzzle));
                Assert.Equal(new[] { 0, 3 }, ((IEnumerable)Get(Get(puzzle, "Players"), "ActiveTeams")).Cast<int>());

                // Pad 2 fires into the targets; when they pass 30 the best team wins.
                game.StepUntil(() => Get(puzzle, "State").ToString() == "Play");
                for (int shot = 0; shot < 3; shot++)
                {
                    game.Tap(Buttons.RightTrigger, 1);
                    game.Step(30);
                }
                // Allows up to 90 s of game time for the targets to pass 30 and the results to
                // open.
                game.StepUntil(() => Get(puzzle, "State").ToString() == "Results", 90);
                game.Step(100);
                Assert.Equal("Player2 wins!", Get(Get(Get(Get(puzzle, "ResultsManager"), "sprites"), "compWinner"), "String"));
            }
        }

        // The stage the items page starts (SceneCharSelect.ExitToPuzzle) for a rule and its options, default items unless picked.
        static ScenePuzzle Build(GameHarness game, int rule, params object[] optionItems)
        {
            DataSettingsManager data = game.Field<DataSettingsManager>(game.Game, "dataManager");
            // Four player slots, of which only slot 0 is filled below, to match the one signed-in
            // pad.
            ChoicesCollection choices = new ChoicesCollection(4) { Mode = ChoicesMode.Challenge };
            choices.ChallengeChoices.RuleID = rule;
            int[] options = data.ChallengeRuleSettings[rule].Options;
            for (int i = 0; i < options.Length; i++)
                choices.ChallengeChoices.OptionItemIDs[i] = data.ChallengeOptionSettings[options[i]].DefaultItem;
            for (int i = 0; i < optionItems.Length; i += 2)
                choices.ChallengeChoices.OptionItemIDs[Array.IndexOf(options, (int)optionItems[i])] = (int)optionItems[i + 1];
            choices.PlayerChoices[0].CharacterID = 0;
            for (int slot = 0; slot < 3; slot++)
                choices.PlayerChoices[0].Items[slot] = slot + 1;
            // Setting the scene directly skips the menus; the two steps let it initialize before
            // its fields are read.
            game.Scenes.Scene = new ScenePuzzle(choices);
            game.Step(2);
            return (ScenePuzzle)game.Scene;
        }

        static GameHarness SignedInGame()
        {
            GameHarness game = new GameHarness();
            // The first profile is signed in and activated before any stage is built, so Build's
            // single player slot has an active player behind it.
            LocalProfiles.SignIn(PlayerIndex.One, "Player1", false);
            game.Step(2);
            game.Players.ActivatePlayer(PlayerIndex.One);
            game.Step(10);
            return game;
        }

        [Fact]
        public void EachRuleTypeSetsItsWinAndLoseConditions()
        {
            using (GameHarness game = SignedInGame())
            {
                Assert.Equal("Score+1000 TargetLimit-40", Conditions(Build(game, 0)));
                Assert.Equal("Timer+120 TargetLimit-40", Conditions(Build(game, 1)));
                ScenePuzzle survival = Build(game, 2);
                Assert.Equal("TargetLimit+40", Conditions(survival));
                // Survival also shows the elapsed play time among the driver's displays.
                Assert.Contains(((IEnumerable)Get(Driver(survival), "ObjDisplays")).Cast<object>(), d => d.GetType().Name == "ObjDisplayPlayTime");
                Assert.Equal("ItemUseLimit+40 TargetLimit-40", Conditions(Build(game, 3)));
                // Presets run a whole driver from the data: Endless, then Speedrun
                Assert.Equal("TargetLimit-40", Conditions(Build(game, 4)));
                // Item 2 for the Driver option swaps the whole driver, here for one with a
                // 1000-point goal and a 45-target limit.
                Assert.Equal("Score+1000 TargetLimit-45", Conditions(Build(game, 4, (int)SettingsChallengeOptionType.Driver, 2)));
            }
        }

        [Fact]
        public void OptionsBuildTheSpawnerSeedingAttractorsAndHazards()
        {
            const int Spawning = (int)SettingsChallengeOptionType.Spawning, Limit = (int)SettingsChallengeOptionType.TargetLimit;
            const int Attractor = (int)SettingsChallengeOptionType.Attractor, Hazards = (int)SettingsChallengeOptionType.Hazards;
            using (GameHarness game = SignedInGame())
            {
                // each pacing its spawner; a keep-full spawner seeds nothing, the others two hex rings for 40 targets
                string[] spawners = { "SpawnerConstant", "SpawnerWindow", "SpawnerWaves", "SpawnerMaintain", "SpawnerIncreasing" };
                for (int pacing = 0; pacing < spawners.Length; pacing++)
                {
                    ScenePuzzle puzzle = Build(game, 0, Spawning, pacing);
                    Assert.Equal(spawners[pacing], Spawner(puzzle));
                    // Pacing 3 is the keep-full spawner and seeds nothing; each other pacing seeds
                    // two hex rings, 6 + 12 = 18.
                    Assert.Equal(pacing == 3 ? 0 : 18, Targets(puzzle));
                }
                // Three rings hold 6 + 12 + 18 = 36 targets.
                Assert.Equal(36, Targets(Build(game, 0, Limit, 3)));           // 60 targets: three rings
                ScenePuzzle none = Build(game, 0, Attractor, 3);                // no attractor: a filled centre
                // With no attractor, the centre cell is filled as well: 1 + 6 + 12 = 19.
                Assert.Equal(new[] { 0, 19 }, new[] { Attractors(none), Targets(none) });
                ScenePuzzle triple = Build(game, 0, Attractor, 2);              // three attractors, a ring round each
                // Three attractors with one six-target ring each make 18.
                Assert.Equal(new[] { 3, 18 }, new[] { Attractors(triple), Targets(triple) });

                Assert.NotNull(Get(Get(Build(game, 0, Hazards, 1), "Stage"), "Lasers"));
                ScenePuzzle dodge = Build(game, 0, Hazards, 2);
                // Hazard item 2 adds two dodge balls to the list the stage updates each frame,
                // while item 1 above gives the stage lasers.
                Assert.Equal(2, ((IEnumerable)Get(Get(dodge, "Stage"), "UpdateEachFrame")).Cast<object>().Count(o => o.GetType().Name == "DodgeBall"));
            }
        }
    }
}
