/*
 * Shows the title menu and switches to the scene for whichever title button a player picks.
 * Initialize puts the background, cursors and title sprites into one static strata and places the
 * cursors on the button given to the constructor. Each Update turns cursors on or off as
 * controllers connect and disconnect, and, when a player presses forward over a title button,
 * loads the matching scene. The Marketplace button is shown only while Guide.IsTrialMode is true,
 * rechecked every Update.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using Dalvaria.Cursor;
using Dalvaria.Sprites;

using BefuddledBears.Common;
using BefuddledBears.StorySelect;
using BefuddledBears.HighScores;
using BefuddledBears.Options;
using BefuddledBears.Selection;


namespace BefuddledBears.Title
{
	public class SceneTitle : SceneBBBase
	{
		// strata
		private DrawGroupStrata strataStatic;

		// subgroups for drawing skycloud background
		private DrawGroupBackground bgStrata;

		// cursors and cursorhandles
		private Cursors cursors;

		// title sprites
		private SpritesetTitle sprites;

		// time
		private GameTime lastGameTime;

		// check for connection state for players
		private bool[] wasConnected;

		// see Marketplace update constructor
		private bool wasTrial = true;

		// button we're returning from
		private int FromButton = -1;

		/// <summary>
		/// Stored so Initialize can place the cursors on this button's rect;
		/// SceneCharSelect.ExitToTitle passes Challenge, and the how-to-play chain returns with
		/// HowToPlay.
		/// </summary>
		public SceneTitle(TitleButton fromButton)
		{
			this.FromButton = (int)fromButton;
		}

		// load resources and set everything up here
		public override void Initialize()
		{
			bgStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
			bgStrata.CompScreen.Texture = Load<Texture2D>("Textures\\blank", true);
			bgStrata.CompScreen.Color = new Color(236, 237, 245);

			cursors = new Cursors(10, SpriteManager, PlayerManager, InputManager);
			cursors.SFXChange = AudioManager.SFXCursor;

			cursors.LoadContent(this);

			sprites = new SpritesetTitle(0, SpriteManager, 0, cursors.CursorManager);
			sprites.LoadContent(this);

			// Kept so Update can tell when the trial state changes and show or hide the
			// Marketplace button.
			wasTrial = Guide.IsTrialMode;
			sprites.MarketplaceVisible = wasTrial;

			strataStatic = new DrawGroupStrata(0, SpriteManager);

			strataStatic.AddDrawGroup(cursors);
			strataStatic.AddDrawGroup(bgStrata);
			strataStatic.AddDrawGroup(sprites);

			SpriteManager.AddDrawGroup(strataStatic);

			// Starts all false, so the first UpdateInput turns on the cursor for every controller
			// that is already connected.
			wasConnected = new bool[PlayerManager.MaxPlayers];

			for (int i = 0; i < PlayerManager.MaxPlayers; ++i)
			{
				wasConnected[i] = false;
			}

			RefreshSpritePositions();

			// slightly inaccurate positioning to give visual effect that
			// cursors begin on bottom of screen and slide up slightly before
			// settling into final tween position
			for (int i = 0; i < PlayerManager.MaxPlayers; ++i)
			{
				// Offsets of -24 + 16 * i put players 0 to 3 at X offsets -24, -8, 8 and 24 within
				// the button rect.
				cursors.PositionToRect(i, this.sprites.ButtonRect(this.FromButton), new Vector2(-24 + 16 * i, 0.0f));
			}

			sprites.CursorInteractive = true;

			AudioManager.PlayMusicTitle();

			base.Initialize();
		}

		public override void Dispose()
		{
			base.Dispose();

			strataStatic.Dispose();

			SpriteManager.RemoveDrawGroup(strataStatic);
		}

		// reposition all relative sprites and cursor dimensions
		public override void RefreshSpritePositions()
		{
			cursors.RefreshPositions(ScreenDimensions);

			strataStatic.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			bgStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;

			sprites.Reposition(ScreenDimensions.ImageableRect4_3);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			lastGameTime = gameTime;

			// Input is skipped while the game is inactive or the Guide is open, but the trial
			// check below still runs.
			if (SceneManager.IsGameActive && !Guide.IsVisible)
			{
				UpdateInput();
			}

			// react if 'trial state' changes due to modify stack entries
			if (wasTrial != Guide.IsTrialMode)
			{
				wasTrial = Guide.IsTrialMode;
				sprites.MarketplaceVisible = wasTrial;
			}
		}

#region Input
		public void UpdateInput()
		{
			cursors.UpdatePre();

			for (int i = 0; i < InputManager.Handlers.Length; ++i)
			{
				InputHandler handler = InputManager.Handlers[i];
				PlayerIndex pindex = handler.PlayerIndex;

				// Cursors change only when a controller's connection state changes, not every
				// frame.
				if (wasConnected[i] != handler.Connected)
				{
					wasConnected[i] = handler.Connected;
					cursors.SetActive(i, wasConnected[i]);
				}

				if (wasConnected[i])
				{
					cursors.UpdateLoop();

					if (handler.IsMenuForwardTriggered())
					{
						CursorHandle chandle =
							cursors.CursorManager.GetCursorOverTop(i) as CursorHandle;

						if (chandle is CHandleTitleButton)
						{
							switch (((CHandleTitleButton)chandle).Button)
							{
								case TitleButton.HowToPlay:
									LoadHowToPlay();
									break;
								case TitleButton.Story:
									LoadStory();
									break;
								case TitleButton.Challenge:
									LoadChallenge();
									break;
								case TitleButton.HighScores:
									LoadHighScores();
									break;
								case TitleButton.Options:
									LoadOptions();
									break;
								case TitleButton.Marketplace:
									LoadMarketplace(pindex);
									break;
								case TitleButton.Exit:
									LoadExit();
									break;
							}

							// Plays for every title button, even when the chosen action does
							// nothing, such as high scores without settings.
							AudioManager.SFXChoose.Play();
							// Leaves the handler loop, so other players' presses that frame are
							// ignored; UpdatePost still runs after the loop.
							break;
						}
					}
				}
			}

			cursors.UpdatePost();
		}

		// wrapper
		private void LoadScene(SceneBBBase scene)
		{
			TransitionManager.TransitionScreen(lastGameTime);
			SceneManager.Scene = scene;
		}

		// show the how-to-play comics
		private void LoadHowToPlay()
		{
			// Seven comic splash scenes, each built with the next one to show, ending in a new
			// title scene whose cursors start on the how-to-play button.
			LoadScene(
				new StorySelect.SceneComicSplash(
					"Textures\\Stories\\Comics\\how2play1", 80,
					new StorySelect.SceneComicSplash(
						"Textures\\Stories\\Comics\\how2play2", 81,
						new StorySelect.SceneComicSplash(
							"Textures\\Stories\\Comics\\how2play3", 82,
							new StorySelect.SceneComicSplash(
								"Textures\\Stories\\Comics\\how2play4", 83,
								new StorySelect.SceneComicSplash(
									"Textures\\Stories\\Comics\\how2play5", 84,
									new StorySelect.SceneComicSplash(
										"Textures\\Stories\\Comics\\how2play6", 85,
										new StorySelect.SceneComicSplash(
											"Textures\\Stories\\Comics\\how2play7", 86,
											new SceneTitle(TitleButton.HowToPlay)))))))));
		}

		// switch to story mode!!!
		private void LoadStory()
		{
			LoadScene(new SceneStorySelect(null));
		}

		// switch to challenge mode!!!!!!!!
		private void LoadChallenge()
		{
			LoadScene(new SceneCharSelect());
		}

		// load high scores scene
		private void LoadHighScores()
		{
			// don't continue if you don't have a save file
			if (GlobalManager.HasSettings)
			{
				LoadScene(new SceneScoresBrowse());
			}
		}

		// load options scene
		private void LoadOptions()
		{
			LoadScene(new SceneOptions());
		}

		// load marketplace screen
		private void LoadMarketplace(PlayerIndex pindex)
		{
			// Opens the marketplace for the player who pressed the button; the current scene
			// stays.
			BefuddledBearsGame.ShowMarketPlace(pindex);
		}

		// ghet outta heer
		private void LoadExit()
		{
            // Clears the scene directly, without the screen transition that LoadScene starts.
            SceneManager.Scene = null;
		}
#endregion
	}
}
