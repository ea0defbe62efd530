using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        // A field or property of an internal type's object, by name.
        static object Get(object o, string name)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = o.GetType().GetField(name, any);
            return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, any).GetValue(o);
        }

        // The score text on a line of a SpritesetScoreList.
        static string ScoreText(object list, int line)
        {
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
                new HighScoreReader(game.Global, Data(game), 1).Insert("Player1", 65, 0, 1, 2, 3, ref date);
                game.PointAt(h => StartTests.TitleButton(h, "HighScores"));
                game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneScoresBrowse");

                Func<int> table = () => game.Field<int>(game.Scene, "centerID");
                Func<object> shown = () => ((Array)Get(game.Scene, "spriteLists")).GetValue(game.Field<int>(game.Scene, "centerSprite"));
                Assert.Equal(0, table());
                Assert.Equal("1500", ScoreText(shown(), 0)); // a score
                game.Tap(Buttons.RightShoulder);
                game.Step(40);
                Assert.Equal(1, table());
                Assert.Equal("1 : 05", ScoreText(shown(), 0)); // a time
                game.PointAt(h => OptionsTests.Handle(h, "CHandleBrowseArrow", "Type", "Right"));
                game.Tap(Buttons.A);
                game.Step(40);
                Assert.Equal(2, table());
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
                Assert.True(at("arrLeft").X < 640 && at("arrRight").X > 640 && at("arrTop").Y < 200);

                game.PointAt(h => OptionsTests.Handle(h, "CHandleBrowseArrow", "Type", "Exit"));
                game.Tap(Buttons.A);
                game.WaitFor<SceneTitle>();
                Assert.True(StartTests.TitleButton(game.CursorManager.GetCursorOverTop(0), "HighScores"));
            }
        }

        [Fact]
        public void AWonStagePutsThePlayersScoreInItsTableSavesItAndShowsTheTableWithTheEntryMarked()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                LocalProfiles.SignIn(PlayerIndex.One, "Player1", false);
                game.Players.ActivatePlayer(PlayerIndex.One); // as the story select does when the player joins
                game.StepUntil(() => game.Players.HasSettings(PlayerIndex.One));
                // story 1, act 2 as the character select starts it: survive 60 s with fewer than 35 targets; high-score table 0
                ChoicesCollection choices = new ChoicesCollection(4) { Mode = ChoicesMode.Story };
                choices.StoryChoices.ActIndex = 1;
                choices.PlayerChoices[0].CharacterID = 0;
                for (int i = 0; i < 3; i++)
                    choices.PlayerChoices[0].Items[i] = i + 1;
                ScenePuzzle puzzle = new ScenePuzzle(choices);
                game.Scenes.Scene = puzzle;
                game.Step(150);
                for (int n = 0; Get(puzzle, "State").ToString() != "Results"; n++)
                {
                    Assert.True(n < 400, "the stage never ended");
                    if (n % 8 == 0 && n < 32)
                        game.Tap(Buttons.A); // the act's messages
                    VirtualPads.SetStick(0, Buttons.LeftStick, new Vector2((float)Math.Cos(n * 0.7), (float)Math.Sin(n * 0.7))); // aim round and fire
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, 1f);
                    game.Step(3);
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, 0f);
                    game.Step(4);
                }
                object records = Get(puzzle, "RecordsKeeper");
                Assert.True((bool)Get(records, "IsWin"));
                int score = (int)(float)Get(((Array)Get(records, "Players")).GetValue(0), "Score");

                game.Step(120);
                game.PointAt(h => h.GetType().Name == "CHandleResultsButton" && (int)Get(h, "Button") == 1); // next
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene != puzzle);
                while (game.Scene.GetType().Name == "SceneUnlocked")
                    game.Tap(Buttons.A);
                OptionsTests.WaitForScene(game, "SceneScoresNew");

                SettingsPlayerScoreItem entry = game.Global.Settings.Scores[0].Items.Single();
                Assert.Equal("Player1", entry.Gamertag);
                Assert.Equal(score, entry.Score);
                Assert.True((bool)Get(((Array)Get(Get(game.Scene, "scoreList"), "sprtItems")).GetValue(0), "PlayerVisible")); // marked
                game.StepUntil(() => File.Exists(Path.Combine(game.SaveDirectory, "BefuddledBears", "BefuddledBearsGlobal.bbsave")));
                Assert.Contains("<Gamertag>Player1</Gamertag>", File.ReadAllText(Path.Combine(game.SaveDirectory, "BefuddledBears", "BefuddledBearsGlobal.bbsave")));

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
            global.ResetSettings(); // the settings a first run creates

            foreach (SettingsHighScoreType type in new[] { SettingsHighScoreType.Score, SettingsHighScoreType.Time, SettingsHighScoreType.Survival, SettingsHighScoreType.ItemUse })
            {
                int id = Array.FindIndex(data.HighScoreSettings, s => s.Type == type);
                bool higherFirst = type == SettingsHighScoreType.Score || type == SettingsHighScoreType.Survival;
                HighScoreReader reader = new HighScoreReader(global, data, id);
                DateTime[] dates = new DateTime[13];
                for (int i = 0; i < 13; i++)
                {
                    dates[i] = new DateTime(2011, 1, 1).AddDays(i);
                    int score = i < 12 ? (i * 5) % 12 + 1 : (higherFirst ? 12 : 1); // 1..12 shuffled, then a later tie with the best
                    reader.Insert("p" + i, score, 0, 1, 2, 3, ref dates[i]);
                }
                reader.RankScores();

                Assert.Equal(10, reader.NumRanks);
                int[] expected = higherFirst ? new[] { 12, 12, 11, 10, 9, 8, 7, 6, 5, 4 } : new[] { 1, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                for (int rank = 0; rank < 10; rank++)
                {
                    string tag; int score, c, i1, i2, i3; DateTime date;
                    reader.GetRank(rank, out tag, out score, out c, out i1, out i2, out i3, out date);
                    Assert.Equal(expected[rank], score);
                    if (rank == 1) Assert.Equal("p12", tag); // a tie ranks the earlier entry first
                }
                int worst = Enumerable.Range(0, 12).First(i => (i * 5) % 12 + 1 == (higherFirst ? 1 : 12));
                Assert.False(reader.IsDateRanked(ref dates[worst]));
                Assert.True(reader.IsDateRanked(ref dates[12]));
            }
        }
    }
}
