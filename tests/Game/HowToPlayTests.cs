/*
 * Checks that the title's HowToPlay button pages through seven comic scenes with A and then
 * returns to the title. Each pass waits for a new scene instance, lets it settle, and reads the
 * page's private fields to confirm its description ID and a non-empty parsed text layout.
 */
using System.Collections;
using BefuddledBears.Common;
using BefuddledBears.Title;
using Dalvaria.States;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class HowToPlayTests
    {
        [Fact]
        public void HowToPlayWalksSevenComicPagesBackToTheTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                game.PointAt(h => StartTests.TitleButton(h, "HowToPlay"));
                SceneBase page = game.Scene;
                game.Tap(Buttons.A);

                for (int i = 0; i < 7; i++)
                {
                    SceneBase last = page;
                    // Every page has the same type, so only a new instance shows that A moved on.
                    game.StepUntil(() => game.Scene != last);
                    game.Step(40);
                    page = game.Scene;
                    Assert.Equal("SceneComicSplash", page.GetType().Name);
                    // The IDs run consecutively: the first page is 80 and the seventh is 86.
                    Assert.Equal(80 + i, game.Field<int>(page, "descID"));
                    FancyTextParse parse = game.Field<FancyTextDrawer>(page, "descDrawer").ActiveParse;
                    Assert.True(parse.MaxDimensions.X > 0 && parse.MaxDimensions.Y > 0);
                    Assert.NotEmpty(game.Field<IList>(parse, "Displays"));
                    game.Tap(Buttons.A);
                }

                game.WaitFor<SceneTitle>();
                // The cursor must come back resting on the same button it left from.
                Assert.True(StartTests.TitleButton(game.CursorManager.GetCursorOverTop(0), "HowToPlay"));
            }
        }
    }
}
