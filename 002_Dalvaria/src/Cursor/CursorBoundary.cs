using Microsoft.Xna.Framework;

namespace Dalvaria.Cursor {
	/// <summary>
	/// A collidable area for multiple CursorIndicators to use
	/// </summary>
	public class CursorBoundary : CursorHandle {

		/// <summary>
		/// The area to cover, should not ever be changed once CursorManager is created
		/// </summary>
		public Rectangle Cover;
		/// <summary>
		/// Direction determines which side of the boundary is walkable, assumes 0,0 origin
		/// </summary>
		public CursorBoundaryDirection Direction;

		public CursorBoundary(CursorManager cman) : base(cman) {}
		
		/// <summary>
		/// Should never need to call this
		/// </summary>
		/// <param name="pos"></param>
		public void MakeBoundary(Vector2 pos) {
			// The cast truncates pos toward zero before Cover's corner is added, e.g. Cover.X 10
			// and pos.X 5.7 give 15.
			int intPosX = Cover.X + (int)pos.X;
			int intPosY = Cover.Y + (int)pos.Y;

			// Any Direction other than Left, Top or Bottom is handled as Right.
			switch (Direction) {
				case CursorBoundaryDirection.Left:
					Rectangle = new Rectangle(Cover.X, Cover.Y, intPosX, Cover.Height);
					break;
				case CursorBoundaryDirection.Top:
					Rectangle = new Rectangle(Cover.X, Cover.Y, Cover.Width, intPosY);
					break;
				case CursorBoundaryDirection.Bottom:
					// With Cover.Height 100 and intPosY 30, this covers Y 30 with height 70.
					Rectangle = new Rectangle(Cover.X, intPosY, Cover.Width, Cover.Height - intPosY);
					break;
				default://Right:
					Rectangle = new Rectangle(intPosX, Cover.Y, Cover.Width - intPosX, Cover.Height);
					break;
			}
		}
	}
}
