using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Dalvaria.Sprites {
	/// <summary>
	/// add this game component to your game to initialize this sprite library.
	/// </summary>
	public class GameComponentSprites : DrawableGameComponent, IDrawGroupList {
		/// <summary>
		/// a constant comparer that allows the sorting of IDrawGroup objects by their order member
		/// </summary>
		public static DrawGroupComparer<IDrawGroup> Comparer = new DrawGroupComparer<IDrawGroup>();
		/// <summary>
		/// a constant comparer that allows sorting of IDrawGroupTop objects by their order member
		/// </summary>
		static DrawGroupComparer<IDrawGroupTop> TransComparer = new DrawGroupComparer<IDrawGroupTop>(); 

		/// <summary>
		/// Top-level groups, drawn in ascending DrawOrder after any pending sort. Only
		/// IDrawGroupTop instances are ever kept.
		/// </summary>
		List<IDrawGroupTop> drawOrder;

		SpriteBatch spriteBatch;

		//used to call begin once for the first draw group
		bool isDrawing;
		bool needsSort;
		bool initialized;
		public SpriteBatch SpriteBatch {
			get { return spriteBatch; }
			set { if (!initialized) { spriteBatch = value; } }//can only set before initialization, so it can't change while the class is running
		}
		public bool IsDrawing { get { return isDrawing; } }

		public GameComponentSprites(Game game) : base(game) {
			drawOrder = new List<IDrawGroupTop>();
		}

		Texture2D blank;
		//to be called after LoadContent
		public void Setup(SpriteBatch batch) {
			base.Initialize();
			SpriteBatch = batch;
			initialized = true;
			blank = Game.Content.Load<Texture2D>(@"Textures\blank");
		}
		public void AddDrawGroup(IDrawGroup group) {
			// Calls made while Draw is running are dropped, so drawOrder never changes during the
			// loop. Groups that don't implement IDrawGroupTop are ignored as well.
			if (!isDrawing && group is IDrawGroupTop) {
				drawOrder.Add((IDrawGroupTop) group);
				SortDrawGroupList();//itll sort next draw, no hurry
			}
		}
		public void RemoveDrawGroup(IDrawGroup group) {
			if (!isDrawing && group is IDrawGroupTop) {
				drawOrder.Remove((IDrawGroupTop)group);
			}
		}


		/// <summary>
		/// will sort the next time Draw is called. May be called multiple times, but only sorts once per group change.
		/// </summary>
		public void SortDrawGroupList() {
			needsSort = true;
		}

		public override void Draw(GameTime gameTime) {
			base.Draw(gameTime);

			// Stays true for the whole loop, so Add and RemoveDrawGroup do nothing until Draw
			// returns.
			isDrawing = true;

			// Sorts at most once per frame, however many groups changed. List.Sort is unstable, so
			// groups with equal DrawOrder have no fixed order.
			if (needsSort) {
				needsSort = false;
				drawOrder.Sort(TransComparer);
			}

			GraphicsDevice.Clear(Color.Black);


			for (int i = 0; i < drawOrder.Count; i++) {
				IDrawGroupTop tree = drawOrder[i];

				// Each group gets its own Begin/End pair so its effect and transform apply only to
				// it. Immediate mode sends each sprite as it is drawn, so call order is screen
				// order.
				spriteBatch.Begin(
					SpriteSortMode.Immediate,
					BlendState.AlphaBlend,
					SamplerState.LinearClamp,
					DepthStencilState.None,
					RasterizerState.CullCounterClockwise,
 					tree.DrawEffect,
					tree.DrawTransform
				);

				tree.Draw();

				spriteBatch.End();
			}

			isDrawing = false;
		}//draw

		/// <summary>
		/// For drawing outside Draw with the same states the groups use; pair each call with
		/// SpriteBatchEnd.
		/// </summary>
		public void SpriteBatchBegin(Effect effect, Matrix trans) {
			spriteBatch.Begin(SpriteSortMode.Immediate,
				BlendState.AlphaBlend,
				SamplerState.LinearClamp,
				DepthStencilState.None,
				RasterizerState.CullCounterClockwise,
				effect,
				trans
			);
		}
		public void SpriteBatchEnd() {
			spriteBatch.End();
		}

		/// <summary>
		/// The draw helpers below need an open batch: either inside a group's Draw or between
		/// SpriteBatchBegin and SpriteBatchEnd. Otherwise SpriteBatch throws.
		/// </summary>
		public void DrawComponent(IDrawableTexVec comp) {
			SpriteBatch.Draw(
				comp.Texture, 
				comp.Position,
				comp.SourceRect,
				comp.Color,
				comp.Rotation,
				comp.Origin,
				comp.Scale,
				SpriteEffects.None,
				0
			);
		}
		public void DrawVectorTexture(Texture2D texture, ref Vector2 position, ref Rectangle sourceRect, ref Color color, float rotation, ref Vector2 origin, float scale) {
			SpriteBatch.Draw(
				texture,
				position,
				sourceRect,
				color,
				rotation,
				origin,
				scale,
				SpriteEffects.None,
				0
			);
		}
		/// <summary>
		/// With no source rectangle, the whole texture is drawn.
		/// </summary>
		public void DrawVectorTexture(Texture2D texture, ref Vector2 position, ref Color color, float rotation, ref Vector2 origin, float scale) {
			SpriteBatch.Draw(
				texture,
				position,
				null,
				color,
				rotation,
				origin,
				scale,
				SpriteEffects.None,
				0
			);
		}

		public void DrawComponent(IDrawableTexRect comp) {
			SpriteBatch.Draw(
				comp.Texture,
				comp.DestinationRect,
				comp.SourceRect,
				comp.Color,
				comp.Rotation,
				comp.Origin,
				SpriteEffects.None,
				0
			);
		}

		public void DrawStretchTexture(Texture2D texture, ref Rectangle destinationRect, ref Rectangle sourceRect, ref Color color, float rotation, ref Vector2 origin) {
			SpriteBatch.Draw(
				texture,
				destinationRect,
				sourceRect,
				color,
				rotation,
				origin,
				SpriteEffects.None,
				0
			);
		}
		public void DrawStretchTexture(Texture2D texture, ref Rectangle destinationRect, ref Color color, float rotation, ref Vector2 origin) {
			SpriteBatch.Draw(
				texture,
				destinationRect,
				null,
				color,
				rotation,
				origin,
				SpriteEffects.None,
				0
			);
		}
		
		public void DrawComponent(IDrawableString comp) {
			SpriteBatch.DrawString(
				comp.Font,
				comp.String,
				comp.Position,
				comp.Color,
				comp.Rotation,
				comp.Origin,
				comp.Scale,
				SpriteEffects.None,
				0
			);
		}
		public void DrawString(SpriteFont font, string str, ref Vector2 position, ref Color color, float rotation, ref Vector2 origin, float scale) {
			SpriteBatch.DrawString(
				font,
				str, 
				position, 
				color, 
				rotation,
				origin, 
				scale, 
				SpriteEffects.None, 
				0
			);
		}

		public void DrawComponent(IDrawableStringBuilder comp) {
			SpriteBatch.DrawString(
				comp.Font,
				comp.StringBuilder,
				comp.Position,
				comp.Color,
				comp.Rotation,
				comp.Origin,
				comp.Scale,
				SpriteEffects.None,
				0
			);
		}
		public void DrawString(SpriteFont font, StringBuilder str, ref Vector2 position, ref Color color, float rotation, ref Vector2 origin, float scale) {
			SpriteBatch.DrawString(
				font,
				str,
				position,
				color,
				rotation,
				origin,
				scale,
				SpriteEffects.None,
				0
			);
		}


		/// <summary>
		/// used by the drawing system, defines comparable objects as being equal, less than or greater than based on order
		/// </summary>
		public class DrawGroupComparer<Type> : Comparer<Type> where Type : IDrawGroup {
			/// <summary>
			/// Ascending order: lower DrawOrder draws first, so higher values end up on top.
			/// </summary>
			public override int Compare(Type x, Type y) {
				return x.DrawOrder - y.DrawOrder;
			}
		}
	}
}
