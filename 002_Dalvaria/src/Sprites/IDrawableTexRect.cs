using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	/**
	 * A texture (or part of one) stretched into a destination rectangle.
	 */
	public interface IDrawableTexRect : IRotatable {
		Texture2D Texture { get; }
		Rectangle DestinationRect { get; }
		/// <summary>
		/// Null draws the whole texture; otherwise only this region is stretched.
		/// </summary>
		Rectangle? SourceRect { get; }
		Color Color { get; }
		Vector2 Origin { get; }
	}
}
