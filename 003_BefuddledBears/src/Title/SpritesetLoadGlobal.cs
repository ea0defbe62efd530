/*
 * Draw group that shows a single white "Loading high scores..." line, pinned to the bottom-left
 * corner of the given bounds. The Font property must be set before the first Draw. Reposition
 * re-anchors the text when the layout changes.
 */
using System;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Title
{
    class SpritesetLoadGlobal : DrawGroupBase, IDrawGroupTop
    {
        private ComponentString compString;

        public SpriteFont Font
        {
            get { return compString.Font; }
            set { compString.Font = value; }
        }



        public SpritesetLoadGlobal(int order, GameComponentSprites gcs)
            : base(order, gcs)
        {
            compString = new ComponentString() 
            { 
                Color = Color.White,
                String = "Loading high scores..." };

        }

        /// <summary>
        /// Positions the sprites. Generally relative to a containing rectangle.
        /// </summary>
        public void Reposition(ResizableRect centeringBounds)
        {
            PositionableHelper.Anchor(compString, PositionablePoint.BotLeft, centeringBounds, PositionablePoint.BotLeft);
        }

        public override void Draw()
        {
            SpriteManager.DrawComponent(compString);
        }

        #region IDrawable Members


        public Matrix DrawTransform
        {
            get;
            set;
        }

        public Effect DrawEffect
        {
            // No custom effect is applied; only DrawTransform, which the owner sets, affects how
            // the group is drawn.
            get { return null; }
        }

        #endregion
    }
}
