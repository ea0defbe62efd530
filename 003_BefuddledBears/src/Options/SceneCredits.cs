/*
 * Shows the credits as scrolling text over a plain background, then hands over to the scene given
 * to the constructor. Initialize builds a background group and a camera group holding the text,
 * loads the fonts, the icon sheet and the credits description, and sizes everything through
 * RefreshSpritePositions. Each Update, unless the system guide is open, moves the camera down 25
 * units per second. It switches to the next scene once the text has scrolled out, or as soon as
 * any input handler triggers menu forward or back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria;
using Dalvaria.States;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Players;

using SpriteGroup = Dalvaria.Sprites.DrawGroupBase;


namespace BefuddledBears.Options
{
	class SceneCredits : SceneBBBase
	{
		DrawGroupCamera cameraStrata;
		DrawGroupBackground bgStrata;
		FancyTextDrawerGroup text;

		SceneBase nextScene;
		public SceneCredits(SceneBase nextScene)
		{
			this.nextScene = nextScene;
		}

		public override void Initialize()
		{
			bgStrata = new DrawGroupBackground( -1, SpriteManager, ScreenDimensions );
			bgStrata.CompScreen.Texture = Load<Texture2D>( "Textures\\blank", true );
			bgStrata.CompScreen.Color = new Color( 236, 237, 245 );

			// Add in order of "highest possible strata value", so that sorting triggers when they're moved in
			cameraStrata = new DrawGroupCamera( 0, SpriteManager );
			text = new FancyTextDrawerGroup( 0, SpriteManager, 2, 1 );
			cameraStrata.AddDrawGroup( text );

			text.Drawer.Fonts[0] = Load<SpriteFont>( "Fonts\\Komika Text N", true );
			text.Drawer.Fonts[1] = Load<SpriteFont>( "Fonts\\Komika Text B", true );
			text.Drawer.Sheets[0] = Load<SpriteSheetRuntime.SpriteSheet>( "Sheets\\Icons\\Misc", true );
			text.Drawer.ActiveParse = new FancyTextParse( text.Drawer, DataManager.FancyDescriptions[238] );
			text.Visible = true;

			SpriteManager.AddDrawGroup( cameraStrata );
			SpriteManager.AddDrawGroup( bgStrata );

			// Must come after ActiveParse is set, since it calls ActiveParse.RefreshPositions.
			RefreshSpritePositions();

			// Done
			base.Initialize();
		}

		public override void Dispose()
		{
			// Groups are disposed and then removed from the sprite manager, all before the base
			// scene is disposed.
			bgStrata.Dispose();
			cameraStrata.Dispose();
			SpriteManager.RemoveDrawGroup( cameraStrata );
			SpriteManager.RemoveDrawGroup( bgStrata );
			base.Dispose();
		}

		public override void RefreshSpritePositions()
		{
			bgStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			cameraStrata.ScreenMatrix = ScreenDimensions.SpriteTransformMatrix;
			// Text starts at the left edge of the 4:3 imageable area and one screen height down,
			// so it begins just below the visible screen and scrolls in as the camera moves.
			text.Drawer.Origin = new Vector2( ScreenDimensions.ImageableRect4_3.Position.X, ScreenDimensions.SpriteScreenDimensions.Y );
			text.Drawer.JustifyWidth = ScreenDimensions.ImageableRect4_3.Dimensions.X;
			text.Drawer.ActiveParse.RefreshPositions();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// While the guide is visible, both the scrolling and the skip check pause.
			if ( !Guide.IsVisible )
			{
				// Move camera
				cameraStrata.Position = new Vector2( 0, cameraStrata.Position.Y + 25 * (float)gameTime.ElapsedGameTime.TotalSeconds );

				// Check for end. (Our string is so small it'll last for days. gotta track it through the journey.)
				if ( cameraStrata.Position.Y >= text.Drawer.ActiveParse.MaxDimensions.Y + ScreenDimensions.SpriteScreenDimensions.Y )
				{
					// The end comes once the camera has travelled the text height plus one screen
					// height; text 1000 tall on a 720 screen ends after 1720 units, about 69
					// seconds.
					LoadNextScene( gameTime );
				}
				else
				{
					// Check for any inputs that'll just kill us
					foreach ( InputHandler h in InputManager.Handlers )
					{
						if ( h.IsMenuForwardTriggered() || h.IsMenuBackwardTriggered() )
						{
							LoadNextScene( gameTime );
							// Break so that several handlers firing in the same frame start only
							// one transition.
							break;
						}
					}
				}
			}
		}

		private void LoadNextScene( GameTime gameTime )
		{
			// The screen transition starts before the scene is swapped.
			TransitionManager.TransitionScreen( gameTime );
			SceneManager.Scene = nextScene;
		}
	}
}
