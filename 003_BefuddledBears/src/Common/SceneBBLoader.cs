using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.States;

namespace BefuddledBears.Common
{
    /// <summary>
    /// Extention of the Scene Loader that overrides the Draw Loading Screen to be a little more in tune with the design of the game.
    /// </summary>
    public class SceneBBLoader : SceneLoader
    {
        private SpriteFont font;
        /// <summary>
        /// Counter keeps track for loading screen animation.
        /// </summary>
        private int counter;
        /// <summary>
        /// ScreenDimensions keeps track of the Scaling for this scene. Initially needed for the loading screen so that it can
        /// be scaled to all screens, and not just the original scaling.
        /// </summary>
        ScreenDimensions screenDimensions;

        /// <summary>
        /// Constructor for the SceneLoader.
        /// </summary>
        /// <param name="loadingScene">The classname of the next screen.</param>
        /// <param name="transTime">Transition time between scenes.</param>
        /// <param name="gct">Type of transition to use.</param>
        /// <param name="scd">Screen Dimension class, necessary for changing display based on different resolutions.</param>
        public SceneBBLoader(SceneBBBase loadingScene, float transTime, GameComponentTransition gct, ScreenDimensions scd)
            : base(loadingScene, transTime, gct)
        {
            this.screenDimensions = scd;
        }

        /// <summary>
        /// Initialize the loading screen.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Requires the Fonts\testfont asset; DrawLoadingScreen depends on this font being
            // loaded.
            font = Load<SpriteFont>("Fonts\\testfont", true);
        }

        protected override void DrawLoadingScreen(GameTime time)
        {
            // Need to call every time, otherwise scale changes in low res resets viewport to native each time.
            GraphicsDevice.Viewport = screenDimensions.ScreenViewport;

            GraphicsDevice.Clear(Color.Black);

            // The transform matrix scales the fixed (100, 100) text position to the current screen
            // dimensions.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, screenDimensions.SpriteTransformMatrix);

            // Shows 0 to 4 dots, each count held for 8 draws, so a full cycle takes 40 draws.
            // Example: counter 17 gives 17/8 = 2, so two dots.
            SpriteBatch.DrawString(font, "Loading" + new string('.', ((counter / 8) % 5)), new Vector2(100, 100), Color.White);

            SpriteBatch.End();

            // Counts drawn frames, not elapsed time, so the animation speed follows the draw rate.
            counter++;
        }
    }
}
