/*
 * Shows the high-score table after a round and then hands control to the next scene given to the
 * constructor. Initialize builds a plain-coloured background group at order -1 and a strata group
 * holding the score list, and registers both with the sprite manager. It then ranks the scores for
 * the chosen high-score setting and fills the list before positioning it. Update waits for any
 * connected handler's menu-forward press to switch scenes, and Dispose unregisters the groups it
 * added.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Dalvaria.States;
using Dalvaria.Savefiles;
using BefuddledBears.Common;
using BefuddledBearsSettings;

namespace BefuddledBears.HighScores {
	class SceneScoresNew : SceneScoresBase {
		SceneBBBase nextScene;
		SpritesetScoreList scoreList;
		HighScoreReader ranker;
		int highScoreID;
		DrawGroupBackground bgStrata;
		DrawGroupStrata staticStrata;

		/// <param name="id">high score setting index ID_*</param>
		/// <param name="nextScene">scene to continue to after the scores are shown</param>
		public SceneScoresNew(int id, SceneBBBase nextScene) : base() {
			highScoreID = id;
			this.nextScene = nextScene;
		}

		public override void Initialize() {
			//init sprites
			bgStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
			bgStrata.CompScreen.Texture = Load<Texture2D>("Textures\\blank", true);
			bgStrata.CompScreen.Color = new Color(236, 237, 245);  //extracted color from clone
			staticStrata = new DrawGroupStrata(0, SpriteManager);

			scoreList = new SpritesetScoreList(0, SpriteManager) { HighScoreType = DataManager.HighScoreSettings[highScoreID].Type };
			scoreList.LoadContent(this);
			staticStrata.AddDrawGroup(scoreList);

			//finished sprites
			SpriteManager.AddDrawGroup(bgStrata);
			SpriteManager.AddDrawGroup(staticStrata);

			//rank the player's score
			ranker = new HighScoreReader(GlobalManager, DataManager, highScoreID);
			// RankScores runs before the ranker is handed to ShowRankings, so the list is filled
			// from ranked results.
			ranker.RankScores();
			FigureGamertags(false);
			ShowRankings(scoreList, ranker);
			// Applies the current screen transform and the 4:3 layout only after the groups and
			// the list exist, because RefreshSpritePositions uses all three.
			RefreshSpritePositions();
			//stop the music at the end of the highscores and plays a fanfare
			AudioManager.MusicPlayer.Stop();
			AudioManager.SFXUnlock.Play();
			base.Initialize();
		}

		public override void Dispose() {
			base.Dispose();
			bgStrata.Dispose();
			staticStrata.Dispose();
			SpriteManager.RemoveDrawGroup(bgStrata);
			SpriteManager.RemoveDrawGroup(staticStrata);
		}

		public override void RefreshSpritePositions() {
			bgStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			staticStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			scoreList.Reposition(ScreenDimensions.ImageableRect4_3);
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			// Input is ignored while the system guide overlay is open or the game is inactive. The
			// first connected handler that presses forward starts the transition, and the loop
			// stops so the scene is set only once.
			if (!Guide.IsVisible && IsGameActive) {
				for (int i = 0; i < InputManager.Handlers.Length; i++) {
					InputHandler handler = InputManager.Handlers[i];
					if (handler.Connected && handler.IsMenuForwardTriggered()) {
						TransitionManager.TransitionScreen(gameTime);
						SceneManager.Scene = nextScene;
						break;
					}
				}
			}
		}

	}
}
