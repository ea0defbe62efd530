using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	/**
	 * A texture (or part of one) drawn at a position with an origin, rotation and scale.
	 */
	public interface IDrawableTexVec : IRotatable, IPositionable {
		Texture2D Texture { get; }
		/// <summary>
		/// Null draws the whole texture. Position, Origin and Scale come from IPositionable.
		/// </summary>
		Rectangle? SourceRect { get; }
		Color Color { get; }
	}
}
