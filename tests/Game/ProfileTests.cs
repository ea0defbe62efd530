/*
 * Tests how players join, get a default profile or load a saved one, save it and leave, by
 * watching the save-files toast and the save folder. Toasts steps the game and records each
 * distinct visible icon-and-text pair in order, so an assertion can look for a message anywhere
 * within a span of steps. Open goes from the title through a named button after letting the
 * startup toasts go by. The first test runs two harnesses on one folder, so the second run loads
 * what the first one saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BefuddledBears.Common;
using BefuddledBears.Puzzle;
using BefuddledBears.Selection;
using BefuddledBears.StorySelect;
using BefuddledBears.Title;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    // J4 joining: sign-in, profile load or default, save, and their toasts; J23 sign-out and pad loss.
    public class ProfileTests
    {
        // Steps the game, noting every toast SpritesetSaveFiles shows, as "icon: text".
        static List<string> Toasts(GameHarness game, int frames = 240)
        {
            List<string> seen = new List<string>();
            SpritesetSaveFiles toast = game.Scenes.SpritesetSaveFiles;
            for (int i = 0; i < frames; i++)
            {
                game.Step();
                // The icon frame and the string are read on every step, even while the toast is
                // hidden, but they are kept only while it is visible.
                string text = game.Field<Dalvaria.Sprites.ComponentSheetManual>(toast, "compIcon").FrameName + ": "
                    + game.Field<Dalvaria.Sprites.ComponentString>(toast, "compString").String;
                // An entry is added only when it differs from the last one recorded, so a toast
                // held for many steps counts once, while a message that returns after a different
                // one is added again.
                if (game.Field<bool>(toast, "visible") && (seen.Count == 0 || seen[seen.Count - 1] != text))
                    seen.Add(text);
            }
            return seen;
        }

        // From the title through a title button; the global settings' own toasts pass first.
        static T Open<T>(GameHarness game, string button) where T : Dalvaria.States.SceneBase
        {
            game.WaitFor<SceneTitle>(30);
            // The returned list is thrown away, so startup messages never reach the list a test
            // inspects.
            Toasts(game, 150);
            game.PointAt(h => StartTests.TitleButton(h, button));
            game.Tap(Buttons.A);
            return game.WaitFor<T>();
        }

        static string SaveOf(string folder, string gamertag)
        {
            // For example, Player1 gives Save-Player1.bbsave inside the BefuddledBears subfolder.
            return Path.Combine(folder, "BefuddledBears", "Save-" + gamertag + ".bbsave");
        }

        [Fact]
        public void NewPlayerGetsTheDefaultProfileAndAfterARestartTheSavedOneIsReadBack()
        {
            string folder;
            using (GameHarness game = new GameHarness())
            {
                folder = game.SaveDirectory;
                Open<SceneStorySelect>(game, "Story");
                game.Tap(Buttons.A); // pad 1 joins: signed in as Player1
                Assert.Contains("player1: Default settings created", Toasts(game));
                Assert.True(game.Players.IsPlayerActive(PlayerIndex.One));

                // a won act opens the next one and the profile is saved, as Unlocks.Process does;
                // a default bear missing from the file comes back through ValidateSettings
                game.Players.GetSettings(PlayerIndex.One).UnlockedActs[0] |= 1 << 1;
                // Removing default bear 0 before saving lets the second run show that it was
                // restored.
                game.Players.GetSettings(PlayerIndex.One).UnlockedChars.Remove(0);
                game.Players.SaveSettings(PlayerIndex.One);
                Assert.Contains("player1: Settings saved", Toasts(game));
                Assert.True(File.Exists(SaveOf(folder, "Player1")));
            }
            using (GameHarness game = new GameHarness(1, folder))
            {
                SceneStorySelect scene = Open<SceneStorySelect>(game, "Story");
                game.Tap(Buttons.A);
                List<string> toasts = Toasts(game);
                Assert.Contains("player1: Settings loaded", toasts);
                // A profile that was loaded must not also be replaced by defaults.
                Assert.DoesNotContain("player1: Default settings created", toasts);
                Assert.Contains(0, game.Players.GetSettings(PlayerIndex.One).UnlockedChars);
                // UnlockedList is a non-public instance property, so it is read through
                // reflection.
                UnlockedList unlocked = (UnlockedList)typeof(SceneStorySelect).GetProperty("UnlockedList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene);
                // Bit 1 of UnlockedActs[0], set before saving, has to survive the round trip for
                // act 1 of story 0 to report as unlocked.
                Assert.True(unlocked.IsActUnlocked(0, 1));
            }
        }

        [Fact]
        public void GuestJoinsOnDefaultsWithSavingDisabled()
        {
            using (GameHarness game = new GameHarness())
            {
                Open<SceneCharSelect>(game, "Challenge");
                game.Tap(Buttons.BigButton); // the Guide's sign-in pane, on a pad with no profile: a guest
                game.Tap(Buttons.A);
                List<string> toasts = Toasts(game);
                Assert.Contains("player1: Saving disabled", toasts);
                Assert.Contains("player1: Default settings created", toasts);
                Assert.True(game.Players.IsPlayerActive(PlayerIndex.One));

                game.Players.SaveSettings(PlayerIndex.One);
                // For a guest, the save request shows no saved toast within ninety steps and
                // writes no Guest1 file.
                Assert.DoesNotContain("player1: Settings saved", Toasts(game, 90));
                Assert.False(File.Exists(SaveOf(game.SaveDirectory, "Guest1")));
            }
        }

        [Fact]
        public void LosingThePadDropsThePlayerOrPausesTheStageAndSigningOutThereReturnsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                SceneStorySelect story = Open<SceneStorySelect>(game, "Story");
                game.Tap(Buttons.A);
                game.Step(10);
                VirtualPads.Unplug(0);
                game.Step(10);
                Assert.False(game.Players.IsPlayerActive(PlayerIndex.One));
                // On the story select, losing the pad drops player one and resets the scene's
                // activePlayer to -1.
                Assert.Equal(-1, game.Field<int>(story, "activePlayer"));

                // plugged in again, the player joins and plays act 1 (comic, loadout) up to the stage
                VirtualPads.Attach(1);
                game.Tap(Buttons.A);
                // Act handles are matched by type name and by their public Story and Act fields,
                // here story 0 and act 0.
                game.PointAt(h => h.GetType().Name == "CursorHandleAct" && (int)h.GetType().GetField("Story").GetValue(h) == 0 && (int)h.GetType().GetField("Act").GetValue(h) == 0);
                game.Tap(Buttons.A);
                // The second A, given thirty steps after the act is chosen, is what leads on to
                // SceneCharSelect.
                game.Step(30);
                game.Tap(Buttons.A);
                game.WaitFor<SceneCharSelect>();
                // Two right-shoulder presses, each followed by thirty steps, come before the
                // handle whose text is CH-TransFalse is chosen to start the stage.
                game.Tap(Buttons.RightShoulder);
                game.Step(30);
                game.Tap(Buttons.RightShoulder);
                game.Step(30);
                game.PointAt(h => h.ToString() == "CH-TransFalse");
                game.Tap(Buttons.A);
                ScenePuzzle puzzle = game.WaitFor<ScenePuzzle>();
                game.StepUntil(() => puzzle.State == ScenePuzzleState.Play, 30);

                // During play, the same unplug pauses the stage instead of dropping the player.
                VirtualPads.Unplug(0);
                game.Step(10);
                Assert.Equal(ScenePuzzleState.Pause, puzzle.State);
                VirtualPads.Attach(1);
                game.Tap(Buttons.A); // Continue
                Assert.Equal(ScenePuzzleState.Play, puzzle.State);
                // Signing out from the stage ends it and returns to the title with player one
                // inactive.
                game.Tap(Buttons.BigButton); // the Guide's sign-in pane: signed out
                game.WaitFor<SceneTitle>();
                Assert.False(game.Players.IsPlayerActive(PlayerIndex.One));
            }
        }
    }
}
