using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.Cursor
{
	/// <summary>
	/// Things the cursormanager manages have two types. The other one is in menu, but some things aren't
	/// in menus so we have this as a base type.
	/// </summary>
	public interface ICursorInteractive
	{
		int CursorOrder { get; }
		int CursorUnique { get; }
		Rectangle CursorRect { get; }
	}

	/// <summary>
	/// Lets highlighting be toggled without knowing the concrete component type.
	/// </summary>
	public interface IHighlightable
	{
		bool Highlit { get; set; }
	}
	
	/// <summary>
	/// Direction of change that is sent to the menu if a boundary is hit
	/// </summary>
	public enum CursorBoundaryDirection
	{
		/// <summary>
		/// Values are fixed explicitly, so reordering the members does not change their numbers.
		/// </summary>
		Right = 0, Left = 1, Top = 2, Bottom = 3
	}
}
