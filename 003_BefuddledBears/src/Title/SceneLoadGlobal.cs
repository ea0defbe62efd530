/*
 * Shows a loading screen while the global game data loads, then opens the title scene on its
 * how-to-play entry. Initialize builds the font-based sprite group and places it in the 4:3 area.
 * Update waits until no transition is running and the XNA Guide overlay is hidden before it starts
 * loading. After that, it switches scenes once settings exist and the Guide is again hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dalvaria;
using BefuddledBears.Common;
using Dalvaria.Sprites;
using Dalvaria.States;

namespace BefuddledBears.Title
{
    class SceneLoadGlobal : SceneBBBase
    {
        private SpritesetLoadGlobal sprites;
        private bool loading;

        public SceneLoadGlobal()
        {
        }

        public override void Initialize()
        {
            sprites = new SpritesetLoadGlobal(0, SpriteManager);
            sprites.Font = Load<SpriteFont>("Fonts/Komika Axis");
            SpriteManager.AddDrawGroup(sprites);

            RefreshSpritePositions();

            base.Initialize();
        }

        public override void Dispose()
        {
            SpriteManager.RemoveDrawGroup(sprites);
            base.Dispose();
        }

        public override void RefreshSpritePositions()
        {
            sprites.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
            sprites.Reposition(ScreenDimensions.ImageableRect4_3);
        }

        public override void Update(GameTime gameTime)
        {
            // The loading flag splits Update into two phases, so BeginLoading is called once;
            // afterwards each frame only polls GlobalManager.HasSettings, and the one-second
            // transition and scene change happen on the first frame that finds settings ready with
            // the Guide closed.
            if (loading)
            {
                if (GlobalManager.HasSettings 
                    && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    TransitionManager.TransitionScreen(1f, gameTime);
                    SceneManager.Scene = new SceneTitle(TitleButton.HowToPlay);
                }
            }
            else if (!TransitionManager.IsTransitioning
                && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                GlobalManager.BeginLoading();
                loading = true;
            }
        }
    }
}
