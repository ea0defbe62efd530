/*
 * Draw group that stores position, origin, size and scale and calls overridable hooks: setting
 * position or origin calls HandlePositionChange, while setting dimensions or scale calls
 * HandleSizeChange.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
		
namespace Dalvaria.Sprites {
	/// <summary>
	/// A draw group supporting the IPositionable interface
	/// </summary>
	public abstract class DrawGroupPositionable : DrawGroupBase, IPositionable {
		Vector2 position = Vector2.Zero;
		Vector2 dimensions = Vector2.Zero;
		Vector2 origin = Vector2.Zero;
		
		float scale = 1f;
		
		public Vector2 Position { get { return position; } set { position = value; HandlePositionChange(); } }
		/// <summary>
		/// Only subclasses can set the size, and the setter runs HandleSizeChange even when the
		/// value is unchanged.
		/// </summary>
		public virtual Vector2 Dimensions { get { return dimensions; } protected set { dimensions = value; HandleSizeChange(); } }
		public Vector2 Origin { get { return origin; } set { origin = value; HandlePositionChange(); } }
		public float Scale { get { return scale; } set { scale = value; HandleSizeChange(); } }
		
		public DrawGroupPositionable( int order, GameComponentSprites root ) : base( order, root ) {}
		
		public virtual void HandleSizeChange() {}
		public virtual void HandlePositionChange() {}
	}
}
