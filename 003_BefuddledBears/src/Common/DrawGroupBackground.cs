/*
 * Draws one full-screen component as a backdrop draw group: the constructor wraps the given screen
 * in a ComponentScreen, Draw hands it to the sprite manager on each pass, and Dispose releases it
 * after the base group.
 */
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Common {
    class DrawGroupBackground : DrawGroupBase, IDrawGroupTop {
        public readonly ComponentScreen CompScreen;
        public Matrix DrawTransform { get; set; }
        public Effect DrawEffect { get; set; }

        public DrawGroupBackground(int order, GameComponentSprites gcs, IScreen screen) : base(order, gcs) {
            CompScreen = new ComponentScreen(screen);
        }

        public override void Dispose() {
            base.Dispose();
            CompScreen.Dispose();
        }

        public override void Draw() {
            SpriteManager.DrawComponent(CompScreen);
        }

    }

}
