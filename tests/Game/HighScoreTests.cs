/*
 * Tests the high-score tables in three ways: browsing them from the title, earning an entry by
 * winning a story act with scripted pad input, and driving the reader directly with thirteen
 * inserts for each table type. The first two run the whole game in the harness and read scene
 * fields by reflection; the third loads the data and fresh global settings with no game running.
 * Insert takes a name, a score, four further numbers and a date by ref, and that date later
 * identifies the entry when the test asks whether it ranked.
 */
using System;
using System.IO;
using System.Linq;
using BefuddledBears.Common;
using BefuddledBears.HighScores;
using BefuddledBears.Puzzle;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class HighScoreTests
    {
        static object Get(object o, string name) { return OptionsTests.Get(o, name); }

        // The score text on a line of a SpritesetScoreList.
        static string ScoreText(object list, int line)
        {
            // Goes from the line to its score component to that component's string builder, so the
            // result is the text the line shows, e.g. "1500".
            return Get(Get(Get(((Array)Get(list, "sprtItems")).GetValue(line), "CompScore"), "NTStringBuilder"), "StringBuilder").ToString();
        }

        static DataSettingsManager Data(GameHarness game) { return game.Field<DataSettingsManager>(game.Game, "dataManager"); }

        [Fact]
        public void BrowsingShowsEachTableInTurnWithItsScoresWrittenForItsTypeAndGoesBackToTheTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                DateTime date = DateTime.Now;
                new HighScoreReader(game.Global, Data(game), 0).Insert("Player1", 1500, 0, 1, 2, 3, ref date);
                // Table 1 is a time table: it shows 65 as minutes and seconds, "1 : 05".
                new HighScoreReader(game.Global, Data(game), 1).Insert("Player1", 65, 0, 1, 2, 3, ref date);
                game.PointAt(h => StartTests.TitleButton(h, "HighScores"));
                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneScoresBrowse");

                // centerID is the table in view; centerSprite picks which of the scene's score
                // lists sits in the middle.
                Func<int> table = () => game.Field<int>(game.Scene, "centerID");
                Func<object> shown = () => ((Array)Get(game.Scene, "spriteLists")).GetValue(game.Field<int>(game.Scene, "centerSprite"));
                Assert.Equal(0, table());
                Assert.Equal("1500", ScoreText(shown(), 0)); // a score
                game.Tap(Buttons.RightShoulder);
                // The shoulder buttons and the on-screen arrows both page through the tables; 40
                // steps let each slide finish.
                game.Step(40);
                Assert.Equal(1, table());
                Assert.Equal("1 : 05", ScoreText(shown(), 0)); // a time
                game.PointAt(h => OptionsTests.Handle(h, "CHandleBrowseArrow", "Type", "Right"));
                game.Tap(Buttons.A);
                game.Step(40);
                Assert.Equal(2, table());
                // Table 2 was given no entries, so its list shows no lines.
                Assert.Equal(0, Get(shown(), "VisibleLines"));
                game.Tap(Buttons.LeftShoulder);
                game.Step(40);
                game.PointAt(h => OptionsTests.Handle(h, "CHandleBrowseArrow", "Type", "Left"));
                game.Tap(Buttons.A);
                game.Step(40);
                Assert.Equal(0, table());
                // the arrows are drawn where their handles are: left, right, and the exit at the top
                object arrows = Get(game.Scene, "arrows");
                Func<string, Vector2> at = a => (Vector2)Get(Get(Get(arrows, a), "CompArrow"), "Position");
                // The drawn positions must agree with the handles: left of x 640, right of it, and
                // the exit above y 200.
                Assert.True(at("arrLeft").X < 640 && at("arrRight").X > 640 && at("arrTop").Y < 200);

                game.PointAt(h => OptionsTests.Handle(h, "CHandleBrowseArrow", "Type", "Exit"));
                game.Tap(Buttons.A);
                game.WaitFor<SceneTitle>();
                // Back on the title, the cursor rests on the High Scores button it left from.
                Assert.True(StartTests.TitleButton(game.CursorManager.GetCursorOverTop(0), "HighScores"));
            }
        }

        [Fact]
        public void AWonStoryActPutsThePlayersScoreInItsTableSavesItAndShowsTheTableWithTheEntryMarked()
        {
            // The profile is written into the folder the harness will use as its save root, under
            // the game's own subfolder.
            string folder = Path.Combine(Path.GetTempPath(), "bbtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "BefuddledBears"));
            File.WriteAllText(Path.Combine(folder, "BefuddledBears", "Save-Player1.bbsave"),
                "<SettingsProfile><UnlockedActs><int>3</int></UnlockedActs></SettingsProfile>"); // the first story's acts 0 and 1 open
            using (GameHarness game = new GameHarness(1, folder))
            {
                game.WaitFor<SceneTitle>(30);
                game.PointAt(h => StartTests.TitleButton(h, "Story"));
                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneStorySelect");
                game.Tap(Buttons.A); // Player1 signs in and joins
                // Waits until the first pad's profile settings have loaded, which brings in the
                // unlocked acts written above.
                game.StepUntil(() => game.Players.HasSettings(PlayerIndex.One));
                game.Step(10);

                // act 1, Hold the Line (survive 60 s with fewer than 35 targets; high-score table 0): comic, loadout, stage
                game.PointAt(h => OptionsTests.Handle(h, "CursorHandleAct", "Story", "0", "Act", "1"));
                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneComicSplash");
                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneCharSelect");
                game.Tap(Buttons.RightShoulder); game.Step(30);
                game.PointAt(h => OptionsTests.Handle(h, "CursorHandlePortrait", "CharID", "0")); // a bear, with its default items
                game.Tap(Buttons.A);
                game.Tap(Buttons.RightShoulder); game.Step(30);
                game.PointAt(h => OptionsTests.Handle(h, "CHandleSpritesetTransition", "Left", "False"));
                game.Tap(Buttons.A);
                ScenePuzzle puzzle = game.WaitFor<ScenePuzzle>();

                // read the act's messages (A), aim round (left stick) and fire at whatever the marker rests on
                object bear = ((Array)Get(Get(puzzle, "Stage"), "PlayerBodies")).GetValue(0);
                double angle = 0;
                int frame = 0;
                game.StepUntil(() =>
                {
                    if (puzzle.InteractiveMessage)
                        game.Tap(Buttons.A);
                    bool onTarget = Get(bear, "MarkerAiming") != null;
                    // The aim turns 0.05 radians a frame until it rests on a target, then holds
                    // still there.
                    angle += onTarget ? 0 : 0.05;
                    VirtualPads.SetStick(0, Buttons.LeftStick, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
                    // On target, the trigger alternates between 1 and 0 each frame, so every shot
                    // is a fresh press and release.
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, onTarget && frame++ % 2 == 0 ? 1 : 0);
                    return Get(puzzle, "State").ToString() == "Results";
                }, 120);
                object records = Get(puzzle, "RecordsKeeper");
                Assert.True((bool)Get(records, "IsWin"));
                // Score is stored as a float and cast to int to compare with the saved entry.
                int score = (int)(float)Get(((Array)Get(records, "Players")).GetValue(0), "Score");

                // results, Next, any unlock screens, then the new entry in its table
                game.Step(120);
                game.PointAt(h => OptionsTests.Handle(h, "CHandleResultsButton", "Button", "1"));
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene != puzzle);
                // Any number of unlock screens may follow, including none; each is given 40 frames
                // and then dismissed with A.
                while (game.Scene.GetType().Name == "SceneUnlocked")
                {
                    game.Step(40);
                    game.Tap(Buttons.A);
                    game.Step(2);
                }
                OptionsTests.WaitForScene(game, "SceneScoresNew");
                // Single also asserts that table 0 holds exactly one entry, the one just earned.
                SettingsPlayerScoreItem entry = game.Global.Settings.Scores[0].Items.Single();
                Assert.Equal("Player1", entry.Gamertag);
                Assert.Equal(score, entry.Score);
                Assert.True((bool)Get(((Array)Get(Get(game.Scene, "scoreList"), "sprtItems")).GetValue(0), "PlayerVisible")); // marked
                // The global save file on disk must now contain the entry's gamertag element.
                Assert.Contains("<Gamertag>Player1</Gamertag>", File.ReadAllText(Path.Combine(folder, "BefuddledBears", "BefuddledBearsGlobal.bbsave")));

                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneStorySelect");
            }
        }

        [Fact]
        public void ReaderKeepsTheTopTenOfEachTableTypeInItsOwnOrder()
        {
            DataSettingsManager data = new DataSettingsManager();
            data.LoadContent(new ContentManager(new GameServiceContainer(), "Content"));
            GCGlobalSettings global = new GCGlobalSettings(null, data);
            // Starts from first-run settings, with every table empty.
            global.ResetSettings(); // the settings a first run creates

            foreach (SettingsHighScoreType type in new[] { SettingsHighScoreType.Score, SettingsHighScoreType.Time, SettingsHighScoreType.Survival, SettingsHighScoreType.ItemUse })
            {
                // Uses the first table of each type found in the data.
                int id = Array.FindIndex(data.HighScoreSettings, s => s.Type == type);
                // Score and survival rank higher values first; time and item use rank lower values
                // first.
                bool higherFirst = type == SettingsHighScoreType.Score || type == SettingsHighScoreType.Survival;
                HighScoreReader reader = new HighScoreReader(global, data, id);
                DateTime[] dates = new DateTime[13];
                for (int i = 0; i < 13; i++)
                {
                    dates[i] = new DateTime(2011, 1, 1).AddDays(i);
                    // Because 5 and 12 share no factor, (i*5)%12+1 for i from 0 to 11 gives each
                    // of 1 to 12 once (i = 0, 1, 2 give 1, 6, 11); the thirteenth insert ties the
                    // best value.
                    int score = i < 12 ? (i * 5) % 12 + 1 : (higherFirst ? 12 : 1); // 1..12 shuffled, then a later tie with the best
                    reader.Insert("p" + i, score, 0, 1, 2, 3, ref dates[i]);
                }
                reader.RankScores();

                // Thirteen inserts leave ten ranks.
                Assert.Equal(10, reader.NumRanks);
                int[] expected = higherFirst ? new[] { 12, 12, 11, 10, 9, 8, 7, 6, 5, 4 } : new[] { 1, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                for (int rank = 0; rank < 10; rank++)
                {
                    string tag; int score, c, i1, i2, i3; DateTime date;
                    reader.GetRank(rank, out tag, out score, out c, out i1, out i2, out i3, out date);
                    Assert.Equal(expected[rank], score);
                    if (rank == 1) Assert.Equal("p12", tag); // a tie ranks the earlier entry first
                }
                // Finds which of the first twelve inserts holds the worst value: i = 0 (value 1)
                // for higher-first, i = 7 (35 % 12 + 1 = 12) for lower-first. That entry fell out
                // of the top ten, while the late tie made it in.
                int worst = Enumerable.Range(0, 12).First(i => (i * 5) % 12 + 1 == (higherFirst ? 1 : 12));
                Assert.False(reader.IsDateRanked(ref dates[worst]));
                Assert.True(reader.IsDateRanked(ref dates[12]));
            }
        }
    }
}
