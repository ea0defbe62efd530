/*
 * A disposable unit that draws itself and exposes a draw-order value.
 */
using System;

namespace Dalvaria.Sprites {
	public interface IDrawGroup : IDisposable {
		int DrawOrder { get; }
		void Draw();
	}
}
