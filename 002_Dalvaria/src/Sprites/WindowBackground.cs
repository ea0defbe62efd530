/*
 * Draws a resizable window frame from a sprite sheet as eight border pieces plus one center piece,
 * each tiled by its own TextureTiler. Skin binds the sheet's first nine source rectangles and
 * checks their sizes; geometry setters only mark the layout stale, and DrawBackground rebuilds it
 * before drawing the center, then the borders.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
	
namespace Dalvaria.Sprites {
	using Direction = Dalvaria.Utils.Direction;
	using DirectionHelper = Dalvaria.Utils.DirectionHelper;
	
	public class WindowBackground : IResizable, IPositionable {
		
		SpriteSheetRuntime.SpriteSheet sheet;
		int inset;
		
		Vector2 dim = Vector2.Zero;
		Vector2 pos = Vector2.Zero;
		Vector2 ori = Vector2.Zero;
		float scale = 1f;
		
		TextureTiler[] borderTilers = new TextureTiler[8];
		TextureTiler bgTiler;
		
		bool updateDests = true;
		
		public SpriteSheetRuntime.SpriteSheet Sheet { get { return sheet; } }
		public int Inset { get { return inset; } }
		
		public bool CornerTiled { get; private set; }
		public bool EdgeTiled { get; private set; }
		public bool CenterTiled { get; private set; }
		
		public Vector2 Dimensions { 
			get { return dim; } 
			set { 
				if( dim.X != value.X || dim.Y != value.Y ) {
					dim = value;
					updateDests = true;
				}
			} 
		}
		
		public Vector2 Position { 
			get { return pos; } 
			set { 
				if( pos.X != value.X || pos.Y != value.Y ) {
					pos = value;
					updateDests = true;
				}
			} 
		}
		
		public Vector2 Origin { 
			get { return ori; } 
			set { 
				if( ori.X != value.X || ori.Y != value.Y ) {
					ori = value;
					updateDests = true;
				}
			} 
		}
		
		public float Scale { 
			get { return scale; } 
			set { 
				if( scale != value ) {
					scale = value;
					updateDests = true;
				}
			} 
		}
		
		public WindowBackground() : base() {
			bgTiler = new TextureTiler();
			for( int i = 0; i < borderTilers.Length; ++i )
				borderTilers[ i ] = new TextureTiler();
		}
		
		public void Skin( SpriteSheetRuntime.SpriteSheet sheet, int inset, bool centerTiled, bool edgeTiled, bool cornerTiled ) {
			this.inset = inset;
			this.sheet = sheet;
			
			CenterTiled = centerTiled;
			EdgeTiled = edgeTiled;
			CornerTiled = cornerTiled;
			
			if( sheet != null ) {
				// Rectangle 7's width is the reference thickness: a piece whose direction vector
				// has positive X must match it in width, and positive Y in height, or an
				// ArgumentException is thrown.
				int diagsize = sheet.SourceRectangle( 7 ).Width;
				for( int i = 0; i < borderTilers.Length; ++i ) {
					Vector2 unit = DirectionHelper.Vector( (Direction)i );
					
					var r = sheet.SourceRectangle( i );
					if( unit.X > 0f && r.Width != diagsize || unit.Y > 0f && r.Height != diagsize ) 
						throw new ArgumentException( "Sprite dimensions are not appropriate for a window: rect " + i );
					
					// Diagonal directions use the corner tiling flag, the rest the edge flag;
					// rectangle 8 is the center.
					borderTilers[ i ].Skin( sheet.Texture, r, DirectionHelper.IsDiagonal( (Direction)i ) ? cornerTiled : edgeTiled );
				}
				
				bgTiler.Skin( sheet.Texture, sheet.SourceRectangle( 8 ), centerTiled );
				
				updateDests = true;
			}
		}
		
		private void MakeDestRects() {
			updateDests = false;
			
			if( sheet == null ) return;
			
			Vector2 dim = PositionableHelper.ScreenDimensions( this );
			
			int brad = (int)(borderTilers[ 7 ].SourceRect.Width * Scale);
			// Scaled sizes are truncated to whole pixels; a 16-pixel border with inset 4 at scale
			// 1.5 gives brad 24 and ins 6.
			int ins = (int)(Inset * Scale);
			
			Vector2 pos = PositionableHelper.ScreenPosition( this );
			
			for( int i = 0; i < borderTilers.Length; ++i ) {
				Direction dir = (Direction)i;
				
				// Left and up pieces start at the near edge, right and down pieces brad before the
				// far edge, and the others brad past the near edge.
				borderTilers[ i ].Position = new Vector2( 
					pos.X + ( DirectionHelper.IsLeft( dir ) ? 0 :
						( DirectionHelper.IsRight( dir ) ? dim.X - brad : brad ) ),
					pos.Y + ( DirectionHelper.IsUp( dir ) ? 0 :
						( DirectionHelper.IsDown( dir ) ? dim.Y - brad : brad ) )
				);
				
				// Horizontal pieces are brad wide and vertical ones brad tall; the other axis
				// spans the gap between opposite borders.
				borderTilers[ i ].Dimensions = new Vector2( 
					DirectionHelper.IsHorizontal( dir ) ? brad : dim.X - brad * 2, 
					DirectionHelper.IsVertical( dir ) ? brad : dim.Y - brad * 2
				);
			}
			
			// The center extends under the borders by the inset on each side; a 100-wide window
			// with brad 24 and ins 6 gives an x offset of 18 and a width of 64.
			bgTiler.Position = new Vector2( pos.X + brad - ins, pos.Y + brad - ins );
			bgTiler.Dimensions = new Vector2( dim.X - brad * 2 + ins * 2, dim.Y - brad * 2 + ins * 2 );
		}
		
		public void DrawBackground( GameComponentSprites drawer ) {
			if( updateDests ) MakeDestRects();
			
			bgTiler.DrawTiles( drawer );
			
			for( int i = 0; i < borderTilers.Length; ++i )
				borderTilers[ i ].DrawTiles( drawer );
		}
		
	}
}
