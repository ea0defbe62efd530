/*
 * Holds the font, text and transform values of a drawable text sprite. By default the text is
 * white, unscaled, unrotated and placed at the origin.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.Sprites
{
    public class ComponentString : IDrawableString
    {
        public SpriteFont Font { get; set; }

        public string String { get; set; }
        public Color Color { get; set; }

        public float Rotation { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Unscaled size, measured from the font on every read. It is zero when there is no font or
        /// the text is null or empty.
        /// </summary>
        public Vector2 Dimensions 
        { 
            get
            {
                if (Font == null || String == null || String.Length == 0) return Vector2.Zero;
                return Font.MeasureString(String);
            }
        }

        public Vector2 Origin { get; set; }

        public float Scale { get; set; }

        public ComponentString()
        {
            Position = Vector2.Zero;
            Origin = Vector2.Zero;
            Rotation = 0;
            Scale = 1;
            String = "";
            Color = Color.White;
        }
    }
}
