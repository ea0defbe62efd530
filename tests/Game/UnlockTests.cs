/*
 * Checks how unlocks reach a player's profile. The first test wins story 0 act 0 by recording 300
 * points straight into the puzzle's records keeper instead of aiming. It then reads each unlock
 * screen through NextUnlock and starts a second harness on the same save folder to show that the
 * reloaded profile kept the unlocks, the act bit and the counters. The second test adds unlocks to
 * the joined profile directly. It checks that the story, challenge and loadout lists offer only
 * the defaults in the trial, then turns the trial off and checks that the lists take the unlocks
 * once refreshed. JoinStory expects the title scene to be showing already.
 */
using System.Reflection;
using BefuddledBears.Selection;
using BefuddledBears.StorySelect;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class UnlockTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // A member (property or field) of the game's own, most of them internal.
        static object Get(object owner, string name)
        {
            // A property wins over a field of the same name; if neither exists, the field lookup
            // returns null and the call throws.
            PropertyInfo p = owner.GetType().GetProperty(name, Any);
            return p != null ? p.GetValue(owner) : owner.GetType().GetField(name, Any).GetValue(owner);
        }

        // Title, Story, A to join (the sign-in stand-in signs Player1 in), until the profile is loaded.
        static SceneStorySelect JoinStory(GameHarness game)
        {
            // Callers wait for SceneTitle first, since the cursor needs the title's buttons to be
            // present.
            game.PointAt(h => StartTests.TitleButton(h, "Story"));
            game.Tap(Buttons.A);
            SceneStorySelect select = game.WaitFor<SceneStorySelect>();
            game.Tap(Buttons.A);
            game.StepUntil(() => game.Players.HasSettings(PlayerIndex.One));
            // Two more steps let story select take in the loaded profile before the caller reads
            // it.
            game.Step(2);
            return select;
        }

        // The unlock screen after the one given (or the first), and the unlock it shows.
        static SettingsUnlock NextUnlock(GameHarness game, object shown)
        {
            // Scenes are compared by reference, so a new SceneUnlocked instance counts as the next
            // screen while the one passed in is skipped; null accepts the first.
            game.StepUntil(() => game.Scene != shown && game.Scene.GetType().Name == "SceneUnlocked");
            game.Step(40);
            // UnlockID indexes the data manager's UnlockSettings, which gives the entry the screen
            // shows.
            return ((Common.SceneBBBase)game.Scene).DataManager.UnlockSettings[(int)Get(game.Scene, "UnlockID")];
        }

        [Fact]
        public void WonStageShowsItsUnlocksAndTheSavedProfileKeepsThemAfterARestart()
        {
            // Declared outside the first harness so that the second harness can reopen the same
            // save folder.
            string folder;
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                JoinStory(game);
                game.PointAt(h => h.GetType().Name == "CursorHandleAct" && (int)Get(h, "Story") == 0 && (int)Get(h, "Act") == 0);
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene.GetType().Name == "SceneComicSplash");
                game.Step(40);
                game.Tap(Buttons.A);
                game.WaitFor<SceneCharSelect>();
                game.Tap(Buttons.RightShoulder); // to the bears
                game.Step(30);
                game.Tap(Buttons.RightShoulder); // to the items (the act's own, locked)
                game.Step(30);
                game.PointAt(h => h.GetType().Name == "CHandleSpritesetTransition" && !(bool)Get(h, "Left"));
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene is Puzzle.ScenePuzzle && Get(game.Scene, "State").ToString() == "Play");

                // Won as the act's score condition (300) sees it: the points recorded as ScoreCalculator records them.
                object records = Get(game.Scene, "RecordsKeeper");
                // Exactly 300 points with the two zero arguments meets the act's score condition,
                // and the win then follows without any aiming.
                records.GetType().GetMethod("RecordScore").Invoke(records, new object[] { 300f, 0, 0 });
                game.StepUntil(() => Get(game.Scene, "State").ToString() == "Results");
                game.Step(120); // the win splash, then the results' buttons
                game.PointAt(h => h.GetType().Name == "CHandleResultsButton" && (int)Get(h, "Button") == 1);
                game.Tap(Buttons.A); // Next

                // Complete 0 0 0 opens bear 4, CounterGames 1 opens item 16: one screen each, the buy banner on (trial)
                SettingsUnlock bear = NextUnlock(game, null);
                Assert.Equal(SettingsUnlockItem.Character, bear.OpenType);
                Assert.Equal(4, bear.OpenID[0]);
                // The buy banner shows while the game is in the trial.
                Assert.True((bool)Get(Get(game.Scene, "sprites"), "ShowMarketplace"));
                object screen = game.Scene;
                // A tap that changes nothing leaves the same scene object, which Assert.Same
                // checks.
                game.Tap(Buttons.X); // the store answers unpaid: nothing changes
                Assert.Same(screen, game.Scene);
                Assert.True(Guide.IsTrialMode);
                game.Tap(Buttons.A);
                SettingsUnlock item = NextUnlock(game, screen);
                Assert.Equal(SettingsUnlockItem.Item, item.OpenType);
                Assert.Equal(16, item.OpenID[0]);
                game.Tap(Buttons.A);
                SceneStorySelect select = game.WaitFor<SceneStorySelect>();
                Assert.True(((UnlockedList)Get(select, "UnlockedList")).IsActUnlocked(0, 1)); // the next act
                folder = game.SaveDirectory;
            }
            // A new harness on the same folder has to load the profile from disk, so the
            // assertions below test what was saved.
            using (GameHarness game = new GameHarness(1, folder))
            {
                game.WaitFor<SceneTitle>(30);
                JoinStory(game);
                SettingsProfile profile = game.Players.GetSettings(PlayerIndex.One);
                Assert.Contains(4, profile.UnlockedChars);
                Assert.Contains(16, profile.UnlockedItems);
                // Masking with 2 isolates the next act's bit and ignores the others, for example
                // the first act's 1 bit.
                Assert.Equal(2, profile.UnlockedActs[0] & 2);
                // One won game at 300 points gives these two counter values.
                Assert.Equal(1, profile.Counters[0]); // games won
                Assert.Equal(300, profile.Counters[6]); // score
            }
        }

        [Fact]
        public void TrialListsHoldOnlyDefaultsAndTheFullGameOpensTheProfilesUnlocks()
        {
            using (GameHarness game = new GameHarness())
            {
                SceneTitle title = game.WaitFor<SceneTitle>(30);
                game.PointAt(h => StartTests.TitleButton(h, "Marketplace"));
                game.Tap(Buttons.A); // the store answers unpaid: the title stays, still the trial
                // The same title object shows that the unpaid answer opened no other scene.
                Assert.Same(title, game.Scene);
                Assert.True(Guide.IsTrialMode);

                SceneStorySelect select = JoinStory(game);
                DataSettingsManager data = select.DataManager;
                SettingsProfile profile = game.Players.GetSettings(PlayerIndex.One);
                // What won stages open (Unlocks.xml): bear 4, item 16, stage option key 1, story 2 (Mettle of Steel)
                profile.UnlockedChars.Add(4);
                profile.UnlockedItems.Add(16);
                profile.UnlockedChallengeKeys.Add(1);
                // Sets the 1 bit in story 2's act mask, which by the asserts below opens that
                // story once the full game is on.
                profile.UnlockedActs[2] |= 1;
                UnlockedList acts = (UnlockedList)Get(select, "UnlockedList");
                acts.Refresh();
                // The challenge and loadout lists are built here rather than taken from a scene,
                // so this test must refresh and dispose them itself.
                ULLChallenge challenge = new ULLChallenge(data, game.Players);
                challenge.Refresh();
                ULLStory loadout = new ULLStory(data, game.Players, 0, 1);

                // In the trial, story 1 is open but story 2 stays closed even though its bit is
                // set.
                Assert.True(acts.IsStoryUnlocked(1));
                Assert.False(acts.IsStoryUnlocked(2));
                // Every character index must match the default profile exactly, which shows the
                // profile's own additions are ignored in the trial.
                for (int i = 0; i < data.CharacterSettings.Length; i++)
                    Assert.Equal(data.DefaultSettingsProfile.UnlockedChars.Contains(i), challenge.IsCharacterUnlocked(i));
                for (int i = 0; i < data.ItemSettings.Length; i++)
                    Assert.Equal(data.DefaultSettingsProfile.UnlockedItems.Contains(i), challenge.IsItemUnlocked(i));
                Assert.False(challenge.IsChallengeKeyUnlocked(1));
                Assert.False(loadout.IsCharacterUnlocked(4));

                // The finally block sets the trial back on for other tests and disposes the
                // challenge list this test created.
                Guide.SimulateTrialMode = false;
                try
                {
                    game.Step(); // story select notices the purchase and refreshes its list itself
                    Assert.True(acts.IsStoryUnlocked(2));
                    // Unlike story select, the challenge list only flags that it is stale and
                    // waits for an explicit Refresh.
                    Assert.True(challenge.NeedsRefresh);
                    challenge.Refresh();
                    Assert.True(challenge.IsCharacterUnlocked(4));
                    Assert.True(challenge.IsItemUnlocked(16));
                    Assert.True(challenge.IsChallengeKeyUnlocked(1));
                    Assert.True(loadout.NeedsRefresh);
                    loadout.Refresh();
                    Assert.True(loadout.IsCharacterUnlocked(4));
                    Assert.True(loadout.IsItemUnlocked(16));
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                    challenge.Dispose();
                }
            }
        }
    }
}
