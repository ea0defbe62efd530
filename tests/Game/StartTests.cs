/*
 * Boots the game through the test harness until the title scene shows and checks that settings
 * loaded, then picks the title's Exit button with the cursor and confirms it, leaving no scene
 * behind.
 */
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
            // Only a public instance field named Button matches; a handle without one gives false.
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
    }
}
