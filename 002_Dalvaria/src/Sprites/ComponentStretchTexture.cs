/*
 * Holds settable texture, source, destination, rotation, origin and color values for one draw; as
 * an IDrawableTexRect it can go to GameComponentSprites.DrawComponent, which scales the texture to
 * fill DestinationRect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace Dalvaria.Sprites {
	/// <summary>
	/// interface implementation making Texture stretch/shrink to your DestinationRect.
	/// </summary>
	public class ComponentStretchTexture : IDrawableTexRect {


		public float Rotation { get; set; }
		public Vector2 Origin { get; set; }
		public Rectangle DestinationRect { get; set; }
		public Texture2D Texture { get; set; }
		public Rectangle? SourceRect { get; set; }
		public Color Color { get; set; }

		/// <summary>
		/// A null SourceRect draws the whole texture, and white applies no tint.
		/// </summary>
		public ComponentStretchTexture() {
			Rotation = 0;
			Origin = Vector2.Zero;
			DestinationRect = Rectangle.Empty;
			Texture = null;
			SourceRect = null;
			Color = Color.White;
		}
	}


}
