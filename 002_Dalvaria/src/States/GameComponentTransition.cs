/*
 * Draws a fading overlay over the game for screen transitions. TransitionBlank fades a black
 * full-screen texture, while TransitionScreen first renders a drawer into an off-screen render
 * target and then fades that captured image; both restart the shared timer. Setup, CreateTexture
 * and the BlankTexture setter supply the batch, sprites, render target and texture that the
 * transitions draw with.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Utils;
using Dalvaria.Sprites;
		
namespace Dalvaria.States {
	/// <summary>
	/// A game component used to make smooth transitions from one screen to another.
	/// </summary>
	public class GameComponentTransition : DrawableGameComponent {
		public delegate void DrawDelegate( GameTime time );
		
		private Texture2D blankTex;
		
		private RenderTarget2D screenTex;
		
		private TimeGradient timer;
		private GameComponentSprites sprites;
		
		private bool active;
		private bool blank;
		private Color color;
		
		private SpriteBatch batch;
		private Rectangle screenRect; 
		
		public Texture2D BlankTexture { set { blankTex = value; } }
		public bool IsTransitioning { get { return timer.IsInProgress(); } }
		
		public GameComponentTransition( Game game ) : base( game ) {
			timer = new TimeGradient();
		}
		
		public void Setup( GameComponentSprites sprites, SpriteBatch batch ) {
			this.batch = batch;
			this.sprites = sprites;
		}
		
		public void CreateTexture( PresentationParameters pp, GraphicsDevice device ) {
			if( screenTex != null ) screenTex.Dispose();
			screenTex = new RenderTarget2D( 
				device, 
				pp.BackBufferWidth, 
				pp.BackBufferHeight, 
				false, 
				pp.BackBufferFormat, 
				pp.DepthStencilFormat 
			);
			// The rectangle matches the render target and is used to stretch the blank texture
			// over the whole screen.
			screenRect = new Rectangle( 0, 0, screenTex.Width, screenTex.Height );
		}
		
		private void TransitionCommon( float interval ) {
			timer.Start( interval );
			active = true;
		}
		
		public void TransitionBlank( float interval ) {
			color = Color.Black;
			blank = true;
			TransitionCommon( interval );
		}
		
		public void TransitionScreen( float interval, GameTime time, DrawDelegate drawer ) {
			// Rendering the drawer into screenTex captures the frame; setting the null target
			// sends drawing back to the back buffer.
			GraphicsDevice.SetRenderTarget( screenTex );
			drawer( time );
			GraphicsDevice.SetRenderTarget( null );
			
			color = Color.White;
			blank = false;
			TransitionCommon( interval ); 
		}
		
		/// <summary>
		/// Fades out the screen as the sprites draw it now (call before changing scene).
		/// </summary>
		public void TransitionScreen( float interval, GameTime time ) {
			TransitionScreen( interval, time, sprites.Draw );
		}
		
		public void TransitionScreen( GameTime time ) {
			TransitionScreen( 1f, time );
		}
		
		public void End() {
			if( active ) active = false;
		}
		
		public override void Update( GameTime gameTime ) {
			if( timer.Update( gameTime ) || timer.IsInProgress() ) {
				// Alpha falls from 255 toward 0 as the timer value rises; at value 0.5 it is
				// floor(127.5) = 127, and once the timer finishes End hides the overlay.
				color.A = (byte)Math.Floor( 255 * ( 1 - timer.Value ) );
				if( !timer.IsInProgress() ) End();
			}
		}
		
		public override void Draw( GameTime gameTime ) {
			if( active ) {
				// NonPremultiplied blending lets the color's alpha fade the drawn texture.
				batch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied );
				
				if( blank )
					batch.Draw( blankTex, screenRect, color );
				else 
					batch.Draw( screenTex, Vector2.Zero, color );
				
				batch.End();
			}
		}
	}
}
