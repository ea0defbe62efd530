/*
 * Wraps an IScreen as a drawable rectangle anchored at 0,0 whose size follows the screen's sprite
 * dimensions. The constructor subscribes to the dimension-change event and calls the handler once
 * so the size is right immediately, and Dispose unsubscribes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace Dalvaria.Sprites {
	/// <summary>
	/// interface implementation that draws the RenderTarget2D created by an IScreen
	/// </summary>
	public class ComponentScreen : IDrawableTexRect, IDisposable {
		//a drawable screen

		IScreen screen;

		public Rectangle DestinationRect { get; set; }
		public Texture2D Texture { get; set; }
		/// <summary>
		/// Source rect, rotation and origin are fixed, and setting any of them throws
		/// NotSupportedException.
		/// </summary>
		public Rectangle? SourceRect { get { return null; } set { throw new NotSupportedException(); } }
		public float Rotation { get { return 0; } set { throw new NotSupportedException(); } }
		public Color Color { get; set; }
		public Vector2 Origin { get { return Vector2.Zero; } set { throw new NotSupportedException(); } }

		public ComponentScreen(IScreen screen) {
			this.screen = screen;
			DestinationRect = Rectangle.Empty;
			Color = Color.White;
			screen.OnSpriteScreenDimensionsChange += HandleScreenDimensionsChange;
			HandleScreenDimensionsChange(screen);
		}

		public void Dispose() {
			screen.OnSpriteScreenDimensionsChange -= HandleScreenDimensionsChange;
		}

		public void HandleScreenDimensionsChange(IScreen source) {
			Vector2 screenDim = screen.SpriteScreenDimensions;
			// Adding .5 before the cast rounds positive sizes to the nearest int, so 799.6 becomes
			// 800 rather than 799.
			DestinationRect = new Rectangle(0, 0, (int)(screenDim.X + .5), (int)(screenDim.Y + .5)); 
		}
	}


}
