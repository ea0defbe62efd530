/*
 * A draw group that also exposes a transform matrix and an effect.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Dalvaria.Sprites {
	public interface IDrawGroupTop : IDrawGroup {
		Matrix DrawTransform { get; }
		Effect DrawEffect { get; }
	}
}
