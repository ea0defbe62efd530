/*
 * Base for a sprite that draws one frame of a sprite sheet, picked by frame name or by frame
 * index. Setting the sheet, the name or the index runs UpdateFrame, which resolves a name to an
 * index through the sheet and caches the frame's source rectangle and pixel size; subclasses
 * choose the frame through the protected setters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
		
namespace Dalvaria.Sprites {
	/// <summary>
	/// Base class for a component sprite drawn from a sprite sheet.
	/// </summary>
	public abstract class ComponentSheet : IDrawableTexVec {
		private SpriteSheetRuntime.SpriteSheet sheet;
		private string frameName;
		private int frameIndex;
		
		public Vector2 Position { get; set; }
		
		public Texture2D Texture { get { return sheet.Texture; } }
		public SpriteSheetRuntime.SpriteSheet Sheet { 
			get { return sheet; }
			set { sheet = value; UpdateFrame(); }
		}
		
		public string FrameName {
			get { return frameName; }
			// Resetting the index to -1 makes UpdateFrame look the name up again in the current
			// sheet.
			protected set { frameName = value; frameIndex = -1; UpdateFrame(); }
		}
		
		public int FrameIndex {
			get { return frameIndex; }
			protected set { frameIndex = value; frameName = null; UpdateFrame(); }
		}
		
		public Rectangle? SourceRect { get; private set; }
		public float Rotation { get; set; }
		public Color Color { get; set; }
		public Vector2 Origin { get; set; }
		public float Scale { get; set; }
		
		public Vector2 Dimensions { get; private set; }
		
		/// <summary>
		/// Construct a new component sprite with a zero origin
		/// </summary>
		public ComponentSheet() {
			Position = Vector2.Zero;
			
			Origin = Vector2.Zero;
			Rotation = 0f;
			Scale = 1f;
			
			Color = Color.White;
			
			UpdateFrame();
		}
		
		protected void SetIndexAndName( int index, string name ) {
			frameIndex = index;
			frameName = name;
			UpdateFrame();
		}
		
		private void UpdateFrame() {
			if( sheet != null && frameIndex < 0 && frameName != null )
				frameIndex = sheet.GetIndex( frameName );
			
			// With no sheet or a negative index, SourceRect becomes null and Dimensions zero, so
			// the sprite has no frame size.
			if( sheet != null && frameIndex >= 0 ) {
				SourceRect = sheet.SourceRectangle( frameIndex );
				Dimensions = new Vector2( SourceRect.Value.Width, SourceRect.Value.Height );
			}
			else {
				SourceRect = null;
				Dimensions = Vector2.Zero;
			}
		}
	}
}
