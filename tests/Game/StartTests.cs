using System.IO;
using BefuddledBears.Common;
using BefuddledBears.Selection;
using BefuddledBears.Title;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class StartTests
    {
        // A title button's handle, by the button's name.
        public static bool TitleButton(Dalvaria.Cursor.ICursorInteractive handle, string name)
        {
            var field = handle.GetType().GetField("Button");
            return field != null && field.GetValue(handle).ToString() == name;
        }

        [Fact]
        public void BootsThroughSplashAndLoadingToTitleAndLeavesThroughExit()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                Assert.True(game.Global.HasSettings);

                game.PointAt(h => TitleButton(h, "Exit"));
                game.Tap(Buttons.A);
                Assert.Null(game.Scene);
            }
        }

        [Fact]
        public void DefaultsOnFirstRunSavedFileOnNextAndTheirVolumesApplied()
        {
            string folder;
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                GCBBAudio audio = game.Field<GCBBAudio>(game.Game, "audioManager");
                Assert.Equal(0.5f, audio.GetVolume(GCBBAudio.MusicGroup)); // the default 10 of 20
                Assert.NotNull(audio.MusicPlayer.CurrentSong);

                game.Global.Settings.MusicVolume = 5; // as the options' slider does on leaving
                game.Global.SaveSettings();
                folder = game.SaveDirectory;
                game.StepUntil(() => File.Exists(Path.Combine(folder, "BefuddledBears", "BefuddledBearsGlobal.bbsave")));
            }
            using (GameHarness game = new GameHarness(1, folder))
            {
                game.WaitFor<SceneTitle>(30);
                Assert.Equal(0.25f, game.Field<GCBBAudio>(game.Game, "audioManager").GetVolume(GCBBAudio.MusicGroup));
            }
        }

        [Fact]
        public void TitleChallengeButtonOpensCharacterSelect()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                game.PointAt(h => TitleButton(h, "Challenge"));
                game.Tap(Buttons.A);
                game.WaitFor<SceneCharSelect>();
            }
        }
    }
}
