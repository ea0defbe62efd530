/*
 * Concrete sheet sprite whose public wrappers let outside code set the frame name or index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.Sprites {
	public class ComponentSheetManual : ComponentSheet {
		public new string FrameName { get { return base.FrameName; } set { base.FrameName = value; } }
		public new int FrameIndex { get { return base.FrameIndex; } set { base.FrameIndex = value; } }
	}
}
