/*
 * Cursor handle that carries an InfoPanelParse number, which SpritesetItems sets to -1 for locked
 * icons.
 */
using Dalvaria.Cursor;

namespace BefuddledBears.Selection
{
	public class CursorHandleInfoPanel : CursorHandle, IHasInfoPanel
	{
		public int InfoPanelParse { get; set; }

		public CursorHandleInfoPanel(IHighlightable parent, CursorManager cman)
			: base(parent, cman)
		{

		}

		public CursorHandleInfoPanel(CursorManager cman)
			: base(cman)
		{

		}
	}
}
