/*
 * Draws a texture region over a Dimensions-sized area at Position, either stretched to fit or
 * repeated as whole tiles with the last row and column cut short. Skin sets the texture, region
 * and mode. Both Skin and the Dimensions setter rerun RemakeTileCut, which keeps the cached tile
 * counts and cut sizes in step with the current size and region.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Dalvaria;
using Dalvaria.Sprites;


namespace Dalvaria.Sprites {
	/// <summary>
	/// interface implementation that allows drawing a single texture, optionally tiled to the dimensions.
	/// </summary>
	public class TextureTiler : IResizable, IPositionable {

		Color color = Color.White;
		Texture2D texture = null;
		Rectangle sourceRect = Rectangle.Empty;
		Vector2 dim = Vector2.Zero;

		Vector2 pos = Vector2.Zero;
		Vector2 ori = Vector2.Zero;
		float scale = 1f;

		int cutTileX, cutTileY;
		int numTilesX, numTilesY;

		public Color Color { get { return color; } set { color = value; } }
		public Texture2D Texture { get { return texture; } }
		public Rectangle SourceRect { get { return sourceRect; } }
		public bool Tiled { get; private set; }
		public Vector2 Dimensions {
			get {
				return dim;
			}
			set {
				dim = value;
				RemakeTileCut();
			}
		}
		public Vector2 Position { get { return pos; } set { pos = value; } }
		public Vector2 Origin { get { return ori; } set { throw new NotSupportedException(); } }
		public float Scale { get { return scale; } set { throw new NotSupportedException(); } }

		public TextureTiler() {
			Tiled = false;
		}
		public void Skin(Texture2D texture, Rectangle sourceRect, bool tiled) {
			this.texture = texture;
			this.sourceRect = sourceRect;
			Tiled = tiled;

			RemakeTileCut();
		}
		/// <summary>
		/// With a 32x32 source and dimensions 70x64, cutTileX is 6 (70 mod 32) and numTilesX is 3
		/// (ceiling of 2.19). Because 64 mod 32 is 0, cutTileY falls back to a full 32, with
		/// numTilesY 2. Nothing is recomputed while untiled.
		/// </summary>
		void RemakeTileCut() {
			if (Tiled) {
				cutTileX = (int)dim.X % sourceRect.Width;
				if (cutTileX == 0)
					cutTileX = sourceRect.Width;

				cutTileY = (int)dim.Y % sourceRect.Height;
				if (cutTileY == 0)
					cutTileY = sourceRect.Height;

				numTilesX = (int)Math.Ceiling(dim.X / sourceRect.Width);
				numTilesY = (int)Math.Ceiling(dim.Y / sourceRect.Height);
			}
		}

		/// <summary>
		/// Tiles are drawn column by column at scale 1. Each column steps down by the full source
		/// height, then X advances one full width and Y resets. Only the last column and row use
		/// the cut sizes, which take the top-left part of the source region.
		/// </summary>
		public void DrawTiles(GameComponentSprites drawer) {
			Color color = this.color;
			Vector2 origin = Vector2.Zero;
			if (Tiled) {
				Vector2 position = pos;
				Rectangle source = sourceRect;
				for (int tileX = 0; tileX < numTilesX; tileX++) {
					source.Width = (tileX == numTilesX - 1) ? cutTileX : sourceRect.Width;
					for (int tileY = 0; tileY < numTilesY; tileY++) {
						source.Height = (tileY == numTilesY - 1) ? cutTileY : sourceRect.Height;
						drawer.DrawVectorTexture(Texture, ref position, ref source, ref color, 0, ref origin, 1f);
						position.Y += sourceRect.Height;
					}
					position.X += sourceRect.Width;
					position.Y = pos.Y;
				}
			} else {
				// Untiled mode stretches the whole source region over the area, truncating
				// position and size to ints.
				Rectangle dest = new Rectangle((int)pos.X, (int)pos.Y, (int)dim.X, (int)dim.Y);
				drawer.DrawStretchTexture(Texture, ref dest, ref sourceRect, ref color, 0f, ref origin);
			}
		}
	}

	/// <summary>
	/// Pairs a source rectangle with an offset and size; MakeDestRect places the destination at the
	/// given position plus offset, truncated to ints.
	/// </summary>
	struct TextureTilerComponent {
		public Rectangle SourceRect, DestRect;
		Vector2 offset, size;

		public void Set(Rectangle source, Vector2 off, Vector2 size) {
			SourceRect = source;
			DestRect = Rectangle.Empty;
			offset = off;
			this.size = size;
		}
		public void MakeDestRect(ref Vector2 pos) {
			DestRect = new Rectangle((int)(pos.X + offset.X), (int)(pos.Y + offset.Y), (int)size.X, (int)size.Y);
		}

	}
}
