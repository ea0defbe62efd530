using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	/**
	 * Something placed on the screen: a position, an origin within it, a size and a scale.
	 */
	public interface IPositionable {
		Vector2 Position { get; set; }
		Vector2 Dimensions { get; }
		/// <summary>
		/// Origin is in unscaled units; the helpers multiply it by Scale before subtracting.
		/// </summary>
		Vector2 Origin { get; set; }
		float Scale { get; set; }
	}
}
