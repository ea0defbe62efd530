/*
 * Holds a texture and its transform values for drawing as a sprite. By default it is white,
 * unscaled and drawn from the whole texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.Sprites
{
    public class ComponentTexture : IDrawableTexVec
    {
        public Vector2 Position { get; set; }
        public Texture2D Texture { get; set; }
        /// <summary>
        /// Null means the whole texture is used.
        /// </summary>
        public Rectangle? SourceRect { get; set; }
        public float Rotation { get; set; }
        public Color Color { get; set; }
        public Vector2 Origin { get; set; }
        public float Scale { get; set; }

        /// <summary>
        /// Unscaled size: the source rectangle's size when one is set, otherwise the full texture,
        /// or zero when there is no texture.
        /// </summary>
        public Vector2 Dimensions
        {
            get
            {
                if (Texture == null) return Vector2.Zero;
                if (!SourceRect.HasValue) return new Vector2(Texture.Width, Texture.Height);
                return new Vector2(SourceRect.Value.Width, SourceRect.Value.Height);
            }
        }

        public ComponentTexture()
        {
            Position = Vector2.Zero;
            Origin = Vector2.Zero;
            Scale = 1;
            Rotation = 0;
            Color = Color.White;
            SourceRect = null;
        }
    }
}
