using System.Text;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Dalvaria.Sprites {
	/**
	 * A string which doesn't generate garbage; represents a dynamic drawable string.
	 */
	public interface IDrawableStringBuilder : IRotatable, IPositionable {
		SpriteFont Font { get; }
		/// <summary>
		/// Edits to this builder change the text in place rather than replacing the string.
		/// </summary>
		StringBuilder StringBuilder { get; }
		Color Color { get; }
	}
}
