using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.Sprites
{
	/// <summary>
	/// Draw group that renders the contained objects with a transform matrix set by the user. 
	/// The objects in this group, of course, must draw themselves or be of the correct DrawGroup type.
	/// </summary>
	public class DrawGroupStrata : DrawGroupOrdered, IDrawGroupTop
	{
		/// <summary>
		/// Starts as identity, so contents draw untransformed until DrawTransform is set.
		/// </summary>
		private Matrix trans = Matrix.Identity;

		/// <summary>
		/// The transform applied to whatever is drawn in this group
		/// </summary>
		public Matrix DrawTransform
		{
			get { return trans; }
			set { trans = value; }
		}

		/// <summary>
		/// The Effect used for drawing this drawgroup (always null)
		/// </summary>
		public Effect DrawEffect
		{
			// Always null; this group supplies no effect of its own.
			get { return null; }
		}

		public DrawGroupStrata( int order, GameComponentSprites root )
			: base( order, root ) { }
	}
}
