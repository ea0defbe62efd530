/*
 * Keeps a floating-point position, size, origin, scale and offset alongside an integer rectangle
 * derived from them. Setting any float property recomputes the rectangle, and setting the
 * rectangle converts back into position and size; both paths end by calling the overridable
 * RectChanged hook.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
		using Dalvaria.Utils;

namespace Dalvaria.Sprites {
	/// <summary>
	/// A resizable, movable rectangle that abides by the IPositionable and IResizable
	/// interfaces.
	/// </summary>
	public class ResizableRect : IResizable {
		Vector2 dim = Vector2.Zero;
		Vector2 pos = Vector2.Zero;
		Vector2 ori = Vector2.Zero;
		
		float scale = 1f;
		
		Vector2 off = Vector2.Zero;
		Rectangle rect = Rectangle.Empty;
		
		public Vector2 Dimensions { set { dim = value; ComputeRect(); } get { return dim; } }
		public Vector2 Position { set { pos = value; ComputeRect(); } get { return pos; } }
		public Vector2 Origin { set { ori = value; ComputeRect(); } get { return ori; } }
		
		public float Scale { set { scale = value; ComputeRect(); } get { return scale; } }
		
		public Vector2 Offset { set { off = value; ComputeRect(); } get { return off; } }
		
		private void ComputeRect() {
			// Each value is rounded by adding 0.5 before truncating; position 10, origin 4, scale
			// 2 and offset 0 give X = (int)(10 - 8 + 0.5) = 2.
			rect.X = (int)( pos.X - ori.X * scale + off.X + 0.5f );
			rect.Y = (int)( pos.Y - ori.Y * scale + off.Y + 0.5f );
			rect.Width = (int)( dim.X * scale + 0.5f );
			rect.Height = (int)( dim.Y * scale + 0.5f );
			
			RectChanged();
		}
		
		public Rectangle Rectangle { 
			set { 
				rect = value; 
				pos.X = rect.X + ori.X * scale - off.X;
				pos.Y = rect.Y + ori.Y * scale - off.Y;
				// Dividing by scale undoes the scaling, so a width of 20 at scale 2 stores a
				// dimension of 10.
				dim.X = rect.Width / scale;
				dim.Y = rect.Height / scale;
				
				RectChanged();
			} 
			get { 
				return rect; 
			} 
		}
		
		protected virtual void RectChanged() {}
		
		public ResizableRect() : base() {}
		public ResizableRect( ResizableRect rr ) : this( rr.Rectangle ) {}
		
		/// <summary>
		/// This and the vector constructor set fields directly without ComputeRect, so RectChanged
		/// is not called and origin, scale and offset keep their defaults.
		/// </summary>
		public ResizableRect( Rectangle rect ) : this() {
			pos = new Vector2( rect.X, rect.Y );
			dim = new Vector2( rect.Width, rect.Height );
			this.rect = rect;
		}
		
		public ResizableRect( Vector2 pos, Vector2 dim ) : this() {
			this.pos = pos;
			this.dim = dim;
			
			rect = new Rectangle( (int)( pos.X + 0.5f ), (int)( pos.Y + 0.5f ), (int)( dim.X + 0.5f ), (int)( dim.Y + 0.5f ) );
		}
		
		public ResizableRect( float x, float y, float width, float height ) : this( new Vector2( x, y ), new Vector2( width, height ) ) {}
		
		public void WrapToPositionable( IPositionable posable ) {
			pos = posable.Position;
			dim = posable.Dimensions;
			scale = posable.Scale;
			ori = posable.Origin;
			
			ComputeRect();
		}
	}
}
