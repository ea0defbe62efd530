/*
 * A positionable, rotatable text item that exposes its font, its immutable string and its color.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Dalvaria.Sprites {
	public interface IDrawableString : IRotatable, IPositionable {
		SpriteFont Font { get; }
		String String { get; }
		Color Color { get; }
	}
}
