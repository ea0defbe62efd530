/*
 * Draws one loading texture as a draw group, after the base group's own drawing, and only while
 * Visible is set. LoadContent must supply the texture and Position must center it on a rect before
 * it is first shown.
 */
using Dalvaria.Sprites;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace BefuddledBears.Common
{
    class SpritesetLoading : DrawGroupStrata
    {
        ComponentTexture compTex;
        public bool Visible;

        public SpritesetLoading(int order, GameComponentSprites gcs) : base(order, gcs)
        {
            compTex = new ComponentTexture();
        }

        public void LoadContent(ContentManager globalContent)
        {
            compTex.Texture = globalContent.Load<Texture2D>("Textures\\loading");
        }

        public void Position(ResizableRect centering)
        {
            compTex.Anchor(PositionablePoint.Middle, centering, PositionablePoint.Middle);
        }

        public override void Draw()
        {
            // The base group draws first, so the loading image sits above whatever it draws.
            base.Draw();

            if (Visible)
                SpriteManager.DrawComponent(compTex);
        }
    }
}
