using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	/**
	 * A positionable whose dimensions can be set.
	 */
	public interface IResizable : IPositionable {
		/// <summary>
		/// Redeclared with a setter; one public Dimensions property satisfies both interfaces.
		/// </summary>
		new Vector2 Dimensions { get; set; }
	}
}
