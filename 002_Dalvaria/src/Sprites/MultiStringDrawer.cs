/*
 * Draws a list of strings as stacked lines LineHeight apart through
 * GameComponentSprites.DrawString. LineHeight starts at 0, so it must be set directly or through
 * FigureFontHeight after Font is assigned, or every line lands on the same spot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Dalvaria;
using Dalvaria.Sprites;

namespace Dalvaria.Sprites {
	/// <summary>
	/// an interface implementation that implements an ordered set of strings
	/// </summary>
	public class MultiStringDrawer : IPositionable {

		public Vector2 Position { get; set; }
		public SpriteFont Font { get; set; }
		public IList<string> Strings { get; set; }
		public float Scale { get; set; }
		public Color Color { get; set; }
		public Vector2 Origin { get; set; }
		public float LineHeight { get; set; }

		/// <summary>
		/// Width is the widest string's unscaled measurement and height is LineHeight times the
		/// line count, and Scale is not applied to either.
		/// </summary>
		public Vector2 Dimensions {
			get {
				if (Font == null || Strings == null)
					return Vector2.Zero;

				float xWidth = 0;
				for (int i = 0; i < Strings.Count; i++) {
					xWidth = MathHelper.Max(xWidth, Font.MeasureString(Strings[i]).X);
				}
				return new Vector2(xWidth, LineHeight * Strings.Count);
			}
		}

		public MultiStringDrawer() {
			Scale = 1f;
		}
		public void FigureFontHeight() {
			LineHeight = Font.MeasureString("fj").Y;//a tall letter and a letter with a descender
		}

		/// <summary>
		/// Position, origin and color are copied into locals because DrawString takes them by ref;
		/// only the local position moves down one LineHeight per line.
		/// </summary>
		public void Draw(GameComponentSprites SpriteManager) {
			Vector2 position = Position;
			Vector2 origin = Origin;
			Color color = Color;

			for (int i = 0; i < Strings.Count; i++) {
				SpriteManager.DrawString(
					Font,
					Strings[i],
					ref position,
					ref color,
					0,
					ref origin,					
					Scale
				);
				position.Y += LineHeight;
			}
		}
	}
}
