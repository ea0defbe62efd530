/*
 * Drawable text component whose text lives in an NTStringBuilder, exposing its StringBuilder with
 * font, color and transform for drawing. Both constructors set zero position and origin, scale 1,
 * no rotation and white color; the capacity overload also creates the builder.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Utils;
	
namespace Dalvaria.Sprites {
	/// <summary>
	/// A component string builder, allowing the rendering of strings that change.
	/// </summary>
	public class ComponentNTSB : IDrawableStringBuilder {
		public SpriteFont Font { get; set; }
		public StringBuilder StringBuilder { get { return NTStringBuilder.StringBuilder; } }
		public NTStringBuilder NTStringBuilder { get; set; }
		
		public Color Color { get; set; }
		
		public float Rotation { get; set; }
		public Vector2 Position { get; set; }
		/// <summary>
		/// Measures the current text with the font on every read, giving zero size when either the
		/// font or the builder is missing.
		/// </summary>
		public Vector2 Dimensions { get { return Font == null || NTStringBuilder == null ? Vector2.Zero : Font.MeasureString( StringBuilder ); } }
		public Vector2 Origin { get; set; }
		
		public float Scale { get; set; }
		
		/// <summary>
		/// Constructor for the ComponentNTSB class.
		/// </summary>
		public ComponentNTSB() {
			Position = Vector2.Zero;
			Origin = Vector2.Zero;
			Scale = 1f;
			Rotation = 0f;
			
			Color = Color.White;
		}
		
		public ComponentNTSB( int capacity ) : this() {
			NTStringBuilder = new NTStringBuilder( capacity );
		}
	}
}
