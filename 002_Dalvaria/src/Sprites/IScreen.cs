using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	public delegate void SpriteScreenDimensionsChangeDelegate( IScreen source );

	/**
	 * The screen sprites are laid out on, in sprite units; tells when its size changes.
	 */
	public interface IScreen {
		/// <summary>
		/// PositionableHelper.Anchor uses this as the area that screen anchor points are placed in.
		/// </summary>
		Vector2 SpriteScreenDimensions { get; }
		event SpriteScreenDimensionsChangeDelegate OnSpriteScreenDimensionsChange;
	}
}
