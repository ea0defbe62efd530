namespace Dalvaria.Sprites {
	/**
	 * Something drawn at an angle (radians).
	 */
	public interface IRotatable {
		/// <summary>
		/// Passed as is to SpriteBatch, which rotates about the origin.
		/// </summary>
		float Rotation { get; }
	}
}
