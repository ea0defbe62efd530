using Microsoft.Xna.Framework;

namespace Dalvaria.Utils {
	
	/// <summary>
	/// Something stepped once a frame by whoever holds it.
	/// </summary>
	public interface IUpdateEachFrame {
		/// <summary>
		/// Called once per frame with the time elapsed since the last call.
		/// </summary>
		void Update( GameTime gameTime );
	}
}
