/*
 * Draws the current map's background texture centered on the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;
using BefuddledBears.Common;

namespace BefuddledBears.Puzzle.Stage
{
    class BackgroundSpriteset : DrawGroupBase
    {
        private Texture2D texture;

        private Vector2 origin;
        private Vector2 position;

        public BackgroundSpriteset(int order, ScenePuzzle scene) : base(order, scene.SpriteManager)
        {
            texture = scene.Load<Texture2D>(
                scene.DataManager.MapSettings[scene.MapID].BackgroundTexture);
            position = Vector2.Zero;
            origin = new Vector2((float)texture.Width / 2, (float)texture.Height / 2);
        }

        public void AdjustScreen(ScreenDimensions screen)
        {
            // With the origin at the texture's center, the texture's middle lands at the screen
            // middle: a 1280x720 screen gives (640, 360). Until this runs, the texture is centered
            // on (0, 0).
            position = screen.SpriteScreenDimensions / 2;
        }

        public override void Draw()
        {
            Color c = Color.White;
            SpriteManager.DrawVectorTexture(texture, ref position, ref c, 0, ref origin, 1);
        }
    }
}
